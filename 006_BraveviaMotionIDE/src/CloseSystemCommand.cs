/*
 * Command that ends the application: with no parameter it first asks for Yes/No confirmation with
 * No as the default, and with any non-null parameter it shuts down at once; CanExecute is always
 * true.
 */
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;
using System.Windows;

namespace Bravevia.Motion.IDE
{
    public class CloseSystemCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (parameter == null)
            {
                MessageBoxResult result = MessageBox.Show(Properties.Resources.Msg_CloseSystem, 
                    Properties.Resources.XAML_CloseSystem,
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
            }
            else
            {
                Application.Current.Shutdown();
            }
          
        }
    }
}
