/*
 * Code-behind with no behavior beyond loading its XAML; any switching is declared in markup, not
 * handled here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Markup;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// OsclscpSwitcher.xaml 的交互逻辑
    /// </summary>
    public partial class OsclscpSwitcher : System.Windows.Controls.UserControl
    {
        public OsclscpSwitcher()
        {
            InitializeComponent();
        }
    }
}
