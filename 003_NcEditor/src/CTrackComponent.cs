/*
 * Records the end point of each motion frame as a track node through Module1.EnqueueTrackNode and
 * paces simulation with a native time gear. Real-machining frames arrive through Process.
 * Simulation frames arrive through _ParserSimulateCommand, which Configure hooks to the
 * SimulationMotion component's ParserCommand event, together with _EnterSimulation on Entering.
 * Both paths use _AddendToTrack, which also watches ${ext:...} messages for scan-cutting switches.
 * The static handlers reach state through ms_instance, which the constructor sets and _Finalize
 * clears, so only the instance constructed last is served.
 */
using System;


using Bravevia.MotionControl.Core;
using Bravevia.Utility;


namespace NcEditor
{
    /**
     * @brief T跟踪构件类
     * 
     * 在实际加工和仿真的状态加T指令，并显示当前插补指令执行的情况
     */
    public unsafe partial class CTrackComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        private bool m_bTraceInfo;                                                          //!< 是否跟踪信息

        private GWorkcoor m_GWorkcoor;                                                      //!< 工件坐标系【最新已找到：72个】
        /// <summary>
        /// Allocated in the constructor and freed in _Finalize; the static simulation handlers read
        /// and write its fields.
        /// </summary>
        private CTimeGear* m_pTimeGear;                                                     //!< 时间齿轮

        public static CTrackComponent ms_instance = null;                                   //!< 指向构件自身

        /// <summary>
        /// Invoked by _ParserSimulateCommand after a frame was tracked, with this component as
        /// sender.
        /// </summary>
        public TaskParserCommand m_AdditionalParserCommand;                                 //!< 附加指令处理(指向_ParserSimulateCommand函数)

        //判断当前机床是否处于扫图开启状态
        public bool m_bInSCMode = false;

        //EREQ端口值
        public int m_nPortValue = 0;

        //是否维持EREQ端口值
        public bool m_bSynPort = false;

        //记录上一个下发坐标
        public double m_nLastPosX = 0.0;
        /// <summary>
        /// Together with m_nLastPosX this forms a running position: displacement frames add to it,
        /// and header-only frames reset it from the owner's first two axes.
        /// </summary>
        public double m_nLastPosY = 0.0;
        /// <summary>
        /// 计算时间齿轮比率(确定模拟速度)
        /// </summary>
        private void _UpdateTimeGearRatio()
        {
            //model_v：用户坐标系层速度值（倍率）
            int model_v = Owner.UserFrp100;

            // Override mapping: 0 or less gives 1e-9, 1 to 10 give 0.1 to 1.0, 11 to 99 grow as
            // traced below, and 100 or more give double.MaxValue.
            if (model_v <= 0)
            {
                m_pTimeGear->MachineSpeed = 1e-9;
            } else if (model_v <= 10)
            {
                m_pTimeGear->MachineSpeed = (model_v / 10.0) < 1e-9 ? 1e-9 : (model_v / 10.0);
            } else if (model_v < 100)
            {
                double dVal = 1;

                //10 20 等增加10的倍数时（但是整数不等于100时），需要对dVal增加相同的倍数
                int nUnits = model_v - 10;
                int nTens = model_v - 10;
                // Below 20 there are no full tens, so nUnits stays at model_v - 10. For example, 15
                // gives 1.5.
                if (nTens >= 10)
                {
                    // From 20 up, each full ten above 10 doubles dVal and the remaining units add
                    // tenths; for example, 35 gives 25, which means two doublings (dVal 4) and 5
                    // units.
                    nTens = Math.DivRem(nTens, 10, out nUnits);
                    if (0 != nTens)
                    {
                        do
                        {
                            //dVal提高的倍数递增
                            dVal *= 2;
                            --nTens;
                        } while (0 != nTens);
                    }
                }
                // Continuing 35: (0.5 + 1) * 4 = 6. Likewise 20 gives (0 + 1) * 2 = 2, and 99
                // gives 1.9 * 256 = 486.4.
                dVal = (nUnits / 10.0 + 1) * dVal;
                m_pTimeGear->MachineSpeed = (dVal < 1e-9 ? 1e-9 : dVal);
            } else
            {
                // double.MaxValue lies above the 86400 threshold in _ParserSimulateCommand, so
                // frames are handled without throttling and no simulated time is added.
                m_pTimeGear->MachineSpeed = double.MaxValue;
            }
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
            // Needs at least seven characters so that "${ext:" and the closing brace both fit;
            // "${ext:}" itself passes with an empty body.
            return (strText_.Length >= 7) && (strText_.Substring(0, 6) == "${ext:") && (strText_.Substring(strText_.Length - 1, 1) == "}");
        }

        /**
        * @brief 解析指令(判断是否有开启/关闭扫图的命令)
        * @param strText_   需解析的指令
        */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool _TrySCMode(string strText_)
        {
            // Searched anywhere in the text, and the enabling form is tested first, so text
            // holding both switches enables. Either switch also drops any held EREQ state. Callers
            // in this class ignore the return value.
            if (strText_.IndexOf("OpenScanCutting=1") >= 0)//有开启扫图的命令
            {
                m_bInSCMode = true;

                //因为之前的EREQ信号可能在维持，此时需要及时清除维持状态
                m_bSynPort = false;
                m_nPortValue = 0;

                return true;
            }
            else if (strText_.IndexOf("OpenScanCutting=0") >= 0)//有关闭扫图的命令
            {
                m_bInSCMode = false;

                //因为之前的EREQ信号可能在维持，此时需要及时清除维持状态
                m_bSynPort = false;
                m_nPortValue = 0;

                return true;
            }
            return false;
        }

        /**
         * @brief 构造函数
        */
        public CTrackComponent()
        {
            // Sets the static instance the simulation handlers use; a later construction replaces
            // it.
            ms_instance = this;
            m_bTraceInfo = false;
            m_GWorkcoor = null;                                 //初始为空
            // A raw 32-byte block, then constructed in place; a null allocation leaves m_pTimeGear
            // null.
            CTimeGear* pTimeGear_ = (CTimeGear*)Module1.@new(24 + 8);     //分配大小为32的内存
            try
            {
                m_pTimeGear = (pTimeGear_ != null) ? Module1.ConstructTimeGear(pTimeGear_) : null;
            }
            catch
            {
                // Frees the raw block if construction throws, then rethrows.
                Module1.delete(pTimeGear_);
                throw;
            }
            m_bInSCMode = false;
            m_nPortValue = 0;
            m_nLastPosX = 0d;
            m_nLastPosY = 0d;
        }

        /// <summary>
        /// 构件数据的初始化
        /// </summary>
        /// <param name="addInType_"></param>
        /// <param name="buildError_"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string TraceInfoFlagStr = addInType_.Element.GetAttribute("TraceInfo");
            // Only the exact texts "true" and "True" enable tracing; anything else leaves it
            // false.
            if (TraceInfoFlagStr == "true" || TraceInfoFlagStr == "True")
            {
                m_bTraceInfo = true;
            }
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 进入仿真状态
        /// </summary>
        unsafe protected static void _EnterSimulation(object sender_, EventArgs e_)
        {
            if (ms_instance != null)
            {
                // Recomputes the speed from the current override and resets the gear, so a
                // simulation run starts from that speed.
                ms_instance._UpdateTimeGearRatio();
                Module1.ResetTimeGear(ms_instance.m_pTimeGear); //Reset函数
            }
        }

        /// <summary>
        /// 处理T跟踪指令
        /// </summary>
        /// <param name="sender_"></param>
        /// <param name="e_"></param>
        unsafe protected static void _ParserSimulateCommand(object sender_, TaskParserCommandEventAgrs e_)
        {
            if (ms_instance != null)
            {
                // 没有处理
                e_.IsProcessed = false;

                // 把Simulate.Speed与TimeGear.MachineSpeed同步
                if (ms_instance.m_pTimeGear->MachineSpeed < 0.01)
                {
                    // While the gear is near stopped (below 0.01, which covers the 1e-9 floor),
                    // every call rereads the override. The gear is reset only if the speed
                    // changed, so a raised override is picked up on the next frame.
                    double nOldSpeed_ = ms_instance.m_pTimeGear->MachineSpeed;
                    ms_instance._UpdateTimeGearRatio();
                    if (nOldSpeed_ != ms_instance.m_pTimeGear->MachineSpeed)
                    {
                        Module1.ResetTimeGear(ms_instance.m_pTimeGear);       //Reset函数
                    }
                }

                // 时间齿轮允许时才处理指令
                if (!(ms_instance.m_pTimeGear->MachineSpeed < 86400.0) || !(Module1.GetTimeGearRate(ms_instance.m_pTimeGear) > 1.0))
                {
                    // 自动检测机床速度变化
                    CTimeGear* pTimeGear_ = ms_instance.m_pTimeGear;
                    // Frames get here only when MachineSpeed is at least 86400 or GetTimeGearRate
                    // returns at most 1.0; otherwise IsProcessed stays false. The uint cast keeps
                    // the elapsed count right across TickCount rollover, and the ratio is
                    // rechecked once more than 250 ticks have passed since LastTick.
                    if ((uint)(System.Environment.TickCount - (int)pTimeGear_->LastTick) > 250)
                    {
                        double nOldSpeed_ = pTimeGear_->MachineSpeed;
                        ms_instance._UpdateTimeGearRatio();
                        if (nOldSpeed_ != ms_instance.m_pTimeGear->MachineSpeed)
                        {
                            Module1.ResetTimeGear(ms_instance.m_pTimeGear);   //Reset函数
                        }
                    }

                    System.IntPtr pCommand_ = e_.Command;
                    // 添加跟踪
                    if (ms_instance._AddendToTrack(pCommand_))
                    {
                        // _AddendToTrack returns true for messages and other non-motion frames, so
                        // only a failed enqueue leaves a frame unprocessed.
                        e_.IsProcessed = true;

                        // 用来控制机床的速度
                        if (ms_instance.m_pTimeGear->MachineSpeed < 86400.0)
                        {
                            // A frame's time is added to SimulateTime only while throttled.
                            double nTime_ = _GetTime(e_.Command);
                            pTimeGear_ = ms_instance.m_pTimeGear;
                            pTimeGear_->SimulateTime += nTime_;
                        }
                    }

                    // 下一个处理
                    if (e_.IsProcessed && null != ms_instance.m_AdditionalParserCommand)
                    {
                        // The chained handler sees only frames already marked processed.
                        ms_instance.m_AdditionalParserCommand(ms_instance, e_);
                    }
                }
            }
        }

        /// <summary>
        /// 订阅仿真的进入与指令解析（按时间齿轮控制仿真速度并加入轨迹），以及工件坐标偏移的变化
        /// </summary>
        public override void Configure()
        {
            m_GWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("Workcoor");
            // A missing Workcoor or SimulationMotion component is skipped silently, leaving that
            // feature unhooked.
            if (m_GWorkcoor != null)
            {
                m_GWorkcoor.WorkcoorOffsetChanged += _WorkcoorOffsetChanged;
            }
            AbstractTaskMotion pSimulation = RefComponentManager.GetComponent<AbstractTaskMotion>("SimulationMotion");
            if (pSimulation != null)
            {
                pSimulation.Entering += _EnterSimulation;
                pSimulation.ParserCommand += _ParserSimulateCommand;
            }
        }

        /// <summary>
        /// 实际加工时设备上发的指令加入轨迹
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool Process(IntPtr commandPtr_)
        {
            // The enqueue result is ignored and true is returned, so this component never reports
            // a failure to its caller.
            _AddendToTrack(commandPtr_);
            return true;
        }

        /// <summary>
        /// 运动帧的终点加入轨迹：解释器的帧带各轴位移，累加到上一个下发坐标；设备上发的帧只有帧头，取通道各轴的位置
        /// </summary>
        private bool _AddendToTrack(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Message)
            {
                // Only ${ext:...} messages are checked for scan-cutting switches; messages add no
                // track node and count as handled.
                string strText = ((CommandMessage*)pHeader)->GetMessageAnsi();
                if (_IsExtM801(strText))
                {
                    _TrySCMode(strText);
                }
                return true;
            }
            // Frame types other than Down and Message add nothing and count as handled.
            if (pHeader->CommandType != CommandType.Down)
            {
                return true;
            }
            if (pHeader->Size > sizeof(CommandMotion))
            {
                // Doubles follow the motion header when Size exceeds it, and the first two are
                // added to X and Y: last (10, 5) plus (2, -1) gives (12, 4).
                double* pDisplacement = (double*)((byte*)pHeader + sizeof(CommandMotion));
                m_nLastPosX += pDisplacement[0];
                m_nLastPosY += pDisplacement[1];
            }
            else
            {
                // A header-only frame carries no displacement, so the position is taken from axes
                // 0 and 1.
                m_nLastPosX = Owner.Axes[0].Position;
                m_nLastPosY = Owner.Axes[1].Position;
            }
            Machining.TrackNode node = new Machining.TrackNode { m_nType = (int)((CommandMotion*)pHeader)->MotionType, m_nX = m_nLastPosX, m_nY = m_nLastPosY };
            // The enqueue result becomes the return value, which _ParserSimulateCommand uses for
            // IsProcessed.
            return Module1.EnqueueTrackNode(null, &node);
        }

        /// <summary>
        /// 指令的执行时间（毫秒）：运动帧的帧时间和延时
        /// </summary>
        internal static double _GetTime(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Down)
            {
                // Motion frames divide Time by 1000, while delay frames return Time as is. A Time
                // of 2500 gives 2.5 for a Down frame and 2500 for a Delay frame; other types give
                // 0.
                return ((CommandMotion*)pHeader)->Time / 1000.0;
            }
            if (pHeader->CommandType == CommandType.Delay)
            {
                return ((CommandDelay*)pHeader)->Time;
            }
            return 0;
        }

        private void _Destroy()
        {
            if (m_GWorkcoor != null)
            {
                // Unhooks the workcoor handler before the native release in _Finalize.
                m_GWorkcoor.WorkcoorOffsetChanged -= _WorkcoorOffsetChanged;
            }
            _Finalize();
        }

        private void _Finalize()
        {
            // Clears the static only if it still points here, so disposing an older instance
            // leaves a newer one in place.
            if (ms_instance == this)
            {
                ms_instance = null;
            }
            Module1.delete(m_pTimeGear);
            m_pTimeGear = null;
        }

        unsafe protected static void _WorkcoorOffsetChanged(object sender, EventArgs e_)
        {
            // Does nothing when no communicate target is returned.
            CCommunicateTarget_CSharp* communicateTarget_CSharp = Module1.GetCommunicateTarget();
            if (communicateTarget_CSharp != null)
            {
                communicateTarget_CSharp->UpdateWorkcoorOffsetXByNCVariable();
                communicateTarget_CSharp->UpdateWorkcoorOffsetYByNCVariable();
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // Either path ends in _Finalize, which frees the gear; base.Dispose runs in finally.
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
