/*
 * Opens the about dialog with a fixed caption, owned by the active window; the command is disabled
 * in designer mode.
 */
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class ShowHelpCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            if (MCRuntime.IsDesignerMode) return false;

            return true;
        }

        public override void Execute(object parameter)
        {
            var win = MCApplicationHelper.GetActiveWindow(Application.Current);
            AboutHelp.Show(win, "NcStudio");
        }
    }
}
