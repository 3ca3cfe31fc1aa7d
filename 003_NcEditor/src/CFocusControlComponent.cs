/*
 * Exposes focus control to a channel by delegating to an IFocusControl implementation found under
 * the FCImp reference. Initialize registers the actual and target focus positions as state values
 * that read and write through that implementation, so they work only after Configure has resolved
 * it. On each multimedia timer tick of the channel's kernel, the component copies the
 * implementation's readiness to the FocusReady port. While the channel is neither idle nor in
 * estop, it may also ask the implementation to move toward the target.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System;

namespace NcEditor
{
    public class CFocusControlComponent
        : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        private IFocusControl m_FcImp;

        private IMCBitPort m_pReadyPort;

        /// <summary>
        /// Both flags start false and are read only by the timer check, which needs enable true and
        /// entering false.
        /// </summary>
        private bool m_bEntering;

        private bool m_bEnableFocusCtrl;

        public CFocusControlComponent()
        {           
            bool bReturn = false;
            try
            {
                m_FcImp = null;
                m_pReadyPort = null;
                m_bEntering = false;
                m_bEnableFocusCtrl = false;
                bReturn = true;
            }
            finally
            {
                if (bReturn == false)
                {
                    Dispose(true);
                }
            }
        }

        #region 外部接口

        public override void Initialize()
        {
            base.Initialize();

            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode<double>("ActualFocusPosition", GetActualFocusPosition);
            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode<double>("TargetFocusPosition", GetTargetFocusPosition, SetTargetFocusPosition);
        }

        public override void Configure()
        {
            m_FcImp = RefComponentManager.GetComponent<IFocusControl>("FCImp");

            IMCBitPort pReadyPort = RefBitPortManager.GetBitPort("FocusReady");
            m_pReadyPort = pReadyPort;
            // Either missing reference makes Configure fail before the timer is subscribed.
            if (pReadyPort == null || m_FcImp == null)
            {
                ThrowConifgureFaile();
            }


            Owner.Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;           
        }

        #endregion


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Process(IntPtr commandPtr_)
        {
            // Accepts every instruction without reading it.
            return true;
        }

        #region 事件处理

        protected double GetActualFocusPosition()
        {
            return m_FcImp.GetActualFocusPosition();
        }

        protected void SetTargetFocusPosition(double nPosition_)
        {
            m_FcImp.SetTargetFocusPosition(nPosition_);
        }

        protected double GetTargetFocusPosition()
        {
            return m_FcImp.GetTargetFocusPosition();
        }

        protected void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // The port is refreshed on every tick regardless of state, so it tracks readiness even
            // while idle. A move is requested only when the channel is active, control is enabled,
            // it is not entering, focus is not ready and no move is already positioning, so an
            // ongoing move is not retriggered.
            m_pReadyPort.Value = m_FcImp.IsFocusReady();
            if ((Owner.ChannelState != ChannelState.Idle && Owner.ChannelState != ChannelState.Estop) &&
                m_bEnableFocusCtrl && !m_bEntering && !m_pReadyPort.Value && !m_FcImp.IsPositioning())
            {
                m_FcImp.MoveToTargetPositionRunning();
            }
        }

        #endregion

        #region IMCDisposable 成员

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {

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
