using System.Windows;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>停止</summary>
    public class StopSimulationCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            // Enabled only while a simulation is the channel's current motion and is executing
            // (the simulation locks the channel) with a file loaded; any other running motion keeps
            // this command disabled.
            return base.CanExecute(parameter)
                && this.AbstrackTask.Owner != null
                && this.AbstrackTask.Owner.CurrentMotion != null
                && this.AbstrackTask.Owner.CurrentMotion is TaskSimulation
                && this.AbstrackTask.Owner.ChannelState == ChannelState.Lock
                && this.AbstrackTask.CodeFileInformation.IsLoad
                && this.AbstractTaskMotion != null
                && this.AbstractTaskMotion is TaskSimulation;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            // Leaves the simulation motion asynchronously, so the channel state changes after this
            // call returns.
            AbstractTaskMotion.BeginLeave(false, null, null);
        }
    }
}
