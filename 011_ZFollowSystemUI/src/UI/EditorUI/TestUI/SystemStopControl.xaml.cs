/*
 * Stop button handler that asks the shared ZfsComponents.StopOrEstopCmpt component to stop the
 * system.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    /// <summary>
    /// Interaction logic for SystemStopControl.xaml
    /// </summary>
    public partial class SystemStopControl : UserControl
    {
        public SystemStopControl()
        {
            InitializeComponent();
        }

        private void SystemStop_Click(object sender, RoutedEventArgs e)
        {
            ZfsComponents.StopOrEstopCmpt.StopSystem("");
        }
    }
}
