/*
 * Wraps a native tube cut-off doer. Commands are put into it with Put and taken back out with Get,
 * and Clear resets it. The constructor builds the doer and a native buffer of c_nMaxCommandSize
 * bytes, and makes itself Instance. Configure passes the index of the GXXPort bit port to the doer
 * as its cut-off address. Dispose hands the doer to DestructDoer and frees the buffer.
 */
using System;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;

namespace NcEditor
{
    public partial class CTubeCutOffComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        public static CTubeCutOffComponent Instance = null;
        protected bool m_bEnable;
        protected unsafe void* m_pCmd;
        protected unsafe CTubeCutOffDoer* m_pDoer;
        /// <summary>
        /// Size in bytes of the native buffer allocated in the constructor.
        /// </summary>
        protected static int c_nMaxCommandSize = 65536;

        public unsafe CTubeCutOffComponent()
        {
            // The memory comes from Module1.@new and is then set up by ConstructDoer;
            // ReleaseUnmanaged passes it to DestructDoer.
            m_pDoer = Module1.ConstructDoer((CTubeCutOffDoer*)Module1.@new((uint)sizeof(CTubeCutOffDoer)));
            m_pCmd = Module1.AllocMemory(c_nMaxCommandSize);
            Instance = this;
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Put(void* pCommandHeader_)
        {
            // The result comes straight from the native call; the pointer must address a valid
            // command header.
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

        protected unsafe void ReleaseManaged()
        {
            Instance = null;
            ReleaseUnmanaged();
        }

        protected unsafe void ReleaseUnmanaged()
        {
            // Both pointers are set to null after being released.
            Module1.DestructDoer(m_pDoer);
            m_pDoer = null;
            Module1.FreeMemory(m_pCmd);
            m_pCmd = null;
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override unsafe void Configure()
        {
            IMCBitPort pCUTPort = base.RefBitPortManager.GetBitPort("GXXPort");
            // The port is used without a null check, so a bit port named GXXPort must be
            // configured.
            Module1.SetTubeCutOffAddress(m_pDoer, pCUTPort.Index);
        }

       [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    // Managed dispose also clears Instance; the finalizer path releases only
                    // native memory.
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
