/*
 * Turns motion frames into track nodes and pulse-record entries, and paces simulation with a
 * native time gear. For real commands, Process records the axis positions in the pulse record and
 * enqueues a track node. Simulation commands arrive through the static _ParserSimulateCommand,
 * which reaches the component via ms_instance. The gear value comes from the owner's UserFrp100
 * through _UpdateTimeGearRatio; it is reset on each simulation entry and rechecked while commands
 * arrive. A simulation command is added to the track only when the gear check passes, and its time
 * is then added to the gear's run time. The constructor allocates the gear and a tube coordinate
 * translator natively, and both destruct paths free them.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Media.Media3D;
using System.Windows;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CTrackComponent3D : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        #region Variable Declaration
        private bool m_bTraceInfo;

        private GWorkcoor m_GWorkcoor;

        /// <summary>
        /// Native time gear created in the constructor; m_nGear holds the pacing value computed by
        /// _UpdateTimeGearRatio.
        /// </summary>
        private unsafe CTimeGear* m_pTimeGear;

        /// <summary>
        /// Latest constructed instance, used by the static simulation handlers; disposal clears it
        /// only if it still points to that instance.
        /// </summary>
        public static CTrackComponent3D ms_instance = null;
        /// <summary>
        /// Optional callback run after each simulation command that was added to the track.
        /// </summary>
        public TaskParserCommand m_AdditionalParserCommand;
        protected string m_strKeyOfTubeType;
        protected string m_strKeyOfCubicWidth;
        protected string m_strKeyOfCubicHeight;
        protected string m_strKeyOfCubicRadius;
        protected string m_strKeyOfCubicThickness;

        protected unsafe tubecoortranslator.CTubeCoorTranslator* m_pTranslator;
        protected double m_nCircleTubeRadiu;
        protected MockRotaryAxis m_pRotaryAxis;
        protected CTubeComponent m_pTubeInstance;
        protected int m_nCurrentEntityID;
        protected int m_nCurrentEntityIDForCopy;
        protected bool m_bVerticalInsert;

        protected static bool m_bSysMotionCmd = false;
        /// <summary>
        /// Nominal axis positions, sized to the channel's axes in Configure and advanced by each
        /// motion frame.
        /// </summary>
        protected double[] m_arrayNominals;
        protected double[] m_arrayPhysicals;
        protected bool m_bZMoved;
        protected bool m_bTaskMotion;
        protected bool m_bCompensate;
        #endregion

        #region Acceleration and Deceleration Control
        /// <summary>
        /// Maps UserFrp100 to a gear value. Values of 0 or less give 1e-9, 1 to 10 give a tenth of
        /// the value, 11 to 99 double for every full ten above 10 and scale the rest linearly, and
        /// 100 or more gives Double.MaxValue. For example, 35 gives n = 25, two doublings to 4 and
        /// a remainder of 5, so (0.5 + 1) * 4 = 6; 20 gives 2, and 99 gives 256 * 1.9 = 486.4.
        /// </summary>
        private unsafe void _UpdateTimeGearRatio()
        {
            int nFrp_t = Owner.UserFrp100;
            if (nFrp_t <= 0)
            {
                m_pTimeGear->m_nGear = 1e-9;
            }

            // Values of 0 or less also enter this branch, where the 1e-9 floor gives the same
            // result as the branch above.
            if (nFrp_t <= 10)
            {
                m_pTimeGear->m_nGear = nFrp_t / 10.0 < 1e-9 ? 1e-9 : nFrp_t / 10.0;
            }
            
            if (10 < nFrp_t && nFrp_t < 100)
            {
                double nFrpVaule_t = 1.0;
                int n = nFrp_t - 10;
                if (n >= 10)
                {
                    uint nTemp_t = (uint)n / 10;
                    n = n - (int)nTemp_t * 10;
                    
                    do
                    {
                        nFrpVaule_t *= 2;
                        --nTemp_t;
                    } while (nTemp_t > 0);
                }
                nFrpVaule_t = ((double)n / 10.0 + 1.00) * nFrpVaule_t;
                m_pTimeGear->m_nGear = nFrpVaule_t < 1e-9 ? 1e-9 : nFrpVaule_t;
            }
            
            if (nFrp_t >= 100)
            {
                m_pTimeGear->m_nGear = Double.MaxValue;
            }
        }

        /// <summary>
        /// Wraps an angle into [0, 360) by whole turns, so -30 becomes 330 and 725 becomes 5; the
        /// value pointed to is not changed.
        /// </summary>
        unsafe private double RegularizeAngle(double* nAngle_)
        {
            double result_t = *nAngle_;
            if (result_t < 0)
            {
                do
                {
                    result_t += 360.00;
                }
                while (result_t < 0);
            }

            if (result_t >= 360.00)
            {
                do
                {
                    result_t -= 360.00;
                }
                while (result_t >= 360.00);
            }

            return result_t;
        }
        #endregion
        #region Constructor And Destructor
        public unsafe CTrackComponent3D()
        {
            try
            {
                ms_instance = this;
                m_bTraceInfo = false;
                m_GWorkcoor = null;

                // Each native object is allocated raw and then constructed. If construction
                // throws, the finally block frees the raw block; once constructed, the object is
                // held by m_pTimeGear or m_pTranslator.
                CTimeGear* pTimeGear = (CTimeGear*)Module1.@new(32);
                bool bCreatedTimeGear = false;
                try
                {
                    m_pTimeGear = (pTimeGear == null ? null : Module1.ConstructTimeGear(pTimeGear));
                    bCreatedTimeGear = true;
                }
                finally
                {
                    if (!bCreatedTimeGear)
                    {
                        Module1.delete(pTimeGear);
                    }
                }

                tubecoortranslator.CTubeCoorTranslator* p1 = (tubecoortranslator.CTubeCoorTranslator*)Module1.@new(4);
                bool bCreatedTranslator = false;
                try
                {
                    m_pTranslator = p1 == null ? null : Module1.ConstructTubeCoorTranslator(p1);
                    bCreatedTranslator = true;
                }
                finally
                {
                    if (!bCreatedTranslator)
                    {
                        Module1.delete(p1);
                    }
                }


                m_nCircleTubeRadiu = 50;
                m_bCompensate = false;
                m_bZMoved = false;
                m_bTaskMotion = false;
                m_pTubeInstance = null;
                m_bVerticalInsert = false;
                m_nCurrentEntityID = -1;
                m_nCurrentEntityIDForCopy = -1;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region IMCReadInstruction Members
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            XmlElement This = addInType_.Element;

            // Only the exact strings true and True enable trace info; a missing attribute reads as
            // an empty string.
            string traceinfoStr = This.GetAttribute("TraceInfo");
            if (traceinfoStr == "true" || traceinfoStr == "True")
            {
                m_bTraceInfo = true;
            }

            // The tube and cubic attributes are kept as key strings, and an absent attribute is
            // stored as an empty string.
            this.m_strKeyOfTubeType 	= This.GetAttribute("TubeType");
            this.m_strKeyOfCubicWidth 	= This.GetAttribute("CubicWidth");
            this.m_strKeyOfCubicHeight 	= This.GetAttribute("CubicHeight");
            this.m_strKeyOfCubicRadius 	= This.GetAttribute("CubicRadius");
            this.m_strKeyOfCubicThickness = This.GetAttribute("CubicThickness");
            return base.Build(addInType_, ref buildError_);
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
            // The pulse record is fed before the track, both from the same frame.
            _AddToPulseRecord(commandPtr_);
            _AddendToTrack(commandPtr_);
            return true;
        }

        /// <summary>
        /// 订阅仿真的进入与指令解析，取管材构件和旋转轴
        /// </summary>
        public override void Configure()
        {
            m_GWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("Workcoor");
            m_pTubeInstance = RefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            m_pRotaryAxis = RefComponentManager.GetComponent<MockRotaryAxis>("RotaryAxis");
            // m_arrayNominals must exist before any motion frame reaches _AddendToTrack, so
            // Configure has to run before Process.
            m_arrayNominals = new double[Owner.Axes.Length];
            AbstractTaskMotion pSimulation = RefComponentManager.GetComponent<AbstractTaskMotion>("SimulationMotion");
            // Without a SimulationMotion component, no simulation handlers are attached and the
            // gear is never reset.
            if (pSimulation != null)
            {
                pSimulation.Entering += _EnterSimulation;
                pSimulation.ParserCommand += _ParserSimulateCommand;
            }
        }

        /// <summary>
        /// 运动帧的终点（名义坐标）加入轨迹：解释器的帧带各轴位移，设备上发的帧取通道各轴的位置。
        /// 管材坐标变换库不可得，坐标不做变换。
        /// </summary>
        private unsafe bool _AddendToTrack(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType != CommandType.Down)
            {
                return true;
            }
            double* pDisplacement = (double*)((byte*)pHeader + sizeof(CommandMotion));
            for (int i = 0; i < m_arrayNominals.Length; i++)
            {
                // Reads one displacement double per channel axis after the header, so the nominals
                // hold the running endpoint across frames.
                m_arrayNominals[i] = pHeader->Size > sizeof(CommandMotion) ? m_arrayNominals[i] + pDisplacement[i] : Owner.Axes[i].Position;
            }
            // The node type is the frame's motion type; only the first three axes are written,
            // with 0 for any missing axis.
            Machining.TrackNode node = new Machining.TrackNode { m_nType = (int)((CommandMotion*)pHeader)->MotionType };
            node.m_nX = m_arrayNominals.Length > 0 ? m_arrayNominals[0] : 0;
            node.m_nY = m_arrayNominals.Length > 1 ? m_arrayNominals[1] : 0;
            node.m_nZ = m_arrayNominals.Length > 2 ? m_arrayNominals[2] : 0;
            // Non-motion commands return true without touching the queue; motion frames return
            // whatever EnqueueTrackNode reports.
            return Module1.EnqueueTrackNode(null, &node);
        }

        protected static double _GetTime(IntPtr commandPtr_)
        {
            return CTrackComponent._GetTime(commandPtr_);
        }

        /// <summary>
        /// 下发的运动帧交给脉冲记录管理器（它只在记录打开时保存）
        /// </summary>
        protected unsafe void _AddToPulseRecord(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Down)
            {
                Machining.SendNode node = new Machining.SendNode { m_nType = (int)pHeader->CommandType, m_nTime = ((CommandMotion*)pHeader)->Time };
                // Unlike the track, the pulse record uses the channel's current axis positions
                // rather than the frame's displacement.
                node.m_nX = Owner.Axes.Length > 0 ? Owner.Axes[0].Position : 0;
                node.m_nY = Owner.Axes.Length > 1 ? Owner.Axes[1].Position : 0;
                node.m_nZ = Owner.Axes.Length > 2 ? Owner.Axes[2].Position : 0;
                Module1.TryAddSendNode(Module1.GetPulseRecordManager(), &node);
            }
        }

        private unsafe void _DestructMinaged()
        {
            _DestructUnminaged();
        }

        private unsafe void _DestructUnminaged()
        {
            // A newer instance that has replaced ms_instance keeps its reference.
            if (ms_instance == this)
            {
                ms_instance = null;
            }
            // Pointers are set to null after deletion, so no stale address stays in the fields.
            Module1.delete(m_pTimeGear);
            m_pTimeGear = null;
            Module1.delete(m_pTranslator);
            m_pTranslator = null;
        }

        protected static unsafe void _EnterSimulation(object sender_, EventArgs e_)
        {
            if (ms_instance != null)
            {
                // Each simulation entry recomputes the gear from the current UserFrp100 and resets
                // the gear's timing.
                ms_instance._UpdateTimeGearRatio();
                Module1.ResetTimeGear(ms_instance.m_pTimeGear);
            }
        }

        protected static unsafe void _ParserSimulateCommand(Object sender_, TaskParserCommandEventAgrs e_)
        {
            if (ms_instance != null)
            {
                // The command starts unprocessed and becomes processed only when the frame is
                // added to the track.
                e_.IsProcessed = false;
                
                // Below 0.01 the gear is recomputed on every command, so a raised UserFrp100 takes
                // effect at once; the gear is reset only if its value changed.
                if (ms_instance.m_pTimeGear->m_nGear < 0.01)
                {
                    double old_t = ms_instance.m_pTimeGear->m_nGear;
                    ms_instance._UpdateTimeGearRatio();
                    if (ms_instance.m_pTimeGear->m_nGear != old_t)
                    {
                        Module1.ResetTimeGear(ms_instance.m_pTimeGear);
                    }
                }


                // The command is handled unless the gear is under 86400 and GetTimeGearRate
                // reports more than 1.0; in that case nothing is added and IsProcessed stays
                // false.
                if (!(ms_instance.m_pTimeGear->m_nGear < 86400.00 && Module1.GetTimeGearRate(ms_instance.m_pTimeGear) > 1.0))
                {
                    // Otherwise the gear is recomputed only after more than 250 ticks have passed
                    // since m_nLastCalculateTick.
                    if ((uint)(Module1.GetTickCount() - ms_instance.m_pTimeGear->m_nLastCalculateTick) > 250.0)
                    {
                        double old_t = ms_instance.m_pTimeGear->m_nGear;
                        ms_instance._UpdateTimeGearRatio();
                        if (ms_instance.m_pTimeGear->m_nGear != old_t)
                        {
                            Module1.ResetTimeGear(ms_instance.m_pTimeGear);
                        }
                    }
                    
                    IntPtr pCommand_t = e_.Command;
                    if (ms_instance._AddendToTrack(pCommand_t))
                    {
                        e_.IsProcessed = true;
                        // When the gear is Double.MaxValue (UserFrp100 of 100 or more), the
                        // command's time is not added to the run time.
                        if (ms_instance.m_pTimeGear->m_nGear < 86400.00)
                        {
                            double nTime_t = _GetTime(e_.Command);
                            ms_instance.m_pTimeGear->m_nCurrentRunTime += nTime_t;
                        }
                    }
                    
                    // The extra callback sees only commands that reached the track.
                    if (e_.IsProcessed && ms_instance.m_AdditionalParserCommand != null)
	                {
		                    ms_instance.m_AdditionalParserCommand(ms_instance, e_);
	                }
                }
            }
        }
        #endregion

        #region Destructor
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both disposal paths free the native objects through _DestructUnminaged before the
            // base disposes in finally.
            if (disposing)
            {
                try
                {
                    _DestructMinaged();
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
                    _DestructUnminaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }
}
