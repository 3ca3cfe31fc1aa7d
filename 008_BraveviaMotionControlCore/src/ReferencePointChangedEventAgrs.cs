using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 指示参考点位状态改变事件的参数。
    /// </summary>
    public class ReferencePointChangedEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取或设置原来的指示参考点是否已经成功找过。
        /// </summary>
        public bool OldIsRefered { get; internal set; }

        /// <summary>
        /// 获取或设置现在的指示参考点是否已经成功找过。
        /// </summary>
        public bool NewIsRefered { get; internal set; }
    }
}
