using System.Timers;

namespace ZFollowSystemUI
{
    /// <summary>
    /// 自定义定时器事件类
    /// </summary>
    public class CustElapsedEventHandler
    {
        /// <summary>
        /// 定时器控件
        /// </summary>
        public readonly object TimerObject;

        /// <summary>
        /// 定时器事件
        /// </summary>
        public readonly ElapsedEventHandler Elapsed;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="timerObject">定时器</param>
        /// <param name="elapsed">定时器事件</param>
        public CustElapsedEventHandler(object timerObject, ElapsedEventHandler elapsed)
        {
            // This only pairs a timer with its handler; nothing here subscribes or unsubscribes
            // it.
            this.TimerObject = timerObject;
            this.Elapsed = elapsed;
        }
    }
}
