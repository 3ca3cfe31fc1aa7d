/*
 * Moves one axis of the owning channel by a short fixed distance for each jog request, and feeds
 * per-cycle axis increments into the jiggle share-down FIFO. RunAxis arms the chosen axis's
 * interpolator. After that, each multimedia-timer tick calls OnStep while any interpolator is
 * busy. OnStep loads speed and acceleration on its first step (Counter 0), then writes one motion
 * command per loop, holding the next increment of every axis, until the FIFO is full or motion
 * ends. Counter and indexOfAxes are shared by RunAxis, OnStep and the channel state handler, which
 * resets everything on an emergency stop, a limit lock or a change from Running to Idle. Configure
 * must run before any jog, because it creates the interpolators and subscribes the handlers.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class JiggleMotion : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// One interpolator per channel axis, in the same order as Owner.Axes. It stays null until
        /// Configure runs, so IsBusy and RunAxis throw if called before that.
        /// </summary>
        protected IncreaseMotionInterpolator[] interpolators;

        /// <summary>
        /// Axis chosen by the last accepted RunAxis. UpdateSettings reads it to decide which
        /// interpolator gets speed and acceleration.
        /// </summary>
        private int indexOfAxes;

        /// <summary>
        /// Number of motion commands sent for the current jog. Zero tells the next OnStep to load
        /// settings first. It goes back to zero when motion ends or when the state handler resets.
        /// </summary>
        protected uint Counter;

        public JiggleMotion():this(string.Empty)
        {
            
        }

        public JiggleMotion(string name)
        {
            Name = name;
        }

        /// <summary>
        ///  距离，单位毫米，默认0.001毫米
        /// </summary>
        private double distance = 0.001;

        public virtual double Distance
        {
            get
            {
                return distance;
            }
            set
            {
                // Both bounds are inclusive. A value outside 0 to 10000 throws and leaves the old
                // distance in place.
                if (value < 0 || value > 10000)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 10000);
                }
                distance = value;
            }
        }

        private double velocity = 20;

        /// <summary>
        /// 速度，单位毫米/分钟
        /// </summary>
        public virtual double Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                // The upper bound is the channel's MaxVelocity, read at set time. The lower bound
                // of 0.001 excludes zero.
                var maxVelocity =Owner.MaxVelocity;
                if (value < 0.001 || value > maxVelocity)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0.001, maxVelocity);
                }
                velocity = value;
            }
        }

        public bool IsBusy
        {
            get
            {
                return IsInterpBusy;
            }
        }

        /// <summary>
        /// True while at least one axis interpolator is busy. An empty axis array gives false.
        /// </summary>
        protected bool IsInterpBusy
        {
            get
            {
                foreach (var interpolator in interpolators)
                {
                    if (interpolator.IsBusy)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override void Initialize()
        {
            var parameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            MCRuntime.Instance.DataManager.Parameter.Create(
                    Name,
                    () => { return Velocity >= 0.001 && Velocity <= Owner.MaxVelocity; },
                    Properties.Resources.Verify_IncreaseMotion);
            // Registers Velocity with a validation rule under the same name. The third lambda
            // writes the field directly and skips the setter's range check.
            parameter.CreateParamterNode("Velocity", ParameterUnit.VelocityMinute,
                () => { return this.Velocity; },
                pmValue => { this.Velocity = pmValue; },
                pmValue => { this.velocity =pmValue; },
                    () =>
                    {
                        return new ParameterProperty
                        {
                            Name = Properties.Resources.Parameter_JiggleVelocity_Name,
                            Desc = Properties.Resources.Parameter_JiggleVelocity_Desc,
                            EffectTime = ParameterEffectTime.Restart,
                            Level=ParameterLevel.Manager
                        };
                    });
            // Distance goes under dynamic data rather than parameters, with a single setter that
            // keeps the range check.
            var dynamic = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            dynamic.CreateParamterNode("Distance", ParameterUnit.Length,
                () => { return this.Distance; },
                pmValue => { this.Distance = pmValue; });
            base.Initialize();
        }

        public override void Configure()
        {
            // Sized from the channel's axes at configure time, so later changes to the axis list
            // are not picked up.
            interpolators = new IncreaseMotionInterpolator[Owner.Axes.Length];
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                interpolators[i] = new IncreaseMotionInterpolator();
            }
            Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(ProcessChannelStateChanged);
            Owner.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMultimediaTimerElapsed);
            IsConfigured = true;
        }
        /// <summary>
        /// 通道状态改变处理函数。
        /// 当急停，锁状态为越限锁，及从Running=>Idle时执行,该函数用于重置插补器，清空缓存。
        /// </summary>
        /// <param name="sender">当前的MC通道</param>
        /// <param name="e"></param>
        private void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // When no jog is moving there is nothing to reset, so state changes while idle are
            // ignored.
            if (!IsInterpBusy)
            {
                return;
            }
            // Resets on emergency stop, on an out-of-limit lock, or when the channel leaves
            // Running for Idle, and then drops the queued jog steps; the next jog reads its
            // settings again.
            if (e.NewState == ChannelState.Estop
                   || (e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit)
                   || (e.OldState == ChannelState.Running && e.NewState == ChannelState.Idle))
            {
                this.OnInterpolatorReset();
                Owner.ClearBuffer(this.GetDownFifo());
                Counter = 0;
            }
        }

        public virtual void RunAxis(Direction direction, int index)
        {
            // A jog is accepted only while the channel is in a running state and no earlier jog is
            // still moving; a stop brakes the jog that moves.
            if (!ChannelStateHelper.IsRunning(Owner.ChannelState))
            {
                return;
            }
            // The stop flag goes to the interpolator at index, even while it is busy. It therefore
            // brakes a moving jog only when index names the axis that is moving.
            if (direction == Direction.Undefined)
            {
                interpolators[index].IsStop = true;
                return;
            }
            // A new jog request that arrives while any axis is still moving is dropped, not
            // queued.
            if (IsInterpBusy)
            {
                return;
            }
            var intepolator = interpolators[index];
            intepolator.Reset();
            // When Left is zero after the reset, it becomes Distance. A Negative direction then
            // overwrites it, so Distance 0.001 gives Left -0.001.
            if (intepolator.Left == 0)
            {
                intepolator.Left = Distance;
            }
            if (direction == Direction.Negative)
            {
                intepolator.Left = -Distance;
            }
            intepolator.Direction = direction;
            // Storing the index here is what lets the next OnStep's UpdateSettings configure this
            // axis.
            indexOfAxes = index;
        }

        private ShareDownFifoType GetDownFifo()
        {
            return ShareDownFifoType.Jiggle;
        }

        /// <summary>
        /// Allows about twice the number of device cycles in one timer interval, plus one. For
        /// example, interval 10 and T*1000 equal to 1 give (10/1+1)*2 = 22 commands.
        /// </summary>
        private int GetMaxMotionBufferLength(uint interval)
        {
            double timeOfMM = Convert.ToDouble(interval);
            double timeOfDevice = Owner.Owner.Device.T * 1000;
            double count = (timeOfMM / timeOfDevice + 1) * 2;
            int maxCount = (int)count;
            return maxCount;
        }

        /// <summary>
        /// Only the jogged axis gets settings. Startup is capped at Max, and Delta is the per-cycle
        /// change in increment. For example, MaxAcceleration 100 and T 0.001 give Delta 0.0001.
        /// </summary>
        protected void UpdateSettings()
        {
            var device = Owner.Owner.Device;
            double t = device.T;
            var axis = Owner.Axes[indexOfAxes];
            var iAxis = (IKinetic)axis;
            var intepolator = interpolators[indexOfAxes];
            double maxVelocity = GetNormalVelocity(axis, this.Velocity);
            double startup = GetNormalVelocity(axis, iAxis.StartupVelocity);
            intepolator.Max = maxVelocity;
            intepolator.Startup = startup > maxVelocity ? maxVelocity : startup;
            intepolator.Delta = iAxis.MaxAcceleration * t * t;
        }

        /// <summary>
        /// Scales the speed by the channel's UserFrp100 percentage, then caps it at the axis
        /// maximum and at the requested speed, so an override above 100 has no effect. Next it
        /// converts to a per-cycle step and caps that at MaxPpc*PerPulse. For example, 20 at 50%
        /// gives 10, times T 0.001 gives 0.01, and a device cap of 0.005 lowers it to 0.005.
        /// </summary>
        private double GetNormalVelocity(AbstractAxis axis, double velocity)
        {
            double frp = velocity * Owner.UserFrp100 / 100;
            var device = axis.Owner.Device;
            double t = device.T;
            var kinAxis = (IKinetic)axis;
            double deviceMaxVel = kinAxis.MaxVelocity;
            double perPulse = axis.PerPulse;
            if (frp > deviceMaxVel)
            {
                frp = deviceMaxVel;
            }
            if (frp > velocity)
            {
                frp = velocity;
            }
            frp = frp * t;
            double deviceVel = device.MaxPpc * perPulse;
            if (frp > deviceVel)
            {
                frp = deviceVel;
            }
            return frp;
        }

        private void OnInterpolatorReset()
        {
            foreach (var item in interpolators)
            {
                item.Reset();
            }
        }

        private void OnMultimediaTimerElapsed(object sender, EventArgs e)
        {
            // The cast on the next lines assumes the sender is the MultimediaTimer.
            if (!IsInterpBusy)
            {
                return;
            }
            var mmt = (MultimediaTimer)sender;
            this.Update(mmt);
        }

        private void Update(MultimediaTimer mmt)
        {
            // The buffer cap is recomputed from the timer interval on every tick.
            OnStep(MotionType.Gxx | MotionType.First | MotionType.FrpIs100 | MotionType.G01, mmt.Interval,
               GetMaxMotionBufferLength(mmt.Interval));
        }

        /// <summary>
        /// 发送轴的插补
        /// </summary>
        /// <param name="motionFlag"></param>
        /// <param name="time"></param>
        /// <param name="maxMotionBufferLength"></param>
        private unsafe void OnStep(MotionType motionFlag, uint time, int maxMotionBufferLength)
        {
            // Each loop writes one command holding every axis's next increment. The loop stops
            // early when the FIFO already holds more than the cap. When no interpolator is busy
            // after a write, it resets and sets Counter to zero so the next jog starts fresh.
            for (int i = 0; i < maxMotionBufferLength; i++)
            {
                // Dividing by sizeof(CommandMotion) turns the FIFO count into whole motion
                // commands before comparing it with the cap.
                if (Owner.GetDownChannelFifo(GetDownFifo()).GetCount() / sizeof(CommandMotion) > maxMotionBufferLength)
                {
                    return;
                }
                MotionType currentFlags = motionFlag;
                if (Counter == 0)
                {
                    UpdateSettings();
                    SendMotionBegin();
                    currentFlags |= MotionType.LoopBegin;
                }
                BeginSendMotion();
                SendAxisMotion();
                EndSendMotion(motionFlag);
                ++Counter;
                if (!IsInterpBusy)
                {
                    // SendMotionEnd only resets the interpolators, and SendMotionBegin is empty.
                    SendMotionEnd();
                    Counter = 0;
                    return;
                }
            }
        }

        private void BeginSendMotion()
        {
            Owner.BeginWriteMotion(this.GetDownFifo());
        }

        private void SendAxisMotion()
        {
            for (int i = 0; i < Owner.Axes.Length; i++)
            {
                // Axis index i in the command matches interpolator i, so both arrays must stay in
                // the same order.
                Owner.WriteMotion(i, interpolators[i].Next(), this.GetDownFifo());
            }
        }

        private unsafe void EndSendMotion(MotionType flags)
        {
            CommandMotion mo = default(CommandMotion);
            mo.Header.CommandType = CommandType.Down;
            mo.Header.Size = (ushort)sizeof(CommandMotion);
            mo.MotionType = flags;
            // The device cycle T is scaled by 1e6 and truncated to ushort. For example, T 0.001
            // gives 1000, and the scaled value must fit in 16 bits.
            mo.Time = (ushort)(Owner.Owner.Device.T * 1e6);
            Owner.EndWriteMotion((CommandHeader*)&mo, this.GetDownFifo());
        }
        
        private void SendMotionEnd()
        {
            this.OnInterpolatorReset();
        }

        private void SendMotionBegin()
        { 
        }
    }
}
