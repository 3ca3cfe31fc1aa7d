/*
 * Drives a PWM output through two analog ports, one for frequency and one for duty cycle.
 * Parameters registered in Initialize set the defaults, the limits and the adjustment mode.
 * Process scales the output from the programmed power in spindle commands whose Reserved is 0. A
 * multimedia-timer handler restores the defaults when the channel starts running. Every change
 * goes through Updata, which clamps the current values and writes them to the ports once both are
 * configured. It converts frequency to a port value through a native table built in the
 * constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CPWMComponent : MCAbstractComponent<MCKernel>, IMCReadInstruction
    {
        /// <summary>
        /// The frequency table has 8 entries of 12 bytes each: three Int32 fields holding start
        /// frequency, base port value and frequency step, read through ReadFreMapField.
        /// </summary>
        private const int c_nFreMapEntryCount = 8;

        private const int c_nFreMapEntrySize = 12;

        /// <summary>
        /// Upper bound for any value written to the frequency port.
        /// </summary>
        private const uint c_nMaxFrequencyPortValue = 228u;

        /// <summary>
        /// Both static fields are shared by every instance. ms_nTimerTicks starts at 0, which the
        /// timer handler treats as the first tick.
        /// </summary>
        private static ChannelState ms_lastChannelState;

        private static int ms_nTimerTicks;

        protected int m_nMaxFrequency;

        protected int m_nControlMode;

        protected int m_nMaxDutyCycles;

        protected int m_nCurFrequency;

        protected int m_nCurDutyCycles;

        protected int m_nDefaultFrequency;

        protected int m_nDefaultDutyCycles;

        /// <summary>
        /// Duty-cycle base that mode 0 scales by power. Process never changes it; only the defaults
        /// reset it.
        /// </summary>
        protected int m_nDutyCycles;

        protected AnalogPort m_AnalogPortPre;

        protected AnalogPort m_AnalogPortDuty;

        protected Spindle m_Spindle;

        protected IntPtr m_pValueToFreMap;

        protected int m_nMinPulseWidth;

        /// <summary>
        /// Taken from the spindle's ProgramRpm in Initialize. Process ignores power commands while
        /// it is 0 or less.
        /// </summary>
        protected int m_nMaxPower;

        public unsafe CPWMComponent()
        {
            // 频率映射表：每 500Hz 对应端口值 1，8 段首尾相接
            m_pValueToFreMap = new IntPtr(Module1.AllocMemory(c_nFreMapEntryCount * c_nFreMapEntrySize));
            for (int i = 0; i < c_nFreMapEntryCount; i++)
            {
                // Entry 1, for example, starts at 12500 with base 25, which equals 12500/500, so
                // the mapping has no jump at entry boundaries.
                Marshal.WriteInt32(m_pValueToFreMap, i * c_nFreMapEntrySize, i * 12500);
                Marshal.WriteInt32(m_pValueToFreMap, i * c_nFreMapEntrySize + 4, i * 25);
                Marshal.WriteInt32(m_pValueToFreMap, i * c_nFreMapEntrySize + 8, 500);
            }
        }

        /// <summary>
        /// 程序的功率（主轴指令，Reserved 为 0）按调功方式改变占空比（0）或频率（1），以最大功率为 100%
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandSpindle* pCommand = (CommandSpindle*)commandPtr_.ToPointer();
            if (pCommand->Header.CommandType == CommandType.DownAndUp && pCommand->Reserved == 0 && m_nMaxPower > 0)
            {
                // Power above m_nMaxPower is capped and integer division follows. In mode 0 with
                // m_nDutyCycles 50 and m_nMaxPower 1000, power 400 gives 50*400/1000 = 20. Any
                // mode other than 0 scales the default frequency in the same way.
                int nPower = Math.Min(pCommand->ProgSpindlerev, m_nMaxPower);
                if (m_nControlMode == 0)
                {
                    m_nCurDutyCycles = m_nDutyCycles * nPower / m_nMaxPower;
                }
                else
                {
                    m_nCurFrequency = m_nDefaultFrequency * nPower / m_nMaxPower;
                }
                // Updata clamps the new value to its maximum and writes the ports. The method
                // returns true for every command.
                Updata();
            }
            return true;
        }

        public ParameterProperty GetMinPulseWidthProperty()
        {
            return new ParameterProperty { Name = "最小脉宽", Desc = "PWM输出的最小脉冲宽度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetDefaultFrequencyProperty()
        {
            return new ParameterProperty { Name = "默认频率", Desc = "开始加工时的PWM频率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetDefaultDutyCycleProperty()
        {
            return new ParameterProperty { Name = "默认占空比", Desc = "开始加工时的PWM占空比", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetMaxFrequencyProperty()
        {
            return new ParameterProperty { Name = "最大频率", Desc = "PWM频率的上限", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetMaxDutyCycleProperty()
        {
            return new ParameterProperty { Name = "最大占空比", Desc = "PWM占空比的上限", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetAdjustPowerModeProperty()
        {
            return new ParameterProperty { Name = "调功方式", Desc = "0：调占空比，1：调频率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        private void OnDisposing()
        {
            if (m_pValueToFreMap != IntPtr.Zero)
            {
                Module1.Delete(m_pValueToFreMap);
                m_pValueToFreMap = IntPtr.Zero;
            }
        }
        
        public int GetMinPulseWidth() { return m_nMinPulseWidth; }

        public void SetMinPulseWidth(int nMinPulse_) { m_nMinPulseWidth = nMinPulse_; }

        public int GetMaxFrequency() { return m_nMaxFrequency; }

        public void SetMaxFrequency(int nValue_)
        {
            // The lower bound is the current default frequency, so the maximum cannot go below it.
            // To raise both, raise the maximum first.
            int minValue = m_nDefaultFrequency;
            if (nValue_ < minValue || nValue_ > 100000) throw new ParameterRangeOutOfArgumentException(nValue_, minValue, 100000);
            else
            m_nMaxFrequency = nValue_;
        }

        /// <summary>
        /// Sets the maximum with no range check. It is registered as the node's initialize action,
        /// separate from SetMaxFrequency.
        /// </summary>
        public void InitializeMaxFrequency(int nValue_) { m_nMaxFrequency = nValue_; }

        public int GetMaxDutyCycle() { return m_nMaxDutyCycles; }

        public void SetMaxDutyCycle(int nValue_)
        {
            // Same rule as for frequency: the maximum duty cycle must lie between the current
            // default and 100.
            int minValue = m_nDefaultDutyCycles;
            if (nValue_ < minValue || nValue_ > 100) throw new ParameterRangeOutOfArgumentException(nValue_, minValue, 100);
            else
            m_nMaxDutyCycles = nValue_;
        }

        public void InitializeMaxDutyCycle(int nValue_) { m_nMaxDutyCycles = nValue_; }

        public int GetAdjustPowerMode() { return m_nControlMode; }

        public void SetAdjustPowerMode(int nValue_) { m_nControlMode = nValue_; }

        public IParameterVerify GettMinPulseWidthVerify()
        {
            return ParameterVerifyFactory.Create("[0,1000000]");
        }

        public IParameterVerify GetMaxFrequencyVerify()
        {
            return ParameterVerifyFactory.Create("[0,100000]");
        }

        public IParameterVerify GetMaxDutyCycleVerify()
        {
            return ParameterVerifyFactory.Create("[0,100]");
        }

        public IParameterVerify GetAdjustPowerModeVerify()
        {
            return ParameterVerifyFactory.Create("[0,1]");
        }

        public override void Initialize()
        {
            m_Spindle = RefComponentManager.GetComponent<Spindle>("Spindle");
            // The spindle's ProgramRpm is read once here and serves as the 100% power reference in
            // Process.
            m_nMaxPower = (int)m_Spindle.ProgramRpm;
            base.Initialize();

            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            node.CreateParamterNode<int>("MinPulseWidth", ParameterUnit.None, new Func<int>(GetMinPulseWidth), new Action<int>(SetMinPulseWidth), new Func<ParameterProperty>(GetMinPulseWidthProperty), new Func<IParameterVerify>(GettMinPulseWidthVerify));
            // The Frequency and DutyCycle nodes have no property or verifier. Their getters run
            // Updata first, so a read returns the clamped value.
            node.CreateParamterNode<int>("Frequency", ParameterUnit.None, new Func<int>(GetCurrentFrequency), new Action<int>(SetCurrentFrequency));
            node.CreateParamterNode<int>("DutyCycle", ParameterUnit.None, new Func<int>(GetCurrentDutyCycles), new Action<int>(SetCurrentDutyCycles));
            node.CreateParamterNode<int>("DefaultFrequency", ParameterUnit.Freq, new Func<int>(GetDefaultFrequency), new Action<int>(SetDefaultFrequency), new Action<int>(InitializeDefaultFrequency), new Func<ParameterProperty>(GetDefaultFrequencyProperty), null);
            node.CreateParamterNode<int>("DefaultDutyCycle", ParameterUnit.Percent, new Func<int>(GetDefaultDutyCycles), new Action<int>(SetDefaultDutyCycles), new Action<int>(InitializeDefaultDutyCycles), new Func<ParameterProperty>(GetDefaultDutyCycleProperty), null);
            node.CreateParamterNode<int>("MaxFrequency", ParameterUnit.Freq, new Func<int>(GetMaxFrequency), new Action<int>(SetMaxFrequency), new Action<int>(InitializeMaxFrequency), new Func<ParameterProperty>(GetMaxFrequencyProperty), null);
            node.CreateParamterNode<int>("MaxDutyCycle", ParameterUnit.Percent, new Func<int>(GetMaxDutyCycle), new Action<int>(SetMaxDutyCycle), new Action<int>(InitializeMaxDutyCycle), new Func<ParameterProperty>(GetMaxDutyCycleProperty), null);
            node.CreateParamterNode<int>("AdjustPowerMode", ParameterUnit.None, new Func<int>(GetAdjustPowerMode), new Action<int>(SetAdjustPowerMode), new Func<ParameterProperty>(GetAdjustPowerModeProperty), new Func<IParameterVerify>(GetAdjustPowerModeVerify));
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            ChannelState state = MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState;
            // Defaults are restored on a transition into Running from any other state, and on the
            // first tick while the counter is still 0. DryRunning does not count as Running here.
            if ((ms_lastChannelState != ChannelState.Running && state == ChannelState.Running) || ms_nTimerTicks == 0)
            {
                m_nCurFrequency = m_nDefaultFrequency;
                m_nCurDutyCycles = m_nDefaultDutyCycles;
                m_nDutyCycles = m_nDefaultDutyCycles;
                Updata();
            }
            ms_lastChannelState = state;

            // The counter wraps to 1, never 0, after 100000, so the first-tick reset happens only
            // once per process.
            if (ms_nTimerTicks >= 100000)
                ms_nTimerTicks = 1;
            else
                ms_nTimerTicks++;
        }

        public override void UnInitialize()
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler that Configure added.
            Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }

        public override void Configure()
        {
            m_AnalogPortPre = RefComponentManager.GetComponent<AnalogPort>("AnalogPortFrequency");
            m_AnalogPortDuty = RefComponentManager.GetComponent<AnalogPort>("AnalogPortDutyCycles");
            // Both ports are configured before the first Updata so it can write to them. The timer
            // is subscribed only after the initial output is set.
            m_AnalogPortPre.Configure();
            m_AnalogPortDuty.Configure();
            Updata();
            Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        public int GetCurrentFrequency()
        {
            Updata();
            return m_nCurFrequency;
        }

        public int GetCurrentDutyCycles()
        {
            Updata();
            return m_nCurDutyCycles;
        }

        public int GetDefaultFrequency() { return m_nDefaultFrequency; }

        public int GetDefaultDutyCycles() { return m_nDefaultDutyCycles; }

        public void SetCurrentFrequency(int nValue_)
        {
            m_nCurFrequency = nValue_;
            Updata();
        }

        public void SetCurrentDutyCycles(int nValue_)
        {
            m_nCurDutyCycles = nValue_;
            Updata();
        }

        public void SetDefaultFrequency(int nValue_)
        {
            double dValue = nValue_;
            // The default frequency must stay within [0, m_nMaxFrequency]. While the channel is
            // Running, a new default also becomes the current frequency at once.
            if (dValue < 0 || nValue_ > this.m_nMaxFrequency)
            {
                throw new ParameterRangeOutOfArgumentException(dValue, 0, m_nMaxFrequency);
            }
            else
            {
                m_nDefaultFrequency = nValue_;
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)//如果机床正在运行
                {
                    m_nCurFrequency = m_nDefaultFrequency; Updata();
                }
            }
        }

        public void InitializeDefaultFrequency(int nValue_)
        {
            m_nDefaultFrequency = nValue_;
        }

        public void SetDefaultDutyCycles(int nValue_)
        {
            int dValue = nValue_;
            if (dValue < 0 || nValue_ > this.m_nMaxDutyCycles)
            {
                throw new ParameterRangeOutOfArgumentException(dValue, 0, m_nMaxDutyCycles);
            }
            else
            {
                // While Running, the new default replaces both the current duty cycle and
                // m_nDutyCycles, the base that mode 0 scales by power.
                m_nDefaultDutyCycles = nValue_;
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)//如果机床正在运行
                {
                    m_nCurDutyCycles = m_nDefaultDutyCycles;
                    m_nDutyCycles = m_nDefaultDutyCycles;
                    Updata();
                }
            }
        }

        public void InitializeDefaultDutyCycles(int nValue_)
        {
            m_nDefaultDutyCycles = nValue_;
        }

        private int ReadFreMapField(int nEntry_, int nField_)
        {
            // Field 0 is the entry's start frequency, field 1 its base port value and field 2 its
            // step; each is a 4-byte integer.
            return Marshal.ReadInt32(m_pValueToFreMap, nEntry_ * c_nFreMapEntrySize + nField_ * 4);
        }

        protected void Updata()
        {
            // Nothing is clamped or written until both ports exist and are configured, so values
            // set earlier stay unclamped until then.
            if (m_AnalogPortPre == null || !m_AnalogPortPre.IsConfigured)
                return;
            if (m_AnalogPortDuty == null || !m_AnalogPortDuty.IsConfigured)
                return;

            // Duty cycle is clamped to [0, m_nMaxDutyCycles], while frequency is only capped at
            // its maximum. Each port is written only when its value differs.
            m_nCurDutyCycles = Math.Max(0, Math.Min(m_nCurDutyCycles, m_nMaxDutyCycles));
            if ((int)m_AnalogPortDuty.Value != m_nCurDutyCycles)
            {
                m_AnalogPortDuty.Value = (uint)m_nCurDutyCycles;
            }

            m_nCurFrequency = Math.Min(m_nCurFrequency, m_nMaxFrequency);

            int nEntry = 0;
            // Picks the last entry whose start frequency is not above the current frequency. Entry
            // 0 covers everything below 12500, including negative values.
            while (nEntry < c_nFreMapEntryCount - 1 && m_nCurFrequency >= ReadFreMapField(nEntry + 1, 0))
            {
                nEntry++;
            }

            int nStart = ReadFreMapField(nEntry, 0);
            int nBase = ReadFreMapField(nEntry, 1);
            int nStep = ReadFreMapField(nEntry, 2);
            // Adding half a step before dividing rounds to the nearest step. For 20000 Hz: entry
            // 1, (250 - 12500 + 20000) / 500 = 15, plus base 25 gives 40. Negative results become
            // 0, and values are capped at 228.
            int nRawPortValue = (nStep / 2 - nStart + m_nCurFrequency) / nStep + nBase;
            uint nPortValue = nRawPortValue < 0 ? 0u : (uint)nRawPortValue;
            if (nPortValue >= c_nMaxFrequencyPortValue)
            {
                nPortValue = c_nMaxFrequencyPortValue;
            }

            if (m_AnalogPortPre.Value != nPortValue)
            {
                m_AnalogPortPre.Value = nPortValue;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            // The disposing path deletes the native frequency table; the finalizer path only calls
            // the base.
            if (e)
            {
                try
                {
                    OnDisposing();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
