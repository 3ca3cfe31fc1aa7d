/*
 * Event arguments holding the motion before and after a change, both freely settable by whoever
 * raises the event.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示通道改变事件辅助类
    /// </summary>
    public class ChannelMotionChangedEventAgrs : EventArgs
    {
        public IMotion OldMotion
        {
            get;
            set;
        }
        public IMotion NewMotion
        {
            get;
            set;
        }
    }
}
