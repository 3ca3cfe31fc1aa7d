/*
 * Pauses the task's channel while it is Running a task motion; the current motion need not be this
 * command's own motion.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>暂停</summary>
    public class TaskPauseCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter)
                   && this.AbstrackTask.Owner != null
                   && this.AbstrackTask.Owner.CurrentMotion != null
                   && this.AbstrackTask.Owner.CurrentMotion is AbstractTaskMotion
                   && this.AbstrackTask.Owner.ChannelState == ChannelState.Running;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            // The pause is issued on the channel, not on a single motion.
            this.AbstrackTask.Owner.Pause();
        }
    }
}
