/*
 * Drives an analog output port from a reserved value scaled by a percentage. The program value
 * comes either from the Value parameter or from DownAndUp spindle commands whose Reserved field
 * equals this component's Index, and MaxValue bounds it. The percentage is derived from
 * DefaultValue over the program value; whether it is recomputed depends on the channel state and
 * on an optional reference bit port. Each setter, each matching command and each multimedia timer
 * tick ends in UpdataReserved. UpdataReserved maps percentage times program value over maximum
 * onto the port's full-scale count and writes the result only when it changed.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Bravevia;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public unsafe class CReservedSVCComponent : MCAbstractComponent<MCKernel>, IMCReadInstruction
    {
        protected string m_strName;
        protected int m_nIndex;
        /// <summary>
        /// Upper bound for the program value, itself limited to 0 through 10 by SetMaxReserved; it
        /// is also the divisor in UpdataReserved.
        /// </summary>
        protected double m_nMaxReserved;
        protected double m_nProgramReserved;
        protected double m_nDefaultReserved;
        /// <summary>
        /// SetPercentReserved accepts 0 through 10000, while the value derived from the default
        /// ratio is capped at 100.
        /// </summary>
        protected double m_nPrecentReserved;
        protected AnalogPort m_AnalogPort1;
        /// <summary>
        /// Optional. When present, its bit gates the percentage while the channel is running.
        /// </summary>
        protected IMCBitPort m_pRefBitPort;
        /// <summary>
        /// Channel state seen on the previous timer tick, used to detect the change into Running.
        /// </summary>
        protected ChannelState m_LastChannelState;
        /// <summary>
        /// Timer tick counter. It is 0 only before the first tick, because it wraps to 1 rather
        /// than 0.
        /// </summary>
        protected int m_nEnterCount;

        /// <summary>
        /// Index 属性给出本保留模拟量的编号
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // An empty attribute leaves m_nIndex unchanged. Text that is not an integer makes
            // int.Parse throw before the base build runs.
            string strIndex = addInType_.Element.GetAttribute("Index");
            if (strIndex.Length > 0)
            {
                m_nIndex = int.Parse(strIndex);
            }
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
            // Both references are looked up by name and may be null; UpdataReserved and the
            // percentage logic each check for that.
            m_AnalogPort1 = RefComponentManager.GetComponent<AnalogPort>("AnalogPort");
            m_pRefBitPort = RefBitPortManager.GetBitPort("RefBitPort");

            ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // Value, MaxValue and DefaultValue sit in the parameter tree, while Percent sits in
            // the state tree. The fifth argument of each node is an Initialize method that stores
            // the value without checks.
            nodeParameter.CreateParamterNode<double>("Value", ParameterUnit.None, GetReservedSVC, SetReservedSVC, InitializeReservedSVC, null, null);
            nodeParameter.CreateParamterNode<double>("MaxValue", ParameterUnit.None, GetMaxReserved, SetMaxReserved, InitializeMaxReserved, null, null);
            nodeParameter.CreateParamterNode<double>("DefaultValue", ParameterUnit.None, GetDefaultReserved, SetDefaultReserved, InitializeDefaultReserved, null, null);
            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode<double>("Percent", ParameterUnit.Percent, GetPercentReserved, SetPercentReserved, InitializePercentReserved, null, null);
        }

        /// <summary>
        /// Reserved 等于编号的主轴指令设定程序值（千分之一单位），超过最大值时取最大值
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Process(IntPtr commandPtr_)
        {
            CommandSpindle* pCommand = (CommandSpindle*)commandPtr_.ToPointer();
            if (pCommand->Header.CommandType == CommandType.DownAndUp && pCommand->Reserved == m_nIndex)
            {
                // Example: ProgSpindlerev 2500 gives 2.5. With MaxValue 2 the stored value becomes
                // 2, and a negative input becomes 0.
                m_nProgramReserved = Math.Max(0.0, Math.Min(pCommand->ProgSpindlerev / 1000.0, m_nMaxReserved));
                UpdataReserved();
            }
            // Returns true for every command, matching or not.
            return true;
        }

        private void OnCallbackRegistered()
        {
        }
        private void OnCallbackUnregistered()
        {
        }

        public double GetReservedSVC()
        {
            return m_nProgramReserved;
        }
        public void SetReservedSVC(double nValue_)
        {
            // The check uses the current maximum, so MaxValue has to be raised before a larger
            // Value is set.
            if (nValue_ >= 0.0 && nValue_ <= m_nMaxReserved)
            {
                m_nProgramReserved = nValue_;
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)
                {
                    // Example: DefaultValue 2 and Value 4 give 50 percent. If Value drops below
                    // DefaultValue, the ratio exceeds 100 and is capped. Unlike
                    // SetDefaultReserved, this branch ignores the reference bit port.
                    double nTemp = m_nDefaultReserved / m_nProgramReserved * 100.0;
                    m_nPrecentReserved = ((nTemp >= 100.0) ? 100.0 : nTemp);
                }
                UpdataReserved();
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nMaxReserved);
            }
        }
        /// <summary>
        /// Stores the value without the range check and without updating the port, unlike
        /// SetReservedSVC; the other Initialize methods behave the same way.
        /// </summary>
        public void InitializeReservedSVC(double nValue_)
        {
            m_nProgramReserved = nValue_;
        }

        public double GetMaxReserved()
        {
            return m_nMaxReserved;
        }
        public void SetMaxReserved(double nValue_)
        {
            // Lowering the maximum does not shrink a program value already above it, so
            // UpdataReserved may then compute more than full scale and clamp.
            if (nValue_ >= 0.0 && nValue_ <= 10.0)
            {
                m_nMaxReserved = nValue_;
                UpdataReserved();
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, 10.0);
            }
        }
        public void InitializeMaxReserved(double nValue_)
        {
            m_nMaxReserved = nValue_;
        }

        public double GetPercentReserved()
        {
            return m_nPrecentReserved;
        }
        public void SetPercentReserved(double nValue_)
        {
            // Percentages above 100 are accepted here; UpdataReserved then clamps the port value
            // at full scale.
            if (nValue_ >= 0.0 && nValue_ <= 10000.0)
            {
                m_nPrecentReserved = nValue_;
                UpdataReserved();
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, 10000.0);
            }
        }
        public void InitializePercentReserved(double nValue_)
        {
            m_nPrecentReserved = nValue_;
        }
        public double GetDefaultReserved()
        {
            return m_nDefaultReserved;
        }
        public void SetDefaultReserved(double nValue_)
        {
            // DefaultValue may not exceed the current program value, so Value has to be set first.
            if (nValue_ >= 0.0 && nValue_ <= m_nProgramReserved)
            {
                m_nDefaultReserved = nValue_;
                ChannelState nState = MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState;
                IMCBitPort bitPort = m_pRefBitPort;
                // Without a bit port, the percentage is recomputed only while running. With one,
                // while running it is the ratio when the bit is set and 0 when it is clear.
                // Outside Running the percentage is left unchanged in both cases.
                if (bitPort == null)
                {
                    if (nState == ChannelState.Running)
                    {
                        double nTemp = m_nDefaultReserved / m_nProgramReserved * 100.0;
                        m_nPrecentReserved = ((nTemp >= 100.0) ? 100.0 : nTemp);
                    }
                }
                else if (nState == ChannelState.Running)
                {
                    if (bitPort.Value)
                    {
                        double nTemp = m_nDefaultReserved / m_nProgramReserved * 100.0;
                        m_nPrecentReserved = ((nTemp >= 100.0) ? 100.0 : nTemp);
                    }
                    else
                    {
                        m_nPrecentReserved = 0.0;
                    }
                }
                UpdataReserved();
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nProgramReserved);
            }
        }
        public void InitializeDefaultReserved(double nValue_)
        {
            m_nDefaultReserved = nValue_;
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            ChannelState nState = MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState;
            IMCBitPort bitPort = m_pRefBitPort;
            if (bitPort == null)
            {
                // Without a bit port, the ratio is applied on the first tick and again each time
                // the channel enters Running, so a percentage set by hand during a run lasts until
                // the next start.
                if ((m_LastChannelState != ChannelState.Running && nState == ChannelState.Running) || m_nEnterCount == 0)
                {
                    double nTemp = m_nDefaultReserved / m_nProgramReserved * 100.0;
                    m_nPrecentReserved = ((nTemp >= 100.0) ? 100.0 : nTemp);
                }
            }
            else if (nState == ChannelState.Running)
            {
                if (bitPort.Value)
                {
                    double nTemp = m_nDefaultReserved / m_nProgramReserved * 100.0;
                    m_nPrecentReserved = ((nTemp >= 100.0) ? 100.0 : nTemp);
                }
                else
                {
                    m_nPrecentReserved = 0.0;
                }
            }
            // The port is refreshed on every tick, whichever branch ran.
            UpdataReserved();
            m_LastChannelState = nState;
            int nEnterCount = m_nEnterCount;
            // Wrapping to 1 keeps the first-tick condition above from firing again.
            if (nEnterCount >= 100000)
            {
                m_nEnterCount = 1;
            }
            else
            {
                m_nEnterCount = nEnterCount + 1;
            }
        }


        public override void UnInitialize()
        {
            Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }
        public override void Configure()
        {
            // Writes the port once before the timer starts, so the output reflects the loaded
            // parameters at once.
            UpdataReserved();
            Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
        }

        protected void UpdataReserved()
        {
            AnalogPort analogPort = m_AnalogPort1;
            if (analogPort != null && analogPort.IsConfigured)
            {
                int nTemp;
                // Full scale is 255 for a byte port and 65535 for a word port. For a double word
                // it is -1, which becomes 4294967295 when cast to uint. Any other port length
                // writes nothing.
                if (m_AnalogPort1.PortLength == AnalogPortLength.Byte)
                {
                    nTemp = 255;
                }
                else if (m_AnalogPort1.PortLength == AnalogPortLength.Word)
                {
                    nTemp = 65535;
                }
                else
                {
                    if (m_AnalogPort1.PortLength != AnalogPortLength.Dword)
                    {
                        return;
                    }
                    nTemp = -1;
                }
                // Example: percent 50, program value 4 and maximum 10 on a word port give 0.5 × 4
                // × 65535 / 10 = 13107. Adding 0.5 for rounding gives 13107.5, which truncates to
                // 13107.
                uint nValue = (uint)(m_nPrecentReserved / 100.0 * m_nProgramReserved * (uint)nTemp / m_nMaxReserved + 0.5);
                // The clamp covers percentages above 100 and program values above the maximum.
                if (nValue > (uint)nTemp)
                {
                    nValue = (uint)nTemp;
                }
                // The port is written only when the value changes.
                if (m_AnalogPort1.Value != nValue)
                {
                    m_AnalogPort1.Value = nValue;
                }
            }
        }

        /// <summary>
        /// Nothing of its own is released here: both branches just forward the flag to the base
        /// class, and the timer handler is removed in UnInitialize instead.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
