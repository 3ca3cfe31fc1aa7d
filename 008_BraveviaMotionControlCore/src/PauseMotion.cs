/*
 * Moves one chosen axis, index 2 by default, by a computed offset when a pause-up instruction
 * arrives, and by the negative of that offset on any other pause state, using the pause share-down
 * FIFO. Process receives channel instructions. A PauseState command calls Run, which loads
 * GetZOffset's result into that axis's interpolator and sends the first steps immediately. If any
 * step was sent, Enable lets later timer ticks continue until the interpolators finish.
 * SendMotionEnd then writes a Stop pause state and clears Enable. zOffsetDistance carries the up
 * distance over to the return move. It is cleared on each new current motion, on a no-up-down
 * instruction, and on an emergency stop or limit lock. Configure must run before Process.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class PauseMotion : MCAbstractComponent<Channel>,IMCReadInstruction
    {
        /// <summary>
        /// One interpolator per channel axis. Only the one at AxisIndex is given a distance, but
        /// every step writes all of them.
        /// </summary>
        protected IncreaseMotionInterpolator[] interpolators;

        /// <summary>
        /// Distance of the last up move. It is reused, negated, for the return move, and 0 means no
        /// return travel.
        /// </summary>
        private double zOffsetDistance;

        /// <summary>
        /// Set by a PauseNoUpDown instruction and cleared when the channel enters a new current
        /// motion. It is written from two event paths, and volatile makes each read see the latest
        /// write.
        /// </summary>
        private volatile bool enablePauseNoUpDown;

        /// <summary>
        /// Run sets this to zero. A nonzero value after Run's first Update shows that steps were
        /// sent and are still unfinished.
        /// </summary>
        protected uint Counter;

        /// <summary>
        /// Selects how GetZOffset computes the up distance.
        /// </summary>
        private PauseMotionOption pauseMotionOption = PauseMotionOption.Offset;
        public PauseMotionOption PauseZOption
        {
            get
            {
                return pauseMotionOption;
            }
            set
            {
                if (pauseMotionOption == value)
                {
                    return;
                }
                // Setting the current value returns early and never throws. Any other integer cast
                // to the enum that matches no member is rejected.
                if (!Enum.IsDefined(typeof(PauseMotionOption), value))
                {
                    throw new ParameterOptionalOutOfArgumentException(value, new string[]{"0","1","2","3"});
                }
                pauseMotionOption = value;
            }
        }

        /// <summary>
        ///  工件坐标，单位毫米，默认10
        /// </summary>
        private double pauseZWorkcoor = 10;
        public double PauseZWorkcoor
        {
            get
            {
                return pauseZWorkcoor;
            }
            set
            {
                if (pauseZWorkcoor == value)
                {
                    return;
                }
                if (value < 0 || value > 9999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 9999);
                }
                pauseZWorkcoor = value;
            }
        }
        /// <summary>
        /// 检索点，单位微米
        /// </summary>
        private double pauseZMachCoor;
        public double PauseZMachCoor
        {
            get
            {
                return pauseZMachCoor;
            }
            set
            {
                if (pauseZMachCoor == value)
                {
                    return;
                }
                // The bounds are the pause axis's physical limits, read at set time, so they
                // follow the current AxisIndex. The direct cast throws if that axis is not a
                // PhysicalAxis.
                var low=((PhysicalAxis)Owner.Axes[AxisIndex]).LowerLimit;
                var high=((PhysicalAxis)Owner.Axes[AxisIndex]).UpperLimit;
                if (value < low || value> high)
                {
                    throw new ParameterRangeOutOfArgumentException(value, low, high);
                }
                pauseZMachCoor = value;
            }
        }

        private double pauseZOffset = 10;

        /// <summary>
        /// 退让距离，单位微米， 默认10
        /// </summary>
        public double PauseZOffset
        {
            get
            {
                return pauseZOffset;
            }
            set
            {
                if (pauseZOffset == value)
                {
                    return;
                }
                if (value < 0 || value > 500)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 500);
                }
                pauseZOffset = value;
            }
        }

        /// <summary>
        /// 暂停的轴索引，X:0 Y:1 Z:2, 默认2
        /// </summary>
        private int axisIndex = 2;

        public int AxisIndex
        {
            get
            {
                return axisIndex;
            }
            set
            {
                if (axisIndex == value) 
                {
                    return;
                }
                // The valid range is 0 to the axis count minus one. Build and the raw parameter
                // setter write the field without this check.
                if (value < 0 || value >= Owner.Axes.Length)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, Owner.Axes.Length - 1);
                }
                axisIndex = value;
            }
        }
        /// <summary>
        /// 下落速度，单位毫米/分钟，默认10
        /// </summary>
        private double downSpeed = 10;

        public double DownSpeed
        {
            get
            {
                return downSpeed;
            }
            set
            {
                if (downSpeed == value)
                {
                    return;
                }
                // Zero is allowed here, unlike the jog velocity, and the upper bound is the
                // channel's MaxVelocity at set time.
                var maxVelocity = Owner.MaxVelocity;
                if (value < 0 || value > maxVelocity)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, maxVelocity);
                }
                downSpeed = value;
            }
        }
        /// <summary>
        /// 上升速度，单位毫米/分钟， 默认10
        /// </summary>
        private double upSpeed = 10;

        public double UpSpeed
        {
            get
            {
                return upSpeed;
            }
            set
            {
                if (upSpeed == value)
                {
                    return;
                }
                var maxVelocity = Owner.MaxVelocity;
                if (value < 0 || value > maxVelocity)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, maxVelocity);
                }
                upSpeed = value;
            }
        }

        /// <summary>
        /// Coordinate component looked up in Configure. Only the Workcoor option uses it.
        /// </summary>
        protected ICoor Coor { get; set; }

        /// <summary>
        /// Lets timer ticks keep stepping. Run sets it only when its first Update left steps
        /// unfinished, and SendMotionEnd clears it.
        /// </summary>
        protected bool Enable { get; set; }

        /// <summary>
        /// Marks a pause move in progress for the state handler. Run sets it from Counter, and
        /// Process clears it on a Stop or End instruction.
        /// </summary>
        protected bool Running { get; set; }

        /// <summary>
        /// True after an Up instruction. UpdateSettings uses UpSpeed when it is set and DownSpeed
        /// otherwise. It keeps its old value when no-up-down makes GetZOffset return early.
        /// </summary>
        protected bool IsPause { get; set; }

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

        public PauseMotion():this(string.Empty)
        {
            
        }

        public PauseMotion(string name)
        {
            Name = name;
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // The optional AxisIndex attribute is read before the base build. A value that
                // int.Parse rejects, or any exception from base.Build, makes Build return false
                // without setting buildError here.
                var value = addInType.Element.GetAttribute("AxisIndex");
                if (!string.IsNullOrWhiteSpace(value))
                {
                    axisIndex = int.Parse(value);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Initialize()
        {
            var axes = Owner.Axes;
            // An index past the last axis falls back to the last axis, so 2 on a two-axis channel
            // becomes 1 and the axis description below exists.
            if (axisIndex >= axes.Length)
            {
                axisIndex = axes.Length - 1;
            }
            string axisDes = axes[axisIndex].Description;

            var parameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // The validation rule checks both speeds against the channel's MaxVelocity. Nodes that
            // take a third lambda write the field directly and skip the setter's range check.
            MCRuntime.Instance.DataManager.Parameter.Create(
               Name,
               () => { return UpSpeed >= 0 && DownSpeed >= 0 && UpSpeed <= Owner.MaxVelocity && DownSpeed <= Owner.MaxVelocity; },
               Properties.Resources.Verify_PauseMotion);
            // The option is stored as an integer, and Enum.ToObject converts the stored number
            // back before the setter validates it.
            parameter.CreateParamterNode("PauseZOption",
                () => { return (int)PauseZOption; },
                pmValue => { this.PauseZOption = (PauseMotionOption)Enum.ToObject(typeof(PauseMotionOption), pmValue); },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_PauseZOption_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_PauseZOption_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode<double>("PauseZWorkcoor", ParameterUnit.Length,
                ()=>{ return this.PauseZWorkcoor; },
                pmValue=>{ this.PauseZWorkcoor=pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_PauseZWorkcoor_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_PauseZWorkcoor_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode("PauseZMachCoor", ParameterUnit.Length,
                () => { return this.PauseZMachCoor; },
                pmValue => { this.PauseZMachCoor = pmValue; },
                pmValue => { this.pauseZMachCoor = pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_PauseZMachCoor_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_PauseZMachCoor_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode("PauseZOffset", ParameterUnit.Length,
                () => { return this.PauseZOffset; },
                pmValue => { this.PauseZOffset = pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_PauseZOffset_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_PauseZOffset_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode("AxisIndex", ParameterUnit.None,
                () => { return AxisIndex; },
                pmValue => { this.AxisIndex = pmValue; },
                pmValue => { this.axisIndex = pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = Properties.Resources.Parameter_AxisIndex_Name,
                        Desc = string.Format(Properties.Resources.Parameter_AxisIndex_Desc, Owner.Axes.Length - 1),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode("DownSpeed", ParameterUnit.VelocityMinute,
                () => { return DownSpeed; },
                pmValue => { DownSpeed = pmValue; },
                pmValue => { downSpeed = pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_DownSpeed_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_DownSpeed_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level=ParameterLevel.Manufacturer
                    };
                });
            parameter.CreateParamterNode("UpSpeed", ParameterUnit.VelocityMinute,
                () => { return UpSpeed; },
                pmValue => { UpSpeed = pmValue; },
                pmValue => { upSpeed = pmValue; },
                () =>
                {
                    return new ParameterProperty
                    {
                        Name = string.Format(Properties.Resources.Parameter_UpSpeed_Name, axisDes),
                        Desc = string.Format(Properties.Resources.Parameter_UpSpeed_Desc, axisDes),
                        EffectTime = ParameterEffectTime.Restart,
                        Level = ParameterLevel.Manufacturer
                    };
                });
        }

        public override void Configure()
        {
            Coor=RefComponentManager.GetComponent<ICoor>("Coor");
            // The timer is subscribed before the interpolators exist. This is harmless because the
            // handler does nothing until Run sets Enable.
            Owner.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
            interpolators = new IncreaseMotionInterpolator[Owner.Axes.Length];
            for (int i = 0; i < interpolators.Length; i++)
            {
                interpolators[i] = new IncreaseMotionInterpolator();
            }
            Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(ProcessChannelStateChanged);
            Owner.CurrentMotionEnter += new EventHandler<EventArgs>(OnCurrentMotionEnter);
            SetPauseOption();
            IsConfigured = true;
        }

        /// <summary>
        /// Tells the device to enable pausing for this channel. The header is filled with the
        /// struct size and a target built from the channel name, and its address is the address of
        /// the whole command because Header is the first field.
        /// </summary>
        protected virtual unsafe void SetPauseOption()
        {
            FnapConfigurePauseMotion command = default(FnapConfigurePauseMotion);
            command.EnablePause = true;
            FnapHeader.Initialize(out command.Header, sizeof(FnapConfigurePauseMotion), 0, Owner.Name + "#UDM", "FnapSetPauseOption");
            Owner.Owner.Device.DeviceIOControl(&command.Header);
        }

        /// <summary>
        /// A new current motion clears the offset, so a pause-down with no up in the same motion
        /// moves zero.
        /// </summary>
        private void OnCurrentMotionEnter(object sender, EventArgs e)
        {
            enablePauseNoUpDown = false;
            zOffsetDistance = 0;
        }

        /// <summary> 
        /// 通道状态改变处理函数。
        /// 当急停，锁状态为越限锁时执行,该函数用于重置插补器，清空缓存。
        /// </summary>
        /// <param name="sender">当前的MC通道</param>
        /// <param name="e"></param>
        private void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // Acts only while a pause move is running.
            if (!Running)
            {
                return;
            }
            if (e.NewState == ChannelState.Estop
                  || (e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit))
            {
                // The offset is cleared so a later down does not return. After the reset, the
                // handler blocks the raising thread for three timer intervals (interval 10 gives
                // 30) and then clears the pause FIFO.
                zOffsetDistance = 0;
                OnInterpolatorReset();
                Running = false;
                System.Threading.Thread.Sleep((int)Owner.Owner.MultimediaTimer.Interval * 3);
                Owner.ClearBuffer(this.GetDownFifo());
            }
        }

        protected virtual void Run(PauseStateType pauseStateType)
        {
            // Resets every interpolator and Counter. Direction stays Positive even for a return
            // move, because the sign is carried by Left.
            OnInterpolatorReset();
            Counter = 0;
            var intepolator = interpolators[AxisIndex];
            intepolator.Reset();
            intepolator.Left = GetZOffset(pauseStateType, AxisIndex);
            intepolator.Direction = Direction.Positive;

            // The first steps are sent synchronously. If the move already finished within this
            // call, OnStep has set Counter back to 0, so Enable and Running stay false and no
            // timer tick continues it.
            Update(Owner.Owner.MultimediaTimer);
            Enable = Counter != 0;
            Running = Counter != 0;
        }

        protected virtual double GetZOffset(PauseStateType pauseStateType,int axisIndex)
        {
            // No-up-down returns 0 on both up and down. A non-Up state returns the negated stored
            // offset, which moves the axis back by the last up distance.
            if (enablePauseNoUpDown)
            {
                return 0;
            }
            IsPause = pauseStateType == PauseStateType.Up;
            if (!IsPause)
            {
                return -zOffsetDistance;
            }
            var axis = Owner.Axes[axisIndex];
            var iLimit = axis as ILimit;
            var iRef = axis as IReferencePoint;
            // Room left before the upper limit. For example, limit 100 and position 95 give 5,
            // which caps the offset only when the axis has been referenced.
            double canZUp = iLimit.UpperLimit - axis.Position;
            switch (PauseZOption)
            {
                case PauseMotionOption.Offset: zOffsetDistance = PauseZOffset; break;
                case PauseMotionOption.MachCoor:
                    // Example: target 50 with the axis at 30 gives 20. With the axis at 60 it
                    // gives -10, which the check below raises to 0.
                    zOffsetDistance = PauseZMachCoor - axis.Position; break;
                case PauseMotionOption.Workcoor:
                    // Only the pause axis gets a work coordinate. The others are NaN for the
                    // conversion, and only the pause axis's converted value is used.
                    var coor=new double[Owner.Axes.Length];
                    for (int i = 0; i < coor.Length; i++)
                    {
                        coor[i] = double.NaN;
                    }
                    coor[axisIndex] = PauseZWorkcoor;
                    coor=Coor.WorkCoorToMachCoor(coor);
                    zOffsetDistance = coor[axisIndex] - axis.Position;
                    break;
                default:zOffsetDistance = 0; break;
            }
            if (zOffsetDistance < 0)
            {
                zOffsetDistance = 0;
            }
            if (iRef.IsRefered)
            {
                if (zOffsetDistance > canZUp)
                {
                    zOffsetDistance = canZUp;
                }
            }
            return zOffsetDistance;
        }

        #region --   发送插补指令  --
        private ShareDownFifoType GetDownFifo()
        {
            return ShareDownFifoType.Pause;
        }

        /// <summary>
        /// A fixed cap of 1000 commands, whatever the interval.
        /// </summary>
        private int GetMaxMotionBufferLength(uint interval)
        {
            return 1000;
        }

        /// <summary>
        /// Only the pause axis is configured. Its speed comes from UpSpeed or DownSpeed depending
        /// on IsPause, and Startup is capped at that speed.
        /// </summary>
        protected void UpdateSettings()
        {
            var device = Owner.Owner.Device;
            double t = device.T;
            var axis = Owner.Axes[axisIndex];
            var iAxis = (IKinetic)axis;
            var intepolator = interpolators[axisIndex];
            double maxVelocity = GetNormalVelocity(axis, IsPause? UpSpeed :DownSpeed);
            double startup = GetNormalVelocity(axis, iAxis.StartupVelocity);
            intepolator.Max =  maxVelocity;
            intepolator.Startup = startup > maxVelocity ? maxVelocity : startup;
            intepolator.Delta = iAxis.MaxAcceleration * t * t;
        }

        /// <summary>
        /// Same clamps as the jog motion. For example, 10 at a UserFrp100 of 100 stays 10 below the
        /// axis maximum, and times T 0.001 gives 0.01 per cycle before the MaxPpc*PerPulse cap.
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

        private void OnMmTimerElapsed(object sender, EventArgs e)
        {
            // Ticks step the move only while Enable is set, so Run's synchronous first call
            // decides whether ticks continue.
            if (Enable)
            {
                var mmt =(MultimediaTimer) sender;
                Update(mmt);
            }
        }

        private void Update(MultimediaTimer mmt)
        {
            // These flags leave out the G01 bit that the jog motion sends.
            OnStep(MotionType.Gxx | MotionType.First | MotionType.FrpIs100, mmt.Interval,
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
            // One command per loop, holding every axis's next increment. The loop stops when the
            // FIFO holds more than 1000 commands, or when nothing is busy after a write.
            for (int i = 0; i < maxMotionBufferLength; i++)
            {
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
                foreach (var interpolator in interpolators)
                {
                    // An interpolator with Max still 0 triggers UpdateSettings again before the
                    // write. That call sets only the interpolator at axisIndex.
                    if (interpolator.Max == 0)
                    {
                        UpdateSettings();
                        break;
                    }
                }
                BeginSendMotion();
                SendAxisMotion();
                EndSendMotion(motionFlag);
                ++Counter;
                if (!IsInterpBusy)
                {
                    // The Stop pause state is written after the last motion, Enable is cleared,
                    // and Counter returns to 0 for the next Run.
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
                Owner.WriteMotion(i, interpolators[i].Next(), this.GetDownFifo());
            }
        }

        private unsafe void EndSendMotion(MotionType flags)
        {
            CommandMotion mo = default(CommandMotion);
            mo.Header.CommandType = CommandType.Down;
            mo.Header.Size = (ushort)sizeof(CommandMotion);
            mo.MotionType = flags;
            mo.Time = (ushort)(Owner.Owner.Device.T * 1e6);
            Owner.EndWriteMotion((CommandHeader*)(&mo), this.GetDownFifo());
        }

        private unsafe void SendMotionEnd()
        {
            // The Stop command goes into the same pause FIFO as the motion commands, so it follows
            // them in order.
            CommandPuaseState command = default(CommandPuaseState);
            command.Header.CommandType = CommandType.PauseState;
            command.Header.Size = (ushort)sizeof(CommandPuaseState);
            command.PauseState = PauseStateType.Stop;
            Owner.Write((CommandHeader*)(&command), this.GetDownFifo());
            Enable = false;
            this.OnInterpolatorReset();
        }

        private void SendMotionBegin()
        {
        }
        #endregion

        /// <summary>
        /// Returns false for the two pause command types it handles. End and every other type
        /// return true, and End also clears Running.
        /// </summary>
        public unsafe  bool Process(IntPtr commandPtr)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr.ToPointer();
            if (pHeader->CommandType == CommandType.PauseState)
            {
                CommandPuaseState* pInstruction = (CommandPuaseState*)commandPtr.ToPointer();
                if (pInstruction->PauseState == PauseStateType.Stop) 
                {
                    // A Stop instruction still calls Run, which moves by the negated stored offset
                    // and may set Running again if steps remain.
                    Running = false;
                }
                Run(pInstruction->PauseState);
                return false;
            }
            else if (pHeader->CommandType == CommandType.PauseNoUpDown)
            {
                CommandPauseNoUpDown* pInstruction = (CommandPauseNoUpDown*)commandPtr.ToPointer();
                // Turning this on clears the offset, so a later down moves nothing even after the
                // flag is turned off.
                enablePauseNoUpDown = pInstruction->PauseNoUpDown;
                if (enablePauseNoUpDown)
                {
                    zOffsetDistance = 0;
                }
                return false;
            }
             //碰到END结束指令
            else if (pHeader->CommandType == CommandType.End)
            {
                Running = false;
            }
            return true;
        }

        /// <summary>
        /// Sequential layout with 8-byte packing fixes field order and padding. Header must stay
        /// first, because SetPauseOption passes its address as the command.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
        internal struct FnapConfigurePauseMotion
        {
            internal FnapHeader Header;
            internal bool EnablePause;
        }
    }
}
