/*
 * Jog motion whose per-axis interpolators Configure picks from the Interp attribute: S, SnLimit
 * (with the axis's soft limits and position), or the default. Velocity and VelocityQuick are
 * range-checked against each other and against the owner's maxima, and IsTurboOn selects which of
 * the two caps jog speed. UpdateSettings writes the normalized velocity, acceleration and AccAcc
 * into the interpolators at the start of each move and whenever turbo changes, and every step
 * refreshes the velocity again. RunAxis sets an axis's direction and leaves once an axis is told
 * to stop while its output is zero. The buffer per tick scales with BufferLengthRatio instead of
 * the base factor of 2.
 */
using System;
using Bravevia.Utility;
using System.IO;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    public class JogMotion : AbstractManualMotion, IJogMotion
    {
        /// <summary>
        /// Dropped on Estop by writing the field, which skips UpdateSettings.
        /// </summary>
        private bool isTurboOn;

        private double velocity = 20;
        private double velocityQuick = 30;

        /// <summary>
        /// Stays empty unless Build reads exactly "S" or "SnLimit"; any other value keeps the
        /// default interpolator.
        /// </summary>
        protected string Interp = "";//S
        /// <summary>
        /// Factor in GetMaxMotionBufferLength; the default of 2 matches the base calculation.
        /// </summary>
        protected double BufferLengthRatio = 2;

        /// <summary>
        /// When set, VelocityQuick's upper bound becomes Owner.MaxMockRotaryAxisVelocity instead of
        /// Owner.MaxVelocity.
        /// </summary>
        protected bool IsMockRotaryAxis;

        public JogMotion()
            : this(string.Empty)
        {

        }

        public JogMotion(string name)
        {
            this.Name = name;
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            if (!base.Build(addInType, ref buildError))
            {
                return false;
            }

            var interpType = addInType.Element.GetAttribute("Interp");
            if (!string.IsNullOrEmpty(interpType))
            {
                if (interpType == "S" || interpType == "SnLimit")
                {
                    Interp = interpType;
                }
            }

            var bufLenRatio = addInType.Element.GetAttribute("BufferLengthRatio");
            if (!string.IsNullOrEmpty(bufLenRatio))
            {
                // double.Parse throws on text it cannot parse, and the result depends on the
                // current culture.
                BufferLengthRatio = double.Parse(bufLenRatio);
            }

            var isMock = addInType.Element.GetAttribute("IsMockRotaryAxis");
            if (!string.IsNullOrEmpty(isMock))
            {
                // Any nonzero integer turns the flag on; text that is not an integer throws.
                IsMockRotaryAxis = int.Parse(isMock) == 0 ? false : true;
            }

            return true;
        }

        public override void Initialize()
        {
            #region Parameter

            ParameterCategoryNode pc = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // Registers VelocityVerify, with its resource message, as a check for this parameter
            // category.
            ParameterCategoryNodeContainsVerify pc2 = MCRuntime.Instance.DataManager.Parameter.Create(this.Name, VelocityVerify, Resources.Verify_JogMotion);
            // Each node gets a getter, a setter through the range-checked property, and a third
            // accessor that writes the field with no checks.
            pc.CreateParamterNode<double>("VelocityQuick",
                                          ParameterUnit.VelocitySecond,
                                          () => { return this.VelocityQuick; },
                                          (d) => { this.VelocityQuick = d; },
                                          (d) => { this.velocityQuick = d; },
                                          () => { return new ParameterProperty() { Name = Resources.Parameter_VelocityQuick_Name, Desc = Resources.Parameter_VelocityQuick_Desc, EffectTime = ParameterEffectTime.Now, Level = default(ParameterLevel) }; },
                                          null
                                          );
            pc.CreateParamterNode<double>("Velocity",
                                          ParameterUnit.VelocitySecond,
                                          () => { return this.Velocity; },
                                          (d) => { this.Velocity = d; },
                                          (d) => { this.velocity = d; },
                                          () => { return new ParameterProperty() { Name = Resources.Parameter_Velocity_Name, Desc = Resources.Parameter_Velocity_Desc, EffectTime = ParameterEffectTime.Now, Level = default(ParameterLevel) }; },
                                          null
                                          );


            #endregion

            #region State

            ParameterCategoryNode cs = MCRuntime.Instance.DataManager.State.Create(this.Name);
            cs.CreateParamterNode<bool>("IsTurboOn",
                                          () => { return this.IsTurboOn; },
                                          (d) => { this.IsTurboOn = d; }
                                          );

            #endregion

            base.Initialize();
        }

        public double Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                // Accepts 0.001 up to VelocityQuick with a 1e-6 tolerance above it: with
                // VelocityQuick 30, a value of 30.0000005 passes and 30.01 throws.
                if (value < 0.001 || value > VelocityQuick && Math.Abs(value - VelocityQuick) > 0.000001)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, VelocityQuick);
                }
                velocity = value;
            }
        }

        public bool VelocityVerify()
        {
            // The same bounds as the setters, but it returns false instead of throwing; this lets
            // values written through the unchecked accessors be checked afterwards.
            if (Velocity < 0.001 || Velocity > VelocityQuick && Math.Abs(Velocity - VelocityQuick) > 0.000001)
            {
                return false;
            }
            if (IsMockRotaryAxis)
            {
                // Only mock rotary axes check VelocityQuick here, against velocity and the mock
                // maximum.
                if (VelocityQuick < velocity || VelocityQuick > Owner.MaxMockRotaryAxisVelocity && Math.Abs(VelocityQuick - Owner.MaxMockRotaryAxisVelocity) > 0.000001)
                {
                    return false;
                }
            }            
            return true;
        }

        public override string Description
        {
            get { return Resources.TaskState_Jog; }
        }

        public double VelocityQuick
        {
            get { return this.velocityQuick; }
            set
            {
                // VelocityQuick may not drop below the current velocity, so lowering both values
                // means setting Velocity first, and raising both means setting VelocityQuick
                // first.
                if (IsMockRotaryAxis)
                {
                    if (value < velocity || value > Owner.MaxMockRotaryAxisVelocity && Math.Abs(value - Owner.MaxMockRotaryAxisVelocity) > 0.000001)
                    {
                        throw new ParameterRangeOutOfArgumentException(value, velocity, Owner.MaxMockRotaryAxisVelocity);
                    }
                }
                else if (value < velocity || value > Owner.MaxVelocity)
                {
                    throw new ParameterRangeOutOfArgumentException(value, velocity, Owner.MaxVelocity);
                }

                this.velocityQuick = value;
            }
        }

        public override void Configure()
        {
            // The array type requires every element to be a JogMotionInterpolator; the casts in
            // the Update methods and RunAxis rely on this.
            this.interpolators = new JogMotionInterpolator[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                if (Interp == "S")
                {
                    this.interpolators[i] = new JogMotionInterpolatorS();
                }
                else if (Interp == "SnLimit")
                {
                    var interp = new JogMotionInterpolatorSnLimit();
                    // SnLimit needs a PhysicalAxis (otherwise the cast throws); the limits are
                    // copied once, while position and the check condition are read each time the
                    // events fire.
                    var axis = (PhysicalAxis)Owner.Axes[i];

                    interp.UpperLimit = axis.UpperLimit;
                    interp.LowerLimit = axis.LowerLimit;
                    interp.GetCurPostionEvent += () => { return axis.Position; };
                    interp.CanCheckLimitEvent += () => { return axis.IsRefered && axis.IsCheckedLimit; };
                    this.interpolators[i] = interp;
                }
                else
                {
                    this.interpolators[i] = new JogMotionInterpolator();
                }
            }
            base.Configure();
        }

        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {

            if (ChannelStateHelper.IsEstop(e.NewState))
            {
                isTurboOn = false;
            }

            base.ProcessChannelStateChanged(sender, e);
        }

        protected override void UpdateSettings()
        {
            // Velocity, then acceleration, then AccAcc; only S interpolators receive AccAcc.
            UpdateVelocity();
            UpdateAcceleration();
            UpdateAccAcc();
        }

        private void UpdateAcceleration()
        {
            for (int i = 0; i < this.interpolators.Length; i++)
            {
                var axis = (IKinetic)this.Owner.Axes[i];
                var interp = (JogMotionInterpolator)this.interpolators[i];
                // Delta is the axis's MaxAcceleration scaled by Device.T squared.
                interp.Delta = GetNormalAcceleration(axis.MaxAcceleration);
            }
        }

        private void UpdateAccAcc()
        {
            for (int i = 0; i < this.interpolators.Length; i++)
            {
                var axis = (IKinetic)this.Owner.Axes[i];
                // The as-cast skips interpolators that are not JogMotionInterpolatorS.
                var interp = this.interpolators[i] as JogMotionInterpolatorS;

                if (interp != null)
                {
                    interp.MaxAccAcc = GetNormalAccAcc(axis.MaxAccAcc);
                }
            }
        }

        private void UpdateVelocity()
        {
            for (int i = 0; i < this.interpolators.Length; i++)
            {
                var axis = this.Owner.Axes[i];
                var kaxis = (IKinetic)this.Owner.Axes[i];
                var interp = (JogMotionInterpolator)this.interpolators[i];

                // Max comes from the active jog speed and Startup from the axis's StartupVelocity,
                // both normalized; Startup is capped at Max, so 0.05 against a Max of 0.02 becomes
                // 0.02.
                var max = GetNormalVelocity(axis, GetMinVelocity());
                var curVel = GetNormalVelocity(axis, kaxis.StartupVelocity);

                interp.Max = max;
                interp.Startup = curVel > max ? max : curVel;
            }
        }

        protected double GetMinVelocity()
        {
            // Turbo uses VelocityQuick; otherwise Velocity, capped at VelocityQuick in case the
            // unchecked accessor left it higher.
            var value = isTurboOn ? VelocityQuick : Velocity;
            if (!isTurboOn && value > VelocityQuick)
            {
                value = VelocityQuick;//fixed bug:当关闭超快开关时进行速度设定
            }
            return value;
        }

        public bool IsTurboOn
        {
            get { return isTurboOn; }
            set
            {
                if (isTurboOn == value)
                {
                    return;
                }
                isTurboOn = value;
                // Reapplied at once, so a jog already running picks up the new speed cap.
                UpdateSettings();
            }
        }

        public virtual void RunAxis(Direction direction, int index)
        {
            //fixed bug：在indle状态（Entered）时用遥控器则产生jog运动，此请求在Entered状态下应当屏蔽
            if (IsEntered == false || IsLeaving == true || (IsInterpBusy == false && ChannelStateHelper.IsRunning(this.Owner.ChannelState)))
            {
                return;
            }

            var interp = (JogMotionInterpolator)this.interpolators[index];
            interp.Direction = direction;
            // A leave is requested only when Undefined arrives and this axis's output is exactly
            // 0; otherwise only the direction changes.
            if (interp.Direction == Direction.Undefined && interp.Current == 0)
            {
                Leave(false);
            }
        }

        protected override void OnStep(MotionType motionFlag, uint time, int maxMotionBufferLength)
        {
            // Refreshed before every batch of frames, so changes to Velocity or turbo take effect
            // during a move.
            this.UpdateVelocity();
            base.OnStep(motionFlag, time, maxMotionBufferLength);
        }

        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // Every axis is told to stop before the base leave runs.
            foreach (var interp in this.interpolators)
            {
                var jinterp = (JogMotionInterpolator)interp;
                jinterp.Direction = Direction.Undefined;
            }

            base.OnLeaving(sender, e);
        }

        protected override int GetMaxMotionBufferLength(uint interval)
        {
            double interv = interval;
            double t = Owner.Owner.Device.T * 1000.0;

            // An interval of 10 with T*1000 = 1 gives (10 + 1) * 2 = 22 frames at the default
            // ratio, or 33 at a ratio of 3.
            double midv = (interv / t + 1) * BufferLengthRatio;
            int val = (int)midv;

            return val;
        }
    }
}
