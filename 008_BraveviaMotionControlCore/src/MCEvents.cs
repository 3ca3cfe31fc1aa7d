using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 指示任务执行事件的参数。
    /// </summary>
    public class TaskBeginInstructionEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取任务编号。
        /// </summary>
        public int Msn { get; private set; }

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.TaskBeginInstructionEventAgrs"/> 对象。
        /// </summary>
        /// <param name="msn">任务编号。</param>
        public TaskBeginInstructionEventAgrs(int msn)
        {
            // Task number passed through unchanged from the raiser.
            Msn = msn;
        }
    }

    /// <summary>
    /// 指示任务结束事件的参数。
    /// </summary>
    public class TaskEndInstructionEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取任务执行结果。
        /// </summary>
        public EndType EndType { get; private set; }

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.TaskEndInstructionEventAgrs"/> 对象。
        /// </summary>
        /// <param name="endType">任务执行结果。</param>
        public TaskEndInstructionEventAgrs(EndType endType)
        {
            // Result is fixed at construction; handlers can only read it.
            EndType = endType;
        }
    }
}
