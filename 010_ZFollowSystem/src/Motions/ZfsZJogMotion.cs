/*
 * Drives manual jogging of the Z axis through ZfsZJogInterpolator instances built in Configure,
 * one per axis, of which only index 0 is used. RunAxis is the entry point. It handles following
 * that is in progress, checks and backs up limit state, copies the axis limits into the
 * interpolator, and passes on to RunAxisOrigin. RunAxisOrigin sets the direction, or begins
 * leaving when the key is released. Speed, startup speed and acceleration are recomputed from the
 * parameters on every OnStep. Entering and leaving notify the PG-ratio check, and leaving restores
 * the limit-release backup.
 */
using System;
using Bravevia.MotionControl.Core;
using ZFollowSystem.DeviceConnect;
using System.Threading;
using Bravevia.Utility;
using ZFollowSystem.Actions;
using ZFollowSystem.Actions.CheckFrequencyDividingRatio;
using ZFollowSystem.Actions.ZAxeActions.CollideLimit;
using ZFollowSystem.Override.ZfsLog;
using ZFollowSystem.Properties;

namespace ZFollowSystem.Motions
{
    /// <summary>
    /// Z轴手动点动
    /// </summary>
    public class ZfsZJogMotion : AbstractManualMotion, IReleaseLimitJogMotion
    {
        /// <summary>
        /// Upper bound for VelocityQuick.
        /// </summary>
        private const double MaxVelc = 150;
        private ZFollowComponent _zfComponent;
        private ManualCollideLimit _collideLimit;
        private DeviceControl _deviceControl;
        private ZfsZJogInterpolator _zInterp;
        private AutoReleaseLimit _autoReleaseLimit;
        private AbstractAxis _zAxis;
        private AutoCheckPgRatio _autoCheckPgRatio;

		#region Parameter

        private double _velocity = 30;

        /// <summary>
        /// 正常移动速度
        /// </summary>
        /// <value>The velocity.</value>
        [Parameter(Name = "ParaSpaceJogMotionVelocity",
                    EffectTime = ParameterEffectTime.Now,
                    Desc = "ParaSpaceJogMotionVelocityDesc",
                    Level = ParameterLevel.Manager)]
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                // Velocity must lie in [0.001, VelocityQuick] and VelocityQuick in [Velocity,
                // 150], so raising both means setting VelocityQuick first. With 30 and 50, setting
                // Velocity to 60 throws, but 80 then 60 succeeds.
                if (value < 0.001 || value > VelocityQuick)
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, VelocityQuick);
                _velocity = value;
            }
        }

        private double _velocityQuick = 50;

        /// <summary>
        /// 空间快速移动
        /// </summary>
        /// <value>The velocity quick.</value>
        [Parameter(Name = "ParaSpaceJogMotionVelocityQuick",
                    EffectTime = ParameterEffectTime.Now,
                    Desc = "ParaSpaceJogMotionVelocityQuickDesc",
                    Level = ParameterLevel.Manager)]
        public double VelocityQuick
        {
            get { return _velocityQuick; }
            set
            {
                // Checked against the backing field _velocity, so going below the current normal
                // speed throws.
                if (value < _velocity || value > MaxVelc)
                    throw new ParameterRangeOutOfArgumentException(value, _velocity, MaxVelc);
                _velocityQuick = value;
            }
        }

        private bool _isTurboOn;

        /// <summary>
        /// 是否开启快速移动
        /// </summary>
        /// <value><c>true</c> if this instance is turbo on; otherwise, <c>false</c>.</value>
        [Parameter(Name = "ParaSpaceJogMotionIsTurboOn",
                    EffectTime = ParameterEffectTime.Now,
                    Desc = "ParaSpaceJogMotionIsTurboOnDesc",
                    Level = ParameterLevel.Manager)]
        public bool IsTurboOn
        {
            get { return _isTurboOn; }
            set
            {
                // Repeat assignments are ignored, and a real change recomputes the interpolator
                // settings at once.
                if (_isTurboOn == value) return;
                _isTurboOn = value;

                UpdateSettings();
            }
        }

        private double _jogAcc;

        /// <summary>
        /// 空间的连续加速度
        /// </summary>
        /// <value>The jog acc.</value>
        [Parameter(Name = "ParaJogAcc",
                    EffectTime = ParameterEffectTime.Now,
                    Desc = "ParaJogAccDesc",
                    Level = ParameterLevel.Manager)]
        public double JogAcc
        {
            get { return _jogAcc; }
            set
            {
                if (value < 0.001 || value > 30000)
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, 30000);
                _jogAcc = value;
            }
        }
        #endregion

        /// <summary>
        /// 更新设置
        /// </summary>
        protected override void UpdateSettings()
        {
            // Picks the quick or normal speed, converts it with GetNormalVelocity, and caps the
            // startup speed at that maximum. A maximum of 20 and a startup of 25 give Startup 20.
            var speed = _isTurboOn ? VelocityQuick : Velocity;
            speed = GetNormalVelocity(_zAxis, speed);

            _zInterp.Max = speed;
            var start = GetNormalVelocity(_zAxis, ((IKinetic)_zAxis).StartupVelocity);
            _zInterp.Startup = start > speed ? speed : start;
            _zInterp.Delta = GetNormalAcceleration(JogAcc);
        }

        public override string Description
        {
            get { return Resources.Parameter_ManualJog_Desc; }
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        public override void Initialize()
        {
            // Set before the nodes are created, so the JogAcc node starts from 800.
            JogAcc = 800;

            // Registers a cross-check for this name: Velocity at least 0.001 and not above
            // VelocityQuick, and VelocityQuick not above Owner.MaxVelocity.
            MCRuntime.Instance.DataManager.Parameter.Create(Name,
                () => Velocity >= 0.001 && Velocity <= VelocityQuick && VelocityQuick <= Owner.MaxVelocity,
                                                "速度不能大于最大速度");

            var main = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            var state = MCRuntime.Instance.DataManager.State.Create(Name);

            // Next to the checked setter, a second lambda assigns _velocityQuick directly, without
            // the range check.
            main.CreateParamterNode("VelocityQuick",
                ParameterUnit.VelocityMinute,
                                    () => VelocityQuick,
                                    d => VelocityQuick = d,
                                    d => _velocityQuick = d,
                                    () => new ParameterProperty
                                             {
                                                 Name = Resources.Parameter_VelocityQuick_Name,
                                                 Desc = Resources.Parameter_VelocityQuick_Desc,
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Level = ParameterLevel.Manager
                                             });

            main.CreateParamterNode("Velocity",
                ParameterUnit.VelocityMinute,
                                    () => Velocity,
                                    d => Velocity = d,
                                    d => _velocity = d,
                () => new ParameterProperty
                                             {
                                                 Name = Resources.Parameter_Velocity_Name,
                                                 Desc = Resources.Parameter_Velocity_Desc,
                                                 EffectTime = ParameterEffectTime.Load,
                                                 Level = ParameterLevel.Manager
                                             });

            main.CreateParamterNode("JogAcc",
                                    ParameterUnit.Accelerator,
                                    () => JogAcc,
                                    d => JogAcc = d,
                                    () => new ParameterProperty
                                    {
                                        EffectTime = ParameterEffectTime.Load,
                                        Desc = "连续加速度",
                                        Name = "连续加速度"
                                    });
            // IsTurboOn lives in the state tree, so switching it goes through the setter and
            // UpdateSettings.
            state.CreateParamterNode("IsTurboOn",
                                    () => IsTurboOn,
                                    d => IsTurboOn = d);

            base.Initialize();
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void Configure()
        {
            // One interpolator per owner axis. Only index 0 is kept as _zInterp, and Owner.Axes[0]
            // is taken as the Z axis.
            interpolators = new ZfsZJogInterpolator[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; ++i)
                interpolators[i] = new ZfsZJogInterpolator();

            _zfComponent = RefComponentManager.GetComponent<ZFollowComponent>("ZfsComponent");

            _collideLimit = _zfComponent.GetSubComponent<ManualCollideLimit>();
            _autoCheckPgRatio = _zfComponent.GetSubComponent<AutoCheckPgRatio>();
            _deviceControl = _zfComponent.GetSubComponent<DeviceControl>();
            _autoReleaseLimit = RefComponentManager.GetComponent<AutoReleaseLimit>("AutoReleaseLimit");
            _zAxis = Owner.Axes[0];

            _zInterp = (ZfsZJogInterpolator)interpolators[0];

            // The delegate defers to _collideLimit.FollowHeightJudge each time the interpolator
            // invokes it, so the current limit state is used.
            _zInterp.NegetiveCptValueJudge = () => _collideLimit.FollowHeightJudge(_zInterp);
            base.Configure();
        }

        public override void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // Emergency stop drops turbo, and the setter then recomputes the speeds.
            if (ChannelStateHelper.IsEstop(e.NewState))
            {
                //急停时退出加急模式
                IsTurboOn = false;
            }

            base.ProcessChannelStateChanged(sender, e);
        }

        /// <summary>
        /// 按方向启动Z轴运动
        /// </summary>
        /// <param name="direction">Direction</param>
        private void RunAxisOrigin(Direction direction)
        {
            // && binds tighter than ||. The call is ignored when not entered or while leaving. It
            // is also ignored when the channel runs but this interpolator is idle, in emergency
            // stop unless an automatic limit release is active, or while following runs.
            if (!IsEntered
                || IsLeaving
                || !IsInterpBusy && ChannelStateHelper.IsRunning(Owner.ChannelState)
                || ChannelStateHelper.IsEstop(Owner.ChannelState) && !_autoReleaseLimit.IsAutoReleaseLimiting
                || _deviceControl.IsFollowingStarted)
                return;

            _zInterp.Direction = direction;
            // Cleared before the release check below, so only a key release marks a normal exit.
            _autoCheckPgRatio.IsZJogNormalLeaving = false;

          

            // An Undefined direction means the jog key was released. The motion begins to leave and
            // marks the exit as normal for the PG-ratio check.
            if (_zInterp.Direction == Direction.Undefined)
            {
                BeginLeave(false);
                _autoCheckPgRatio.IsZJogNormalLeaving = true;
            }

                // Runs for every direction, release included, handing the interpolator to the
                // collide limit.
                _collideLimit.Entered(_zInterp);            
        }

        protected override bool OnEnterImplement()
        {
            bool isSuccess = base.OnEnterImplement();

            // Called whatever base returned.
            _autoCheckPgRatio.Entered();

            return isSuccess;
        }

		/// <summary>
		/// Runs the axis.
		/// </summary>
		/// <param name="direction">The direction.</param>
		/// <param name="index">The index.</param>
		public void RunAxis(Direction direction, int index)
        {
            // Ignores calls before entry, while leaving, for the direction already running, and
            // for any axis index but 0.
            if (!IsEntered
                || IsLeaving
                || _zInterp.Direction == direction
                || index != 0)
                return;

            // Following is handled only when this motion's owner is the ZFollowComponent's
            // Channel1.
            if (_zfComponent.Channel1 == Owner)
            {
                // A negative jog while following runs is refused with a warning, and the motion
                // begins leaving.
                if (_deviceControl.IsFollowingStarted
                    && direction == Direction.Negative)
                {
                    ZfsLog.ShowEvent("o.zfs", LogLevel.Warning, Resources.Log_Warning_FollowIsRunning);
                    BeginLeave(false);
                    return;
                }
                if (_deviceControl.IsFollowingStarted
                   && direction == Direction.Positive)
                {
                    // A positive jog switches following off and waits 50 ms. If IsFollowingStarted
                    // is still true afterwards, RunAxisOrigin ignores the request.
                    _deviceControl.OpenOrCloseFollowing = false;
                    Thread.Sleep(50);
                }
            }

            // First backs up the limit state when the axis sits on a limit that this direction may
            // release.
            Backup(direction, index);

            // On a limit this direction cannot release, the interpolator is reset and the motion
            // leaves without moving.
            if (_autoReleaseLimit.IsInLimitState(index)
            && !_autoReleaseLimit.CanReleaseLimit(direction, index)
                )
            {
                _zInterp.Reset();
                BeginLeave(false);
                return;
            }

            var zAxis = _zfComponent.AxisFeedbackZ.Axis as PhysicalAxis;
            // The interpolator gets the physical axis's current upper and lower limits before each
            // start.
            _zInterp.ZUpLimitPos = zAxis.UpperLimit;
            _zInterp.ZLwLimitPos = zAxis.LowerLimit;

		    RunAxisOrigin(direction);
		}

        protected override void OnStep(MotionType motionFlag, uint time, int maxMotionBufferLength)
        {
            // Recomputed on every step so parameter changes apply while jogging.
            UpdateSettings();

            base.OnStep(motionFlag, time, maxMotionBufferLength);
        }

        protected override void OnLeaving(object sender, MotionLeaveEventAgrs e)
        {
            // Clears the direction before base leaving, so a later RunAxis with the same direction
            // is not filtered out as a repeat.
            _zInterp.Direction = Direction.Undefined;

            base.OnLeaving(sender, e);
        }

        #region ReleaseLimit

        public bool IsInLimitState(int indexOfAxes)
        {
            // Returns false while _autoReleaseLimit is null, as before Configure.
            if (_autoReleaseLimit == null)
                return false;

            return _autoReleaseLimit.IsInLimitState(indexOfAxes);
        }

        public bool CanReleaseLimit(Direction direction, int index)
        {
            if (_autoReleaseLimit == null) return false;

            return _autoReleaseLimit.CanReleaseLimit(direction, index);
        }

        public bool CanReleaseLimit()
        {
            return _autoReleaseLimit.CanReleaseLimit();
        }

        private void Backup(Direction direction, int index)
        {
            if (IsInLimitState(index) && CanReleaseLimit(direction, index))
                _autoReleaseLimit.Backup();
        }

        private void Restore()
        {
            if (_autoReleaseLimit == null) return;

            _autoReleaseLimit.Restore();
        }
        #endregion

        protected override void OnEntering(object sender, EventArgs e)
        {
            // Entering and entered events reach base only while entered and not leaving.
            if (!IsEntered || IsLeaving)
                return;                   

            base.OnEntering(sender, e);
        }

        protected override void OnEntered(object sender, EventArgs e)
        {
            if (!IsEntered || IsLeaving)
                return;

            base.OnEntered(sender, e);
        }

        protected override void OnLeft(object sender, MotionLeaveEventAgrs e)
        {
            // Base runs first, then the PG-ratio check is told the jog left, and the limit backup
            // is restored.
            base.OnLeft(sender, e);
            _autoCheckPgRatio.Left();
            Restore();
        }

        public override void ForceLeaving()
        {
            base.ForceLeaving();
            // A forced exit restores the limit backup too, as OnLeft does.
            Restore();
        }
    }
}
