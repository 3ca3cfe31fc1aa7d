/*
 * Lets a handwheel move an axis out of a limit while the channel is in Estop. Configure looks up
 * the AutoReleaseLimit component, and each timer tick first decides whether to release, hold or
 * pass through to the base handwheel motion. Releasing backs up the component's state and sets the
 * channel to Idle when the handwheel delta is nonzero. GetDeltaRaw zeroes any delta in a direction
 * the component blocks. Leaving the mode or receiving an End command restores the backed-up state.
 */
using System;
using System.Threading;
using Bravevia.Utility; 

namespace Bravevia.MotionControl.Core
{
    public class AutoReleaseLimitHandWheelMotion:HandWheelMotion,IAutoReleaseLimit
    {
        /// <summary>
        /// Fetched by name in Configure and may be null; every use except the interface methods
        /// checks for null first.
        /// </summary>
        private AutoReleaseLimit AutoReleaseLimit;

        public override bool IsBusy
        { 
            get
            {
                bool busy = base.IsBusy;
                if (busy) return true;

                // In Estop with no release currently possible, the motion reports busy even when
                // the base motion is idle.
                if (this.AutoReleaseLimit != null && this.Owner.ChannelState == ChannelState.Estop && !this.AutoReleaseLimit.CanReleaseLimit())
                {
                    return true;
                }

                return false;
            }
        }

        public override void Configure()
        {
            this.AutoReleaseLimit = RefComponentManager.GetComponent<AutoReleaseLimit>("AutoReleaseLimit");
            base.Configure();
        }

        protected override void OnMmTimerElapsed(object sender, EventArgs e)
        {
            // Outside the mode or while the channel is locked, no motion runs, but the
            // interpolator is reset and the counter statistics are still updated on this tick.
            if (!this.IsEntered || this.Owner.ChannelState == ChannelState.Lock)
            {
                this.OnInterpolatorReset();
                this.CounterStatistics.Update(); 
                return;
            }
            try
            {
                // The finally block clears this flag on every path out, including the early
                // returns below.
                this.IsMmTimerElapsing = true;
                this.UpdateHandwheel();

                int axis = this.AxisIndex;
                int multi = this.MultipleIndex;
                bool isAxisValid = (axis >= 0 && axis < this.Owner.Axes.Length);
                bool isMultipleValid = multi >= 0 && multi < this.Multiple.Length;


                //解锁
                if (isMultipleValid && isAxisValid
                    && this.Owner.ChannelState == ChannelState.Estop
                    && this.AutoReleaseLimit != null
                    && this.AutoReleaseLimit.CanReleaseLimit()
                    && !this.AutoReleaseLimit.IsAutoReleaseLimiting
                    && this.CounterStatistics.IsIncrementalCount)
                {
                    // The state is backed up before the delta is read, so a zero delta can be
                    // undone without leaving Estop.
                    this.AutoReleaseLimit.Backup();

                    //先判断是否是假的超限消除，若是真的超限消除，那么等下方向互锁会限制移动

                    double delta = this.GetDeltaRaw();

                    // A zero delta means no pulses or a blocked direction, for example a delta of
                    // 0 from GetDeltaRaw; the state is restored and the tick ends with the channel
                    // still in Estop.
                    if (delta == 0)
                    {
                        this.AutoReleaseLimit.Restore();
                        this.CounterStatistics.Update();
                        return;
                    }
                    // With a nonzero delta, the channel leaves Estop so the base tick below can
                    // move the axis.
                    this.Owner.SetState(ChannelState.Idle, PromptType.None, 0);
                }
                else if (isMultipleValid)//锁定
                {
                    if (isAxisValid
                        && this.Owner.ChannelState == ChannelState.Estop
                        && this.AutoReleaseLimit != null
                        && this.AutoReleaseLimit.IsAutoReleaseLimiting
                        && this.CounterStatistics.IsIncrementalCount)
                    {
                        // Counted pulses arriving while in Estop with a release already underway
                        // restore the backup and end the tick without motion.
                        this.AutoReleaseLimit.Restore();
                        this.CounterStatistics.Update();
                        return;
                    }
                }

                base.OnMmTimerElapsed(sender, e);
            }
            finally
            {
                this.IsMmTimerElapsing = false;
            }
        }


        protected override double GetDeltaRaw()
        {
            double delta = base.GetDeltaRaw();

            // A positive delta maps to direction 1, while zero and negative deltas map to -1.
            Direction dir = (Direction)(delta > 0 ? 1 : -1);

            // For example, a delta of 2.5 gives direction 1, and it is replaced by 0 if CanRunAxis
            // refuses that direction for this axis.
            if (this.AutoReleaseLimit != null 
                && this.AutoReleaseLimit.IsAutoReleaseLimiting 
                && !this.AutoReleaseLimit.CanRunAxis(dir, this.AxisIndex))
            {
                return 0;
            }
            return delta;
        }

        protected override bool OnLeaveImplement(bool normal)
        {
            // Leaving always restores the component's state and updates the counter before the
            // base leave runs.
            if (this.AutoReleaseLimit != null)
            {
                this.AutoReleaseLimit.Restore();
            }
            this.CounterStatistics.Update();
            return base.OnLeaveImplement (normal);
        }

        public unsafe override bool Process(IntPtr commandPtr)
        {
            CommandHeader* m = (CommandHeader*)commandPtr.ToPointer();
            // Only End commands have an effect, setting Idle with a feed-stop prompt; every
            // command returns true.
            if (m->CommandType == CommandType.End)
            {
                this.Owner.SetState(ChannelState.Idle,PromptType.StopFeedStop,0);
                if (this.AutoReleaseLimit != null)
                {
                    this.AutoReleaseLimit.Restore();
                }
            }
            return true;
        }

        #region IAutoReleaseLimit Members

        /// <summary>
        /// These forward to the component fetched in Configure without the null check used
        /// elsewhere.
        /// </summary>
        public bool CanReleaseLimit()
        {
            return this.AutoReleaseLimit.CanReleaseLimit();
        }

        public bool CanReleaseLimit(Direction direction, int index)
        {
            return this.AutoReleaseLimit.CanReleaseLimit(direction, index);
        }
        #endregion
    }
}
