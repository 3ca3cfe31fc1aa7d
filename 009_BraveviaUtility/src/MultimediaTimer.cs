/*
 * Wraps the winmm periodic timer functions. The constructor reads the device capabilities and
 * clamps the requested resolution to them. Start raises the system timer resolution and creates a
 * periodic event, and Stop undoes both in reverse order. On each tick, OnTimer runs on the timer's
 * own thread: it first drains callbacks queued by Post, then raises Elapsed. Other threads can
 * therefore run work on the timer thread by posting it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 多媒体定时器（winmm timeSetEvent）。每次到时先执行 Post 排入的回调，再引发 Elapsed，
    /// 两者都在定时器线程上运行。
    /// </summary>
    public class MultimediaTimer : IDisposable
    {
        /// <summary>
        /// The delegate is held in a field so it stays reachable while the native timer holds a
        /// pointer to it; a collected delegate would crash the callback.
        /// </summary>
        private readonly NativeMethods.TimeProc timeProc;
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> posts = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        private uint resolution;
        private uint interval;
        /// <summary>
        /// Zero means no timer is running, since timeSetEvent returns 0 on failure.
        /// </summary>
        private int timerId;

        /// <summary>
        /// 构造定时器
        /// </summary>
        /// <param name="resolution">分辨率（毫秒）</param>
        /// <param name="interval">周期（毫秒）</param>
        public MultimediaTimer(uint resolution, uint interval)
        {
            NativeMethods.TIMECAPS caps;
            if (NativeMethods.timeGetDevCaps(out caps, System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.TIMECAPS))) != NativeMethods.TIMERR_NOERROR)
                throw new Exception(Resources.Exception_GetTimeDevCapseError);
            // Clamps into [wPeriodMin, wPeriodMax]; for example, a request of 0 with a minimum of
            // 1 gives 1.
            this.resolution = Math.Min(Math.Max(resolution, caps.wPeriodMin), caps.wPeriodMax);
            this.interval = interval;
            this.timeProc = OnTimer;
        }

        /// <summary>
        /// 到时事件
        /// </summary>
        public event EventHandler Elapsed;

        /// <summary>
        /// 是否正在计时
        /// </summary>
        public bool IsRunning
        {
            get { return timerId != 0; }
        }

        /// <summary>
        /// 周期（毫秒）
        /// </summary>
        public uint Interval
        {
            get { return interval; }
            // The interval is passed to the native timer only in Start, so a change while running
            // takes effect after the next Stop and Start.
            set { interval = value; }
        }

        public void Start()
        {
            if (IsRunning) return;
            // Each successful timeBeginPeriod must be paired with timeEndPeriod at the same
            // resolution; Stop and the failure branch below do that.
            if (NativeMethods.timeBeginPeriod(resolution) != NativeMethods.TIMERR_NOERROR)
                throw new Exception(Resources.Exception_SetTimeBeginPeriodError);
            timerId = NativeMethods.timeSetEvent(interval, resolution, timeProc, 0, NativeMethods.TIME_PERIODIC);
            if (timerId == 0)
            {
                NativeMethods.timeEndPeriod(resolution);
                throw new Exception(Resources.Exception_CreateMultimediaTimerError);
            }
        }

        public void Stop()
        {
            if (!IsRunning) return;
            // The event is killed before the period is ended, so no tick runs after the resolution
            // is restored.
            NativeMethods.timeKillEvent(timerId);
            NativeMethods.timeEndPeriod(resolution);
            timerId = 0;
        }

        /// <summary>
        /// 将回调排入定时器线程，在下一次到时执行
        /// </summary>
        public void Post(SendOrPostCallback callback, object state)
        {
            lock (posts)
            {
                posts.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
            }
        }

        private void OnTimer(uint id, uint msg, int user, int dw1, int dw2)
        {
            KeyValuePair<SendOrPostCallback, object>[] callbacks;
            // Snapshotting under the lock and running outside it lets a callback call Post; that
            // new item then waits for the next tick.
            lock (posts)
            {
                callbacks = posts.ToArray();
                posts.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> callback in callbacks)
                callback.Key(callback.Value);
            // Copying the handler to a local keeps the check and the call on one reference, even
            // if a subscriber is removed in between.
            EventHandler handler = Elapsed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Stop();
            GC.SuppressFinalize(this);
        }
    }
}
