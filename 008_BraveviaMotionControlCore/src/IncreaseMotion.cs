/*
 * Makes one axis of the owning channel move a set distance in a given direction and stop, one step
 * at a time. Build reads two optional XML attributes, Initialize registers Velocity as a parameter
 * and Distance as dynamic data, and Configure creates one IncreaseMotionInterpolator per channel
 * axis. That array must exist before UpdateSettings or RunAxis run, because both index into it by
 * axis position. RunAxis starts a step on a single interpolator. Stop requests, and leaving the
 * motion, set IsStop on every interpolator so each one ramps down instead of finishing its
 * distance.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 增量（步进）运动：RunAxis 让通道的一个轴沿给定方向走 Distance 毫米后停下。
    /// 每个通道轴一个梯形插补器，速度取 Velocity，加速度取轴的最大加速度；一次只走一步。
    /// </summary>
    public class IncreaseMotion : AbstractManualMotion, IIncreaseMotion
    {
        /// <summary>
        /// 距离，单位毫米
        /// </summary>
        private double distance = 1;

        /// <summary>
        /// 速度，单位毫米/秒
        /// </summary>
        private double velocity = 20;

        /// <summary>
        /// Scales the motion buffer length returned by GetMaxMotionBufferLength. The default is 2
        /// unless the BufferLengthRatio attribute overrides it.
        /// </summary>
        protected double BufferLengthRatio = 2;

        /// <summary>
        /// When true, GetMaxVelocity uses the channel's MaxMockRotaryAxisVelocity instead of
        /// MaxVelocity as the velocity limit.
        /// </summary>
        protected bool IsMockRotaryAxis;

        public IncreaseMotion()
            : this(string.Empty)
        {

        }

        public IncreaseMotion(string name)
        {
            this.Name = name;
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            if (!base.Build(addInType, ref buildError))
            {
                return false;
            }

            var bufLenRatio = addInType.Element.GetAttribute("BufferLengthRatio");
            if (!string.IsNullOrEmpty(bufLenRatio))
            {
                // double.Parse throws on text that is not a number, so Build fails with an
                // exception rather than returning false.
                BufferLengthRatio = double.Parse(bufLenRatio);
            }

            var isMock = addInType.Element.GetAttribute("IsMockRotaryAxis");
            if (!string.IsNullOrEmpty(isMock))
            {
                // Any non-zero integer means true and 0 means false. Text that is not an integer
                // makes int.Parse throw.
                IsMockRotaryAxis = int.Parse(isMock) == 0 ? false : true;
            }

            return true;
        }

        public override void Initialize()
        {
            #region Parameter

            ParameterCategoryNode pc = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // Registers VelocityVerify as the check for this category, so a stored Velocity can be
            // validated against the current channel maximum.
            MCRuntime.Instance.DataManager.Parameter.Create(this.Name, VelocityVerify, Resources.Verify_IncreaseMotion);
            // The second delegate goes through the range-checked Velocity setter. The third writes
            // the velocity field directly and skips that check.
            pc.CreateParamterNode<double>("Velocity",
                                          ParameterUnit.VelocitySecond,
                                          () => { return this.Velocity; },
                                          (d) => { this.Velocity = d; },
                                          (d) => { this.velocity = d; },
                                          () => { return new ParameterProperty() { Name = Resources.Parameter_JiggleVelocity_Name, Desc = Resources.Parameter_JiggleVelocity_Desc, EffectTime = ParameterEffectTime.Now, Level = default(ParameterLevel) }; },
                                          null
                                          );

            #endregion

            #region Dynamic

            ParameterCategoryNode dc = MCRuntime.Instance.DataManager.Dynamic.Create(this.Name);
            // Distance is kept as dynamic data, not as a parameter, and has only a getter and a
            // range-checked setter.
            dc.CreateParamterNode<double>("Distance", ParameterUnit.Length,
                                          () => { return this.Distance; },
                                          (d) => { this.Distance = d; }
                                          );

            #endregion

            // Called after both categories are registered.
            base.Initialize();
        }

        public override string Description
        {
            get { return Resources.TaskState_Jog; }
        }

        /// <summary>
        /// 每步的距离，单位毫米，0 到 1e10
        /// </summary>
        public double Distance
        {
            get { return distance; }
            set
            {
                if (!(value >= 0 && value <= 10000000000.0))
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 10000000000.0);
                }
                distance = value;
            }
        }

        /// <summary>
        /// 步进速度，单位毫米/秒，0.001 到通道最大速度
        /// </summary>
        public double Velocity
        {
            get { return velocity; }
            set
            {
                var max = GetMaxVelocity();
                // The && binds tighter than ||, so values up to 1e-6 above the maximum are
                // accepted. With max 100, 100.0000005 passes and 100.01 throws.
                if (value < 0.001 || value > max && Math.Abs(value - max) > 0.000001)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
                }
                velocity = value;
            }
        }

        public bool VelocityVerify()
        {
            var max = GetMaxVelocity();
            // Applies the same rule as the Velocity setter to the stored value but returns false
            // instead of throwing.
            return !(Velocity < 0.001 || Velocity > max && Math.Abs(Velocity - max) > 0.000001);
        }

        /// <summary>
        /// 模拟旋转轴时取通道虚拟轴的最大速度
        /// </summary>
        private double GetMaxVelocity()
        {
            return IsMockRotaryAxis ? Owner.MaxMockRotaryAxisVelocity : Owner.MaxVelocity;
        }

        public override void Configure()
        {
            // Slot i drives Owner.Axes[i]. UpdateSettings and RunAxis rely on that alignment.
            this.interpolators = new IncreaseMotionInterpolator[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                this.interpolators[i] = new IncreaseMotionInterpolator();
            }
            // The base Configure runs only after the interpolator array is filled.
            base.Configure();
        }

        /// <summary>
        /// 每步开始时（Counter 为 0）读入速度、启动速度和加速度
        /// </summary>
        protected override void UpdateSettings()
        {
            for (int i = 0; i < this.interpolators.Length; i++)
            {
                var axis = this.Owner.Axes[i];
                var kaxis = (IKinetic)axis;
                var interp = (IncreaseMotionInterpolator)this.interpolators[i];

                // Velocity and the axis startup velocity are converted per axis with
                // GetNormalVelocity.
                var max = GetNormalVelocity(axis, this.Velocity);
                var startup = GetNormalVelocity(axis, kaxis.StartupVelocity);

                interp.Max = max;
                // The startup velocity is clamped to the step velocity, so the interpolator never
                // starts faster than Max.
                interp.Startup = startup > max ? max : startup;
                // The axis MaxAcceleration is converted with GetNormalAcceleration and becomes the
                // per-cycle speed change.
                interp.Delta = GetNormalAcceleration(kaxis.MaxAcceleration);
            }
        }

        /// <summary>
        /// 正向、负向：该轴走 Distance；其它方向：正在走时减速停下（放弃剩余距离），已停下时离开。
        /// 上一步未走完时不接受新的一步。
        /// </summary>
        public virtual void RunAxis(Direction direction, int index)
        {
            // Requests are ignored when the motion is not entered, is leaving, or when
            // IsInterpBusy is false while the channel state counts as running.
            if (IsEntered == false || IsLeaving == true || (IsInterpBusy == false && ChannelStateHelper.IsRunning(this.Owner.ChannelState)))
            {
                return;
            }

            if (direction != Direction.Positive && direction != Direction.Negative)
            {
                if (IsInterpBusy)
                {
                    StopInterpolators();
                }
                else
                {
                    Leave(false);
                }
                return;
            }

            // A new step is refused until every step in progress has finished.
            if (IsInterpBusy)
            {
                return;
            }

            var interp = (IncreaseMotionInterpolator)this.interpolators[index];
            // Reset clears any leftover speed and an IsStop flag left by an earlier stop, so the
            // new step can run.
            interp.Reset();
            // The sign of Left carries the direction. With Distance 5, Negative gives Left = -5.
            interp.Left = direction == Direction.Negative ? -Distance : Distance;
            // 方向最后设置，插补器此时才开始忙
            interp.Direction = direction;
        }

        private void StopInterpolators()
        {
            foreach (var interp in this.interpolators)
            {
                ((IncreaseMotionInterpolator)interp).IsStop = true;
            }
        }

        /// <summary>
        /// Stops the interpolators first, then calls the base handler.
        /// </summary>
        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // 离开时不再走完剩余距离，各轴减速停下
            StopInterpolators();

            base.OnLeaving(sender, e);
        }

        protected override int GetMaxMotionBufferLength(uint interval)
        {
            double interv = interval;
            // The device period T is multiplied by 1000 before the interval is divided by it.
            double t = Owner.Owner.Device.T * 1000.0;

            // With interval 10, T*1000 = 1 and ratio 2, this gives (10/1 + 1) * 2 = 22. The value
            // is truncated to an int.
            double midv = (interv / t + 1) * BufferLengthRatio;
            int val = (int)midv;

            return val;
        }
    }
}
