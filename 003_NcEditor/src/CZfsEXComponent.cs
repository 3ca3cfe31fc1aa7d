/*
 * Adjusts a Kp value held in a parameter node during program runs and simulation. It switches Kp
 * to a configured value while piercing, restores the previous value a set delay after piercing
 * ends, and can pick a Kp from a speed table while cutting. Build reads the enable flag, the
 * piercing Kp, the delay and up to ten speed/Kp pairs from the add-in element. Static handlers
 * hooked in Configure forward task, simulation and piercing events to the single Instance, while
 * Process measures XY speed from motion frames. Kp changes taken from the speed table are only
 * requested; the multimedia timer tick applies them, together with the delayed restore.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Bravevia.Motion.Task;

namespace NcEditor
{
    /// <summary>
    /// Sequential layout lets the pairs live in unmanaged memory addressed by index; each pair
    /// holds a speed threshold and the Kp used at or below it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public unsafe struct SpeedKp
    {
        public double CurSpeedXY;
        public double CurSpeedKp;
    }

	public partial class CZfsEXComponent : MCAbstractComponent<Channel>, IMCReadInstruction
	{

        public ITaskMotion m_motionTask;
        public ITaskMotion m_motionSimu;
        /// <summary>
        /// Holds the Kp saved at task or simulation start; it is put back on leave and after the
        /// piercing delay, and it is the fallback when no speed threshold matches.
        /// </summary>
        public double m_nOldKp;
        /// <summary>
        /// Kp applied while piercing, taken from the ZfsNewKP attribute; the default is 4.
        /// </summary>
        public double m_nNewKp;
        public bool m_bStartKp;
        public int m_nKPCount;

        public bool m_bEnble;
        public IParameterNode m_CnfgKpWrapNode;
        /// <summary>
        /// Milliseconds to wait after piercing before m_nOldKp is restored, taken from KPDelayTime;
        /// the default is 150.
        /// </summary>
        public int m_nKPDelayTime;

        /// <summary>
        /// Unmanaged block of ten SpeedKp entries, allocated in the constructor and freed in
        /// Dispose; only the first m_nSpeedKpCount entries are read.
        /// </summary>
        public unsafe SpeedKp* m_pSpeedKps;
        public int m_nSpeedKpCount;
        public bool m_bSpeedEnble;
        public int SpeedKpPDelay;
        public bool m_bRunning;
        /// <summary>
        /// The most recently constructed component; the static event handlers act on it and do
        /// nothing once Dispose has cleared it.
        /// </summary>
        public static CZfsEXComponent Instance = null;
        public bool m_bPerforate;
        /// <summary>
        /// SetFollowKP sets this flag, and the timer clears it once m_nSetKp has been written to
        /// the node.
        /// </summary>
        public bool m_bProcessKP = false;
        public double m_nSetKp;
        /// <summary>
        /// GetTickCount value at which the piercing delay started.
        /// </summary>
        public long m_nOldTime;
        /// <summary>
        /// 当前的XY进给速度（mm/s），由运动帧算出
        /// </summary>
        public double m_pFPGetSpeedXY;
        /// <summary>
        /// Positions of axes 0 and 1 at the previous down frame, seeded in InitState.
        /// </summary>
        private double m_nLastX, m_nLastY;

        [DllImport("kernel32.dll")]
        private static extern uint GetTickCount();

        [HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Instance = null;
                    if (m_pSpeedKps != null)
                    { 
                        Marshal.FreeHGlobal((IntPtr)m_pSpeedKps);
                    }
                }
                finally { base.Dispose(true); }
            }
            else 
            { 
                try 
                {
                    Instance = null;
                    if (m_pSpeedKps != null)
                    {
                        Marshal.FreeHGlobal((IntPtr)m_pSpeedKps);
                    }
                }
                finally { base.Dispose(false); } 
            }
        }
        public unsafe CZfsEXComponent()
        {
            Instance = this;
            m_motionTask = null;
            m_motionSimu = null;
            m_CnfgKpWrapNode = null;

            m_nOldKp = 10;
            m_nNewKp = 4;

            m_bStartKp = false;
            m_nKPCount = 0;
            m_bEnble = true;

            m_pFPGetSpeedXY = 0;
            m_nSpeedKpCount = 0;
            // Room for ten entries, which matches the ten-pair limit in Build; entry 0 gets speed
            // 3 and Kp 2 until Build overwrites them.
            m_pSpeedKps = (SpeedKp*)Marshal.AllocHGlobal(10 * sizeof(SpeedKp));
            m_pSpeedKps->CurSpeedKp = 2;
            m_pSpeedKps->CurSpeedXY = 3;
            m_nKPDelayTime = 150;
            SpeedKpPDelay = 0;
            m_bRunning = false;

            m_bSpeedEnble = false;

            m_bProcessKP = false;
            m_nSetKp = 2;

        }
        override public void Initialize()
        {
            base.Initialize();
        }

        override public void Configure()
        {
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
            }
            EventHandler elapsedHandler = OnMmTimerElapsed;
            Owner.Owner.MultimediaTimer.Elapsed += elapsedHandler;

            // Piercing events come from the running-state component at a fixed path; if that
            // component is not found, piercing never changes Kp.
            var runState = MCRuntime.Instance.GetComponent<CRunningStateComponent>("/Kernel0/Channel0/RunningStateComponent0");
            if (runState != null)
            {
                runState.PerforateEntering += _EnterPerforate;
                runState.PerforateLeft += _LeftPerforate;
            }

        }
        public static void _EnterPerforate(object sender_, EventArgs e_)
        {
            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.PerforateChangeKP();
            }

        }
        public static void _LeftPerforate(object sender_, EventArgs e_)
        {
            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.StartPerforateKpTime();
            }
        }
        /// <summary>
        /// On task start, speed tracking is reset and the current Kp is saved; on leave, that Kp is
        /// restored, and the simulation handlers do the same.
        /// </summary>
        public static void _EnterTask(object sender_, EventArgs e_)
        {
            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.InitState();
                CZfsEXComponent.Instance.BackupKp();
            }
           
        }
        public static void _LeftTask(object sender_, MotionLeaveEventAgrs e_)
        {
            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.ResetKP();
                CZfsEXComponent.Instance.EndState();
            }
        }
        public static void _EnterSimulation(object sender_, EventArgs e_)
        {

            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.InitState();
                CZfsEXComponent.Instance.BackupKp();
            }
        }
        public static void _LeftSimulation(object sender_, MotionLeaveEventAgrs e_)
        {
            if (CZfsEXComponent.Instance != null)
            {
                CZfsEXComponent.Instance.ResetKP();
                CZfsEXComponent.Instance.EndState();
            }
        }
        unsafe override public bool Build(IAddInType addInType_, ref string buildError_)
        {
            string strText;
            int stringIndex, nTmp;
            string strConfigure;
            string strKPAbsolute;

            // Any nonzero number enables the piercing Kp changes; if the attribute is absent, the
            // default of enabled stays.
            strText = addInType_.Element.GetAttribute("KPEnble");
            if (string.IsNullOrEmpty(strText) == false)
            {
                if (Convert.ToInt32(strText) == 0)
                {
                    m_bEnble = false;
                }
                else
                {
                    m_bEnble = true;
                }
            }

            strConfigure = addInType_.Element.GetAttribute("ZfsNewKP");
            if (string.IsNullOrEmpty(strConfigure) == false)
                this.m_nNewKp = Convert.ToDouble(strConfigure);

            strKPAbsolute = addInType_.Element.GetAttribute("KPDelayTime");
            if (string.IsNullOrEmpty(strKPAbsolute) == false)
            {
                this.m_nKPDelayTime = Convert.ToInt32(strKPAbsolute);
            }

            // Reads RunSpeed0/SpeedKp0, then RunSpeed1/SpeedKp1 and so on; stringIndex grows by 16
            // per pair, so the loop stops after ten. A pair counts only when both attributes
            // exist: if RunSpeed1 is present but SpeedKp1 is not, entry 1's speed is written, yet
            // m_nSpeedKpCount stays 1.
            nTmp = 0;
            stringIndex = 0;
            do
            {
                string strSpeed = string.Format("RunSpeed{0}", nTmp);
                
                strText = addInType_.Element.GetAttribute(strSpeed);
                if (String.IsNullOrEmpty(strText)) break;
                m_pSpeedKps[nTmp].CurSpeedXY = Convert.ToDouble(strText);

                string strPKP = string.Format("SpeedKp{0}", nTmp);
                strText = addInType_.Element.GetAttribute(strPKP);
                if (String.IsNullOrEmpty(strText)) break;
                m_pSpeedKps[nTmp].CurSpeedKp = Convert.ToDouble(strText);

                nTmp = nTmp + 1;
                m_nSpeedKpCount = nTmp;
                stringIndex = nTmp * 16;
                
            }
            while (stringIndex < 10*16);


            return base.Build(addInType_, ref buildError_);
        }
        public void InitState()
        {
            SpeedKpPDelay = 0;
            m_bRunning = true;
            m_bStartKp = false;
            m_bPerforate = false;
            m_nKPCount = 0;
            m_pFPGetSpeedXY = 0;
            // Seeds the previous positions from axes 0 and 1, so the first frame's speed is
            // measured from the current point rather than from where an earlier run ended.
            m_nLastX = Owner.Axes[0].Position;
            m_nLastY = Owner.Axes[1].Position;
        }

        /// <summary>
        /// 运动帧的合成速度作为当前进给速度
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandMotion* pMotion = (CommandMotion*)commandPtr_.ToPointer();
            // Only down frames with a nonzero Time are measured, which also keeps the division
            // below from dividing by zero.
            if (pMotion->Header.CommandType == CommandType.Down && pMotion->Time != 0)
            {
                double nX = Owner.Axes[0].Position, nY = Owner.Axes[1].Position;
                // Straight-line distance between the axis 0/1 positions, times 1e6, divided by the
                // frame Time; for example, a move of 0.3 with Time 1000 gives 300. The command is
                // accepted whatever its type.
                m_pFPGetSpeedXY = Math.Sqrt((nX - m_nLastX) * (nX - m_nLastX) + (nY - m_nLastY) * (nY - m_nLastY)) * 1e6 / pMotion->Time;
                m_nLastX = nX;
                m_nLastY = nY;
            }
            return true;
        }

        /// <summary>
        /// 穿孔结束延时 KPDelayTime 后恢复原来的 Kp；运行中按当前进给速度选 Kp
        /// </summary>
        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Restores the saved Kp once at least m_nKPDelayTime milliseconds have passed since
            // StartPerforateKpTime; clearing m_bStartKp makes the restore happen only once.
            if (m_bStartKp && GetTickCount() - m_nOldTime >= m_nKPDelayTime)
            {
                m_bStartKp = false;
                if (m_CnfgKpWrapNode != null)
                {
                    m_CnfgKpWrapNode.Value = m_nOldKp;
                }
            }
            // The speed-table Kp is skipped while piercing and during the delay after piercing, so
            // it cannot override those values.
            if (m_bRunning && m_bSpeedEnble && !m_bPerforate && !m_bStartKp)
            {
                SetFollowKP(GetKpFromSpeed(m_pFPGetSpeedXY));
            }
            // Applies the change that SetFollowKP requested, including one requested just above on
            // this same tick.
            if (m_bProcessKP && m_CnfgKpWrapNode != null)
            {
                m_CnfgKpWrapNode.Value = m_nSetKp;
                m_bProcessKP = false;
            }
        }

        public void EndState()
        {
            SpeedKpPDelay = 0;
            m_bRunning = false;
        }
        /// <summary>
        /// Writes the piercing Kp at once and blocks speed-table updates until piercing ends.
        /// </summary>
        public void PerforateChangeKP()
        {
            if (m_bEnble)
            {
                if (m_CnfgKpWrapNode != null)
                {
                    m_CnfgKpWrapNode.Value = m_nNewKp;
                }
                m_bPerforate = true;
            }
        }
        public void StartPerforateKpTime()
        {
            if (m_bEnble)
            {
                // Starts the delay that the timer measures; the piercing flag is cleared so the
                // timer can handle the restore.
                m_bStartKp = true;
                m_nKPCount = 0;
                m_bPerforate = false;

                m_nOldTime = GetTickCount();
                
            }
        }

        public int SetFollowKP(double nKp_)
        {
            if (null != m_CnfgKpWrapNode)
            {
                // A change is requested only when the value differs, so an unchanged speed does
                // not rewrite the node on every tick; the write itself happens in the timer
                // handler. The method always returns 0.
                double nCurKP = (double)m_CnfgKpWrapNode.Value;
                if (nCurKP != nKp_)
                {
                    m_bProcessKP = true;
                    m_nSetKp = nKp_;
                }

            }
            return 0;
        }

        public void BackupKp()
        {
            if (m_bEnble)
            {
                if (m_CnfgKpWrapNode != null)
                {
                    // Runs only when enabled, so with KPEnble set to 0, m_nOldKp keeps its earlier
                    // value, which defaults to 10.
                    m_nOldKp = (double)m_CnfgKpWrapNode.Value;
                }
            }
        }

        public void ResetKP()
        {
            if (m_bEnble)
            {
                if (null != m_CnfgKpWrapNode)
                {
                    m_CnfgKpWrapNode.Value = m_nOldKp;
                    m_bStartKp = false;
                }
                ClearFollowState();
            }
 
        }
        public void ClearFollowState()
        {
            m_bStartKp = false;
            m_nKPCount = 0;
            // Also moves the delay reference time to now.
            m_nOldTime = GetTickCount();
        }

        public unsafe double GetKpFromSpeed(double nSpeed_)
        {
            int nIndex = 0;
            
            // Scans the entries in configured order and returns the Kp of the first entry whose
            // threshold is at or above the speed. With (100, 3) and (300, 5), a speed of 250 gives
            // 5 and a speed of 400 gives m_nOldKp, so the table reads as ranges when the
            // thresholds ascend.
            for (; nIndex < m_nSpeedKpCount; nIndex++)
            {
                if (nSpeed_ <= m_pSpeedKps[nIndex].CurSpeedXY)
                    return m_pSpeedKps[nIndex].CurSpeedKp;
            }
            return m_nOldKp;
        }
		
 	}
}
