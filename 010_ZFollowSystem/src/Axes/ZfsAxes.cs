/*
 * Reports the X, Y and Z positions, work coordinates, Z speed and reference flags of the owner's
 * feedback axes, and keeps the Z axis's commanded position matched to encoder feedback. Configure
 * looks up DeviceControl and starts a timer. Every 30 ms after a 100 ms delay, that timer calls
 * UpdateFeedbackZ and then UpdateZVelocity on a thread-pool thread. InitializeParameter exposes
 * the settings and readings as parameter and state nodes. The work coordinate components are
 * fetched from channels 0 and 1 on first read and then cached.
 */
using System;
using ZFollowSystem.DeviceConnect;
using Bravevia.MotionControl.Core;
using System.Threading;
using Bravevia.Utility;
using System.Diagnostics;
using ZFollowSystem.Override.ZfsLog;
 
namespace ZFollowSystem.Axes
{
    /// <summary>
    /// 三个轴
    /// </summary>
    public class ZfsAxes : SubComponent
    {

        /// <summary>
        /// Set in Configure before the timer starts, because UpdateZVelocity reads it on every
        /// tick.
        /// </summary>
        private DeviceControl _deviceControl;

        private double _currentX;
        private double _currentY;
        private double _currentZ;
		/// <summary>
		/// Defaults to true and is set true again in Configure. Its setter triggers a feedback
		/// sync.
		/// </summary>
		protected bool _isSynZCoor = true;

        /// <summary>
        /// 反馈到坐标系的第三个坐标系
        /// </summary>
        /// <value><c>true</c> if is feed back; otherwise, <c>false</c>.</value>
        public bool IsFeedBack { get; set; }

        /// <summary>
        /// Lazily filled by the Workcoor getters. Channel 0's component serves X and Y, and channel
        /// 1's serves Z.
        /// </summary>
        private GWorkcoor _gWorkcoor0;
        private GWorkcoor _gWorkcoor1;
        /// <summary>
        /// Gets the current X.
        /// </summary>
        /// <value>The current X.</value>
        public double CurrentX
        {
            get
            {
                return Owner.AxisFeedbackX.Axis.Position;
            }
        }


        /// <summary>
        /// Gets the current Y.
        /// </summary>
        /// <value>The current Y.</value>
        public double CurrentY
        {
            get
            {
                return Owner.AxisFeedbackY.Axis.Position;
            }
        }


        /// <summary>
        /// Gets the current Z.
        /// </summary>
        /// <value>The current Z.</value>
        public double CurrentZ
        {
            get
            {
                // After disposal Z reads 0 instead of touching the axis objects.
                if (IsDisposed)
                    return 0;

                //当为true时，用的是软件模拟第二轴，用Position假反馈
                if (AppMode.IsSimulatedDriver)
                    _currentZ = Owner.AxisFeedbackZ.Axis.Position;
                else
                {
                    //没有软件模拟，用的是编码器反馈，用Position反馈
                    if (Math.Abs(Owner.AxisFeedbackZ.FrequencyDividingRatio - 0) > 0.00000001)
                    {
                        // A ratio that differs from zero by more than 1e-8 counts as encoder
                        // feedback, so the feedback object's own Position is used. The default of
                        // -1 set in InitializeParameter selects this path.
                        _currentZ = Owner.AxisFeedbackZ.Position;
                    }
                    else//没有软件模拟，没有用编码器反馈，用的是脉冲反馈
                    {
                        _currentZ = Owner.AxisFeedbackZ.Axis.Position;
                    }
                }

                return _currentZ;
            }
        }

        /// <summary>
        /// WorkcoorX
        /// </summary>
        public double WorkcoorX
        {
            get
            {
                // Cast and cached on first use, so later reads reuse the same GWorkcoor.
                if (_gWorkcoor0 == null)
                    _gWorkcoor0 = (GWorkcoor)this.Owner.Owner.Channels[0].GetComponent("GWorkcoor0");

                return _gWorkcoor0.GetWorkcoor(0);
            }

        }

        /// <summary>
        /// WorkcoorY
        /// </summary>
        public double WorkcoorY
        {
            get
            {
                if (_gWorkcoor0 == null)
                    _gWorkcoor0 = (GWorkcoor)this.Owner.Owner.Channels[0].GetComponent("GWorkcoor0");

                return _gWorkcoor0.GetWorkcoor(1);
            }

        }


        /// <summary>
        /// WorkcoorZ
        /// </summary>
        public double WorkcoorZ
        {
            get
            {
                if (_gWorkcoor1 == null)
                    _gWorkcoor1 = (GWorkcoor)this.Owner.Owner.Channels[1].GetComponent("GWorkcoor1");

                // Z is index 0 of channel 1's work coordinate, not index 2 of channel 0.
                return _gWorkcoor1.GetWorkcoor(0);
            }

        }

        /// <summary>
        /// 返回Z轴是否回参
        /// </summary>
        public bool IsZRefered
        {
            get { return ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).IsRefered; }
        }

        /// <summary>
        /// 启动编码器反馈
        /// </summary>
        private void UpdateFeedbackZ()
        {
            // Copies feedback onto the commanded axis position only when all of these hold:
            // configured, not simulated, ratio nonzero, IsSynZCoor on and channel 1 idle.
            if (!IsConfigured) return;

            bool isFeedBack = Math.Abs(this.Owner.AxisFeedbackZ.FrequencyDividingRatio - 0) > 0.0000001 ? true : false;


            //当为true时，用的是软件模拟第二轴，用Position假反馈
            if (AppMode.IsSimulatedDriver || !isFeedBack)
            {
                return;
            }
            if (!IsSynZCoor) return;

            if (ChannelStateHelper.IsIdle(Owner.Channel1.ChannelState))
            {
                // Skips when the two positions already agree within 1e-8, so UpateAxis runs only
                // on a real difference.
                if (Math.Abs(Owner.AxisFeedbackZ.Axis.Position - Owner.AxisFeedbackZ.Position) < 0.00000001) return;

                // On this path CurrentZ returns the feedback Position, so the axis takes the
                // encoder reading. An axis at 10.000 with feedback at 10.004 ends at 10.004.
                this.Owner.AxisFeedbackZ.Axis.Position = CurrentZ;
                ((PhysicalAxis)(Owner.AxisFeedbackZ.Axis)).UpateAxis();
            }
        }

        /// <summary>
        /// 坐标系是否与坐标计坐标系同在
        /// </summary>
        [Parameter(Name = "IsSynZCoor", Desc = "坐标系是否与坐标计坐标系同在", EffectTime = ParameterEffectTime.Now)]
        public bool IsSynZCoor
        {
            get { return this._isSynZCoor; }
            set
            {
                // After disposal the setter ignores the value and runs no sync.
                if (IsDisposed) return;
                _isSynZCoor = value;
                UpdateFeedbackZ();
            }
        }

        /// <summary>
        /// 设置Z轴坐标, 只用在软件模拟时
        /// </summary>
        /// <param name="z">Z轴坐标</param>
        public void SetZCoorWhenSimuDriver(double z)
        {
            if (IsDisposed)
                return;

            // Outside the simulated driver the call does nothing, since Z then comes from the
            // feedback path.
            if (AppMode.IsSimulatedDriver)
                this.Owner.AxisFeedbackZ.Axis.Position = z;
        }

        /// <summary>
        /// Z轴的当前速度
        /// </summary>
        public double ZVelocity { get; set; }

        /// <summary>
        /// Timing state for UpdateZVelocity. A NaN in _lastZPosition marks that no baseline sample
        /// is held.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private double _lastZPosition = double.NaN;
        private long _lastTime = 0;

        private void UpdateZVelocity()
        {
            // While following runs, speed is the change in CurrentZ between timer ticks. Otherwise
            // it comes from the axis velocity.
            if (_deviceControl.IsFollowingStarted)
            {
                // The first tick after following starts only records a baseline and leaves
                // ZVelocity as it was.
                if (double.IsNaN(_lastZPosition))
                {
                    _stopwatch.Start();
                    _lastTime = 0;
                    _lastZPosition = CurrentZ;
                    return;
                }
                var currentTime = _stopwatch.ElapsedMilliseconds;
                var currentZPosition = CurrentZ;

                // Distance per millisecond times 60,000 is distance per minute. A change of 0.5
                // over 30 ms gives 1000.
                ZVelocity = Math.Abs(currentZPosition - _lastZPosition) / (currentTime - _lastTime) * 60 * 1000;

                _lastTime = currentTime;
                _lastZPosition = currentZPosition;
            }
            else
            {
                // Leaving following drops the baseline, so the next run records a new one before
                // computing speed.
                if (!double.IsNaN(_lastZPosition))
                {
                    _stopwatch.Stop();
                    _lastZPosition = double.NaN;
                }

                // Scaled by 60 and made non-negative, like the tick-based figure.
                ZVelocity = Math.Abs(Owner.AxisFeedbackZ.Axis.Velocity * 60);
            }
        }

        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        /// <param name="nnt">The nnt.</param>
        /// <param name="state">The state.</param>
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // These defaults are set before the nodes are registered: feedback on and a ratio of
            // -1. The Z code treats -1 as nonzero and thus as encoder feedback.
            IsFeedBack = true;
            Owner.AxisFeedbackZ.FrequencyDividingRatio = -1;

            nnt.CreateParamterNode("IsFeedBack",
                                   () => IsFeedBack,
                                   d => IsFeedBack = d, () =>
                                                                new ParameterProperty
                                                                    {
                                                                        Name = "是否使用编码器反馈",
                                                                        EffectTime = ParameterEffectTime.Load,
                                                                        Desc = "使用编码器反馈能提高机床走的精度。选择是后，一定要设置PG分率比。这个功能只能在有编码器的机器上使用。",
                                                                        Level = ParameterLevel.Manager
                                                                    });

            nnt.CreateParamterNode("IsSynZCoor",
                                 () => IsSynZCoor,
                                 d => IsSynZCoor = d);

            // State nodes with only a getter, so each read evaluates the live property.
            state.CreateParamterNode("CurrentX",
                                     () => CurrentX);

            state.CreateParamterNode("CurrentY",
                                     () => CurrentY);

            state.CreateParamterNode("CurrentZ",
                                     () => CurrentZ);

            state.CreateParamterNode("WorkcoorX",
                                     () => WorkcoorX);

            state.CreateParamterNode("WorkcoorY",
                                     () => WorkcoorY);

            state.CreateParamterNode("WorkcoorZ",
                                     () => WorkcoorZ);

            state.CreateParamterNode("ZVelocity",
                                     () => ZVelocity);

            // The reference flags cast the feedback axis to PhysicalAxis and are writable through
            // the state tree.
            state.CreateParamterNode("IsXRefered",
                                            () => ((PhysicalAxis)Owner.AxisFeedbackX.Axis).IsRefered,
                                            d => ((PhysicalAxis)Owner.AxisFeedbackX.Axis).IsRefered = d);

            state.CreateParamterNode("IsYRefered",
                                            () => ((PhysicalAxis)Owner.AxisFeedbackY.Axis).IsRefered,
                                            d => ((PhysicalAxis)Owner.AxisFeedbackY.Axis).IsRefered = d);

            state.CreateParamterNode("IsZRefered",
                                            () => ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).IsRefered,
                                            d => ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).IsRefered = d);
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        public override void Configure()
        {
            IsSynZCoor = true;
            // Must be assigned before the timer below, whose ticks call UpdateZVelocity and read
            // it.
            _deviceControl = Owner.GetSubComponent<DeviceControl>();

            // System.Threading.Timer runs the callback on a thread-pool thread, first after 100 ms
            // and then every 30 ms. The sync runs before the speed update on each tick.
            _timer = new Timer(o =>
                               {
                                   UpdateFeedbackZ();
                                   UpdateZVelocity();
                               }, null, 100, 30);


            base.Configure();
        }

        private Timer _timer;

        public override void DisposeUnmanagerResource()
        {
            if (IsDisposed) return;

            // Stops the periodic callbacks before base disposal.
            if (_timer != null)
                _timer.Dispose();

            base.DisposeUnmanagerResource();
        }
    }
}
