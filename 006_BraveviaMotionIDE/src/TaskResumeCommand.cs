/*
 * Resumes an interrupted real-machine run from the task's saved code position. It is offered only
 * when the task and channel are idle, a file is loaded and that position is above zero.
 */
using System.Threading;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>恢复运行
    /// (在到达某任意行后零件程序继续从被中断的运动即从该点开始运行。)</summary>
    public class TaskResumeCommand : TaskCommandAbstract
    {
        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            if (base.CanExecute(parameter) && this.AbstrackTask.Owner != null
                && ChannelStateHelper.IsIdle(this.AbstrackTask.Owner.ChannelState)
                && this.AbstrackTask.IsIdle
                && this.AbstrackTask.CodePosition > 0
                && this.AbstrackTask.CodeFileInformation.IsLoad)
            {
                return (this.AbstrackTask.Owner.IsRefered || !this.IsRefered)
                    && (this.AbstractTaskMotion != null && this.AbstractTaskMotion is ITaskReal);
            }
            return false;
        }
        /// <summary>执行 </summary>
        public override void Execute(object parameter)
        {
            ITaskReal realMotion = (ITaskReal)this.AbstractTaskMotion;
            int i = 0;
            // Resume is retried every 10 ms. After 201 failed attempts, about two seconds of
            // sleeping on the calling thread, a warning is logged and the command gives up.
            while (!(realMotion.Resume()))
            {
                i++;
                Thread.Sleep(10);
                if (i > 200)
                {
                    Log.ShowEvent("s.task.TaskResumeCommand",
                        LogLevel.Warning,
                        "当前通道不空闲，停止进入加工");
                    break;
                }
            }
        }
    }
}
