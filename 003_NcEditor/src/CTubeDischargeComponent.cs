///////////////////////////////////////////////////////////
//  CTubeDischargeComponent.cs
//  Implementation of the Class CTubeDischargeComponent
//  Created on:      2011-6-22 16:12:56
/////////////////////////////////////////////////////////////////////////////
// Function:对CutOffEnd命令进行处理
/////////////////////////////////////////////////////////////////////////////
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    public partial class CTubeDischargeComponent : MCAbstractComponent<Channel> , IMCReadInstruction
    {
        /// <summary>
        /// Bound to the Enable parameter node; when false, OnMmTimerElapsed consumes cut signals
        /// without opening any port.
        /// </summary>
        protected bool m_bEnable = false;                   					  //!< 是否启用
        /// <summary>
        /// Compared with the cut length in OnMmTimerElapsed; an attribute in Build or the parameter
        /// node can replace this default.
        /// </summary>
        protected double m_nTubeDischargeOne = 1300.00;                           //!< 管体报警卸载位置1
        /// <summary>
        /// Checked independently of position 1, so a cut at least this long opens both ports.
        /// </summary>
        protected double m_nTubeDischargeTwo = 2700.00;                           //!< 管体报警卸载位置2
        /// <summary>
        /// Found under SimulationMotion; its Entering and Left events toggle ms_bEnterSimuTask.
        /// </summary>
        protected ITaskMotion m_motionTaskSimu = null;           					  //!< 虚拟Task
        protected ITaskMotion m_motionTaskReal = null;           					  //!< 实际Task
        /// <summary>
        /// Static, set on simulation entry and cleared on leave.
        /// </summary>
        static protected bool ms_bEnterSimuTask = false;          			      //!< 是否加载上虚拟Task
        /// <summary>
        /// Static, true between TaskMotion's Entering and Left events; cut handling acts only while
        /// it is set.
        /// </summary>
        static protected bool ms_bEnterRealTask = false;           					  //!< 是否加载上实际Task
        /// <summary>
        /// Looked up in Configure as TubeDisPortOne; set true on a long enough cut and false when
        /// its countdown ends.
        /// </summary>
        protected IMCBitPort m_pTubeDisPortOne = null;          					  //!< 1号固体报警卸载端口的指针
        protected IMCBitPort m_pTubeDisPortTwo = null;          					  //!< 2号固体报警卸载端口的指针
        /// <summary>
        /// Raised by _TryCutOffMode on a CutOffEnd message and consumed by the next timer tick.
        /// </summary>
        protected bool m_bTubeCutEnd = false;                                         //!< 是否是扩展状态
        /// <summary>
        /// Read through GetOrign(1) in Configure and on each counted cut.
        /// </summary>
        protected GWorkcoor m_GWorkcoor = null;                            			  //!< 指向工件坐标系【最新已找到：72个】
        /// <summary>
        /// The origin at the previous counted cut; the distance from it to the current origin is
        /// taken as the cut length.
        /// </summary>
        static protected double ms_nWorkcoorYRec = 0.00;                              //!< 记录坐标偏置
        /// <summary>
        /// Timer ticks left before port 1 is switched off; 1000 when opened and 0 when idle.
        /// </summary>
        protected int m_nOpenDelayTimeOne = 0;                                        //!< 1号管端开延时等待计数
        protected int m_nOpenDelayTimeTwo = 0;                                        //!< 2号管端开延时等待计数
        static protected bool ms_bNeedSave = false;                                   //!< 保存参数标志


        /// <summary>
        /// The static fields are reset too, so constructing another instance also resets the shared
        /// task and origin state.
        /// </summary>
        public CTubeDischargeComponent()
        {
        	m_bEnable = false;
            m_nTubeDischargeOne = 1300.00;                      //默认卸载位置是当前坐标向前1300；                               
            m_nTubeDischargeTwo = 2700.00;                      //默认卸载位置是当前坐标向前2700；                        
            m_motionTaskSimu = null;
            m_motionTaskReal = null;
            ms_bEnterSimuTask = false;
            ms_bEnterRealTask = false;
            m_pTubeDisPortOne = null;
            m_pTubeDisPortTwo = null;
            m_bTubeCutEnd = false;
            m_GWorkcoor = null;
            m_nOpenDelayTimeOne = 0;
            m_nOpenDelayTimeTwo = 0;
            ms_nWorkcoorYRec = 0.00;
            ms_bNeedSave = false;
        }

        /**
        * @brief 析构函数
        */
        private void _Destroy()
        {
        }
        /**
        * @brief 析构函数
        */
        private void _Finalize()
        {
        }
        
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // 从配置文件中读取卸载位置
            System.Xml.XmlElement element_ = addInType_.Element;

            string strValue_ = element_.GetAttribute("TubeDischargeOne");
            if (strValue_.Length > 0)
            {
                // Empty or missing attributes keep the defaults. Non-numeric text makes
                // double.Parse throw, and parsing follows the current culture.
                m_nTubeDischargeOne = double.Parse(strValue_);
            }
            strValue_ = element_.GetAttribute("TubeDischargeTwo");
            if (strValue_.Length > 0)
            {
                m_nTubeDischargeTwo = double.Parse(strValue_);
            }    
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
            // Registers a parameter category under the component's name. Enable goes through
            // IsEnable and Enable, and the two positions read and write the fields directly with a
            // [1,10000] verifier.
            ParameterCategoryNode nodeEgdDischarge_ = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            nodeEgdDischarge_.CreateParamterNode<bool>("Enable"
                 , () => IsEnable()
                 , (value_) => Enable(value_)
                 , () => GetEnableProperty());              
            nodeEgdDischarge_.CreateParamterNode<double>("TubeDischargeOne", ParameterUnit.Length
                , () => m_nTubeDischargeOne
                , (value_) => m_nTubeDischargeOne = value_
                , () => GetTubeDischargeOneProperty()
                , () => ParameterVerifyFactory.Create("[1,10000]"));
            nodeEgdDischarge_.CreateParamterNode<double>("TubeDischargeTwo", ParameterUnit.Length
               , () => m_nTubeDischargeTwo
               , (value_) => m_nTubeDischargeTwo = value_
               , () => GetTubeDischargeTwoProperty()
               , () => ParameterVerifyFactory.Create("[1,10000]"));
        }

        public override void UnInitialize()
        {
            // Removes the timer handler that Configure added.
            Owner.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            base.UnInitialize();
        }

        public ParameterProperty GetEnableProperty()
        {
            return new ParameterProperty { Name = "管体卸载", Desc = "切断后按管长打开卸载端口", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetTubeDischargeOneProperty()
        {
            return new ParameterProperty { Name = "卸载位置1", Desc = "切下的管长达到此值时打开1号卸载端口", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetTubeDischargeTwoProperty()
        {
            return new ParameterProperty { Name = "卸载位置2", Desc = "切下的管长达到此值时打开2号卸载端口", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public override void Configure()
        {
            m_GWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("Workcoor");
            // Ports and tasks are found by reference name; a missing port stays null and is
            // skipped on every tick.
            m_pTubeDisPortOne = RefBitPortManager.GetBitPort("TubeDisPortOne");
            m_pTubeDisPortTwo = RefBitPortManager.GetBitPort("TubeDisPortTwo");
            m_motionTaskSimu = RefComponentManager.GetComponent<ITaskMotion>("SimulationMotion");
            if (m_motionTaskSimu != null)
            {
                m_motionTaskSimu.Entering += _EnterTaskSimu;
                m_motionTaskSimu.Left += _LeftTaskSimu;
            }
            m_motionTaskReal = RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            if (m_motionTaskReal != null)
            {
                // Attached as a lambda, so unlike the other handlers it cannot be detached by
                // name.
                m_motionTaskReal.Entering += (sender_, e_) => ms_bEnterRealTask = true;
                m_motionTaskReal.Left += _LeftTaskReal;
            }
            if (m_GWorkcoor != null)
            {
                // The origin at configuration time is the baseline that the first cut is measured
                // from.
                ms_nWorkcoorYRec = m_GWorkcoor.GetOrign(1);
            }
            Owner.Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;
        }

        /// <summary>
        /// 扩展指令 ${ext:CutOffEnd} 表示一段管切断
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            // Only Message frames are read, and an ${ext:...} message containing CutOffEnd raises
            // m_bTubeCutEnd; every frame returns true.
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Message)
            {
                string strText = ((CommandMessage*)pHeader)->GetMessageAnsi();
                if (_IsExtM801(strText))
                {
                    _TryCutOffMode(strText);
                }
            }
            return true;
        }

        /// <summary>
        /// 加工中切断时，切下的管长（Y工件原点自上次切断移过的距离）达到卸载位置的端口打开 1 秒
        /// </summary>
        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Each tick counts an open port down first, and the port goes off when its count
            // reaches 0. The count still runs when the port is null.
            if (m_nOpenDelayTimeOne > 0 && --m_nOpenDelayTimeOne == 0 && m_pTubeDisPortOne != null)
            {
                m_pTubeDisPortOne.Value = false;
            }
            if (m_nOpenDelayTimeTwo > 0 && --m_nOpenDelayTimeTwo == 0 && m_pTubeDisPortTwo != null)
            {
                m_pTubeDisPortTwo.Value = false;
            }
            // The flag is cleared before the enable checks, so a cut seen while disabled, outside
            // a real task or without a workcoor is dropped and the baseline is not moved. The next
            // counted cut then spans back to the last counted one.
            if (!m_bTubeCutEnd)
            {
                return;
            }
            m_bTubeCutEnd = false;
            if (!m_bEnable || !ms_bEnterRealTask || m_GWorkcoor == null)
            {
                return;
            }
            // Example: baseline 500 and origin now 2300 give length 1800, which opens port 1 (at
            // least 1300) but not port 2 (below 2700); 2300 becomes the baseline.
            double nOrign = m_GWorkcoor.GetOrign(1);
            // Math.Abs makes the direction of the origin move irrelevant.
            double nLength = Math.Abs(nOrign - ms_nWorkcoorYRec);
            ms_nWorkcoorYRec = nOrign;
            if (nLength >= m_nTubeDischargeOne && m_pTubeDisPortOne != null)
            {
                m_pTubeDisPortOne.Value = true;
                // Opening restarts the count at 1000, even if the port is already open.
                m_nOpenDelayTimeOne = 1000;
            }
            if (nLength >= m_nTubeDischargeTwo && m_pTubeDisPortTwo != null)
            {
                m_pTubeDisPortTwo.Value = true;
                m_nOpenDelayTimeTwo = 1000;
            }
        }

        /// <summary>
        /// Same range as the verifier given to the parameter node in Initialize.
        /// </summary>
        public IParameterVerify GetTubeDischargeOneVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }

        public double GetTubeDischargeOne()
        {
            return m_nTubeDischargeOne;
        }

        public void SetTubeDischargeOne(double nTubeDischargeOne_)
        {
            // Stores the value as given; there is no range check here.
            m_nTubeDischargeOne = nTubeDischargeOne_;
        }

        public IParameterVerify GetTubeDischargeTwoVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }

        public double GetTubeDischargeTwo()
        {
            return m_nTubeDischargeTwo;
        }

        public void SetTubeDischargeTwo(double nTubeDischargeTwo_)
        {
            m_nTubeDischargeTwo = nTubeDischargeTwo_;
        }

        public static void _EnterTaskSimu(object sender_, EventArgs e_)
        {
            ms_bEnterSimuTask = true;
        }

        public static void _LeftTaskSimu(object sender_, MotionLeaveEventAgrs e_)
        {
            ms_bEnterSimuTask = false;
        }
        /// <summary>
        /// Clearing this stops cut handling until TaskMotion is entered again.
        /// </summary>
        public static void _LeftTaskReal(object sender_, MotionLeaveEventAgrs e_)
        {
            ms_bEnterRealTask = false;
        }

        /**
        * @brief 判断是否为扩展CutOff指令
        *
        * @param strText_   需判断的指令
        * @return 如果扩展CutOff指令就返回True  否则返回False
        */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool _IsExtM801(string strText_)
        {
            int isOK;
            // Same test as CTrackComponent._IsExtM801: at least seven characters, starting with
            // "${ext:" and ending with a brace.
            if (strText_.Length >= 7 && strText_.Substring(0, 6) == "${ext:" && strText_.Substring(strText_.Length - 1, 1) == "}")
            {
                isOK = 1;
            }
            else
            {
                isOK = 0;
            }
            // The byte detour yields the same bool as isOK != 0.
            return ((Byte)isOK) != 0;
        }

        /**
         * @brief 解析指令( 判断是否有CutOff指令)
         * 
         * @param strText_   需解析的指令
        */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool _TryCutOffMode(string strText_)
        {
            // A substring match, so CutOffEnd anywhere inside the ${ext:...} body raises the flag.
            if (strText_.IndexOf("CutOffEnd") >= 0)//有M801扩展指令
            {
                m_bTubeCutEnd = true;
                return true;
            }
            return false;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected bool IsEnable()
        {
            return m_bEnable;
        }
        protected void Enable([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool bEnable_)
        {
            m_bEnable = bEnable_;
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // e true runs _Destroy and false runs _Finalize; both are empty here, and base.Dispose
            // runs in finally either way.
            if (e)
            {
                try
                {
                    _Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    _Finalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
