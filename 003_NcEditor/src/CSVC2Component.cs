/*
 * Drives a second analog output from a programmed value scaled by four percentages. Updata
 * multiplies the programmed value by Percent, Percent1, Percent2 and Percent3 (each divided by
 * 100), divides by the maximum, and writes the result to the AnalogPort component, capped at 255.
 * Initialize looks up that port and registers the values as parameter and state nodes, each wired
 * to a getter, a range-checked setter and an unchecked initializer. Configure pushes the first
 * output and subscribes to the owner's multimedia timer, and UnInitialize removes that
 * subscription. Process takes new programmed values from spindle commands, and the timer handler
 * resets Percent from the default-to-programmed ratio when the channel becomes Idle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CSVC2Component: MCAbstractComponent<MCKernel>, IMCReadInstruction
    {
        #region Variable Declaration
        /// <summary>
        /// Upper limit for the programmed value and the divisor that maps it onto the 0 to 255
        /// output; SetMaxSVC2 keeps it within 0 to 10.
        /// </summary>
        protected double m_nMaxSVC2;
        /// <summary>
        /// Currently programmed value, in the same units as the maximum; Process stores spindle
        /// commands here after dividing them by 1000.
        /// </summary>
        protected double m_nProgramSVC2;
        /// <summary>
        /// Value the percent is derived from when the channel is Idle; SetDefaultSVC2 keeps it no
        /// larger than the programmed value.
        /// </summary>
        protected double m_nDefaultSVC2;
        /// <summary>
        /// Main output percent, where 100 leaves the value unscaled; the checked setter accepts 0
        /// to 10000.
        /// </summary>
        protected int m_nPrecent;
        protected AnalogPort m_AnalogPort;
        /// <summary>
        /// Three further percentages multiplied into the output alongside m_nPrecent, each 100 by
        /// default.
        /// </summary>
        protected int m_nExtraPrectnt1;
        protected int m_nExtraPrectnt2;
        protected int m_nExtraPrectnt3;
        #endregion
        #region Constructor And Destructor
        public CSVC2Component()
        {
            // If any step throws, the base part is disposed before the exception is rethrown out
            // of the constructor.
            try
            {
                m_nMaxSVC2 = 10.0;
                m_nProgramSVC2 = 10.0;
                m_nDefaultSVC2 = 5.0;
                m_AnalogPort = null;
                m_nPrecent = 100;
                m_nExtraPrectnt1 = 100;
                m_nExtraPrectnt2 = 100;
                m_nExtraPrectnt3 = 100;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Destructor
        private void _DestructManaged()
        {
        }

        private void _DestructUnmanaged()
        {
        }
        #endregion
        #region Access To Member
        public double GetSVC2()
        {
            return m_nProgramSVC2;
        }
 
        public void SetSVC2(double nValue_)
        {
            // The upper bound is the current maximum, so the maximum must be raised before a
            // larger programmed value is accepted.
            if (nValue_ < 0.0 || nValue_ > m_nMaxSVC2)
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nMaxSVC2);
            }
            else
            { 
                m_nProgramSVC2 = nValue_;
                // Outside Idle only the programmed value and the output change; the percent keeps
                // its current value.
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Idle)
                {
                    // In Idle state the override percent follows default over programmed value,
                    // capped at 100. Example: default 5, programmed 10 gives 50.
                    double nTemp = (m_nDefaultSVC2 / m_nProgramSVC2) * 100;
                    // With a programmed value of 0 the ratio is infinite or NaN, the comparison
                    // fails, and the percent becomes 100.
                    m_nPrecent = (int)(nTemp < 100 ? nTemp : 100);
                }
                Updata();
            }
        }

        /// <summary>
        /// The Initialize* methods store the value with no range check and no Updata call; the
        /// parameter nodes registered in Initialize receive them as their initializer delegates.
        /// </summary>
        public void InitializeSVC2(double nValue_)
        {
            m_nProgramSVC2 = nValue_;
        }

        public double GetMaxSVC2()
        {
            return m_nMaxSVC2;
        }

        /// <summary>
        /// Lowering the maximum leaves the programmed value as it is, and Updata then caps the
        /// output. For example, programmed 10 with maximum 5 gives 10*255/5 = 510, which is written
        /// as 255.
        /// </summary>
        public void SetMaxSVC2(double nValue_)
        {
            if (nValue_ < 0.00 || nValue_ > 10.00)
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.00, 10.00);
            }
            else
            {
                m_nMaxSVC2 = nValue_;
                Updata();
            }
        }

        public void InitializeMaxSVC2(double nValue_)
        {
            m_nMaxSVC2 = nValue_;
        }

        public int GetPercent()
        {
            return m_nPrecent;
        }

        /// <summary>
        /// The value is stored as given. At 10000 the output would be 100 times the unscaled value
        /// before Updata caps it at 255.
        /// </summary>
        public void SetPercent(int nValue_)
        {
            if (nValue_ > 10000 || nValue_ < 0)
            {
                throw new ParameterRangeOutOfArgumentException((double)nValue_, 0.0, 10000.0);
            }
            else
            {
                m_nPrecent = nValue_;
                Updata();
            }
        }

        public void InitializePercent(int nValue_)
        {
            m_nPrecent = nValue_;
        }

        public int GetPercent1()
        {
            return m_nExtraPrectnt1;
        }

        /// <summary>
        /// SetPercent1 to SetPercent3 follow the SetPercent pattern: a 0 to 10000 check, then
        /// Updata. Their nodes carry no property or verifier.
        /// </summary>
        public void SetPercent1(int nValue_)
        {
            if (nValue_ > 10000 || nValue_ < 0)
            {
                throw new ParameterRangeOutOfArgumentException((double)nValue_, 0.0, 10000.0);
            }
            else
            {
                m_nExtraPrectnt1 = nValue_;
                Updata();
            }
        }

        public void InitializePercent1(int nValue_)
        {
            m_nExtraPrectnt1 = nValue_;
        }

        public int GetPercent2()
        {
            return m_nExtraPrectnt2;
        }

        public void SetPercent2(int nValue_)
        {
            if (nValue_ > 10000 || nValue_ < 0)
            {
                throw new ParameterRangeOutOfArgumentException((double)nValue_, 0.0, 10000.0);
            }
            else
            {
                m_nExtraPrectnt2 = nValue_;
                Updata();
            }
        }

        public void InitializePercent2(int nValue_)
        {
            m_nExtraPrectnt2 = nValue_;
        }

        public int GetPercent3()
        {
            return m_nExtraPrectnt3;
        }

        public void SetPercent3(int nValue_)
        {
            if (nValue_ > 10000 || nValue_ < 0)
            {
                throw new ParameterRangeOutOfArgumentException((double)nValue_, 0.0, 10000.0);
            }
            else
            {
                m_nExtraPrectnt3 = nValue_;
                Updata();
            }
        }

        public void InitializePercent3(int nValue_)
        {
            m_nExtraPrectnt3 = nValue_;
        }
        public double GetDefaultSVC2()
        {
            return m_nDefaultSVC2;
        }
 
        /// <summary>
        /// The upper bound is the programmed value, so the Idle ratio computed below is at most 100
        /// unless the programmed value is 0.
        /// </summary>
        public void SetDefaultSVC2(double nValue_)
        {
            if (nValue_ < 0.0 || nValue_ > m_nProgramSVC2)
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nProgramSVC2);
            }
            else
            {
                m_nDefaultSVC2 = nValue_;
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Idle)
                {
                    double nTemp = (m_nDefaultSVC2 / m_nProgramSVC2) * 100;
                    m_nPrecent = (int)(nTemp < 100 ? nTemp : 100);
                }
                Updata();
            }
        }

        public void InitializeDefaultSVC2(double nValue_)
        {
            m_nDefaultSVC2 = nValue_;
        }

        /// <summary>
        /// Range descriptor handed only to the Percent state node.
        /// </summary>
        public IParameterVerify GetPercentVerify()
        {
            return ParameterVerifyFactory.Create("[0,100]");
        }
        #endregion

        #region IMCReadInstruction Members
        public override void Initialize()
        {
            base.Initialize();

            // Updata dereferences this port, so every checked setter and every Process call must
            // come after this assignment.
            m_AnalogPort = RefComponentManager.GetComponent<AnalogPort>("AnalogPort");
            // Value, MaxSVC2 and DefaultValue go under the component's name in the parameter tree;
            // the four percentages go under the same name in the state tree.
            ParameterCategoryNode _ParameterNode_t = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            _ParameterNode_t.CreateParamterNode("Value", ParameterUnit.RadianPerSecond, GetSVC2, SetSVC2, InitializeSVC2, GetSVC2Property, null);
            _ParameterNode_t.CreateParamterNode("MaxSVC2", ParameterUnit.None, GetMaxSVC2, SetMaxSVC2, InitializeMaxSVC2, GetMaxSVC2Property, null);


            ParameterCategoryNode _StateNode_t = MCRuntime.Instance.DataManager.State.Create(Name);
            _StateNode_t.CreateParamterNode("Percent", ParameterUnit.Percent, GetPercent, SetPercent, InitializePercent, GetPercentProperty, GetPercentVerify);
            _StateNode_t.CreateParamterNode("Percent1", ParameterUnit.Percent, GetPercent1, SetPercent1, InitializePercent1, null, null);
            _StateNode_t.CreateParamterNode("Percent2", ParameterUnit.Percent, GetPercent2, SetPercent2, InitializePercent2, null, null);
            _StateNode_t.CreateParamterNode("Percent3", ParameterUnit.Percent, GetPercent3, SetPercent3, InitializePercent3, null, null);

            _ParameterNode_t.CreateParamterNode("DefaultValue", ParameterUnit.RadianPerSecond, GetDefaultSVC2, SetDefaultSVC2, InitializeDefaultSVC2, GetDefaultSVC2Property, null);
        }

        /// <summary>
        /// Runs on every multimedia timer tick while subscribed. The last channel state and the
        /// tick counter live in Module1 statics, not in this instance.
        /// </summary>
        public void OnMmTimerElapsed(Object sender_, EventArgs e_)
        {
            ChannelState currentState_t = MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState;
            // Recomputes the percent on entering Idle and on the very first tick. The counter
            // wraps to 1, never to 0, so the zero case fires only once.
            if (Module1.s_LastChannelState != ChannelState.Idle && currentState_t == ChannelState.Idle || Module1.s_nTimerTickCount == 0)
            {
                double tempValue_t = (m_nDefaultSVC2 / m_nProgramSVC2) * 100;
                m_nPrecent = (int)(tempValue_t < 100 ? tempValue_t : 100);
                Updata();
            }
            // The previous state must be stored after the comparison, or the transition into
            // Idle would never be seen.
            Module1.s_LastChannelState = currentState_t;

            if (Module1.s_nTimerTickCount >= 100000)
            {
                Module1.s_nTimerTickCount = 1;
            }
            else
            { 
            Module1.s_nTimerTickCount++;
            }
        }

        public override void UnInitialize()
        {
            // Removes the handler added in Configure before the base tears down, so the timer no
            // longer calls into this component.
            base.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            base.UnInitialize();
        }

        public override void Configure()
        {
            // Pushes the current values to the port, because the Initialize* delegates never call
            // Updata.
            Updata();
            base.Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;
        }

        /// <summary>
        /// 程序的第二模拟量（主轴指令，Reserved 为 2，千分之一单位），超过最大值时取最大值
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandSpindle* pCommand = (CommandSpindle*)commandPtr_.ToPointer();
            // Only DownAndUp commands with Reserved 2 change the value. For example,
            // ProgSpindlerev 7500 gives 7.5, and 15000 with maximum 10 is clamped to 10.
            if (pCommand->Header.CommandType == CommandType.DownAndUp && pCommand->Reserved == 2)
            {
                m_nProgramSVC2 = Math.Max(0.0, Math.Min(pCommand->ProgSpindlerev / 1000.0, m_nMaxSVC2));
                Updata();
            }
            // Returns true for every command, whether or not it was used.
            return true;
        }

        /// <summary>
        /// Each property builder returns a new description object per call. Value, Percent and
        /// DefaultValue are at Manager level, and MaxSVC2 is at Manufacturer level.
        /// </summary>
        public ParameterProperty GetSVC2Property()
        {
            return new ParameterProperty { Name = "模拟量2", Desc = "程序设定的第二模拟量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetMaxSVC2Property()
        {
            return new ParameterProperty { Name = "模拟量2最大值", Desc = "第二模拟量满量程对应的值", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetPercentProperty()
        {
            return new ParameterProperty { Name = "模拟量2倍率", Desc = "第二模拟量的输出倍率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetDefaultSVC2Property()
        {
            return new ParameterProperty { Name = "模拟量2默认值", Desc = "开始加工时的第二模拟量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        protected void Updata()
        {
            // Nothing is written until the port reports that it is configured, although the stored
            // values still change.
            if (m_AnalogPort.IsConfigured)
            {
                // Example: with all percents at 100, programmed 5 and maximum 10 give 5*255/10 =
                // 127.5, truncated to 127. Setting Percent to 50 gives 63.75, truncated to 63.
                uint nTraceValue = (uint)(((m_nExtraPrectnt1 / 100.0) * (m_nPrecent / 100.0) * (m_nExtraPrectnt2 / 100.0) * (m_nExtraPrectnt3 / 100.0) * m_nProgramSVC2 * 255 / m_nMaxSVC2));
                if (nTraceValue > 255)
                {
                    nTraceValue = 255;
                }
                m_AnalogPort.Value = nTraceValue;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches only pass the flag on to the base; this class frees nothing of its
            // own.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                try
                {
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion
    }
}
