/*
 * Drives up to ten smoke-extraction output ports from the position of a reference axis, and can
 * switch them all off after a delay once machining stops. Build reads the sampling, tolerance and
 * enable settings from the add-in XML. Configure hooks the task motion, running-state and
 * multimedia-timer events, and Initialize finds the axis and ports and registers the editable
 * parameters, so the timer handler only does work after Initialize. On each timer tick,
 * WhethereEnterDelay is asked whether the shut-off delay is running; if it is not, each port is
 * opened or closed according to which interval of axis travel the axis is in. The static flags set
 * by the event handlers are shared by every instance of the component.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using System.Windows.Forms;


namespace NcEditor
{
    public unsafe partial class CEjectSmokeComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        /// <summary>
        /// Each setting is optional: XmlElement.GetAttribute returns an empty string for a missing
        /// attribute, so that field keeps its constructor default. A non-numeric value makes
        /// int.Parse throw a FormatException before base.Build runs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string nBufSizeString;
            XmlElement pXeAddIn = addInType_.Element;
                   
            int nInSampling;
            int nOutSampling;
            int nTolerance;

            nBufSizeString = pXeAddIn.GetAttribute("InSampling");
            if (nBufSizeString.Length > 0)
            {
                nInSampling = int.Parse(nBufSizeString);
                m_nInSampling = nInSampling;
            }

            nBufSizeString = pXeAddIn.GetAttribute("OutSampling");
            if (nBufSizeString.Length > 0)
            {
                nOutSampling = int.Parse(nBufSizeString);
                m_nOutSampling = nOutSampling;
                // The XML value is stored directly as the internal count, and the user-facing
                // value is ten times it, the inverse of SetOutSampling. For example,
                // OutSampling="100" gives 100 internally and 1000 shown to the user.
                m_nOutSamplingForUser = nOutSampling * 10;
            }
                        

            //容差
            nBufSizeString = pXeAddIn.GetAttribute("Tolerance");
            if (nBufSizeString.Length > 0)
            {
                nTolerance = int.Parse(nBufSizeString);
                m_nTolerance = nTolerance;
            }

            nBufSizeString = pXeAddIn.GetAttribute("EjectSmokeEnable");
            if (!string.IsNullOrEmpty(nBufSizeString))
            {
                // The comparison is case-insensitive, so "True" or "TRUE" enables the delayed
                // shut-off, and any other non-empty text disables it.
                m_bEjectSmokeEnable = nBufSizeString.ToLower() == "true";
            }

            return base.Build(addInType_, ref buildError_);
            
        }
        /// <summary>
        /// Removes the timer handler that Configure attached to the kernel's multimedia timer, so
        /// ticks stop reaching this component before the base teardown runs.
        /// </summary>
        public override void UnInitialize()
        {
            ((Bravevia.MotionControl.Core.MCAbstractComponent<Bravevia.MotionControl.Core.MCKernel>)(base.Owner)).Owner.MultimediaTimer.Elapsed -= new System.EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }
        public IParameterVerify GetIntervalVerify()
        {
            return ParameterVerifyFactory.Create("[10,10000]");
        }
        /// <summary>
        /// The ten getter/setter pairs let Initialize bind each array slot to its own parameter
        /// node through Func&lt;double&gt; and Action&lt;double&gt; delegates. The setters write
        /// the array without any range check of their own.
        /// </summary>
        public double GetInterval0()
        {
            return this.m_arrayIntervals[0];
        }
        public void SetInterval0(double nInterval_)
        {
            this.m_arrayIntervals[0] = nInterval_;
        }
        public double GetInterval1()
        {
            return this.m_arrayIntervals[1];
        }
        public void SetInterval1(double nInterval_)
        {
            this.m_arrayIntervals[1] = nInterval_;
        }
        public double GetInterval2()
        {
            return this.m_arrayIntervals[2];
        }
        public void SetInterval2(double nInterval_)
        {
            this.m_arrayIntervals[2] = nInterval_;
        }
        public double GetInterval3()
        {
            return this.m_arrayIntervals[3];
        }
        public void SetInterval3(double nInterval_)
        {
            this.m_arrayIntervals[3] = nInterval_;
        }
        public double GetInterval4()
        {
            return this.m_arrayIntervals[4];
        }
        public void SetInterval4(double nInterval_)
        {
            this.m_arrayIntervals[4] = nInterval_;
        }
        public double GetInterval5()
        {
            return this.m_arrayIntervals[5];
        }
        public void SetInterval5(double nInterval_)
        {
            this.m_arrayIntervals[5] = nInterval_;
        }
        public double GetInterval6()
        {
            return this.m_arrayIntervals[6];
        }
        public void SetInterval6(double nInterval_)
        {
            this.m_arrayIntervals[6] = nInterval_;
        }
        public double GetInterval7()
        {
            return this.m_arrayIntervals[7];
        }
        public void SetInterval7(double nInterval_)
        {
            this.m_arrayIntervals[7] = nInterval_;
        }
        public double GetInterval8()
        {
            return this.m_arrayIntervals[8];
        }
        public void SetInterval8(double nInterval_)
        {
            this.m_arrayIntervals[8] = nInterval_;
        }
        public double GetInterval9()
        {
            return this.m_arrayIntervals[9];
        }
        public void SetInterval9(double nInterval_)
        {
            this.m_arrayIntervals[9] = nInterval_;
        }
        public double GetStartPos()
        {
            return this.m_nStartPos;
        }
        /// <summary>
        /// Rejects a position outside the reference axis limits, which are inclusive, by throwing
        /// ParameterRangeOutOfArgumentException and keeping the old value. m_pRefAxis must already
        /// have been set by Initialize.
        /// </summary>
        public void SetStartPos(double nStartPos_)
        {
            PhysicalAxis ref_axis = this.m_pRefAxis;
            double lowerLimit = ref_axis.LowerLimit;
            double upperLimit = ref_axis.UpperLimit;
            if ((nStartPos_ >= lowerLimit) && (nStartPos_ <= upperLimit))
            {
                this.m_nStartPos = nStartPos_;
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nStartPos_, lowerLimit, upperLimit);
            }
        }
        /// <summary>
        /// Assigns the value without the axis-limit check that SetStartPos applies; Initialize
        /// passes both methods to the StartPos parameter node.
        /// </summary>
        public void InitilizeStartPos(double nStartPos_)
        {
            this.m_nStartPos = nStartPos_;
        }

        public IParameterVerify GetOutSamplingVerify()
        {
            return ParameterVerifyFactory.Create("[10,10000]");
        }
        public int GetOutSampling()
        {
            return this.m_nOutSamplingForUser;
        }
        /// <summary>
        /// The user value is stored as given and the internal count is a tenth of it by integer
        /// division. For example, 1005 gives 100 internally while GetOutSampling keeps returning
        /// 1005.
        /// </summary>
        public void SetOutSampling(int nOutSampling_)
        {
            this.m_nOutSamplingForUser = nOutSampling_;
            this.m_nOutSampling = nOutSampling_ / 10;
        }

        /// <summary>
        /// The constructor subscribes this handler to the current channel's StateChanged event. The
        /// static flag is true only while the newest state is Estop, and WhethereEnterDelay reads
        /// it for every instance.
        /// </summary>
        public static void WhetherStateEstop(object sender_,Bravevia.MotionControl.Core.ChannelStateChangeEventArgs event_)
        {
            if (event_.NewState == Bravevia.MotionControl.Core.ChannelState.Estop)
            {
                ms_bEnableEstop = true;
            }
            else
            {
                ms_bEnableEstop = false;
            }
            return;
        }

        //切割延错时间
        public IParameterVerify GetOutMachiningVerify()
        {
            return ParameterVerifyFactory.Create("[1,100]");
        }
        /// <summary>
        /// OnMmTimerElapsed multiplies this value by 1000 before comparing it with tick
        /// differences, so the [1,100] range spans 1000 to 100000 ticks.
        /// </summary>
        public int GetOutMachining()
        {
            return this.m_nCutOverDelayTime;
        }
        public void SetOutMachining(int nOutMachining_)
        {
            this.m_nCutOverDelayTime = nOutMachining_;
        }


        //是否达到结束时间
        [return: MarshalAs(UnmanagedType.U1)] 
        public bool WhethereEnterDelay()
        {
            // The delay arms when an additional behaviour is active, the real task is not running,
            // or the channel is in Estop. It arms only once per cycle: the lock flag is cleared
            // here and restored only when OnMmTimerElapsed finishes the delay. Nothing arms unless
            // EjectSmokeEnable was set to true in Build.
            if (ms_bEnableRealAddtionalBehavior == true || ms_bEnterRealTask == false || ms_bEnableEstop == true)
            {
                if (m_bEnableLockFlag == true && m_bEjectSmokeEnable == true)
                {
                    m_bEnableTimer = true;
                    m_bEnableLockFlag = false;
                    ms_bEnterRealTask = false;
                    // Clearing ms_bEnterRealTask keeps the not-running condition true until the
                    // task motion enters again, and the tick recorded here is the start of the
                    // delay. If the condition still holds when a delay completes, the next tick
                    // arms a new delay.
                    m_nStartDelayTime = (int)Module1.GetTickCount();
                }
            }
            // Returns the timer state even when nothing new was armed, so a running delay keeps
            // reporting true until OnMmTimerElapsed ends it.
            return m_bEnableTimer;
        }
        
        /// <summary>
        /// A missing TaskMotion or RunningState component skips those subscriptions, leaving the
        /// matching static flags at their constructor values. The timer handler is attached
        /// unconditionally and removed again in UnInitialize.
        /// </summary>
        public override void Configure()
        {
            ITaskMotion pRefTask = base.RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            m_motionTaskReal = pRefTask;
            if (pRefTask != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionTaskReal)).Entering += new System.EventHandler<System.EventArgs>(_EnterTaskReal);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionTaskReal)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftTaskReal);
            }
            ((Bravevia.MotionControl.Core.MCAbstractComponent<Bravevia.MotionControl.Core.MCKernel>)(base.Owner)).Owner.MultimediaTimer.Elapsed += new System.EventHandler(OnMmTimerElapsed);
            CRunningStateComponent pRefRunningState = base.RefComponentManager.GetComponent<CRunningStateComponent>("RunningState");
            if (pRefRunningState != null)
            {
                pRefRunningState.AddtionalBehaviorEntering += new System.EventHandler<System.EventArgs>(_EnterAddtionalBehavior);
                pRefRunningState.AddtionalBehaviorLeft += new System.EventHandler<System.EventArgs>(_LeftAddtionalBehavior);
            }
        }
        /// <summary>
        /// These four static handlers only copy enter and leave events into the static flags that
        /// WhethereEnterDelay reads.
        /// </summary>
        public static void _EnterAddtionalBehavior(System.Object sender_, System.EventArgs e_)
        {
            ms_bEnableRealAddtionalBehavior = true;

        }
        public static void _LeftAddtionalBehavior(System.Object sender_, System.EventArgs e_)
        {

            ms_bEnableRealAddtionalBehavior = false;
        }
        public static void _EnterTaskReal(System.Object sender_, System.EventArgs e_)
        {
            ms_bEnterRealTask = true;
        }
        public static void _LeftTaskReal(System.Object sender_, MotionLeaveEventAgrs e_)
        {
            ms_bEnterRealTask = false;
        }
        /// <summary>
        /// 参考轴（Axis）和按引用名 Port0、Port1… 找到的排烟端口（最多 10 个，遇到第一个缺少的为止），每个端口一段区间
        /// </summary>
        public override void Initialize()
        {
            // Port lookup stops at the first missing name or after ten ports. For example, with
            // Port0, Port1 and Port3 defined, only two ports are used.
            base.Initialize();
            m_pRefAxis = RefComponentManager.GetComponent<PhysicalAxis>("Axis");
            IMCBitPort pPort;
            while (m_arrayRefBitPort.Length < m_arrayIntervals.Length && (pPort = RefBitPortManager.GetBitPort("Port" + m_arrayRefBitPort.Length)) != null)
            {
                Array.Resize(ref m_arrayRefBitPort, m_arrayRefBitPort.Length + 1);
                m_arrayRefBitPort[m_arrayRefBitPort.Length - 1] = pPort;
            }
            // Both timestamp buffers hold one int per interval (ten), not one per found port, and
            // FreeLastTimes releases them on Dispose.
            m_pInLastTimes = (int*)Module1.AllocMemory(4 * m_arrayIntervals.Length);
            m_pOutLastTimes = (int*)Module1.AllocMemory(4 * m_arrayIntervals.Length);
            for (int i = 0; i < m_arrayIntervals.Length; i++)
            {
                // Seeding both stamps with the current tick means a port can open only after the
                // axis has been inside its interval for a full InSampling, and can close only
                // after a full OutSampling outside.
                m_pInLastTimes[i] = m_pOutLastTimes[i] = (int)Module1.GetTickCount();
            }

            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            node.CreateParamterNode<bool>("Enable", IsEnable, Enable);
            Func<double>[] arrayGets = { GetInterval0, GetInterval1, GetInterval2, GetInterval3, GetInterval4, GetInterval5, GetInterval6, GetInterval7, GetInterval8, GetInterval9 };
            Action<double>[] arraySets = { SetInterval0, SetInterval1, SetInterval2, SetInterval3, SetInterval4, SetInterval5, SetInterval6, SetInterval7, SetInterval8, SetInterval9 };
            // Interval nodes are registered only for the ports that were found; the delegate
            // arrays have ten entries, which covers the at-most-ten ports.
            for (int i = 0; i < m_arrayRefBitPort.Length; i++)
            {
                node.CreateParamterNode<double>("Interval" + i, ParameterUnit.Length, arrayGets[i], arraySets[i], null, GetIntervalVerify);
            }
            node.CreateParamterNode<double>("StartPos", ParameterUnit.Length, GetStartPos, SetStartPos, InitilizeStartPos);
            node.CreateParamterNode<int>("OutSampling", ParameterUnit.Millisecond, GetOutSampling, SetOutSampling, null, GetOutSamplingVerify);
            node.CreateParamterNode<int>("OutMachining", ParameterUnit.Time, GetOutMachining, SetOutMachining, null, GetOutMachiningVerify);
        }

        /// <summary>
        /// 参考轴在某段区间内（含容差）持续 InSampling 毫秒后打开该段的端口，离开持续 OutSampling 后关闭；
        /// 加工结束（或急停）后延时 OutMachining 秒关闭全部端口
        /// </summary>
        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Returns early while the component is disabled, and also before Initialize has set
            // the axis, so those ticks do nothing.
            if (!m_bEnable || m_pRefAxis == null)
            {
                return;
            }
            int nNow = (int)Module1.GetTickCount();
            if (WhethereEnterDelay())
            {
                // While the delay is running, the zone logic below is skipped entirely. With the
                // default value of 30, the ports are forced off after 30000 ticks, the lock is
                // restored, and the delay can arm again.
                if (nNow - m_nStartDelayTime >= m_nCutOverDelayTime * 1000)
                {
                    m_bEnableTimer = false;
                    m_bEnableLockFlag = true;
                    foreach (IMCBitPort pPort in m_arrayRefBitPort)
                    {
                        pPort.Value = false;
                    }
                }
                return;
            }
            // Positions are measured from StartPos, and the intervals are laid end to end. With
            // the defaults (ten intervals of 1000, tolerance 50), port 0 covers [-50,1050) and
            // port 1 covers [950,2050), so both ports can be on near a boundary.
            double nPos = m_pRefAxis.Position - m_nStartPos;
            double nStart = 0;
            for (int i = 0; i < m_arrayRefBitPort.Length; i++)
            {
                bool bInside = nPos >= nStart - m_nTolerance && nPos < nStart + m_arrayIntervals[i] + m_nTolerance;
                if (bInside)
                {
                    // Inside the interval, the out stamp is refreshed on every tick, so time
                    // outside is counted only from the last inside tick. The port opens once the
                    // in stamp is at least InSampling ticks old.
                    m_pOutLastTimes[i] = nNow;
                    if (nNow - m_pInLastTimes[i] >= m_nInSampling)
                    {
                        m_arrayRefBitPort[i].Value = true;
                    }
                }
                else
                {
                    // Outside the interval, the in stamp restarts, so a pass through the interval
                    // shorter than InSampling never opens the port. The port closes after
                    // OutSampling ticks outside.
                    m_pInLastTimes[i] = nNow;
                    if (nNow - m_pOutLastTimes[i] >= m_nOutSampling)
                    {
                        m_arrayRefBitPort[i].Value = false;
                    }
                }
                // The start advances by the raw interval with the tolerance excluded, so the
                // tolerance widens each range without shifting the next one.
                nStart += m_arrayIntervals[i];
            }
        }

        /// <summary>
        /// Accepts every instruction without acting on it and reports success.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        public virtual bool Process(IntPtr commandPtr)
        {
            return true;
        }
        /// <summary>
        /// These are the getter and setter behind the Enable parameter node; while the value is
        /// false, OnMmTimerElapsed leaves every port as it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        protected bool IsEnable()
        {
            return this.m_bEnable;
        }
        protected void Enable([MarshalAs(UnmanagedType.U1)] bool bEnable_)
        {
            this.m_bEnable = bEnable_;
        }

       
       
    }
}
