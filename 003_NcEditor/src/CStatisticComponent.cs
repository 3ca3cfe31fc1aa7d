/*
 * Collects per-run machining statistics into an unmanaged StatisticItem and keeps lifetime totals
 * that are exposed as parameters. Configure subscribes static handlers to the task and simulation
 * motion objects, and these handlers reach the component through the static Instance. Entering
 * either motion calls _BeginStatistic, which resets the item, stamps the start time, records the
 * flags and the axis baseline, and opens the item. While the item is open, each command from
 * Process or from the simulation parser goes through _Statistic, which adds lengths, times, delays
 * and main port counts. Leaving calls _EndStatistic, which marks a normal or abnormal end, stamps
 * the end time, passes the item to the statistic manager and resets it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

using Machining;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public partial class CStatisticComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        #region Variable Declaration
        /// <summary>
        /// Unmanaged record for the current run, allocated in the constructor and freed by both
        /// destruct paths; its m_bOpen field gates all accumulation.
        /// </summary>
        protected unsafe StatisticItem* m_pStatisticItem;
        /// <summary>
        /// Leftover microseconds below one millisecond, kept per bucket by _AddTimeCost so that
        /// fractions carry into the next frame.
        /// </summary>
        protected int m_nRemainingG00TimeCost;
        protected int m_nRemainingGxxTimeCost;
        protected int m_nRemainingTotalTimeCost;
        /// <summary>
        /// Entity number from the last FilePositionNce command.
        /// </summary>
        protected int m_nEntityID;
        /// <summary>
        /// Index of the MainPort bit port, or -1 when Initialize finds no such port.
        /// </summary>
        protected int m_nMainPortIndex;
        /// <summary>
        /// True when the last Port command for the main port switched it on; drives both cam
        /// counting and main port time.
        /// </summary>
        protected bool m_bMainPortOpen;
        protected int m_nMainPortOnRemainingTimeCost;
        protected int m_nMainPortOffRemainingimeCost;
        /// <summary>
        /// Last state set through SetPerforateState; 0 starts a perforation and 1 ends it.
        /// </summary>
        protected int m_nPerforateState;
        /// <summary>
        /// Time of the first real (non-simulation) run, in _time64 seconds; stays 0 until that run.
        /// </summary>
        protected Int64 m_nFirstRunTime;
        /// <summary>
        /// Lifetime totals exposed as parameters; the run time advances each time it is read.
        /// </summary>
        protected Int64 m_nTotalRunTime;
        protected double m_nTotalRunLength;
        protected double m_nTotalG00Length;
        protected double m_nTotalGxxLength;
        protected double m_nXRunLength;
        protected double m_nYRunLength;
        protected double m_nZRunLength;
        protected ITaskMotion m_motionTask;
        protected ITaskMotion m_motionSimu;
        protected CRunningStateComponent m_RefRunningStateComponent;
        /// <summary>
        /// Latest constructed instance. Every static event handler works on it and does nothing
        /// while it is null.
        /// </summary>
        protected static CStatisticComponent Instance = null;
        #endregion
        
        #region Constructor And Destructor
        public unsafe CStatisticComponent()
        {
            try
            {
                Instance = this;
                // The allocation must come before Reset, which overwrites the whole item through
                // this pointer.
                m_pStatisticItem = (StatisticItem*)Module1.@new(376);
                Reset();
                m_nFirstRunTime = 0;
                m_nTotalRunTime = 0;
                m_nTotalRunLength = 0;
                m_nTotalG00Length = 0;
                m_nTotalGxxLength = 0;
                m_nXRunLength = 0;
                m_nYRunLength = 0;
                m_nZRunLength = 0;
                m_motionTask = null;
                m_motionSimu = null;
                m_RefRunningStateComponent = null;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Both destruct paths clear Instance, free the item and null the pointer, so a repeated
        /// call skips the delete.
        /// </summary>
        unsafe private void _DestructManaged()
        {
            CStatisticComponent.Instance = null;

            StatisticItem* pStatisticItem = m_pStatisticItem;
            if (pStatisticItem != null)
            {
                Module1.delete(pStatisticItem);
                m_pStatisticItem = null;
            }
        }

        unsafe private void _DestructUnmanaged()
        {
            CStatisticComponent.Instance = null;

            StatisticItem* pStatisticItem = m_pStatisticItem;
            if (pStatisticItem != null)
            {
                Module1.delete(pStatisticItem);
                m_pStatisticItem = null;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Base disposal runs in finally, so it happens even if freeing the item throws.
            if (disposing)
            {
                try 
                {
                    _DestructManaged();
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
                    _DestructUnmanaged();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
        #endregion

        #region IMCReadInstruction Members
        public override void Initialize()
        {
            base.Initialize();

            IMCBitPort port_t = RefBitPortManager.GetBitPort("MainPort");
            m_nMainPortIndex = (port_t == null) ? -1 : port_t.Index;

            // CurrentTime is a read-only state node that returns _time64 on each read.
            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode("CurrentTime", _GetCurrentTime);

            ParameterCategoryNode _node_t = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            _node_t.CreateParamterNode("FirstRunTime", ParameterUnit.None, GetFirstRunTime, SetFirstRunTime);
            // Reading TotalRunTime calls AddAndGetTotalRunTime, so every read also adds the time
            // elapsed since the previous read.
            _node_t.CreateParamterNode("TotalRunTime", ParameterUnit.None, AddAndGetTotalRunTime, SetTotalRunTime);
            _node_t.CreateParamterNode("TotalRunLength", ParameterUnit.None, GetTotalRunLength, SetTotalRunLength);
            _node_t.CreateParamterNode("TotalG00Length", ParameterUnit.None, GetTotalG00Length, SetTotalG00Length);
            _node_t.CreateParamterNode("TotalGxxLength", ParameterUnit.None, GetTotalGxxLength, SetTotalGxxLength);
            _node_t.CreateParamterNode("XRunLength", ParameterUnit.None, GetXRunLength, SetXRunLength);
            _node_t.CreateParamterNode("YRunLength", ParameterUnit.None, GetYRunLength, SetYRunLength);
            _node_t.CreateParamterNode("ZRunLength", ParameterUnit.None, GetZRunLength, SetZRunLength);
            // PerforateState goes through SetPerforateState, so writing it starts or ends a
            // perforation rather than only storing a number.
            _node_t.CreateParamterNode("PerforateState", ParameterUnit.None, GetPerforateState, SetPerforateState);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
            // Real commands also update the entity number; simulation commands arriving through
            // _ParserSimulationCommand only go through _Statistic.
            _Statistic(commandPtr_);
            _StatisticInformation(commandPtr_);
            return true;
        }

        public static void _ParserSimulationCommand(Object sender_, TaskParserCommandEventAgrs e_)
        {
            if (Instance != null)
            {
                IntPtr pcmd_t = e_.Command;
                Instance._Statistic(pcmd_t);
            }
        }
        #endregion
        
        #region Delegate
        protected unsafe Int64 _GetCurrentTime()
        {   
            return Module1._time64(null);
        }

        protected Int64 GetFirstRunTime()
        {
            return m_nFirstRunTime;
        }
 
        protected void SetFirstRunTime(Int64 nValue_)
        {
            m_nFirstRunTime = nValue_;
        }

        protected Int64 GetTotalRunTime()
        {
            return m_nTotalRunTime;
        }

        protected void SetTotalRunTime(Int64 nValue_)
        {
            m_nTotalRunTime = nValue_;
        }

        protected double GetTotalRunLength()
        {
            return m_nTotalRunLength;
        }

        protected void SetTotalRunLength(double nValue_)
        {
            m_nTotalRunLength = nValue_;
        }

        protected double GetTotalG00Length()
        {
            return m_nTotalG00Length;
        }

        protected void SetTotalG00Length(double nValue_)
        {
            m_nTotalG00Length = nValue_;
        }

        protected double GetTotalGxxLength()
        {
            return m_nTotalGxxLength;
        }

        protected void SetTotalGxxLength(double nValue_)
        {
            m_nTotalGxxLength = nValue_;
        }

        protected double GetXRunLength()
        {
            return m_nXRunLength;
        }

        protected void SetXRunLength(double nValue_)
        {
            m_nXRunLength = nValue_;
        }

        protected double GetYRunLength()
        {
            return m_nYRunLength;
        }

        protected void SetYRunLength(double nValue_)
        {
            m_nYRunLength = nValue_;
        }

        protected double GetZRunLength()
        {
            return m_nZRunLength;
        }

        protected void SetZRunLength(double nValue_)
        {
            m_nZRunLength = nValue_;
        }

        protected int GetPerforateState()
        {
            return m_nPerforateState;
        }

        /// <summary>
        /// Writes equal to the current state are ignored. State 0 records the start tick and begins
        /// a perforation. State 1 ends it and, if the previous state was 0 with a start tick, adds
        /// the elapsed ticks to the item's run time; for example, start 5000 and end 7500 add 2500.
        /// Any other value is only stored and forwarded.
        /// </summary>
        protected unsafe void SetPerforateState(int nState_)
        {
            int nState = m_nPerforateState;
            if (nState_ != nState)
            {
                if (nState_ == 0)
                {
                    Module1.s_nPerforateBeginTick = Module1.GetTickCount();
                    Module1.BeginPerforate();
                }
                else if (nState_ == 1)
                {
                    if (nState == 0 && Module1.s_nPerforateBeginTick != 0)
                    {
                        Int64 interval_t = Module1.GetTickCount() - Module1.s_nPerforateBeginTick;
                        // Clearing the start tick stops the same interval from being added twice.
                        Module1.s_nPerforateBeginTick = 0;
                        if (interval_t > 0)
                        {
                            m_pStatisticItem->m_iTotalRunTime += (int)interval_t;
                        }
                    }
                    Module1.EndPerforate();
                }
                
                m_nPerforateState = nState_;

                // Mirrors the new state into the running state component when Configure found one.
                CRunningStateComponent _RunningState_t = m_RefRunningStateComponent;
                if (_RunningState_t != null)
                {
                    _RunningState_t.SetPerforateState(nState_);
                }
            }
        }

        /// <summary>
        /// Accumulates wall time only once a first run time exists. Bit 0 of
        /// Module1.s_nLastRunTimeInitFlags guards a one-time initialization of the last read time,
        /// so the first call adds 0. Later calls add the current time minus the last read; for
        /// example, last 1000 and now 1060 add 60.
        /// </summary>
        protected unsafe Int64 AddAndGetTotalRunTime()
        {

            if (m_nFirstRunTime > 0)
            {
                if ((Module1.s_nLastRunTimeInitFlags & 1) == 0)
                {
                    Module1.s_nLastRunTimeInitFlags |= 1;
                    try
                    {
                        Module1.s_nLastRunTime = Module1._time64(null);
                    }
                    catch
                    {
                        // Clearing bit 0 again lets the next call retry the initialization after a
                        // failure.
                        Module1.s_nLastRunTimeInitFlags &= 4294967294;
                        throw;
                    }
                }

                Int64 nCurrentTime_t = Module1._time64(null);
                m_nTotalRunTime += nCurrentTime_t - Module1.s_nLastRunTime;
                Module1.s_nLastRunTime = nCurrentTime_t;
            }
            
            return m_nTotalRunTime;
        }

        protected static void _EnterTask(object sender_, EventArgs e_)
        {
            if (Instance != null)
            {
                // A real task counts as a selection when IsSelection is set; a simulation counts
                // as one when LineNoFrom or LineNoTo is nonzero.
                AbstractTaskMotionWithSelection selectionMotion = Instance.m_motionTask as AbstractTaskMotionWithSelection;
                bool bSelect = (selectionMotion != null && selectionMotion.IsSelection) ? true : false;
                Instance._BeginStatistic(false, bSelect);
            }
        }

        protected static void _EnterSimulation(object sender_, EventArgs e_)
        {
            if (Instance != null)
            {
                AbstractTaskMotionWithSelection selectionMotion = Instance.m_motionSimu as AbstractTaskMotionWithSelection;
                bool bSelect = (selectionMotion != null && (selectionMotion.LineNoFrom != 0 || selectionMotion.LineNoTo != 0)) ? true : false;
                Instance._BeginStatistic(true, bSelect);
            }
        }

        unsafe protected static void _LeftSimulation(object sender_, MotionLeaveEventAgrs e_)
        {
            if (Instance != null)
            {
                // Simulation run time is not measured: the total is the accumulated buffer time
                // multiplied by the value this call returns. Unlike _LeftTask, the record is ended
                // without checking m_bOpen.
                int nLookAheadTime_t = Module1.SendTargetMessage(0, 32820, 0, 0);
                StatisticItem* pStatisticItem = Instance.m_pStatisticItem;
                pStatisticItem->m_iTotalRunTime = pStatisticItem->m_iBufferTime * nLookAheadTime_t;
                Instance._EndStatistic(e_.Normal);
            }
        }

        unsafe protected void _EndStatistic([MarshalAs(UnmanagedType.U1)] bool bNormal_)
        {
            // Sets bit 2 of the byte at offset 320 to bNormal_ and keeps every other bit, using b
            // ^ ((b ^ v) & 4). For example, byte 3 with normal true gives (3 ^ 4) & 4 = 4, then 4
            // ^ 3 = 7; byte 7 with normal false gives 4 ^ 7 = 3.
            StatisticItem* pItem = (StatisticItem*)((Byte*)m_pStatisticItem + 320);
            *(sbyte*)pItem = (sbyte)((*(Byte*)pItem ^ ((Byte)(((bNormal_ ? 1 : 0) << 2)))) & 4 ^ *(Byte*)pItem);
            // The end time is written as a SYSTEMTIME at offset 304 of the item.
            Module1.GetLocalTime((_SYSTEMTIME*)((Byte*)m_pStatisticItem + 304));
            // Reset then zeroes the item, which also clears m_bOpen, so no further commands are
            // counted until the next start.
            Module1.AddStatisticItem(Module1.GetStatisticManager(), m_pStatisticItem);
            Reset();
        }

        /// <summary>
        /// 加工与仿真的进入、离开开始和结束一次统计；仿真的指令经 _ParserSimulationCommand 统计
        /// </summary>
        public override void Configure()
        {
            // The running state component and both motion objects may be absent; missing ones stay
            // null, and their events are not subscribed.
            m_RefRunningStateComponent = RefComponentManager.GetComponent<CRunningStateComponent>("RunningState");
            m_motionTask = RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            if (m_motionTask != null)
            {
                m_motionTask.Entering += _EnterTask;
                m_motionTask.Left += _LeftTask;
            }
            m_motionSimu = RefComponentManager.GetComponent<ITaskMotion>("SimulationMotion");
            if (m_motionSimu != null)
            {
                m_motionSimu.Entering += _EnterSimulation;
                m_motionSimu.Left += _LeftSimulation;
                AbstractTaskMotion pSimulation = m_motionSimu as AbstractTaskMotion;
                if (pSimulation != null)
                {
                    // Simulation commands arrive through this parser event instead of Process.
                    pSimulation.ParserCommand += _ParserSimulationCommand;
                }
            }
        }

        protected unsafe static void _LeftTask(object sender_, MotionLeaveEventAgrs e_)
        {
            // Only an open item is ended, so a Left without a matching Entering adds nothing.
            if (Instance != null && Instance.m_pStatisticItem->m_bOpen != 0)
            {
                Instance._EndStatistic(e_.Normal);
            }
        }

        /// <summary>
        /// 清空统计项和不足一毫秒的余下时间
        /// </summary>
        protected unsafe void Reset()
        {
            *m_pStatisticItem = default(StatisticItem);
            m_nRemainingG00TimeCost = 0;
            m_nRemainingGxxTimeCost = 0;
            m_nRemainingTotalTimeCost = 0;
            m_nMainPortOnRemainingTimeCost = 0;
            m_nMainPortOffRemainingimeCost = 0;
            m_bMainPortOpen = false;
            m_nEntityID = 0;
        }

        /// <summary>
        /// 开始一次统计：记下开始时刻、是否仿真（标志位 0）和是否选段（位 1），首次运行时记下首次运行时间
        /// </summary>
        protected unsafe void _BeginStatistic([MarshalAs(UnmanagedType.U1)] bool bSimulation_, [MarshalAs(UnmanagedType.U1)] bool bSelect_)
        {
            // Reset clears the remainders and the main port flag left from any earlier run before
            // the new start time is written.
            Reset();
            Module1.GetLocalTime(&m_pStatisticItem->m_BeginTime);
            m_pStatisticItem->m_nFlags = (byte)((bSimulation_ ? 1 : 0) | (bSelect_ ? 2 : 0));
            // Current axis positions become the baseline that _StatisticMotionLength measures the
            // first frame from; at most three axes are kept.
            for (int i = 0; i < m_arrayLastPosition.Length && i < Owner.Axes.Length; i++)
            {
                m_arrayLastPosition[i] = Owner.Axes[i].Position;
            }
            // Simulations never set the first run time, and once it is set it is not changed here.
            if (m_nFirstRunTime == 0 && !bSimulation_)
            {
                m_nFirstRunTime = Module1._time64(null);
            }
            m_pStatisticItem->m_bOpen = 1;
        }

        /// <summary>
        /// 设备上发的指令：当前的图元号
        /// </summary>
        protected unsafe void _StatisticInformation(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            // Only FilePositionNce commands carry an entity number; it is kept both in the field
            // and in the item.
            if (pHeader->CommandType == CommandType.FilePositionNce)
            {
                m_nEntityID = ((CommandFilePositionNce*)pHeader)->EntityID;
                m_pStatisticItem->m_nEntityID = m_nEntityID;
            }
        }

        /// <summary>
        /// 运动帧的长度：解释器的帧带各轴位移，设备上发的帧只有帧头，取通道各轴位置的变化
        /// </summary>
        protected unsafe void _StatisticMotionLength(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType != CommandType.Down)
            {
                return;
            }
            double[] arrayDistance = new double[m_arrayLastPosition.Length];
            for (int i = 0; i < arrayDistance.Length && i < Owner.Axes.Length; i++)
            {
                // Frames larger than CommandMotion carry one displacement double per axis after
                // the header, which is added to the last position. Shorter frames fall back to the
                // axis's current position.
                double nPosition = pHeader->Size > sizeof(CommandMotion)
                    ? m_arrayLastPosition[i] + ((double*)((byte*)pHeader + sizeof(CommandMotion)))[i]
                    : Owner.Axes[i].Position;
                arrayDistance[i] = nPosition - m_arrayLastPosition[i];
                m_arrayLastPosition[i] = nPosition;
            }
            // Only the first three axes count. For example, a frame moving X by 3 and Y by 4 adds
            // 5 to the path length and 3 and 4 to the X and Y totals. Axes the channel lacks keep
            // a distance of 0.
            double nLength = Math.Sqrt(arrayDistance[0] * arrayDistance[0] + arrayDistance[1] * arrayDistance[1] + arrayDistance[2] * arrayDistance[2]);
            // Frames without the Gxx bit count toward the G00 totals.
            if ((((CommandMotion*)pHeader)->MotionType & MotionType.Gxx) == 0)
            {
                m_nTotalG00Length += nLength;
                m_pStatisticItem->m_nG00Length += nLength;
            }
            else
            {
                m_nTotalGxxLength += nLength;
                m_pStatisticItem->m_nGxxLength += nLength;
            }
            m_nTotalRunLength += nLength;
            m_nXRunLength += Math.Abs(arrayDistance[0]);
            m_nYRunLength += Math.Abs(arrayDistance[1]);
            m_nZRunLength += Math.Abs(arrayDistance[2]);
        }

        /// <summary>
        /// 运动帧的时间（微秒）累计为毫秒，不足一毫秒的部分留到下一帧
        /// </summary>
        protected unsafe void _StatisticMotionTime(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType != CommandType.Down)
            {
                return;
            }
            int nTime = ((CommandMotion*)pHeader)->Time;
            // Buffer, G00 and Gxx time each round with their own remainder. For example, 600 µs of
            // G00 and 600 µs of Gxx add 1 ms to buffer time but 0 to each of the other two.
            m_pStatisticItem->m_iBufferTime += _AddTimeCost(ref m_nRemainingTotalTimeCost, nTime);
            if ((((CommandMotion*)pHeader)->MotionType & MotionType.Gxx) == 0)
            {
                m_pStatisticItem->m_iG00Time += _AddTimeCost(ref m_nRemainingG00TimeCost, nTime);
            }
            else
            {
                m_pStatisticItem->m_iGxxTime += _AddTimeCost(ref m_nRemainingGxxTimeCost, nTime);
            }
        }

        protected unsafe void _StatisticDelayTime(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Delay)
            {
                // Delay time is added as is, without the remainder handling used for motion
                // frames.
                m_pStatisticItem->m_iDelayTime += ((CommandDelay*)pHeader)->Time;
                m_pStatisticItem->m_iBufferTime += ((CommandDelay*)pHeader)->Time;
            }
        }

        /// <summary>
        /// 主端口每打开一次计一次出光
        /// </summary>
        protected unsafe void _StatisticCamCounts(IntPtr commandPtr_)
        {
            CommandPort* pCommand = (CommandPort*)commandPtr_.ToPointer();
            // Runs before _StatisticMainPortTime in _Statistic, so m_bMainPortOpen still holds the
            // state from before this command. Only an off-to-on switch is counted, and a repeated
            // on command adds nothing.
            if (pCommand->Header.CommandType == CommandType.Port && pCommand->PlcAddress == m_nMainPortIndex && pCommand->Value != 0 && !m_bMainPortOpen)
            {
                m_pStatisticItem->m_nCamCount++;
            }
        }

        /// <summary>
        /// 主端口打开期间运动帧的时间
        /// </summary>
        protected unsafe void _StatisticMainPortTime(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Port && ((CommandPort*)pHeader)->PlcAddress == m_nMainPortIndex)
            {
                // Any Port command for the main port sets the flag from its value, where 0 means
                // off.
                m_bMainPortOpen = ((CommandPort*)pHeader)->Value != 0;
            }
            else if (pHeader->CommandType == CommandType.Down)
            {
                if (m_bMainPortOpen)
                {
                    m_pStatisticItem->m_iMainPortTime += _AddTimeCost(ref m_nMainPortOnRemainingTimeCost, ((CommandMotion*)pHeader)->Time);
                }
                else
                {
                    // Time while the port is off only advances its own remainder; the returned
                    // milliseconds are not stored.
                    _AddTimeCost(ref m_nMainPortOffRemainingimeCost, ((CommandMotion*)pHeader)->Time);
                }
            }
        }

        /// <summary>
        /// 微秒加到余下的时间上，返回其中的整毫秒
        /// </summary>
        private static int _AddTimeCost(ref int nRemaining_, int nMicroseconds_)
        {
            // Example: a remainder of 800 plus 1500 gives 2300, which returns 2 ms and keeps 300.
            nRemaining_ += nMicroseconds_;
            int nMilliseconds = nRemaining_ / 1000;
            nRemaining_ %= 1000;
            return nMilliseconds;
        }

        /// <summary>
        /// Axis positions after the last motion frame; its length of three fixes how many axes the
        /// statistics follow.
        /// </summary>
        private double[] m_arrayLastPosition = new double[3];

        protected unsafe void _Statistic(IntPtr commandPtr_)
        { 
            // Nothing is counted between runs: the item must exist and must have been opened by
            // _BeginStatistic.
            if (m_pStatisticItem != null && m_pStatisticItem->m_bOpen != 0)
            {
                _StatisticMotionLength(commandPtr_);
                _StatisticMotionTime(commandPtr_);
                _StatisticDelayTime(commandPtr_);
                _StatisticCamCounts(commandPtr_);
                _StatisticMainPortTime(commandPtr_);
            }
        }
        #endregion
    }
}
