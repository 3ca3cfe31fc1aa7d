/*
 * Shows the given parameter name in a connection dialog. Connect runs the Gallelin connect command
 * through MCCommands, then closes the dialog with a true result.
 */
using System.Windows;
using Bravevia.Motion.IDE;

namespace param
{
    /// <summary>
    /// 激光头（FTCGallelin）未连接时的连接对话框：显示连接状态参数的名称，“连接”执行 GallelinCommandConnect
    /// </summary>
    public partial class FtcGallelinConnect : Window
    {
        public FtcGallelinConnect(string parameterName)
        {
            InitializeComponent();
            ParameterName.Content = parameterName;
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            MCCommands.ExecuteCommand(GallelinCommands.GallelinCmdConnect);
            DialogResult = true;
        }
    }
}
