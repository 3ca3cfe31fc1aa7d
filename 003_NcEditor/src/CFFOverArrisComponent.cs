/*
 * Wraps a native over-arris follow doer as a command postprocessing stage of a channel; Put, Get
 * and Clear pass commands straight to the doer through Module1. The constructor allocates and
 * constructs the doer, and both dispose paths destruct it and null the pointer. Build reads follow
 * settings from the add-in XML element. Configure resolves the tube component and rotary axis and
 * subscribes to channel state changes. Each stop after running resets the doer's follow memory.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using ZFollowSystem;
using System.Xml;

namespace NcEditor
{
    public unsafe partial class CFFOverArrisComponent
        : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected static int c_nMaxCommandSize = 65536;

        public static CFFOverArrisComponent Instance = null;

        public double m_nFollowHeightAngle;

        protected bool m_bEnable;
        protected void* m_pCmd;
        protected CFFOverArrisDoer* m_pDoer;

        protected string m_strPRpmOfCurrent;
        protected string m_strFollowHeight;
        protected string m_strFollowSensitivityLevel;

        protected CTubeComponent m_pTubeComponent;
        protected MockRotaryAxis m_pRotaryAxis;

        public CFFOverArrisComponent()
        {
            // Allocates raw native memory sized for CFFOverArrisDoer and constructs the doer in
            // it; the doer lives until OnFinalizing destructs it.
            m_pDoer = Module1.ConstructDoer((CFFOverArrisDoer*)Module1.@new((uint)sizeof(CFFOverArrisDoer)));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Put(void* pCommandHeader_)
        {
            return Module1.PutCommand(m_pDoer, pCommandHeader_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(m_pDoer, pCommandHeader_);
        }

        public void Clear()
        {
            Module1.ClearDoer(m_pDoer);
        }

        /// <summary>
        /// Managed dispose path: detaches the state handler before destructing, so no later state
        /// change can pass the freed doer to ResetFollowMomery.
        /// </summary>
        protected void OnDisposing()
        {
            if (Owner != null)
            {
                Owner.StateChanged -= new EventHandler<ChannelStateChangeEventArgs>(channel_StateChanged);
            }
            OnFinalizing();
        }

        protected void OnFinalizing()
        {
            Module1.DestructDoer(m_pDoer);
            // Nulling the pointer marks the doer as destructed.
            m_pDoer = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // GetAttribute returns an empty string for a missing attribute, so these three strings
            // may be empty but are never null.
            m_strPRpmOfCurrent = addInType_.Element.GetAttribute("PRpmOfCurrent");
            m_strFollowHeight = addInType_.Element.GetAttribute("FollowHeight");
            m_strFollowSensitivityLevel = addInType_.Element.GetAttribute("SensitivityLevel");

            XmlElement node = addInType_.Element;
            string strHeightAngle = node.GetAttribute("FollowHeightAngle");

            if (!string.IsNullOrEmpty(strHeightAngle))
            {
                m_nFollowHeightAngle = Convert.ToDouble(strHeightAngle);
            }

            return base.Build(addInType_, ref buildError_);
        }

        public override void Configure()
        {
            m_pTubeComponent = RefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            m_pRotaryAxis = RefComponentManager.GetComponent<MockRotaryAxis>("RotaryAxis");

            // This subscription is removed only on the managed dispose path in OnDisposing; the
            // finalizer path only destructs the doer.
            Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(channel_StateChanged);
        }

        public void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {

            ChannelState nNewState = e_.NewState;

            // Follow memory is reset only on the edge into a stopped state (Idle or Estop) from a
            // running one. Idle to Estop or Estop to Idle does not reset it again.
            if (nNewState == ChannelState.Idle || nNewState == ChannelState.Estop)
            {
                ChannelState nOldState = e_.OldState;

                if (nOldState != ChannelState.Idle && nOldState != ChannelState.Estop)
                {
                    BranchDll.ResetFollowMomery(m_pDoer);
                }
            }

        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {
                    OnDisposing();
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
                    OnFinalizing();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
