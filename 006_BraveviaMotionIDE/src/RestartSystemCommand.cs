/*
 * Command that restarts the program: it logs the end, stops the log, shuts the application down
 * and starts the entry assembly again with the current process id passed as "/d:<id>". With a null
 * parameter the user must confirm first, with No as the default; any other parameter restarts at
 * once.
 */
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;
using System.Windows;
using System.Diagnostics;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace Bravevia.Motion.IDE
{
    public class RestartSystemCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Suppresses the analysis warning about the Process object from GetCurrentProcess not
        /// being disposed.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:清除 object“Process.GetCurrentProcess()”，或者不再保留对它的引用。")]
        public override void Execute(object parameter)
        {
            if (parameter == null)
            {
                MessageBoxResult result = MessageBox.Show(Properties.Resources.Msg_RestartSystem,
                    Properties.Resources.XAML_RestartSystem, 
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No);

                if (result == MessageBoxResult.Yes)
                {
                    // In both branches the log entry is written and the log aborted before
                    // shutdown begins.
                    Log.ShowEvent("s.main.restart", LogLevel.Information, "Ncstudio End.");
                    Log.Abort();
                    Application.Current.Shutdown();

                    //Restart.
                    Process.Start(Assembly.GetEntryAssembly().Location, "/d:" + Process.GetCurrentProcess().Id);

                }

            }
            else
            {
                Log.ShowEvent("s.main.restart", LogLevel.Information, "Ncstudio End.");
                Log.Abort();
                Application.Current.Shutdown();
                //Restart.
                Process.Start(Assembly.GetEntryAssembly().Location, "/d:" + Process.GetCurrentProcess().Id);
            }

        }
    }
}
