/*
 * Opens the editor window as a modal dialog when the command runs. The command can always execute,
 * and any exception from creating or showing the window is shown in a message box instead of
 * propagating.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using ZFollowSystemUI.UI;

using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.Commands
{
    public class ShowUiCommand : CommandBase
    {
        /// <summary>
        /// 始终可行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 点击按钮事件
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            try
            {
                var window = new EditorWindow();
                var localPtr = new WindowInteropHelper(window);
                var appPtr = new WindowInteropHelper(Application.Current.MainWindow);
                // The editor takes the native owner handle of the application's main window, not
                // the main window itself.
                localPtr.Owner = appPtr.Owner;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Expcetion：" + ex.Message);
            }
        }
    }
}
