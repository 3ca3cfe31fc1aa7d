/*
 * Wraps a native focus-leaping doer as a postprocessing component of a channel. The constructor
 * creates the doer and a command buffer. Put, Get and Clear forward command headers to the doer.
 * Build reads KeepCount, and Initialize then passes that value to the doer together with the
 * indices of two named bit ports. An "Enable" parameter reads and writes m_bFocusLeaping. The
 * task-motion events wired in Configure also write that flag: they set it when a task is entered
 * and clear it when the task is left. Dispose frees the doer and the buffer through OnDestroy, on
 * both the explicit path and the finalizer path.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public partial class CFocusLeapingComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        /// <summary>
        /// Native doer that every command call works on; it is created in the constructor and set
        /// to null by OnDestroy.
        /// </summary>
        protected unsafe CFocusLeapingDoer* m_pDoer;

        protected bool m_bFocusLeaping;

        protected unsafe void* m_pCmd;

        /// <summary>
        /// Size passed to AllocMemory for m_pCmd.
        /// </summary>
        protected static int c_nMaxCommandSize = 65536;

        // 保持计数值
        protected int m_nMaxKeepCount;

        protected ITaskMotion m_motionTask;

        /// <summary>
        /// The last constructed component, cleared again in OnDestroy; the static task event
        /// handlers reach the component only through this field.
        /// </summary>
        protected static CFocusLeapingComponent Instance = null;

        public unsafe CFocusLeapingComponent()
        {
            // Raw memory the size of CFocusLeapingDoer is allocated first and then handed to
            // ConstructDoer, and the pointer that comes back is the one OnDestroy destructs.
            m_pDoer = Module1.ConstructDoer((CFocusLeapingDoer*)Module1.@new((uint)sizeof(CFocusLeapingDoer)));
            m_pCmd = Module1.AllocMemory(c_nMaxCommandSize);
            Instance = this;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Put(void* pCommandHeader_)
        {
            return Module1.PutCommand(m_pDoer, pCommandHeader_);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(m_pDoer, pCommandHeader_);
        }

        public unsafe void Clear()
        {
            Module1.ClearDoer(m_pDoer);
        }

        protected unsafe void OnDestroy()
        {
            Instance = null;
            // The doer is destructed and the buffer freed, and both pointers are then nulled so
            // that neither holds a released address.
            Module1.DestructDoer(m_pDoer);
            m_pDoer = null;
            Module1.FreeMemory(m_pCmd);
            m_pCmd = null;
        }

        protected void OnFinalize()
        {
            OnDestroy();
        }
           
        /// <summary>
        /// KeepCount is optional: when it is absent or empty, m_nMaxKeepCount keeps its default of
        /// 0, and a non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            //保持计数
            string strKeepCount = addInType_.Element.GetAttribute("KeepCount");
            if (!String.IsNullOrEmpty(strKeepCount))
            {
                m_nMaxKeepCount = System.Convert.ToInt32(strKeepCount);
            }
            return base.Build(addInType_, ref buildError_); ;
        }

        public override unsafe void Initialize()
        {
            base.Initialize();

            MCRuntime.Instance.DataManager.Parameter.Create(Name).CreateParamterNode<bool>("Enable", ParameterUnit.None, new Func<bool>(GetEnable), new Action<bool>(SetEnable));

            int nPreActionIndex;
            int nLaserIndex;

            // A port name that does not resolve is passed to the doer as index -1.
            IMCBitPort preActionPort = RefBitPortManager.GetBitPort("PreActionPort");
            IMCBitPort laserPort = RefBitPortManager.GetBitPort("LaserPort");
            if (laserPort != null)
            {
                nLaserIndex = laserPort.Index;
            }
            else
            {
                nLaserIndex = -1;
            }

            if (preActionPort != null)
            {
                nPreActionIndex = preActionPort.Index;
            }
            else
            {
                nPreActionIndex = -1;
            }

            // This call needs Build to have run first, because it consumes m_nMaxKeepCount.
            Module1.InitFocusLeapingDoer(m_pDoer, nPreActionIndex, nLaserIndex, m_nMaxKeepCount);
        }

        public override void Configure()
        {
            ITaskMotion motion = RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            m_motionTask = motion;
            if(motion != null)
            {
                // Both handlers are static, so they change whichever component Instance points to
                // when a task starts or ends.
                motion.Entering += _EnterTask;
                motion.Left += _LeftTask;
            }
        }
        //定焦跳转开关	
        public bool GetEnable()
        {
            return m_bFocusLeaping;
        }
        public void SetEnable(bool bEnable_)
        {
            m_bFocusLeaping = bEnable_;
        }

        protected static void _EnterTask(Object sender_, EventArgs e_)
        {
            // Through Instance this turns focus leaping on whenever a task is entered, whatever
            // was last set through SetEnable.
            CFocusLeapingComponent.Instance.m_bFocusLeaping = true;
        }

        protected static void _LeftTask(Object sender_, MotionLeaveEventAgrs e_)
        {
            CFocusLeapingComponent.Instance.m_bFocusLeaping = false;
        }

        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            // Both branches release the native resources (OnFinalize only calls OnDestroy), and
            // the finally blocks make sure base.Dispose still runs if that cleanup throws.
            if (true == bDisposing_)
            {
                try
                {
                    OnDestroy();
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
            else
            {
                try
                {
                    OnFinalize();
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion
    };
}
