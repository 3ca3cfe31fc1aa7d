/*
 * Drives a spindle through an analog output and a start bit port. The effective speed is
 * ProgramRpm × Srp / 100, clamped to MaxRpm, and Update scales it to 0–255 on AnalogOutPort once
 * the component is configured. Initialize creates the analog port, registers the limits and speeds
 * as parameter and state nodes, and subscribes to every channel's state changes. Process takes
 * program spindle commands and saves the earlier ProgramRpm, which the channel handler restores
 * once all channels are idle. Initialize must run before Configure, because Configure uses the
 * port that Initialize creates.
 */
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core {
    /// <summary>
    /// 主轴类型
    /// </summary>
    public class Spindle : MCAbstractComponent<MCKernel>, IMCReadInstruction, ISpindle, ISpindlePort {
        #region 属性
        public Spindle() : this(string.Empty) {}
        /// <summary>
        /// 构造一个新的<see cref="Spindle"/>
        /// </summary>
        public Spindle(string name) {
            Name = name;
        }
        #region MaxRpm

        /// <summary>
        /// 数控最大每分钟转数
        /// </summary>
        uint _maxRpm = 24000;

        /// <summary>
        /// 数控最大每分钟转数
        /// </summary>
        public uint MaxRpm {
            get { return _maxRpm; }
            set {
                // MaxRpm may not drop below the current ProgramRpm, so the program speed always
                // stays within the limit.
                if (value < ProgramRpm || value > 999999) {
                    throw new ParameterRangeOutOfArgumentException(value, ProgramRpm, 999999);
                }
                _maxRpm = value;
            }
        }
        #endregion

        #region Rpm

        /// <summary>
        /// 每分钟转速,范围[0：MaxRpm]
        /// </summary>
        uint rpm = 12000;

        /// <summary>
        /// 每分钟转速,范围[0：MaxRpm]
        /// </summary>
        public uint Rpm {
            get {
                // Reports 0 while the start port is off but keeps the stored rpm; Update reads the
                // field, so the analog output does not follow the enable state.
                if (!IsEnable) {
                    return 0;
                }
                return rpm;
            }
            set {
                if (value > MaxRpm || value < 0) {
                    throw new System.ArgumentOutOfRangeException(string.Format(Properties.Resources.Exception_ParameterRangeError, value, 0, MaxRpm));
                }
                // Setting the same value returns before Update, so the analog port is not
                // rewritten.
                if (value == rpm) {
                    return;
                }
                rpm = value;
                Update();
            }
        }
        #endregion

        #region ProgramRpm

        /// <summary>
        /// 程序指令主轴转速，范围为：[0，MaxRpm]<br/>
        /// </summary>
        uint _programRpm = 12000;

        /// <summary>
        /// 程序指令主轴转速，范围为：[0，MaxRpm]
        /// </summary>
        public virtual uint ProgramRpm {
            get { return _programRpm; }
            set {
                if (value < 0 || value > MaxRpm) {
                    throw new ParameterRangeOutOfArgumentException(value, 0, MaxRpm);
                }
                _programRpm = value;
                // Example: ProgramRpm 12000 at srp 120 gives 14400; 24000 at 150 gives 36000,
                // clamped to MaxRpm 24000. The product stays within uint, since 999999 × 200 fits
                // in 32 bits. This local shadows the field, and assigning through Rpm re-checks
                // the value and calls Update.
                uint rpm = _programRpm * srp / 100;
                if (rpm > MaxRpm) {
                    rpm = MaxRpm;
                }
                Rpm = rpm;
            }
        }
        #endregion

        #region MaxSrp

        /// <summary>
        /// 最大主轴倍率，范围为：[Srp,200]
        /// </summary>
        uint maxSrp = 150;

        /// <summary>
        /// 允许的最大主轴倍率，范围为：[Srp,200]
        /// </summary>
        public uint MaxSrp {
            get { return maxSrp; }
            set {
                // MaxSrp is kept between the current Srp and 200.
                if (value < Srp || value > 200) {
                    throw new ParameterRangeOutOfArgumentException(value, Srp, 200);
                }
                if (value == maxSrp) {
                    return;
                }
                maxSrp = value;
            }
        }
        #endregion

        #region Srp

        /// <summary>
        /// 主轴倍率，范围为：[MinSrp，MaxSrp]
        /// </summary>
        uint srp = 100;

        /// <summary>
        /// 主轴倍率，范围为：[MinSrp，MaxSrp]
        /// </summary>
        public uint Srp {
            get { return srp; }
            set {
                // Unlike the other limits, Srp clamps instead of throwing: with MinSrp 0 and
                // MaxSrp 150, a value of 180 becomes 150.
                if (value > MaxSrp) {
                    value = MaxSrp;
                } else if (value < MinSrp) {
                    value = MinSrp;
                }
                srp = value;
                // Writes the rpm field directly, skipping the Rpm setter's checks and its early
                // return, so Update runs on every Srp assignment.
                rpm = ProgramRpm * srp / 100;
                if (rpm > MaxRpm) {
                    rpm = MaxRpm;
                }
                Update();
            }
        }
        #endregion

        #region MinSrp

        /// <summary>
        /// 最小主轴倍率，范围为：[0,Srp]
        /// </summary>
        uint minSrp;

        /// <summary>
        /// 允许的最小主轴倍率，范围为：[0,Srp]
        /// </summary>
        public uint MinSrp {
            get { return minSrp; }
            set {
                if (value < 0 || value > Srp) {
                    throw new ParameterRangeOutOfArgumentException(value, 0, Srp);
                }
                if (value == minSrp) {
                    return;
                }
                minSrp = value;
            }
        }
        #endregion

        /// <summary>
        /// 模拟输出端口
        /// </summary>
        public AnalogOutPort AnalogOutPort { get; protected set; }

        #region AlarmingPort

        /// <summary>
        /// 主轴报警端口
        /// </summary>
        IInBitPort alarmingPort;

        /// <summary>
        /// 主轴报警端口
        /// </summary>
        public IInBitPort AlarmingPort {
            get {
                // Resolved once on first use: the port named "AlarmingPort", or else the owner's
                // default input port. The cast yields null when that port is not an input port,
                // and a null result is looked up again on the next read.
                if (alarmingPort == null) {
                    IMCBitPort bitPort = RefBitPortManager.GetBitPort("AlarmingPort");
                    if (bitPort == null) {
                        bitPort = Owner.BitPortManager.DefaultInBitPort;
                    }
                    alarmingPort = bitPort as IInBitPort;
                }
                return alarmingPort;
            }
        }
        #endregion

        #region StartPort

        /// <summary>
        /// 主轴启动与停止
        /// </summary>
        IOutBitPort startPort;

        /// <summary>
        /// 主轴启动与停止
        /// </summary>
        public IOutBitPort StartPort {
            get {
                // Resolved the same way as AlarmingPort, from the name "StartPort" or the owner's
                // default output port.
                if (startPort == null) {
                    IMCBitPort bitPort = RefBitPortManager.GetBitPort("StartPort");
                    if (bitPort == null) {
                        bitPort = Owner.BitPortManager.DefaultOutBitPort;
                    }
                    startPort = bitPort as IOutBitPort;
                }
                return startPort;
            }
        }
        #endregion

        /// <summary>
        /// 主轴是否使能
        /// </summary>
        public virtual bool IsEnable {
            get {
                // A spindle with no usable start port counts as disabled.
                if (StartPort == null) {
                    return false;
                }
                return StartPort.Value;
            }
            set {
                StartPort.Value = value;
            }
        }

        #region StartAndStopDelay 启停等待时间

        /// <summary>
        /// 启停等待时间
        /// </summary>
        uint startAndStopDelay = 5;

        /// <summary>
        /// 启停等待时间
        /// </summary>
        public uint StartAndStopDelay {
            get { return startAndStopDelay; }
            set {
                // The delay is limited to the range 0–60.
                if(value > 60 || value < 0) {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 60);
                }
                startAndStopDelay = value;
            }
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize() {
            // An existing port is kept, so calling Initialize again reuses it.
            if (AnalogOutPort == null) {
                AnalogOutPort = new AnalogOutPort(Name);
                AnalogOutPort.Owner = Owner;
            }
            var ps = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // Each node gets a getter, a setter that goes through the range-checked property, a
            // second setter that writes the backing field directly, and a factory for its display
            // properties.
            ps.CreateParamterNode<uint>("MaxRpm", ParameterUnit.Rpm, () => { return MaxRpm; }, (d) => { MaxRpm = d; }, (d) => { _maxRpm = d; }, () => { return new ParameterProperty() { Name = Properties.Resources.Parameter_MaxRpm_Name, Desc = Properties.Resources.Parameter_MaxRpm_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manager }; });
            ps.CreateParamterNode<uint>("MaxSrp", ParameterUnit.Percent, () => { return MaxSrp; }, (d) => { MaxSrp = d; }, (d) => { maxSrp = d; }, () => { return new ParameterProperty() { Name = Properties.Resources.Parameter_MaxSrp_Name, Desc = Properties.Resources.Parameter_MaxSrp_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manufacturer }; });
            ps.CreateParamterNode<uint>("MinSrp", ParameterUnit.Percent, () => { return MinSrp; }, (d) => { MinSrp = d; }, (d) => { minSrp = d; }, () => { return new ParameterProperty() { Name = Properties.Resources.Parameter_MinSrp_Name, Desc = Properties.Resources.Parameter_MinSrp_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manufacturer }; });
            // The direct-write path for ProgramRpm still recomputes the speed and pushes it
            // through Rpm, so the output follows even when the checked setter is bypassed.
            ps.CreateParamterNode<uint>("ProgramRpm", ParameterUnit.Rpm, () => { return ProgramRpm; }, (d) => { ProgramRpm = d; }, (d) => {
                _programRpm = d;
                uint rpm = _programRpm * srp / 100;
                if (rpm > MaxRpm) {
                    rpm = MaxRpm;
                }
                Rpm = rpm; 
            }, () => { return new ParameterProperty() { Name = Properties.Resources.Parameter_ProgramRpm_Name, Desc = Properties.Resources.Parameter_ProgramRpm_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manager }; });
            ps.CreateParamterNode<uint>("StartAndStopDelay", ParameterUnit.Millisecond, () => { return StartAndStopDelay; }, (d) => { StartAndStopDelay = d; }, (d) => { startAndStopDelay = d; }, () => { return new ParameterProperty() { Name = Properties.Resources.Parameter_StartAndStopDelay_Name, Desc = Properties.Resources.Parameter_StartAndStopDelay_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manager }; });

            var states = MCRuntime.Instance.DataManager.State.Create(Name);
            // The Rpm state node has no direct-write setter, so every write goes through the range
            // check.
            states.CreateParamterNode<uint>("Rpm", ParameterUnit.Rpm, () => { return Rpm; }, (d) => { Rpm = d; });
            states.CreateParamterNode<uint>("Srp", ParameterUnit.Percent, () => { return Srp; }, (d) => { Srp = d; }, (d) => { srp = d; });

            // The base initialization runs only after the parameter and state nodes are
            // registered.
            base.Initialize();
            Channel[] chs = Owner.Channels;
            foreach (var ch in chs) {
                // When any channel becomes Idle and every channel is idle, a speed set by program
                // commands is rolled back to the ProgramRpm that Process saved.
                ch.StateChanged += (s, e) => {
                    //停止更新主轴点动倍率
                    if(e.NewState == ChannelState.Idle) {
                        // If any channel is still busy, the handler returns and the program speed
                        // stays in effect.
                        foreach (var tempCh in chs) {
                            if(tempCh.ChannelState != ChannelState.Idle) {
                                return;
                            }
                        }
                        if (isUpdateByProcess) {
                            ProgramRpm = oldProcessRpm;
                            uint tempRpm = ProgramRpm * Srp / 100;
                            if(tempRpm > MaxRpm) {
                                tempRpm = MaxRpm;
                            }
                            Rpm = tempRpm;
                            // Clearing the flag lets the next program command save a fresh restore
                            // value.
                            isUpdateByProcess = false;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void Configure() {
            //模拟输出端口配置
            AnalogOutPort.Configure();
            // The component counts as configured only if the analog port configured successfully;
            // until then Update does nothing.
            IsConfigured = AnalogOutPort.IsConfigured;
            // Srp is clamped again in case MaxSrp or MinSrp changed since it was set. The Srp
            // setter also recalculates rpm.
            if (Srp > MaxSrp) {
                Srp = MaxSrp;
            }
            if(Srp < MinSrp) {
                Srp = MinSrp;
            }
            // Runs even when Srp needed no change, so the output is written once after
            // configuration.
            Update();
        }

        /// <summary>
        /// 刷新用户端口
        /// </summary>
        protected void Update() {
            if (!IsConfigured) {
                return;
            }
            // Example: rpm 12000 with MaxRpm 24000 gives 3060000 / 24000 = 127 after integer
            // division. The value is capped at 255 for cases where the rpm field exceeds MaxRpm,
            // such as after MaxRpm has been lowered.
            uint volatage = rpm * 255 / MaxRpm;
            if (volatage > 255) {
                volatage = 255;
            }
            AnalogOutPort.Value = volatage;
        }


        /// <summary>
        /// 根据程序指令主轴转速更新，进化指令会导致转速更新
        /// </summary>
        protected bool isUpdateByProcess;
        /// <summary>
        /// The ProgramRpm in effect before the first program command, which is restored when all
        /// channels are idle.
        /// </summary>
        protected uint oldProcessRpm;
        #endregion

        /// <summary>
        /// 数控指令处理函数
        /// </summary>
        /// <param name="commandPtr"></param>
        /// <returns></returns>
        public unsafe virtual bool Process(System.IntPtr commandPtr) {
            // Only DownAndUp commands are handled; all other commands are ignored, and the method
            // returns true either way.
            CommandHeader* ph = (CommandHeader*)commandPtr.ToPointer();
            if (ph->CommandType == CommandType.DownAndUp) {
                CommandSpindle* pcs = (CommandSpindle*)ph;
                // Commands with a nonzero Reserved field are skipped without changing the speed.
                if (pcs->Reserved != 0) {
                    return true;
                }
                // The commanded speed is clamped to MaxRpm so the ProgramRpm setter does not throw
                // on it.
                uint pRpm = (uint)pcs->ProgSpindlerev;
                if (pRpm > MaxRpm) {
                    pRpm = MaxRpm;
                }
                // The speed is saved only on the first command of a run, so the restore returns to
                // the value from before the program, not an intermediate one.
                if (!isUpdateByProcess) {
                    isUpdateByProcess = true;
                    oldProcessRpm = ProgramRpm;
                }
                ProgramRpm = pRpm;
            }
            return true;
        }

        public override void UnInitialize() {
            // Drives the analog output to 0 so the spindle speed signal is dropped.
            AnalogOutPort.Value = 0;
        }

        /// <summary>
        /// 释放资料
        /// </summary>
        /// <param name="dispose"></param>
        protected override void Dispose(bool dispose) {
            if (dispose) {
                // The output is zeroed only on explicit disposal, before the base class releases
                // its resources.
                AnalogOutPort.Value = 0;
            }
            base.Dispose(dispose);
        }
    }
}
