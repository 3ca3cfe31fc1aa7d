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
        protected unsafe StatisticItem* m_pStatisticItem;
        protected int m_nRemainingG00TimeCost;
        protected int m_nRemainingGxxTimeCost;
        protected int m_nRemainingTotalTimeCost;
        protected int m_nEntityID;
        protected int m_nMainPortIndex;
        protected bool m_bMainPortOpen;
        protected int m_nMainPortOnRemainingTimeCost;
        protected int m_nMainPortOffRemainingimeCost;
        protected int m_nPerforateState;
        protected Int64 m_nFirstRunTime;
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
        protected static CStatisticComponent Instance = null;
        #endregion
        
        #region Constructor And Destructor
        public unsafe CStatisticComponent()
        {
            try
            {
                // Static handlers reach the component through Instance. The last constructed
                // component wins, and disposal clears it, after which the handlers do nothing.
                Instance = this;
                // The item is allocated natively and must be released through Module1.delete,
                // which both destruct paths do before clearing the pointer.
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
                // On a failed construction the base is disposed before rethrowing, so a half-built
                // component is not left registered.
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Destructor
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
            if (disposing)
            {
                try 
                {
                    _DestructManaged();
                }
                finally
                {
                    // The base dispose runs even if native cleanup throws.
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

            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode("CurrentTime", _GetCurrentTime);

            ParameterCategoryNode _node_t = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            _node_t.CreateParamterNode("FirstRunTime", ParameterUnit.None, GetFirstRunTime, SetFirstRunTime);
            // Reading this parameter also accumulates elapsed time, so every read advances
            // TotalRunTime.
            _node_t.CreateParamterNode("TotalRunTime", ParameterUnit.None, AddAndGetTotalRunTime, SetTotalRunTime);
            _node_t.CreateParamterNode("TotalRunLength", ParameterUnit.None, GetTotalRunLength, SetTotalRunLength);
            _node_t.CreateParamterNode("TotalG00Length", ParameterUnit.None, GetTotalG00Length, SetTotalG00Length);
            _node_t.CreateParamterNode("TotalGxxLength", ParameterUnit.None, GetTotalGxxLength, SetTotalGxxLength);
            _node_t.CreateParamterNode("XRunLength", ParameterUnit.None, GetXRunLength, SetXRunLength);
            _node_t.CreateParamterNode("YRunLength", ParameterUnit.None, GetYRunLength, SetYRunLength);
            _node_t.CreateParamterNode("ZRunLength", ParameterUnit.None, GetZRunLength, SetZRunLength);
            _node_t.CreateParamterNode("PerforateState", ParameterUnit.None, GetPerforateState, SetPerforateState);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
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

        protected unsafe void SetPerforateState(int nState_)
        {
            int nState = m_nPerforateState;
            // Setting the state it already holds does nothing: no tick reset, no BeginPerforate or
            // EndPerforate, and no forwarding.
            if (nState_ != nState)
            {
                // State 0 starts a piercing interval and records its start tick.
                if (nState_ == 0)
                {
                    Module1.s_nPerforateBeginTick = Module1.GetTickCount();
                    Module1.BeginPerforate();
                }
                else if (nState_ == 1)
                {
                    // Piercing time is added only on a 0 to 1 transition, where a start tick
                    // exists. A jump to 1 from another state still calls EndPerforate but adds no
                    // time.
                    if (nState == 0)
                    {
                        Int64 interval_t = Module1.GetTickCount() - Module1.s_nPerforateBeginTick;
                        Module1.s_nPerforateBeginTick = 0;
                        // Non-positive intervals are dropped, so a zero or reset start tick adds
                        // nothing.
                        if (interval_t > 0)
                        {
                            m_pStatisticItem->m_iTotalRunTime += (int)interval_t;
                        }
                    }
                    Module1.EndPerforate();
                }
                
                // States other than 0 and 1 are stored and forwarded without touching timing.
                m_nPerforateState = nState_;

                CRunningStateComponent _RunningState_t = m_RefRunningStateComponent;
                if (_RunningState_t != null)
                {
                    _RunningState_t.SetPerforateState(nState_);
                }
            }
        }

        protected unsafe Int64 AddAndGetTotalRunTime()
        {

            // Run time accumulates only once a first run time has been set. Until then the stored
            // total is returned unchanged, and s_nLastRunTime is not started.
            if (m_nFirstRunTime > 0)
            {
                // Bit 0 of s_nLastRunTimeInitFlags marks that s_nLastRunTime has been seeded. It
                // is seeded lazily on the first call, so that first call adds zero.
                if ((Module1.s_nLastRunTimeInitFlags & 1) == 0)
                {
                    Module1.s_nLastRunTimeInitFlags |= 1;
                    try
                    {
                        Module1.s_nLastRunTime = Module1._time64(null);
                    }
                    catch
                    {
                        // Clears bit 0 again if the seeding read throws, so the next call retries
                        // it instead of using an unseeded s_nLastRunTime.
                        Module1.s_nLastRunTimeInitFlags &= 4294967294;
                        throw;
                    }
                }

                Int64 nCurrentTime_t = Module1._time64(null);
                // Adds the time elapsed since the previous call, then moves the baseline forward.
                // Two reads two seconds apart add 2, so repeated polling never counts the same
                // interval twice.
                m_nTotalRunTime += nCurrentTime_t - Module1.s_nLastRunTime;
                Module1.s_nLastRunTime = nCurrentTime_t;
            }
            
            return m_nTotalRunTime;
        }

        protected static void _EnterTask(object sender_, EventArgs e_)
        {
            if (Instance != null)
            {
                AbstractTaskMotionWithSelection selectionMotion = Instance.m_motionTask as AbstractTaskMotionWithSelection;
                // In task mode a selection counts only when IsSelection is set. In simulation it
                // counts when either line bound is nonzero.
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
                int nLookAheadTime_t = Module1.SendTargetMessage(0, 32820, 0, 0);
                StatisticItem* pStatisticItem = Instance.m_pStatisticItem;
                // Overwrites rather than adds to the run time collected so far, including any
                // piercing time that SetPerforateState added. It must run before _EndStatistic,
                // which submits and then resets the item.
                pStatisticItem->m_iTotalRunTime = pStatisticItem->m_iBufferTime * nLookAheadTime_t;
                Instance._EndStatistic(e_.Normal);
            }
        }

        unsafe protected void _EndStatistic([MarshalAs(UnmanagedType.U1)] bool bNormal_)
        {
            // Sets only bit 2 (value 4) of the byte at offset 320 to bNormal_ and leaves the other
            // bits as they are. (b ^ (n << 2)) & 4 picks out the bits where bit 2 differs, and XOR
            // with b flips just those. Example: b = 0x0F, bNormal_ false gives 0x0B.
            StatisticItem* pItem = (StatisticItem*)((Byte*)m_pStatisticItem + 320);
            *(sbyte*)pItem = (sbyte)((*(Byte*)pItem ^ ((Byte)(((bNormal_ ? 1 : 0) << 2)))) & 4 ^ *(Byte*)pItem);
            // The stamp and flag must be written before AddStatisticItem hands the item over,
            // because Reset() clears the item right afterwards.
            Module1.GetLocalTime((_SYSTEMTIME*)((Byte*)m_pStatisticItem + 304));
            Module1.AddStatisticItem(Module1.GetStatisticManager(), m_pStatisticItem);
            Reset();
        }

        protected unsafe void _Statistic(IntPtr commandPtr_)
        { 
            // Nothing is counted while no statistic item exists or while it is not open, so
            // commands seen outside a run leave the totals untouched.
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
