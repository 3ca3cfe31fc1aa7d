/*
 * Resets a native helper whenever the channel starts active processing. Build reads the
 * PRpmOfCurrent, FollowHeight and SensitivityLevel attributes from the add-in element into
 * strings. Configure resolves the tube and rotary-axis components and subscribes to the owning
 * channel's state changes. The handler calls Module1.ResetDoer with m_pDoer on each transition
 * into Running or DryRunning.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class COverArrisComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected bool m_bEnable;

        protected IntPtr m_pCmd;

        protected IntPtr m_pDoer;

        protected string m_strPRpmOfCurrent;

        protected string m_strFollowHeight;

        protected string m_strFollowSensitivityLevel;

        protected CTubeComponent m_pTubeComponent;

        protected MockRotaryAxis m_pRotaryAxis;


        protected static int c_nMaxCommandSize = 65536;

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            m_strPRpmOfCurrent = addInType_.Element.GetAttribute("PRpmOfCurrent");
            m_strFollowHeight = addInType_.Element.GetAttribute("FollowHeight");
            m_strFollowSensitivityLevel = addInType_.Element.GetAttribute("SensitivityLevel");
            return base.Build(addInType_, ref buildError_);
        }

        public override void Configure()
        {
            m_pTubeComponent = RefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            m_pRotaryAxis = RefComponentManager.GetComponent<MockRotaryAxis>("RotaryAxis");
            Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(channel_StateChanged);
        }

        public void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {
            // Running and DryRunning count as one active group. A switch between them, such as
            // Running to DryRunning, does not reset; only a change from a state outside the group
            // into it does.
            bool bNewActive = e_.NewState == ChannelState.Running || e_.NewState == ChannelState.DryRunning;
            bool bOldActive = e_.OldState == ChannelState.Running || e_.OldState == ChannelState.DryRunning;
            if (bNewActive && !bOldActive)
            {
                Module1.ResetDoer(m_pDoer);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            // Disposing runs OnDisposing and finalizing runs OnFinalizing. base.Dispose sits in a
            // finally block, so base cleanup still happens if either of them throws.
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
