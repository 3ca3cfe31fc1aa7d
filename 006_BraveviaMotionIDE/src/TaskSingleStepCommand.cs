/*
 * Turns single-block mode of the task's channel on or off for a real motion with a loaded file. A
 * Boolean parameter sets the mode and a null parameter flips it.
 */
using System;


using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>单步命令</summary>
    public class TaskSingleStepCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            // No idle check is made, so the mode can be changed while the channel is running.
            if (base.CanExecute(parameter)
                && this.AbstrackTask.CodeFileInformation.IsLoad)
            {
                return this.AbstrackTask.Owner != null && (this.AbstrackTask.Owner.IsRefered || !this.IsRefered)
                    && (this.AbstractTaskMotion != null && this.AbstractTaskMotion is ITaskReal);
            }
            return false;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            if (parameter != null)
            {
                this.AbstrackTask.Owner.IsSingleBlock = (Boolean)parameter;
            }
            else
            {
                this.AbstrackTask.Owner.IsSingleBlock = !this.AbstrackTask.Owner.IsSingleBlock;
            }
        }
    }
}
