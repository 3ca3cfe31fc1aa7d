/*
 * Lets the user enter a start and end line of the loaded file and runs the real task over only
 * that range. It is offered once the task and channel are idle and the motion is a real motion
 * that supports selections.
 */
using System.Windows;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>选段</summary>
    public class TaskSelectCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            if (base.CanExecute(parameter)
                 && this.AbstrackTask.IsIdle
                && this.AbstrackTask.Owner != null && ChannelStateHelper.IsIdle(this.AbstrackTask.Owner.ChannelState)
                && this.AbstrackTask.CodeFileInformation.IsLoad)
            {
                // If this command is referenced, it is enabled only while the channel owner is
                // referenced too.
                return (this.AbstrackTask.Owner.IsRefered || !this.IsRefered)
                    && (this.AbstractTaskMotion != null && this.AbstractTaskMotion is ITaskReal)
                    && this.AbstractTaskMotion is AbstractTaskMotionWithSelection;
            }
            return false;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            MCApplicationHelper.GetActiveWindow(Application.Current);
            int max = (int)this.AbstrackTask.CodeFileInformation.UiEndPostion - 1;
            int min = 0;
            int start;
            int end;
            var v = MCMessageBox.ShowSelectDialog(Properties.Resources.MC_InputTaskRange, Properties.Resources.MC_SelectTask,
                min, max, out start, out end);
            if (v != true) return;
            AbstractTaskMotionWithSelection selectionMotion =
                (AbstractTaskMotionWithSelection)this.AbstractTaskMotion;
            // Clearing first leaves only the new range to run.
            selectionMotion.ClearAllSelection();
            selectionMotion.AddSelection(start, end);
            selectionMotion.StartSelection();
        }
    }


}
