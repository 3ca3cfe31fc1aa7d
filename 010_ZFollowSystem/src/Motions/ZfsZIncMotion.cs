/*
 * Z-axis step motion built on the limit-releasing step motion. Two caller-set flags end the motion
 * when a step would go past the upper or lower Z limit. The most recently constructed instance is
 * published through the static Instance. It replaces the parent's settings update, so no
 * short-move acceleration cut applies, and it reports each change of the normalised maximum
 * velocity through MaxVelocityChangedAction. LimitStop tears the motion down directly, clearing
 * queued channel data before setting the channel idle.
 */
using System;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Motions
{
    /// <summary>
    /// Z轴步进
    /// </summary>
    public class ZfsZIncMotion : AutoReleaseLimitIncreaseMotion
    {
        /// <summary>
        /// Each constructor call overwrites this, so it holds the most recent instance.
        /// </summary>
        public static ZfsZIncMotion Instance;
        bool _isOutZUpLimit;
        bool _isOutZDownLimit;
        double _maxVelocity;
        private int indexOfAxes;
        #region Ctor
        public ZfsZIncMotion()
            :this(string.Empty)
        {
        }

        public ZfsZIncMotion(string name)
        {
            this.Name = name;
            Instance = this;
        }
        #endregion Ctor

        public bool IsOutZUpLimit
        {
            get { return _isOutZUpLimit; }
            set { _isOutZUpLimit = value; }
        }
        public bool IsOutZDownLimit
        {
            get { return _isOutZDownLimit; }
            set { _isOutZDownLimit = value; }
        }

        private double MaxVelocity
        {
            get { return _maxVelocity; }
            set
            {
                // Handlers run only on a real change, and before the field is updated, so they get
                // the new value from the event args.
                if (_maxVelocity == value)
                {
                    return;
                }
                if (MaxVelocityChangedAction != null)
                {
                    MaxVelocityChangedAction(this, new OneEventArgs<double>(value));
                }
                _maxVelocity = value;
            }
        }

        public event EventHandler<OneEventArgs<double>> MaxVelocityChangedAction;

        public override string Description
        {
            get
            {
                // Example: a Distance of 0.5 is shown as 手动*步进(0.500).
                return string.Format("手动*步进({0:F3})", Distance);
            }
        }

        public override void RunAxis(Direction direction, int index)
        {
            // A positive step with IsOutZUpLimit, or a negative one with IsOutZDownLimit, calls
            // Leave(true) first; base.RunAxis is still called afterwards.
            if ((direction == Direction.Positive && IsOutZUpLimit) 
                || (direction == Direction.Negative && IsOutZDownLimit))
            {
                // 到上限和下限点时，需要停止AF的运动
                this.Leave(true);
            }

            base.RunAxis(direction, index);
        }

        /// <summary>
        /// Does not call the parent's UpdateSettings, so the Delta/8 cut for short remaining moves
        /// is skipped.
        /// </summary>
        protected override void UpdateSettings()
        {
            UpdateVelocity();
            UpdateAcceleration();
        }

        private void UpdateVelocity()
        {
            AbstractAxis axis = Owner.Axes[indexOfAxes];
            IKinetic kinetic = (IKinetic)axis;

            IncreaseMotionInterpolator interpolator = (IncreaseMotionInterpolator)interpolators[indexOfAxes];
            
            double normalVelocity = GetNormalVelocity(axis, Velocity);
            double normalStartupVelocity = GetNormalVelocity(axis, kinetic.StartupVelocity);

            // Published before the interpolator is set; an unchanged velocity raises no event.
            MaxVelocity = normalVelocity;

            interpolator.Max = normalVelocity;

            if (normalStartupVelocity > normalVelocity)
            {
                interpolator.Startup = normalVelocity;
            }
            else
            {
                interpolator.Startup = normalStartupVelocity;
            }
        }

        protected override void OnStep(MotionType motionFlag, uint time, int maxMotionBufferLength)
        {
            base.OnStep(motionFlag, time, maxMotionBufferLength);
        }

        /// <summary>
        /// Ends the motion without the normal leave path. It marks the motion not entered, raises
        /// Left with false, restores the channel frame and clears the leaving flag, and only then
        /// flushes the buffer and sets the channel idle.
        /// </summary>
        public void LimitStop()
        {
            this.IsEntered = false;
            OnRaiseLeft(false);
            this.RestoreChannelFrame();
            this.IsLeaving = false;

            // 因为限位，如果此时还有数据提交到Channel中，则会带来控制器异常
            this.ClearChannelBuffer();
            this.Owner.SetState(ChannelState.Idle, PromptType.StopNormal, 1);
        }
    }
}
