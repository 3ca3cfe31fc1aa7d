/*
 * Jog motion that works with the AutoReleaseLimit component so an axis sitting on a limit can be
 * jogged out only in an allowed direction. Configure looks the component up by name, and RunAxis
 * consults it before each jog. Entering calls its Backup, and leaving, normal or forced, calls
 * Restore. Jog speed is held to the minimum velocity, and acceleration comes from the JogAcc
 * parameter, which Initialize registers with the data manager.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Motions
{
    public class AutoReleaseLimitJog3 : JogMotion, IAutoReleaseLimit
    {
        AutoReleaseLimit AutoReleaseLimit;
        public override bool IsBusy
        {
            get
            {

                // Stays busy while the channel is running and the limit cannot be released yet,
                // even once the base jog is idle.
                if (base.IsBusy)
                {
                    return true;
                }
                if (Owner.ChannelState == ChannelState.Running && !AutoReleaseLimit.CanReleaseLimit())
                {
                    return true;
                }
                return false;
            }
        }
        double _jogAcc;
        public double JogAcc//连续加速度
        {
            get
            {
                return _jogAcc;
            }
            set
            {
                // Values outside 0 to 10,000,000 fail CheckScope and leave the previous value in
                // place.
                if (!ParameterScope.CheckScope(value, 0, 10000000, ""))
                {
                    return;
                }
                _jogAcc = value;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            // The default is set before the parameter node is created, so the node's first read
            // returns 800.
            JogAcc = 800;
            ParameterCategoryNode categoryNode = MCRuntime.Instance.DataManager.Parameter.GetCategory(Name);
            ParameterCategoryNode stateCategoryNode = MCRuntime.Instance.DataManager.State.GetCategory(Name);
            // The getter and setter go through JogAcc, so edits from the data manager get the same
            // range check.
            categoryNode.CreateParamterNode<double>("JogAcc", ParameterUnit.Accelerator, () =>
            {
                return JogAcc;
            }, value =>
            {
                JogAcc = value;
            }, () =>
            {
                return new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Now,
                    Desc = "连续加速度",
                    Name = "连续加速度"
                };
            });
        }
        public override void Configure()
        {
            // Resolved before base.Configure; IsBusy, RunAxis and the enter and leave handlers all
            // rely on this field.
            AutoReleaseLimit = this.RefComponentManager.GetComponent<AutoReleaseLimit>("AutoReleaseLimit");
            base.Configure();
        }
        protected override void UpdateSettings()
        {
            UpdateVelocity();
            UpdateAcceleration();
        }
        void UpdateAcceleration()
        {
            for (int i = 0; i < interpolators.Length; i++)
            {
                IKinetic kinetical = (IKinetic)Owner.Axes[i];
                JogMotionInterpolator jogMotionInterpolator = (JogMotionInterpolator)interpolators[i];
                // Each axis interpolator ramps by JogAcc converted through GetNormalAcceleration.
                jogMotionInterpolator.Delta = this.GetNormalAcceleration(JogAcc);
            }
        }
        void UpdateVelocity()
        {
            for (int i = 0; i < interpolators.Length; i++)
            {
                AbstractAxis abstractAxis = Owner.Axes[i];
                IKinetic kinetical = (IKinetic)Owner.Axes[i];
                JogMotionInterpolator jogMotionInterpolator = (JogMotionInterpolator)interpolators[i];
                double normalMinVelocity = this.GetNormalVelocity(abstractAxis, base.GetMinVelocity());
                double normalVelocity = this.GetNormalVelocity(abstractAxis, kinetical.StartupVelocity);
                // Max is the normalized minimum velocity, so the jog never exceeds it; Startup is
                // the smaller of the normalized startup and minimum velocities, so minimum 5 and
                // startup 8 give both 5.
                jogMotionInterpolator.Max = normalMinVelocity;
                jogMotionInterpolator.Startup = ((normalVelocity > normalMinVelocity) ? normalMinVelocity : normalVelocity);
            }
        }
        public override void RunAxis(Direction direction, int index)
        {

            // Ignored unless the motion is entered and not leaving; a repeat of the current
            // direction is a no-op.
            if (!IsEntered || IsLeaving)
                return;
            JogMotionInterpolator jogMotionInterpolator = (JogMotionInterpolator)interpolators[index];
            if (jogMotionInterpolator.Direction == direction)
            {
                return;
            }
            if (this.AutoReleaseLimit != null)
            {
                // Without an active auto-release, or for an Undefined direction, the ordinary jog
                // is used.
                if (this.AutoReleaseLimit.IsAutoReleaseLimiting == false
                    || direction == Direction.Undefined)
                {
                    base.RunAxis(direction, index);
                    return;
                }
            }
            // An axis on its limit asked to move the wrong way has its interpolator reset, and the
            // whole motion leaves instead of jogging.
            if (AutoReleaseLimit.IsInLimitState(index)
                && AutoReleaseLimit.CanReleaseLimit(direction, index) == false)//解除限位状态，处理方向反了的情况。
            {
                interpolators[index].Reset();
                BeginLeave(false, null, null);
                return;
            }
            // Otherwise AutoReleaseLimit is readied before the jog starts.
            AutoReleaseLimit.SetReady();
            base.RunAxis(direction, index);

        }

        public bool CanReleaseLimit()
        {
            return AutoReleaseLimit.CanReleaseLimit();
        }

        /// <summary>
        /// True only when the axis is currently in its limit state and the direction is allowed.
        /// </summary>
        public bool CanReleaseLimit(Direction direction, int index)
        {
            return AutoReleaseLimit.IsInLimitState(index) && AutoReleaseLimit.CanReleaseLimit(direction, index);
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            AutoReleaseLimit.Backup();
            base.OnEntered(sender, e);
        }

        /// <summary>
        /// Restore runs after the base handler, the reverse of OnEntered where Backup runs first.
        /// </summary>
        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            base.OnLeft(sender, e);
            AutoReleaseLimit.Restore();
        }

        public override void ForceLeaving()
        {
            // A forced leave also undoes the Backup made in OnEntered.
            base.ForceLeaving();
            AutoReleaseLimit.Restore();
        }
    }
}
