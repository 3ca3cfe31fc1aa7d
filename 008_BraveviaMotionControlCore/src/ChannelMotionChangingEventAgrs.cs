/*
 * Event data carrying the motion-state interface before and after a change, both settable by
 * whoever raises it.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    public class ChannelMotionChangingEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取修改前的运动状态接口
        /// </summary>
        public IMotion OldMotion { get; set; }
        /// <summary>
        /// 获取修改后的运动状态接口
        /// </summary>
        public IMotion NewMotion { get; set; }
    }
}
