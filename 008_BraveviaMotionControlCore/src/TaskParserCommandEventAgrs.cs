namespace Bravevia.MotionControl.Core
{
    using System;

    /// <remarks
    /// 解析命令的事件参数
    /// </remarks
    public class TaskParserCommandEventAgrs : EventArgs
    {
        /// <remarks
        /// 指令是否已被处理
        /// </remarks
        public bool IsProcessed
        {
            // Must be set by a handler, or OnRaiseParserCommand reports the command as not
            // handled.
            get;
            set;
        }

        /// <remarks
        /// 指令指针
        /// </remarks
        public IntPtr Command
        {
            // Native pointer to the current command. It is reused for every raise.
            get;
            set;
        }
    }
}
