/*
 * Extends jog motion so that, after an emergency stop, an axis sitting on a hardware limit can be
 * jogged off it. Entering turns release mode on only when CanReleaseLimit holds, and the channel
 * is then set to Idle. Turning the mode on makes each axis's TestState save its limit settings,
 * and turning it off restores them and requests a leave. While the mode is on, RunAxis lets an
 * axis move only in the direction that leaves its saved limit; any other request stops that axis
 * and leaves. Leaving, forced leaving and an Estop that cannot be released all turn the mode off.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 超程解除点动
    /// </summary>
    public class AutoReleaseLimitJog : JogMotion, IAutoReleaseLimit
    {
        #region Declarations

        /// <summary>
        /// One entry per axis, in the same order as Owner.Axes; built in Configure and needed
        /// before IsAutoReleaseLimiting can be set.
        /// </summary>
        TestState[] testStates;

        bool isAutoReleaseLimiting;

        #endregion

        #region InitializeImplement

        public override void Initialize()
        {
            //state
            ParameterCategoryNode cs = MCRuntime.Instance.DataManager.State.Create(this.Name);
            // Publishes IsAutoReleaseLimiting as a readable and writable state value under this
            // motion's name.
            cs.CreateParamterNode<bool>("IsAutoReleaseLimiting",
                                                  () => { return this.IsAutoReleaseLimiting; },
                                                  (d) => { this.IsAutoReleaseLimiting = d; }
                                                  );

            base.Initialize();
        }

        public override void Configure()
        {
            int count = Owner.Axes.Length;
            this.testStates = new TestState[count];
            for (int i = 0; i < count; i++)
            {
                // An axis that is not an IAxisPort gets a TestState with a null Target, which
                // counts no limits and never validates.
                var axis = Owner.Axes[i] as IAxisPort;
                this.testStates[i] = new TestState(axis, i);
            }
            base.Configure();
        }

        #endregion

        #region ProcessChannelStateChanged

        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            if (ChannelStateHelper.IsEstop(e.NewState))
            {
                // The Estop is passed on only when release mode is off or cannot apply; otherwise
                // it is absorbed, so the base handler does not force a leave during a release.
                if (!IsAutoReleaseLimiting || (IsAutoReleaseLimiting && !CanReleaseLimit()))
                {
                    base.ProcessChannelStateChanged(sender, e);
                    Reduction();
                }
                    
            }
            else
            {
                base.ProcessChannelStateChanged(sender, e);
            }
        }

        #endregion

        #region IsBusy

        public override bool IsBusy
        {
            get
            {
                if (base.IsBusy)
                {
                    return true;
                }

                // Also reports busy when the channel is estopped and no release is possible.
                if (Owner.ChannelState == ChannelState.Estop && !CanReleaseLimit())
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Methods

        #region CanReleaseLimit
        /// <summary>
        /// 是否可以自动解除点动
        /// </summary>
        /// <returns>true为能，false为不能</returns>
        public bool CanReleaseLimit()
        {
            // Counts axes on a limit; fewer limited axes than alarm ports (for example 2 alarm
            // ports but 1 limited axis) means something else raised the alarm, so release is
            // refused.
            var count = GetLimitedCount();

            if (Owner.Owner.BitPortManager.AlarmPortCount > count)
            {
                return false;
            }

            if (count == 0)
            {
                return false;
            }

            // Release needs the channel to be in Estop; any other state returns false.
            return Owner.ChannelState == ChannelState.Estop;
        }

        public bool CanReleaseLimit(Direction direction, int index)
        {
            if (!CanReleaseLimit())
            {
                return false;
            }

            // Owner.Axes[index] throws for an index out of range; an axis that is not an IAxisPort
            // is refused.
            var axis = Owner.Axes[index] as IAxisPort;
            if (axis == null)
            {
                return false;
            }

            // Refuses to drive further into a limit that is active now, for example Positive while
            // the positive limit reads true.
            if (axis.PositiveLimit.Value && direction == Direction.Positive)
            {
                return false;
            }

            if (axis.NegativeLimit.Value && direction == Direction.Negative)
            {
                return false;
            }

            return true;
        }

        private int GetLimitedCount()
        {
            var count = 0;
            foreach (var ts in testStates)
            {
                // Each TestState contributes 0 or 1.
                count += ts.GetLimitedCount();
            }
            return count;
        }
        #endregion

        public override void RunAxis(Direction direction, int index)
        {
            // Ignored while not entered or while leaving.
            if (IsEntered == false || IsLeaving == true)
            {
                return;
            }

            // Undefined skips validation, so a stop request always reaches the base jog.
            if (IsAutoReleaseLimiting && direction != Direction.Undefined)
            {
                if (!Validate(direction, index))
                {
                    //如前判断，增加点动停止，而非继续运动
                    interpolators[index].Reset();
                    BeginLeave(false);
                    return;
                }
                // An allowed direction clears the Estop to Idle so the base jog's running check
                // lets the move through.
                this.Owner.SetState(ChannelState.Idle, PromptType.None);
            }
            base.RunAxis(direction, index);
        }

        private bool Validate(Direction direction, int index)
        {
            bool result = false;
            // Only the TestState whose Index matches can accept, so this is true when that axis
            // allows the direction.
            foreach (var tst in this.testStates)
            {
                if (tst.Validate(direction, index))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion

        #region IsAutoReleaseLimiting
        public bool IsAutoReleaseLimiting
        {
            get
            {
                return isAutoReleaseLimiting;
            }
            set
            {
                // Repeated assignments of the same value do nothing, so limit settings are saved
                // once and restored once.
                if (isAutoReleaseLimiting == value)
                {
                    return;
                }
                isAutoReleaseLimiting = value;
                if (value)
                {
                    // Saving runs through testStates, so setting true before Configure throws
                    // NullReferenceException.
                    foreach (var ts in testStates)
                    {
                        ts.Save();
                    }
                }
                else
                {
                    foreach (var ts in testStates)
                    {
                        ts.Rever();
                    }
                    // Turning the mode off restores the limit settings and then leaves, so a
                    // released axis cannot keep jogging under normal limits.
                    BeginLeave(false);
                }
            }
        }

        #endregion

        #region Overides
        public override void ForceLeaving()
        {
            // Base handling runs first, then the saved limit settings are restored.
            base.ForceLeaving();

            this.Reduction();
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            base.OnLeft(sender, e);

            this.Reduction();
        }
        protected override void OnEntered(object sender, EventArgs e)
        {
            // Release mode is decided before the base enter resets Counter and subscribes the
            // timer.
            InitReleaseLimit();
            base.OnEntered(sender, e);
        }
        #endregion

        #region Internal

        private void InitReleaseLimit()
        {
            if (CanReleaseLimit())
            {
                // Release mode is on for 50 ms before the channel is moved to Idle.
                IsAutoReleaseLimiting = true;
                System.Threading.Thread.Sleep(50);
                this.Owner.SetState(ChannelState.Idle, PromptType.None);//状态转换中可用性较好，在任何状态都应当处理（无论中断）
            }
        }

        private void Reduction()
        {
            // Clearing through the setter runs the restore and the leave; when the mode is already
            // off, nothing happens.
            if (IsAutoReleaseLimiting)
            {
                IsAutoReleaseLimiting = false;
            }
        }
        #endregion

        #region InternalClass
        /// <summary>
        /// Holds one axis's saved limit settings while release mode is on, and decides which jog
        /// directions move it off the limit it was on.
        /// </summary>
        internal class TestState
        {
            public int Index { get; private set; }
            public IAxisPort Target { get; private set; }

            public bool IsPositiveTest { get; set; }
            public bool TestPositiveValue { get; set; }
            public bool IsNegativeTest { get; set; }
            public bool TestNegativeValue { get; set; }
            public bool PositiveValue { get; set; }
            public bool NegativeValue { get; set; }
            public bool IsRelease { get; set; }

            public TestState(IAxisPort axisPort, int index)
            {
                this.Target = axisPort;
                this.Index = index;
            }

            public void Save()
            {
                if (Target == null)
                {
                    return;
                }

                // An axis not on a limit saves nothing and leaves IsRelease false, which also
                // makes Rever a no-op for it.
                this.IsRelease = this.GetLimitedCount() > 0;
                if (!IsRelease)
                {
                    return;
                }
                this.IsPositiveTest = Target.PositiveLimit.IsTested;
                this.TestPositiveValue = Target.PositiveLimit.TestValue;
                this.IsNegativeTest = Target.NegativeLimit.IsTested;
                this.TestNegativeValue = Target.NegativeLimit.TestValue;
                // The live limit readings are kept so Validate can tell which limit the axis was
                // stopped on.
                this.NegativeValue = Target.NegativeLimit.Value;
                this.PositiveValue = Target.PositiveLimit.Value;

                // While releasing, both limits of this axis get IsTested true and TestValue false.
                Target.NegativeLimit.IsTested = true;
                Target.PositiveLimit.IsTested = true;
                Target.NegativeLimit.TestValue = false;
                Target.PositiveLimit.TestValue = false;
            }

            public void Rever()
            {
                if (Target == null || !IsRelease)
                {
                    return;
                }
                // Restores only IsTested and TestValue; Value was never written, and IsRelease is
                // cleared so a second Rever does nothing.
                Target.PositiveLimit.TestValue = this.TestPositiveValue;
                Target.PositiveLimit.IsTested = this.IsPositiveTest;
                Target.NegativeLimit.TestValue = this.TestNegativeValue;
                Target.NegativeLimit.IsTested = this.IsNegativeTest;
                IsRelease = false;
            }

            public int GetLimitedCount()
            {
                if (Target == null)
                {
                    return 0;
                }

                var count = 0;
                // Returns 0 or 1: the negative limit is checked first, so an axis on both limits
                // counts once.
                if (Target.NegativeLimit.Value)
                {
                    count++;
                }
                else if (Target.PositiveLimit.Value)
                {
                    count++;
                }
                return count;
            }

            #region Validate

            public bool Validate(Direction direction, int index)
            {
                // A null Target or a different axis index always rejects.
                if (Target == null || this.Index != index)
                {
                    return false;
                }

                // An axis that was not on a limit may move in any direction.
                if (!this.IsRelease)
                {
                    return true;
                }
                else
                {
                    // The allowed direction is the opposite of the saved limit: an axis stopped on
                    // its positive limit passes only Negative, and Undefined fails.
                    if (direction == Direction.Positive && this.NegativeValue)
                    {
                        return true;
                    }
                    else if (direction == Direction.Negative && this.PositiveValue)
                    {
                        return true;
                    }
                }

                return false;
            }

            #endregion
        }
        #endregion
    }
}
