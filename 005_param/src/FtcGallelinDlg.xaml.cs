/*
 * The constructor only loads the XAML-defined components, and this class adds no handlers of its
 * own.
 */
using System.Windows;

namespace param
{
    /// <summary>
    /// 激光头（FTCGallelin）的操作对话框：向激光头发送确认（13）、取消（27）按键
    /// </summary>
    public partial class FtcGallelinDlg : Window
    {
        public FtcGallelinDlg()
        {
            InitializeComponent();
        }
    }
}
