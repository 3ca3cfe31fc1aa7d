/*
 * Window that shows the address passed to its constructor in its IPAddress text box; no other
 * behaviour is defined here.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Bravevia.Motion.IDE;
using Bravevia.Utility;

namespace param
{
	/// <summary>
	/// FtcAu3techConnect.xaml 的交互逻辑
	/// </summary>
	public partial class FtcAu3techConnect : Window
	{
        public FtcAu3techConnect(string IPAddress_)
        {
            InitializeComponent();
            IPAddress.Text = IPAddress_;
        }
	}
}
