/*
 * Command that resets the work count of the task found by the base class to zero, after an
 * optional Yes/No confirmation.
 */
using System.Windows;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public class ClearWorkCountCommand : TaskCommandAbstract
    {              
        public override bool CanExecute(object parameter)
        {
            // The command stays disabled until the base class's Initialize has found a task.
            if (AbstrackTask == null) return false;
            return true;
        }

        public override void Execute(object parameter)
        {
            // The confirmation prompt appears only when EnableToolTip is set; No keeps the count.
            if (EnableToolTip && MCMessageBox.Show(Properties.Resources.MC_SetWookCountZero, Properties.Resources.MC_Clew,
                    MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
            {
                return;
            }
            AbstrackTask.WorkCount = 0;
        }
    }
}
