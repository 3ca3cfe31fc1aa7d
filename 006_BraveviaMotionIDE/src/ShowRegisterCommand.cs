/*
 * Opens the registration dialog, owned by the active window and captioned from resources; the
 * command is disabled in designer mode.
 */
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;


namespace Bravevia.Motion.IDE
{
    public class ShowRegisterCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            if (MCRuntime.IsDesignerMode) return false;
            return true;
        }

        public override void Execute(object parameter)
        {
           
            RegisterBox.Show(Application.Current.GetActiveWindow(),Bravevia.Motion.IDE.Properties.Resources.XAML_RegisterCaption);

        }
    }
}
