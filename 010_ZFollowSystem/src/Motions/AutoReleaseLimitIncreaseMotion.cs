/*
 * Step motion that lets one axis move out of a limit, with help from an AutoReleaseLimit component
 * found by name at configuration. Entering calls Backup and leaving calls Restore, each followed
 * by a pause of three multimedia timer intervals. RunAxis records which axis moves and passes
 * straight to the base motion when no limit release is active. Otherwise it either arms the
 * release, or resets and leaves when the axis may not leave its limit in that direction.
 * UpdateSettings then sets the velocity and acceleration of that axis's interpolator.
 */
using System;
using System.Linq;
using System.Threading;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Motions
{
    public class AutoReleaseLimitIncreaseMotion : IncreaseMotion, IAutoReleaseLimit
    {
        private AutoReleaseLimit AutoReleaseLimit;
        private double _incAcc;
        private int indexOfAxes;

        /// <summary>
        /// While the channel is cranking, a limit that cannot yet be released keeps the motion
        /// reported as busy. With no AutoReleaseLimit, only the base state counts.
        /// </summary>
        public override bool IsBusy
        {
            get
            {
                if (base.IsBusy)
                {
                    return true;
                }

                if(AutoReleaseLimit != null)
                {
                    if (this.Owner.ChannelState == ChannelState.Cranking)
                    {
                        if (!AutoReleaseLimit.CanReleaseLimit())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public double IncAcc
        {
            get { return _incAcc; }
            set 
            {
                // The accepted range is 0 to 10000000; rejected values leave the previous
                // acceleration.
                if (!ParameterScope.CheckScope(value, 0, 10000000))
                {
                    return;
                }
                this._incAcc = value; 
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Set before the parameter node is created, so the node starts at 800.
            this.IncAcc = 800;

            ParameterCategoryNode nnt = MCRuntime.Instance.DataManager.Parameter.GetCategory(this.Name);
            ParameterCategoryNode state = MCRuntime.Instance.DataManager.State.GetCategory(this.Name);

            nnt.CreateParamterNode<double>("IncAcc",
                () =>
                {
                    return this.IncAcc;
                }
                , (d) =>
                {
                    this.IncAcc = d;
                }
                , () =>
                {
                    ParameterProperty prop = new ParameterProperty()
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Desc = "步进加速度",
                        Name = "步进加速度"
                    };
                    return prop;
                }
                );
        }

        public override void Configure()
        {
            AutoReleaseLimit = RefComponentManager.GetComponent<AutoReleaseLimit>("AutoReleaseLimit");

            base.Configure();
        }

        /// <summary>
        /// Both settings use indexOfAxes, which RunAxis sets, so they act on the last axis passed
        /// to RunAxis.
        /// </summary>
        protected override void UpdateSettings()
        {
            UpdateVelocity();
            UpdateAcceleration();

            IncreaseMotionInterpolator interpolator = (IncreaseMotionInterpolator)interpolators[indexOfAxes];

            // Short remaining moves get an eighth of the acceleration. With Max 10 and Delta 2 the
            // threshold is 100/2/8 = 6.25, so a Left of 5 cuts Delta to 0.25.
            if (Math.Abs(interpolator.Left) < (interpolator.Max * interpolator.Max) / interpolator.Delta / 8)
            {
                interpolator.Delta = interpolator.Delta / 8;
            }
        }

        protected virtual void UpdateAcceleration()
        {
            IKinetic kinetic = (IKinetic)Owner.Axes[indexOfAxes];

            IncreaseMotionInterpolator interpolator = (IncreaseMotionInterpolator)interpolators[indexOfAxes];
            interpolator.Delta = this.GetNormalAcceleration(IncAcc);
        }

        private void UpdateVelocity()
        {
            AbstractAxis axis = Owner.Axes[indexOfAxes];
            IKinetic kinetic = (IKinetic)axis;

            IncreaseMotionInterpolator interpolator = (IncreaseMotionInterpolator)interpolators[indexOfAxes];

            // Startup velocity is capped at Max: a Max of 5 with a startup of 8 gives a Startup of
            // 5.
            interpolator.Max = GetNormalVelocity(axis, this.Velocity);
            double startupVelocity = GetNormalVelocity(axis, kinetic.StartupVelocity);
            if (startupVelocity > interpolator.Max)
            {
                interpolator.Startup = interpolator.Max;
            }
            else
            {
                interpolator.Startup = startupVelocity;
            }
        }

        public override void RunAxis(Direction direction, int index)
        {
            // Ignored unless the motion has entered and is not leaving.
            if (!IsEntered || IsLeaving)
            {
                return;
            }

            // Stored before any base call so that UpdateSettings reads the same axis.
            this.indexOfAxes = index;

            if (AutoReleaseLimit != null)
            {
                // A move with no limit release active, or an Undefined direction, goes straight to the
                // base motion.
                if (!AutoReleaseLimit.IsAutoReleaseLimiting || direction == Direction.Undefined)
                {
                    base.RunAxis(direction, index);
                    return;
                }
            }
            else
            {
                base.RunAxis(direction, index);
                return;
            }

            if (AutoReleaseLimit.IsInLimitState(index))//处于限位状态
            {
                if (!AutoReleaseLimit.CanReleaseLimit(direction, index))//不可以解限位
                {
                    // An axis held at a limit that may not be released this way stops: its
                    // interpolator is reset and the motion leaves with false.
                    interpolators[index].Reset();
                    BeginLeave(false);
                    return;
                }
            }

            // SetReady arms the release before the base motion starts.
            AutoReleaseLimit.SetReady();
            base.RunAxis(direction, index);
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            if (AutoReleaseLimit != null)
            {
                AutoReleaseLimit.Backup();
                // Blocks the calling thread for three timer intervals after Backup (for example 3
                // ms with a 1 ms interval) before the base entry handling runs.
                Thread.Sleep((int)((MCAbstractComponent<MCKernel>)this.Owner).Owner.MultimediaTimer.Interval * 3);
            }

            base.OnEntered(sender, e);
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            // Restore runs after the base leave handling, mirroring the order used on entry.
            base.OnLeft(sender, e);
            if (AutoReleaseLimit != null)
            {
                AutoReleaseLimit.Restore();
                Thread.Sleep((int)((MCAbstractComponent<MCKernel>)this.Owner).Owner.MultimediaTimer.Interval * 3);
            }
        }

        public bool CanReleaseLimit()
        {
            return AutoReleaseLimit.CanReleaseLimit();
        }

        /// <summary>
        /// Returns false for any axis not in a limit state, whatever the direction.
        /// </summary>
        public bool CanReleaseLimit(Direction direction, int index)
        {
            if (AutoReleaseLimit.IsInLimitState(index))
            {
                return AutoReleaseLimit.CanReleaseLimit(direction, index);
            }
            return false;
        }
    }
}
