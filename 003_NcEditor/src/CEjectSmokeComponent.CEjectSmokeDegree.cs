/*
 * Sets the component's defaults and releases its unmanaged timestamp buffers. The constructor also
 * subscribes the Estop handler, and Dispose calls FreeLastTimes; Build and the parameter setters
 * later overwrite these defaults.
 */
using System;
using System.Runtime.InteropServices; 
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using System.Windows.Forms;


namespace NcEditor
{
    public unsafe partial class CEjectSmokeComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        public CEjectSmokeComponent()
            : base()
        {
            // The static flags are reset here, so constructing another instance clears state that
            // is shared with existing instances.
            ms_bEnterRealTask = false;
            m_bEnable = false;
            m_pRefAxis = null;
            m_arrayRefBitPort = new IMCBitPort[0];
            m_nInSampling = 100;
            m_nOutSampling = 100;
            m_nOutSamplingForUser = 1000;
            m_nTolerance = 50;
            m_pInLastTimes = null;
            m_pOutLastTimes = null;
            m_motionTaskReal = null;
            m_nStartPos = 0;
            // Resizing a null array creates it, giving the ten interval slots that cap the port
            // count in Initialize.
            Array.Resize<double>(ref m_arrayIntervals, 10);
            m_bEjectSmokeEnable = false;
            m_nCutOverDelayTime = 30;
            m_nStartDelayTime = 0;
            m_nOverDelayTime = 0;
            m_bEnableTimer = false;
            m_bEnableLockFlag = true;
            ms_bEnableRealAddtionalBehavior = false;
            ms_bEnableEstop = false;
            // This line needs a current kernel and channel at construction time. Because the
            // handler is static, one subscription is added for each instance constructed.
            MCRuntime.Instance.CurrentKernel.CurrentChannel.StateChanged += new System.EventHandler<ChannelStateChangeEventArgs>(WhetherStateEstop);
            for (int i = 0; i < 10; i++)
            {
                m_arrayIntervals[i] = 1000;
            }
        }

        /// <summary>
        /// Each pointer is set to null after it is freed, so a second call frees nothing.
        /// </summary>
        private void FreeLastTimes()
        {
            int* pInLastTimes = m_pInLastTimes;
            if (pInLastTimes != null)
            {
                Module1.FreeMemory((void*)pInLastTimes);
                m_pInLastTimes = null;
            }
            int* pOutLastTimes = m_pOutLastTimes;
            if (pOutLastTimes != null)
            {
                Module1.FreeMemory((void*)pOutLastTimes);
                m_pOutLastTimes = null;
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The unmanaged buffers are freed only on an explicit Dispose(true).
            if (disposing)
            {
                //free the unmanaged memory of this component when dispose;  
                FreeLastTimes();
            }

            base.Dispose(disposing);
            return;
        }


    }
  
}
