/*
 * Switches a shared collide-time parameter node between a rapid value (G00) and a cutting value
 * (GXX) as machine activity changes, but only when Build has turned this on through the
 * CollideTimeEnble attribute. Both values are registered as parameters at Initialize. Configure
 * hooks the task, simulation and dry-run motions plus the channel state. The static handlers
 * forward through Instance to InitState, EndState, EnterDryRun and LeftDryRun, which keep the
 * running and dry-run flags. Process watches each read instruction for the main-port signal that
 * moves the node to the cutting value.
 */
using System;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;

namespace NcEditor
{
    public partial class CDynamicChangesComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        /// <summary>
        /// Set by the constructor and cleared on dispose. The static motion handlers reach the
        /// component only through it, so they do nothing once it is null, and with several
        /// instances they act on the one constructed last.
        /// </summary>
        public static CDynamicChangesComponent Instance = null;
        public ITaskMotion m_motionTask = null;
        public ITaskMotion m_motionSimu = null;
        public ITaskMotion m_motionDryRun = null;
        public IMCBitPort m_MainPort = null;
        /// <summary>
        /// Shared parameter that both collide times are written into. It is looked up by name in
        /// Configure, and again in InitState while it is still null.
        /// </summary>
        public IParameterNode m_CollideTimeNode = null;
        /// <summary>
        /// True from a task or simulation entering until it leaves; Process ignores port commands
        /// while this is false.
        /// </summary>
        public bool m_bRunning = false;
        public bool m_bDryRun = false;
        /// <summary>
        /// Set only by Build. While false, neither _SetG00CollideTime nor _SetGXXCollideTime
        /// touches the node.
        /// </summary>
        public bool m_bDynamicCollideTime = false;
        /// <summary>
        /// Defaults until the registered parameters set other values: with them, 100 is written for
        /// rapid moves and 200 at perforation.
        /// </summary>
        public Int32 m_nG00CollideTime = 100;
        public Int32 m_nGXXCollideTime = 200;

        public CDynamicChangesComponent()
            : base()
        {
            Instance = this;
        }

       [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    // Clearing the static reference turns later motion events into no-ops;
                    // base.Dispose is in finally so it runs even if this step throws.
                    Instance = null;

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
                    Instance = null;
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Registers both collide times under this component's Name, each with a getter,
            // setter, property text and range verifier, so the parameter system reads and writes
            // them through the methods below.
            ParameterCategoryNode parameter = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            parameter.CreateParamterNode<int>("G00CollideTime", ParameterUnit.None, GetG00CollideTime, SetG00CollideTime, GetG00CollideTimeProperty, GetG00CollideTimeVerify);
            parameter.CreateParamterNode<int>("GXXCollideTime", ParameterUnit.None, GetGXXCollideTime, SetGXXCollideTime, GetGXXCollideTimeProperty, GetGXXCollideTimeVerify);
        }

        //CollideTime参数读写相关
        public Int32 GetG00CollideTime()
        {
            return m_nG00CollideTime;
        }
        public void SetG00CollideTime(Int32 nValue_)
        {
            // Writing the same value is ignored. A new value is written to the shared node
            // straight away through _SetG00CollideTime, even while the cutting time is in force.
            if (m_nG00CollideTime != nValue_)
            {
                m_nG00CollideTime = nValue_;
                _SetG00CollideTime();
            }
        }
        public IParameterVerify GetG00CollideTimeVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        public Int32 GetGXXCollideTime()
        {
            return m_nGXXCollideTime;
        }
        public void SetGXXCollideTime(Int32 nValue_)
        {
            // Only stores the value; the node picks it up the next time _SetGXXCollideTime runs at
            // perforation.
            if (m_nGXXCollideTime != nValue_)
            {
                m_nGXXCollideTime = nValue_;
            }
        }
        public IParameterVerify GetGXXCollideTimeVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }

        public override void Configure()
        {
            // Each of the three motion tasks is optional; a task that is not found is left
            // unhooked, and its enter and leave never reach this component.
            m_motionTask = base.RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            if (m_motionTask != null)
            {
                m_motionTask.Entering += _EnterTask;
                m_motionTask.Left += _LeftTask;
            }

            m_motionSimu = base.RefComponentManager.GetComponent<ITaskMotion>("SimulationMotion");
            if (m_motionSimu != null)
            {
                m_motionSimu.Entering += _EnterSimulation;
                m_motionSimu.Left += _LeftSimulation;
            }

            m_motionDryRun = base.RefComponentManager.GetComponent<ITaskMotion>("DryRunMotion");
            if (m_motionDryRun != null)
            {
                m_motionDryRun.Entering += _EnterDryRun;
                m_motionDryRun.Left += _LeftDryRun;
            }

            // May be null, in which case Process never switches to the cutting time.
            m_MainPort = base.RefBitPortManager.GetBitPort("MainPort");
            base.Owner.StateChanged += this.channel_StateChanged;

            if (m_CollideTimeNode == null)
            {
                // The null checks keep the lookup from failing when the runtime or its data
                // manager is not yet available; InitState repeats the lookup at task start.
                m_CollideTimeNode = MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null ? MCRuntime.Instance.DataManager.GetParaemterNode("NceExtParam1_MinCollideTime") : null;
            }
            // Rapid time is the resting value, applied at configure, on entering Idle, at task
            // end and on dry run.
            _SetG00CollideTime();
        }

        //Motion Enter & Leave
        public static void _EnterTask(object sender_, EventArgs e_)
        {
            // Task and simulation share InitState and EndState, so both mark the component as
            // running, and both restore the rapid value when they leave.
            if (Instance != null)
            {
                Instance.InitState();
            }
        }
        public static void _LeftTask(object sender_, Bravevia.MotionControl.Core.MotionLeaveEventAgrs e_)
        {
            if (Instance != null)
            {
                Instance.EndState();
            }
        }
        public static void _EnterSimulation(object sender_, EventArgs e_)
        {
            if (Instance != null)
            {
                Instance.InitState();
            }
        }
        public static void _LeftSimulation(object sender_, Bravevia.MotionControl.Core.MotionLeaveEventAgrs e_)
        {
            if (Instance != null)
            {
                Instance.EndState();
            }
        }
        public static void _EnterDryRun(object sender_, EventArgs e_)
        {
            if (Instance != null)
            {
                Instance.EnterDryRun();
            }
        }
        public static void _LeftDryRun(object sender_, Bravevia.MotionControl.Core.MotionLeaveEventAgrs e_)
        {
            if (Instance != null)
            {
                Instance.LeftDryRun();
            }
        }
        public void channel_StateChanged(object sender_, Bravevia.MotionControl.Core.ChannelStateChangeEventArgs e_)
        {
            // Acts only on a transition into Idle, not on repeated Idle notifications, so the node
            // is written once for each return to Idle.
            if (e_.NewState == Bravevia.MotionControl.Core.ChannelState.Idle &&
                e_.OldState != Bravevia.MotionControl.Core.ChannelState.Idle)
            {
                _SetG00CollideTime();
            }
        }

       [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // A missing or empty attribute keeps the default false. "0" disables, and any other
            // integer such as "1" or "2" enables. Text that is not an integer makes
            // Convert.ToInt32 throw before base.Build runs.
            String sEnable = addInType_.Element.GetAttribute("CollideTimeEnble");
            if (!String.IsNullOrEmpty(sEnable))
            {
                if (Convert.ToInt32(sEnable) == 0)
                {
                    m_bDynamicCollideTime = false;
                }
                else
                {
                    m_bDynamicCollideTime = true;
                }
            }
            return base.Build(addInType_, ref buildError_);
        }

        public void _SetG00CollideTime()
        {
            // Do nothing unless enabled and the node exists, then write only when the node
            // differs. Example: node at 200 with m_nG00CollideTime 100 writes 100; a node already
            // at 100 writes nothing. The cast requires the node value to be a boxed Int32.
            if (m_bDynamicCollideTime)
            {
                if (m_CollideTimeNode != null)
                {
                    Int32 nValue = (Int32)m_CollideTimeNode.Value;
                    if (nValue != m_nG00CollideTime)
                    {
                        m_CollideTimeNode.Value = m_nG00CollideTime;
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart for the cutting time, reached only through BeginPerforate.
        /// </summary>
        public void _SetGXXCollideTime()
        {
            if (m_bDynamicCollideTime)
            {
                if (m_CollideTimeNode != null)
                {
                    Int32 nValue = (Int32)m_CollideTimeNode.Value;
                    if (nValue != m_nGXXCollideTime)
                    {
                        m_CollideTimeNode.Value = m_nGXXCollideTime;
                    }
                }
            }
        }
        public void EndState()
        {
            m_bRunning = false;
            _SetG00CollideTime();
        }
        public void InitState()
        {
            // Retries the lookup made in Configure, for the case where the node was not available
            // then.
            if (m_CollideTimeNode == null)
            {
                m_CollideTimeNode = MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null ? MCRuntime.Instance.DataManager.GetParaemterNode("NceExtParam1_MinCollideTime") : null;
            }
            // Starting a run leaves the collide time as it is; only a perforation seen by Process
            // moves it to the cutting value.
            m_bRunning = true;
            // Clears any dry-run flag still set, so that a new task or simulation does switch on
            // perforation.
            m_bDryRun = false;

        }
        /// <summary>
        /// Switches to cutting time at perforation; it stays until a rapid-time reset such as task
        /// end or Idle.
        /// </summary>
        public void BeginPerforate()
        {
            _SetGXXCollideTime();
        }
        public void EndPerforate()
        {
        }
        public void EnterDryRun()
        {
            // Restores the rapid value so a cutting time left from an earlier perforation is not
            // kept during the dry run; the flag makes Process skip perforations.
            m_bDryRun = true;
            _SetG00CollideTime();
        }
        public void LeftDryRun()
        {
            m_bDryRun = false;
        }

        /// <summary>
        /// 加工中（空运行除外）主端口打开即为穿孔，碰撞时间切换为 GXX 的
        /// </summary>
        public unsafe bool Process(IntPtr commandPtr_)
        {
            // The header is read first, and the port fields only after CommandType is Port,
            // because the same pointer is reinterpreted as CommandPort. Example with
            // m_MainPort.Index 5: a Port command at address 5 with Value 1 switches to GXX, while
            // Value 0 or address 6 changes nothing.
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (m_bRunning && !m_bDryRun && m_MainPort != null && pHeader->CommandType == CommandType.Port
                && ((CommandPort*)pHeader)->PlcAddress == m_MainPort.Index && ((CommandPort*)pHeader)->Value != 0)
            {
                BeginPerforate();
            }
            // Returns true for every command, matched or not.
            return true;
        }

        public ParameterProperty GetG00CollideTimeProperty()
        {
            // Display name and description read "G00 collision detection time" and "collision
            // detection time during rapid moves"; the parameter takes effect on Load at
            // manufacturer level.
            return new ParameterProperty { Name = "G00碰撞检测时间", Desc = "空移时的碰撞检测时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetGXXCollideTimeProperty()
        {
            return new ParameterProperty { Name = "GXX碰撞检测时间", Desc = "切割时的碰撞检测时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {

        }
    }
}
