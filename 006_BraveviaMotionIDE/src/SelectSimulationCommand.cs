/*
 * Lets the user pick a line range of the loaded file and simulate only that range. It is offered
 * once the task and channel are idle and the task's motion is a simulation that supports
 * selections.
 */
using System.Windows;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>仿真选段</summary>
    public class SelectSimulationCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter)
                 && this.AbstrackTask.IsIdle
                && this.AbstrackTask.Owner!=null
                && ChannelStateHelper.IsIdle(this.AbstrackTask.Owner.ChannelState)
                && this.AbstrackTask.CodeFileInformation.IsLoad
                && this.AbstractTaskMotion != null
                && this.AbstractTaskMotion is TaskSimulation
                && this.AbstractTaskMotion is AbstractTaskMotionWithSelection;

        }
        /// <summary>执行
        /// </summary>
        public override void Execute(object parameter)
        {
            MCApplicationHelper.GetActiveWindow(Application.Current);
            int max = (int)AbstrackTask.CodeFileInformation.UiEndPostion - 1;
            int min = 0;
            int start;
            int end;
            var v = MCMessageBox.ShowSelectDialog(Properties.Resources.MC_InputSimuRange, Properties.Resources.MC_SelectSimuTask,
                min, max, out start, out end);
            // A false or null dialog result cancels without touching the existing selections.
            if (v != true) return;
            AbstractTaskMotionWithSelection selectionMotion = this.AbstractTaskMotion as AbstractTaskMotionWithSelection;
            // Old selections are cleared first, so only the range just entered is run.
            selectionMotion.ClearAllSelection();
            selectionMotion.AddSelection(start, end);
            selectionMotion.StartSelection();
        }
    }
}
