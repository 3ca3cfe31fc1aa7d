/*
 * Shares one 150 ms DispatcherTimer among any number of subscribers. Subscribing adds the handler
 * to a list and starts the timer if it was idle. Unsubscribing removes the handler and stops the
 * timer once the list is empty. Each tick calls the handlers in subscription order, with the timer
 * as sender, under the same lock that guards subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 为公共的消息可以添加一个定时器,定制多个定时器的
    /// </summary>
    public static class SigletonTimerInterval
    {
        /// <summary>
        /// 对象同步锁
        /// </summary>
        static Object synObj;

        /// <summary>
        /// 定时器，通过定时器可以修改相应的属性
        /// </summary>
        static DispatcherTimer timer;

        /// <summary>
        /// 处理定时器滴答的阶段函数
        /// </summary>
        static List<EventHandler<EventArgs>> onTimerIntervals;

        static EventHandler ef;
        /// <summary>
        /// 静态构造器,用于动态加载静态数据
        /// 要考虑多线程同时调用周期的情况
        /// </summary>
        static SigletonTimerInterval()
        {
            synObj = new object();
            // The DispatcherTimer binds to the dispatcher of the thread that first touches this
            // class, and ticks run on that thread.
            timer = new DispatcherTimer();
            onTimerIntervals = new List<EventHandler<EventArgs>>();

            timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
            timer.Tick += (a, b) =>
            {
                lock (synObj)
                {
                    if (onTimerIntervals.Count != 0)
                    {
                        // Iterating a snapshot lets a handler unsubscribe itself or others during
                        // the tick. The lock is reentrant, so that same-thread call does not
                        // block. An exception from one handler skips the remaining ones for that
                        // tick.
                        foreach (var eventHandler in onTimerIntervals.ToArray())
                        {
                            eventHandler(timer, EventArgs.Empty);
                        } //end foreach(var eventHandler in onTimerInterval)
                    }  //end if(onTimerInterval.Count!=0)
                }
            };
        }

        #region 定时器

        /// <summary>
        /// 定时器Tick事件，添加到该事件中的时间将按照添加的顺序执行
        /// </summary>
        public static event EventHandler<EventArgs> OnTimerInterval
        {
            add
            {
                lock (synObj)
                {
                    // Duplicates are kept, so a handler added twice runs twice per tick.
                    onTimerIntervals.Add(value);
                    if (onTimerIntervals.Count > 0 && timer.IsEnabled == false)
                    {
                        timer.IsEnabled = true;
                        timer.Start();             //计数器开始进行计时
                    }
                }
            }
            remove
            {
                lock (synObj)
                {
                    // Only one occurrence is removed. Removing an unknown handler changes nothing,
                    // but the timer still stops if the list is empty.
                    onTimerIntervals.Remove(value);
                    if (onTimerIntervals.Count == 0 & timer.IsEnabled == true)
                    {
                        timer.IsEnabled = false;
                        timer.Stop();              //计时结束
                    }
                }
            }
        }

        #endregion
    }
}
