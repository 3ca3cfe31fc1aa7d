/*
 * A task motion that runs a stored block of code. It cannot be entered while MemoryCode is empty.
 * Once entered, it passes MemoryCode to StartCode before the base entered handling runs, so
 * callers must set MemoryCode before calling Enter.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示执行一段存储代码的任务动作：调用者先设置 MemoryCode（如 G65 P"SegmentalPunch" L1），再 Enter，
    /// 任务以加工方式运行这段代码
    /// </summary>
    public class TaskMemoryCode : AbstractTaskMotion, ITaskMemoryCode
    {
        public TaskMemoryCode()
            : this(string.Empty)
        {
        }

        public TaskMemoryCode(string name)
        {
            base.Name = name;
        }

        /// <summary>
        /// 要执行的代码
        /// </summary>
        public string MemoryCode { get; set; }

        public override string Description
        {
            get { return Properties.Resources.TaskState_Real; }
        }

        protected override bool OnEnterImplement()
        {
            // 没有代码时不能进入
            if (string.IsNullOrWhiteSpace(MemoryCode))
            {
                return false;
            }
            return base.OnEnterImplement();
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            // StartCode receives the code before base.OnEntered runs, so any handler on the base
            // path sees the code already started.
            StartCode(MemoryCode);
            base.OnEntered(sender, e);
        }
    }
}
