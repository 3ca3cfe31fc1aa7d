/*
 * Sets the air-pressure analog output from a pressure in bar. The value comes from the AirPressure
 * parameter, whose setter accepts 0 to 10, or from spindle commands whose Reserved is 1. Every
 * change is written through Updata, which scales it to an 8-bit port value against the maximum
 * pressure. Initialize resolves the port, so it must run before Configure or Process write to it.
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
    public partial class CPressureComponent : MCAbstractComponent<MCKernel>, IMCReadInstruction
    {
        protected int m_nMaxPressure;

        protected int m_nProgramPressure;

        protected int m_nPrecent;

        protected AnalogPort m_AnalogPort;

        public CPressureComponent()
        {
            // With these defaults, maximum and program pressure both 10 and the factor 100, the
            // first write gives the full port value 255.
            m_nMaxPressure = 10;
            m_nProgramPressure = 10;
            m_AnalogPort = null;
            m_nPrecent = 100;
        }

        public int GetPressure()
        {
            return m_nProgramPressure;
        }

        public void SetPressure(int nValue_)
        {
            // An out-of-range value throws before anything changes. A valid value is stored and
            // written to the port at once.
            if (nValue_ < 0 || nValue_ > 10)//这里单位Bar与下位机存的单位不统一 增加统一控制
            {
                throw new ParameterRangeOutOfArgumentException(nValue_, 0, 10); 
            }
            else
	            this.m_nProgramPressure = nValue_;
            this.Updata();
        }

        public IParameterVerify GetPressureVerify()
        {
            return ParameterVerifyFactory.Create("[0,10]");
        }

        public override void Initialize()
        {
            base.Initialize();
            m_AnalogPort = RefComponentManager.GetComponent<AnalogPort>("AnalogPort");
            MCRuntime.Instance.DataManager.Parameter.Create(Name).CreateParamterNode<int>("AirPressure", ParameterUnit.None, new Func<int>(GetPressure), new Action<int>(SetPressure), new Func<ParameterProperty>(GetPressureProperty), new Func<IParameterVerify>(GetPressureVerify));
        }

        public override void Configure()
        {
            Updata();
        }

        /// <summary>
        /// 程序的气压（主轴指令，Reserved 为 1，千分之一巴），超过 10 时取 10
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandSpindle* pCommand = (CommandSpindle*)commandPtr_.ToPointer();
            if (pCommand->Header.CommandType == CommandType.DownAndUp && pCommand->Reserved == 1)
            {
                // Program values are divided by 1000 with integer division and clamped to [0, 10].
                // For example, 6500 becomes 6 and 15000 becomes 10.
                m_nProgramPressure = Math.Max(0, Math.Min(pCommand->ProgSpindlerev / 1000, 10));
                Updata();
            }
            return true;
        }

        public ParameterProperty GetPressureProperty()
        {
            return new ParameterProperty { Name = "气压", Desc = "程序设定的气压（巴）", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        protected void Updata()
        {
            if (m_AnalogPort.IsConfigured)
            {
                // With the defaults, pressure 6 gives 100/100*6*255/10 = 153. The result is
                // truncated and capped at 255, and nothing is written while the port is not
                // configured.
                uint nValue = (uint)(m_nPrecent / 100d * m_nProgramPressure * 255d / m_nMaxPressure);
                if (nValue > 255u)
                {
                    nValue = 255u;
                }
                m_AnalogPort.Value = nValue;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            base.Dispose(e);
        }
    }
}
