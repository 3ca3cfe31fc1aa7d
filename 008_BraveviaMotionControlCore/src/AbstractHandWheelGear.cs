/*
 * Drives a channel's feed override from handwheel motion. Configure builds counter statistics over
 * a 100 ms window. Enter saves the current override and subscribes to the owner's multimedia
 * timer. Each tick converts counted handwheel pulses into an override percentage, and Leave
 * unsubscribes and restores the saved value. Configure must succeed before Enter, which calls
 * VerifyConfigure. Enter, Leave and the timer handler share syncRoot, so a tick never writes the
 * override after Leave has restored it.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 手摇倍率：进入后，通道的进给倍率跟随手轮的转速，手轮不转时程序停止进给；退出后恢复进入前的进给倍率。
    /// </summary>
    public abstract class AbstractHandWheelGear : MCAbstractComponent<Channel>, IHandWheelGear
    {
        /// <summary>
        /// 统计手轮转速的时间窗口（毫秒）
        /// </summary>
        private const int WindowMilliseconds = 100;

        /// <summary>
        /// 手轮每格的计数个数（正交编码）
        /// </summary>
        private const int CountsPerPulse = 4;

        private readonly object syncRoot = new object();

        /// <summary>
        /// 时间窗口内手轮每转一格对应的进给倍率（%）：每100毫秒转10格为100%
        /// </summary>
        private const double FrpPerPulse = 10;

        /// <summary>
        /// 进入前的进给倍率
        /// </summary>
        private int savedUserFrp100;

        /// <summary>
        /// 手轮计数器的统计
        /// </summary>
        private CounterStatistics counterStatistics;

        /// <summary>
        /// 构造一个新的<see cref="AbstractHandWheelGear"/>
        /// </summary>
        protected AbstractHandWheelGear(string name)
        {
            Name = name;
        }

        /// <summary>
        /// 是否已进入手摇倍率
        /// </summary>
        public bool IsEntered { get; private set; }

        /// <summary>
        /// 配置：取内核的手轮计数器，没有计数器时保持未配置
        /// </summary>
        public override void Configure()
        {
            if (IsConfigured)
            {
                return;
            }
            Counter counter = Owner.Owner.Counter;
            if (counter == null)
            {
                return;
            }
            // History length is the window divided by the owner's timer interval, so a 2 ms
            // interval gives 50 samples. Math.Max(1u, …) avoids dividing by zero, and the outer
            // Max keeps at least one sample when the interval exceeds 100 ms.
            int historyCount = (int)(WindowMilliseconds / Math.Max(1u, Owner.Owner.Interval));
            counterStatistics = new CounterStatistics(counter, Math.Max(1, historyCount));
            IsConfigured = true;
        }

        /// <summary>
        /// 进入手摇倍率：记下当前进给倍率，此后每个定时周期按手轮转速设定进给倍率
        /// </summary>
        public void Enter()
        {
            VerifyConfigure();
            lock (syncRoot)
            {
                if (IsEntered)
                {
                    return;
                }
                savedUserFrp100 = Owner.UserFrp100;
                // Clearing the statistics keeps counts from before entering out of the first
                // window.
                counterStatistics.Reset();
                IsEntered = true;
                // Subscribing last, inside the lock, means the first tick already sees IsEntered
                // set and a reset counter.
                Owner.Owner.MultimediaTimer.Elapsed += OnMultimediaTimerElapsed;
            }
        }

        /// <summary>
        /// 退出手摇倍率：恢复进入前的进给倍率
        /// </summary>
        public void Leave()
        {
            lock (syncRoot)
            {
                if (!IsEntered)
                {
                    return;
                }
                Owner.Owner.MultimediaTimer.Elapsed -= OnMultimediaTimerElapsed;
                IsEntered = false;
                // 最大倍率可能在进入期间被改小
                Owner.UserFrp100 = Math.Min(savedUserFrp100, Owner.MaxUserFrp100);
            }
        }

        /// <summary>
        /// 按时间窗口内的手轮格数设定进给倍率，正反转都使程序前进
        /// </summary>
        private void OnMultimediaTimerElapsed(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                if (!IsEntered)
                {
                    return;
                }
                // Worked example: 40 counts in the window give 10 pulses, and 10 times FrpPerPulse
                // gives an override of 100. Abs discards the direction, and zero counts give 0,
                // which stops feed.
                double pulses = Math.Abs(counterStatistics.Update()) / (double)CountsPerPulse;
                int frp100 = (int)Math.Round(pulses * FrpPerPulse);
                if (frp100 > Owner.MaxUserFrp100)
                {
                    frp100 = Owner.MaxUserFrp100;
                }
                Owner.UserFrp100 = frp100;
            }
        }

        /// <summary>
        /// 释放时退出手摇倍率，不再占用定时器
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && IsEntered)
            {
                Leave();
            }
            base.Dispose(disposing);
        }
    }
}
