/*
 * Keeps a native list of up to eight device names, filled at Initialize from the AbstractDevice
 * components of the owner's owner and read back by count and index. Each name is a native
 * wide-character copy. Its pointer is stored in the slots at the start of a ControllerItem block.
 * Dispose frees every copy and then the block, and clears Instance on the managed path. Process
 * returns true for every instruction.
 */
using System;
using System.Runtime.InteropServices;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;

namespace NcEditor
{
    public partial class CDynamicInformationComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        public static CDynamicInformationComponent Instance = null;
        /// <summary>
        /// Native block from Module1.@new. Its leading pointer slots hold the name strings and
        /// m_nItemCount counts the filled ones. It is null before Initialize and after release.
        /// </summary>
        public unsafe ControllerItem* m_Controllers;

        public unsafe Int32 GetControllerCount()
        {
            return m_Controllers->m_nItemCount;
        }

        /// <summary>
        /// No range check: nID_ must run from 0 to GetControllerCount() minus one, otherwise a slot
        /// outside the filled ones is read.
        /// </summary>
        public unsafe String GetControllerName(Int32 nID_)
        {
            return new String(((char**)m_Controllers)[nID_]);
        }

        public override void Initialize()
        {
            base.Initialize();
            InitControllerInfos();
        }

        public override void Configure()
        {

        }

        /// <summary>
        /// 控制器列表：内核的各个设备（板卡）的描述
        /// </summary>
        protected unsafe void InitControllerInfos()
        {
            Instance = this;
            // Names are native copies made with StringToHGlobalUni so they outlive the managed
            // strings; ReleaseUnmanaged frees each with the matching FreeHGlobal.
            m_Controllers = (ControllerItem*)Module1.@new((uint)sizeof(ControllerItem));
            foreach (IMCName item in Owner.Owner.Components)
            {
                AbstractDevice pDevice = item as AbstractDevice;
                // Non-device components are skipped, and the cap stops filling at eight: with ten
                // devices, only the first eight in enumeration order are listed. A null
                // BoardDescription falls back to the device Name.
                if (pDevice != null && m_Controllers->m_nItemCount < 8)
                {
                    ((char**)m_Controllers)[m_Controllers->m_nItemCount++] = (char*)Marshal.StringToHGlobalUni(pDevice.BoardDescription ?? pDevice.Name);
                }
            }
        }

        protected unsafe void ReleaseManaged()
        {
            Instance = null;
            ReleaseUnmanaged();
        }

        protected unsafe void ReleaseUnmanaged()
        {
            // Because m_Controllers is reset to null afterwards, a second release finds nothing to
            // free.
            if (m_Controllers != null)
            {
                for (int i = 0; i < m_Controllers->m_nItemCount; i++)
                {
                    Marshal.FreeHGlobal((IntPtr)((char**)m_Controllers)[i]);
                }
                Module1.delete(m_Controllers);
                m_Controllers = null;
            }
        }

        public virtual bool Process(IntPtr commandPtr_)
        {
            return true;
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

       [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    // The managed path also clears Instance; the finalizer path only frees native
                    // memory.
                    ReleaseManaged();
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
                    ReleaseUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
