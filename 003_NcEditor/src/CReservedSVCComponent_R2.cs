/*
 * Drives an analog output port from a program value, scaled by a percent and by a maximum. The
 * program value is set either by matching spindle commands or through the Value parameter.
 * Settings are published as parameter nodes plus a Percent state node. Build reads the Index,
 * Initialize resolves the analog and reference bit ports, registers the instance in a static list
 * for the current kernel and creates the nodes, Configure writes the first output, and Process
 * rewrites it when a DownAndUp command carries this Index in its Reserved field. The three valve
 * numbers and the UI default are static, so any instance's setter changes the shared assignment.
 * That assignment maps valve numbers onto list positions and pushes the UI default into the chosen
 * instances' DefaultReserved.
 */
using System;
using System.Runtime.ExceptionServices;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    /// <summary>
    /// 保留功能组件实现类
    /// </summary>
    /// <remarks>
    /// 实现由IDE自动产生的保留功能组件,如更改此类,请在每次更新IDE后,同步进行更改
    /// </remarks>
    public unsafe class CReservedSVCComponent_R2 : MCAbstractComponent<MCKernel>, IMCReadInstruction
    {
	    /// <summary>
	    /// 保留功能组件实现,构造函数
	    /// </summary>
	    /// <remarks>
	    /// 无
	    /// </remarks>
	    /// <param name="无"></param>
	    /// <returns>无</returns>
	    public CReservedSVCComponent_R2()
	    {
	    }

        /// <summary>
	    /// 保留功能组件实现,解构函数
	    /// </summary>
	    /// <remarks>
	    /// 无
	    /// </remarks>
	    /// <param name="无"></param>
	    /// <returns>无</returns>
        ~CReservedSVCComponent_R2()
        {
            // The finalizer passes false, and both Dispose branches only forward the flag to the
            // base class.
            Dispose(false);
        }


        [HandleProcessCorruptedStateExceptions]
	    protected override void Dispose(bool bUndisposed_)
	    {
		    if(bUndisposed_)
		    {
			    try
			    {
			    }
			    finally
			    {
                    base.Dispose(bUndisposed_);
			    }
		    }
		    else
		    {
			    try
			    {
			    }
			    finally
			    {
                    base.Dispose(bUndisposed_);
			    }
		    }
	    }

        /// <summary>
        /// Index 属性给出本保留模拟量的编号
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string strIndex = addInType_.Element.GetAttribute("Index");
            if (strIndex.Length > 0)
            {
                // int.Parse throws on text that isn't a whole number. With no attribute the index
                // stays 0, so commands whose Reserved is 0 match.
                m_nIndex = int.Parse(strIndex);
            }
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
            m_AnalogPort1 = RefComponentManager.GetComponent<AnalogPort>("AnalogPort");
            // The reference bit port may be missing; the Value and DefaultValue setters then skip
            // its on/off gating.
            m_pRefBitPort = RefBitPortManager.GetBitPort("RefBitPort");
            // 三个比例阀（空气、氮气、氧气）的编号 1..3 依次对应本内核构建的前三个实例（先前内核的实例不算）
            m_arrayInstances = Array.FindAll(m_arrayInstances ?? new CReservedSVCComponent_R2[0], pInstance => pInstance.Owner == Owner);
            // Growing by one and writing the last slot appends this instance, so list order is
            // Initialize order within this kernel. Example: A, B, C initialized in that order give
            // [A, B, C], and valve number 2 selects B.
            Array.Resize(ref m_arrayInstances, m_arrayInstances.Length + 1);
            m_arrayInstances[m_arrayInstances.Length - 1] = this;
            ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            nodeParameter.CreateParamterNode<double>("Value", ParameterUnit.None, GetReservedSVC, SetReservedSVC, InitializeReservedSVC, null, null);
            nodeParameter.CreateParamterNode<double>("MaxValue", ParameterUnit.None, GetMaxReserved, SetMaxReserved, InitializeMaxReserved, null, null);
            nodeParameter.CreateParamterNode<double>("DefaultValue", ParameterUnit.None, GetDefaultReserved, SetDefaultReserved, InitializeDefaultReserved, null, null);
            // Percent lives in the State store, unlike the other nodes, which go to the Parameter
            // store.
            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode<double>("Percent", ParameterUnit.Percent, GetPercentReserved, SetPercentReserved, InitializePercentReserved, null, null);
            nodeParameter.CreateParamterNode<double>("DefaultReservedUI", ParameterUnit.None, GetDefaultReservedUI, SetDefaultReservedUI, InitializeDefaultReservedUI, null, null);
            nodeParameter.CreateParamterNode<int>("AirProportioningValve", ParameterUnit.None, GetAirProportioningValve, SetAirProportioningValve, InitializeAirProportioningValve, null, null);
            nodeParameter.CreateParamterNode<int>("NitrogenProportioningValve", ParameterUnit.None, GetNitrogenProportioningValve, SetNitrogenProportioningValve, InitializeNitrogenProportioningValve, null, null);
            nodeParameter.CreateParamterNode<int>("OxygenProportioningValve", ParameterUnit.None, GetOxygenProportioningValve, SetOxygenProportioningValve, InitializeOxygenProportioningValve, null, null);
        }

        /// <summary>
        /// Reserved 等于编号的主轴指令设定程序值（千分之一单位），超过最大值时取最大值
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Process(IntPtr commandPtr_)
        {
            CommandSpindle* pCommand = (CommandSpindle*)commandPtr_.ToPointer();
            // Only DownAndUp commands whose Reserved field equals this component's Index are
            // taken. The method returns true for matching and non-matching commands alike.
            if (pCommand->Header.CommandType == CommandType.DownAndUp && pCommand->Reserved == m_nIndex)
            {
                // ProgSpindlerev is taken in thousandths and clamped to [0, MaxValue]. Example:
                // 3500 gives 3.5, which becomes 3 when MaxValue is 3, and -200 gives 0.
                m_nProgramReserved = Math.Max(0.0, Math.Min(pCommand->ProgSpindlerev / 1000.0, m_nMaxReserved));
                // The new value goes to the port at once, but Percent is not recomputed here.
                UpdataReserved();
            }
            return true;
        }

	    #region IReservedImplement

        /// <summary>
        /// 保留功能组件实现，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public double GetReservedSVC()
        {
            return m_nProgramReserved;
        }
        /// <summary>
        /// 保留功能组件实现，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetReservedSVC(double nValue_)
        {
            // The lower bound is the static UI default shared by all instances, not this
            // instance's own DefaultValue.
            if (nValue_ < m_nDefaultReservedUI || nValue_ > m_nMaxReserved)
                throw new ParameterRangeOutOfArgumentException(nValue_, m_nDefaultReservedUI, m_nMaxReserved);

            m_nProgramReserved = nValue_;

            // Percent is recomputed only while the current channel is Running; otherwise the old
            // percent is kept.
            if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)
            {
                double nProgramReservedPercent;
                // Percent is DefaultValue over Value, capped at 100. Example: DefaultValue 2 and
                // Value 4 give 50, while DefaultValue 5 and Value 4 give 125, which is stored as
                // 100. With Value 0 the division gives infinity or NaN, and both fail the < 100
                // test, giving 100. A reference port that is present and off forces 0.
                nProgramReservedPercent = (m_nDefaultReserved / m_nProgramReserved) * 100;
                if (m_pRefBitPort != null && !m_pRefBitPort.Value)
                    m_nPrecentReserved = 0;
                else if (nProgramReservedPercent < 100)
                    m_nPrecentReserved = nProgramReservedPercent;
                else
                    m_nPrecentReserved = 100;
            }
            // The port is rewritten even when the channel isn't Running, using the unchanged
            // percent.
            UpdataReserved();
        }
        /// <summary>
        /// 保留功能组件实现，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeReservedSVC(double nValue_)
        {
            // The initializers only store the value, with no range check and no output update.
            m_nProgramReserved = nValue_;
        }

        /// <summary>
        /// 最大保留功能值，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public double GetMaxReserved()
        {
            return m_nMaxReserved;
        }
        /// <summary>
        /// 最大保留功能值，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetMaxReserved(double nValue_)
        {
            // The range is [0, 10]. A new maximum rescales the output at once, since
            // UpdataReserved divides by it.
            if (nValue_ < 0 || nValue_ > 10)
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, 10.0);

            m_nMaxReserved = nValue_;

            UpdataReserved();
        }
        /// <summary>
        /// 最大保留功能值，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeMaxReserved(double nValue_)
        {
            m_nMaxReserved = nValue_;
        }

        /// <summary>
        /// 实际输出，输出保留值百分比，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public double GetPercentReserved()
        {
            return m_nPrecentReserved;
        }
        /// <summary>
        /// 实际输出，输出保留值百分比，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetPercentReserved(double nValue_)
        {
            // The range allows up to 10000, although the Running recomputation caps at 100;
            // UpdataReserved clips the port value to the port's full scale.
            if (nValue_ < 0 || nValue_ > 10000)
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, 10000.0);

            m_nPrecentReserved = nValue_;

            UpdataReserved();
        }
        /// <summary>
        /// 实际输出，输出保留值百分比，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializePercentReserved(double nValue_)
        {
            m_nPrecentReserved = nValue_;
        }

        /// <summary>
        /// 默认保留功能值，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public double GetDefaultReserved()
        {
            return m_nDefaultReserved;
        }
        /// <summary>
        /// 默认保留功能值，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetDefaultReserved(double nValue_)
        {
            // The upper bound is the current Value, so DefaultValue can't exceed the program value
            // at the time it is set.
            if (nValue_ < 0 || nValue_ > m_nProgramReserved)
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nProgramReserved);

            m_nDefaultReserved = nValue_;

            // The two branches differ only in gating. With a reference port, the percent is 0
            // while that port is off; with no port, the ratio is always used.
            if (m_pRefBitPort != null)
            {
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)
                {
                    double nProgramReservedPercent = 0;
                    if (m_pRefBitPort.Value)
                    {
                        nProgramReservedPercent = (m_nDefaultReserved / m_nProgramReserved) * 100;
                        if (nProgramReservedPercent < 100)
                            m_nPrecentReserved = nProgramReservedPercent;
                        else
                            m_nPrecentReserved = 100;
                    }
                    else
                    {
                        m_nPrecentReserved = 0;
                    }
                }
            }
            else
            {
                if (MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState == ChannelState.Running)
                {
                    double nProgramReservedPercent;
                    nProgramReservedPercent = (m_nDefaultReserved / m_nProgramReserved) * 100;
                    if (nProgramReservedPercent < 100)
                        m_nPrecentReserved = nProgramReservedPercent;
                    else
                        m_nPrecentReserved = 100;
                }
            }            

            UpdataReserved();
        }
        /// <summary>
        /// 默认保留功能值，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeDefaultReserved(double nValue_)
        {
            m_nDefaultReserved = nValue_;
        }

        /// <summary>
        /// 界面【保留功能】的默认值，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public double GetDefaultReservedUI()
        {
            return m_nDefaultReservedUI;
        }
        /// <summary>
        /// 界面【保留功能】的默认值，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetDefaultReservedUI(double nValue_)
        {
            if (nValue_ < 0 || nValue_ > m_nProgramReserved)
                throw new ParameterRangeOutOfArgumentException(nValue_, 0.0, m_nProgramReserved);

            m_nDefaultReservedUI = nValue_;

            // With no valve assigned, every listed instance gets DefaultValue 0. The loop below
            // only reaches the first three entries, so this loop also covers any further
            // instances.
            if (0 == m_nAirProportioningValue && 0 == m_nNitrogenProportioningValue && 0 == m_nOxygenValvePropertyValue)
            {
                for (int i = 0; i < m_arrayInstances.Length; ++i)
                {
                    m_arrayInstances[i].m_nDefaultReserved = 0;
                }
            }

            // Positions 1 to 3 map to list entries 0 to 2, so at least three instances must be
            // listed before this runs. A position named by any of the three valves gets the new UI
            // default, and the rest get 0. Example: air 1, nitrogen 3 and oxygen 0 with a UI
            // default of 5 give entries 5, 0, 5.
            for (int i = 1; i <= 3; ++i)
            {
                if (i != m_nAirProportioningValue && i != m_nNitrogenProportioningValue && i != m_nOxygenValvePropertyValue)
                {
                    m_arrayInstances[i - 1].m_nDefaultReserved = 0;
                }
                else
                {
                    m_arrayInstances[i - 1].m_nDefaultReserved = m_nDefaultReservedUI;
                }
            }
        }
        /// <summary>
        /// 界面【保留功能】的默认值，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeDefaultReservedUI(double nValue_)
        {
            m_nDefaultReservedUI = nValue_;
        }

        /// <summary>
        /// 空气加油阀，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public int GetAirProportioningValve()
        {
            return m_nAirProportioningValue;
        }
        /// <summary>
        /// 空气加油阀，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetAirProportioningValve(int nValue_)
        {
            // A valve number of 0 means "unassigned" and gives no instance the UI default. Any other number is
            // used as a 1-based index into the shared instance array. A previously assigned slot that
            // no other valve names is reset to 0.
            if (0 != m_nAirProportioningValue && nValue_ != m_nAirProportioningValue
                && m_nAirProportioningValue != m_nNitrogenProportioningValue && m_nAirProportioningValue != m_nOxygenValvePropertyValue)
            {
                m_arrayInstances[m_nAirProportioningValue - 1].m_nDefaultReserved = 0;
            }
            m_nAirProportioningValue = nValue_;

            if (0 != m_nAirProportioningValue)
            {
                m_arrayInstances[m_nAirProportioningValue - 1].m_nDefaultReserved = m_nDefaultReservedUI;
            }
        }
        /// <summary>
        /// 空气加油阀，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeAirProportioningValve(int nValue_)
        {
            m_nAirProportioningValue = nValue_;
        }

        /// <summary>
        /// 氮气加油阀，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public int GetNitrogenProportioningValve()
        {
            return m_nNitrogenProportioningValue;
        }
        /// <summary>
        /// 氮气加油阀，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetNitrogenProportioningValve(int nValue_)
        {
            // Same rule as the air valve. Example: nitrogen moving from 2 to 3 while air is 2
            // leaves entry 1 alone, because air still names position 2, and gives entry 2 the UI
            // default.
            if (0 != m_nNitrogenProportioningValue && nValue_ != m_nNitrogenProportioningValue
                && m_nNitrogenProportioningValue != m_nAirProportioningValue && m_nNitrogenProportioningValue != m_nOxygenValvePropertyValue)
            {
                m_arrayInstances[m_nNitrogenProportioningValue - 1].m_nDefaultReserved = 0;
            }
            m_nNitrogenProportioningValue = nValue_;

            if (0 != m_nNitrogenProportioningValue)
            {
                // Valve numbers index the list directly, so a non-zero number must lie between 1
                // and the list length.
                m_arrayInstances[m_nNitrogenProportioningValue - 1].m_nDefaultReserved = m_nDefaultReservedUI;
            }
        }
        /// <summary>
        /// 氮气加油阀，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeNitrogenProportioningValve(int nValue_)
        {
            m_nNitrogenProportioningValue = nValue_;
        }

        /// <summary>
        /// 氧气加油阀，取出参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public int GetOxygenProportioningValve()
        {
            return m_nOxygenValvePropertyValue;
        }
        /// <summary>
        /// 氧气加油阀，设置参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void SetOxygenProportioningValve(int nValue_)
        {
            // Setting the same number again zeroes nothing and just rewrites the UI default into
            // that entry.
            if (0 != m_nOxygenValvePropertyValue && nValue_ != m_nOxygenValvePropertyValue
                && m_nOxygenValvePropertyValue != m_nAirProportioningValue && m_nOxygenValvePropertyValue != m_nNitrogenProportioningValue)
            {
                m_arrayInstances[m_nOxygenValvePropertyValue - 1].m_nDefaultReserved = 0;
            }
            m_nOxygenValvePropertyValue = nValue_;

            if (0 != m_nOxygenValvePropertyValue)
            {
                m_arrayInstances[m_nOxygenValvePropertyValue - 1].m_nDefaultReserved = m_nDefaultReservedUI;
            }
        }
        /// <summary>
        /// 氧气加油阀，初始化参数
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="nValue_"></param>
        /// <returns>无</returns>
        public void InitializeOxygenProportioningValve(int nValue_)
        {
            m_nOxygenValvePropertyValue = nValue_;
        }

        #endregion


        /// <summary>
        /// 保留功能组件实现，关闭组件
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public override void UnInitialize()
        {
            base.UnInitialize();
        }

        /// <summary>
        /// 保留功能组件实现，完成组件配置
        /// </summary>
        /// <remarks>
        /// 无
        /// </remarks>
        /// <param name="无"></param>
        /// <returns>无</returns>
        public override void Configure()
        {
            // Writes the output once other components can be reached; Initialize has already
            // resolved the analog port by this point.
            UpdataReserved();
        }

        protected void UpdataReserved()
        {
            AnalogPort port = m_AnalogPort1;
            // No output is written until the analog port exists and reports itself configured.
            if (null == port || false == port.IsConfigured)
                return;

            // 根据实际期望输出的电压位数计算初始值
            port.PortLength = AnalogPortLength.Byte;

            int nMaxValue;
            // Because the length was just set to Byte, the first branch is the expected one, with
            // a full scale of 255. The other branches apply only if the port reports a different
            // length.
            if (AnalogPortLength.Byte == port.PortLength)
                nMaxValue = (int)byte.MaxValue;
            else if (AnalogPortLength.Word == port.PortLength)
                nMaxValue = (int)ushort.MaxValue;
            else if (AnalogPortLength.Dword == port.PortLength)
                nMaxValue = unchecked((int)uint.MaxValue);
            else
                return;

            // The output is percent/100 times Value times full scale divided by MaxValue, rounded
            // by adding 0.5 before truncation. Example: percent 50, Value 4, MaxValue 10 and full
            // scale 255 give 51 + 0.5, so 51.
            uint uValue = (uint)((m_nPrecentReserved / 100) * m_nProgramReserved * nMaxValue / m_nMaxReserved + 0.5);
            // Clipped to full scale, which matters when the percent exceeds 100 or Value exceeds
            // MaxValue.
            if (uValue > (uint)nMaxValue)
                uValue = (uint)nMaxValue;
            port.Value = uValue;
        }


	    /// <summary>
	    /// Static, so one UI default is shared by every instance, starting at 5.0.
	    /// </summary>
	    protected static double m_nDefaultReservedUI = 5.0;


        protected String m_strName;
        protected int m_nIndex;

	    protected double m_nMaxReserved;
	    /// <summary>
	    /// The program value, in the units of MaxValue; commands supply it as ProgSpindlerev
	    /// divided by 1000.
	    /// </summary>
	    protected double m_nProgramReserved;
	    protected double m_nDefaultReserved;
	    /// <summary>
	    /// The percent applied to the output. The Running recomputation keeps it in [0, 100], while
	    /// the setter allows up to 10000.
	    /// </summary>
	    protected double m_nPrecentReserved;

	    protected AnalogPort m_AnalogPort1;

        /// <summary>
        /// Valve numbers are static and shared; 0 means unassigned, and any other value is a
        /// 1-based position in m_arrayInstances.
        /// </summary>
        protected static int m_nAirProportioningValue;
        protected static int m_nNitrogenProportioningValue;
        protected static int m_nOxygenValvePropertyValue;

        /// <summary>
        /// Shared list of this kernel's instances, refiltered and extended in each Initialize.
        /// </summary>
        protected static CReservedSVCComponent_R2[] m_arrayInstances;


	    protected IMCBitPort m_pRefBitPort;

        protected ChannelState m_LastChannelState;
        protected int m_nEnterCount;
    }
}
