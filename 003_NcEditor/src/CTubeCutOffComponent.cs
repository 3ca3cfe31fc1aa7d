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
        protected static int c_nMaxCommandSize = 65536;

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
            // Binds the cut-off output to the bit port named GXXPort; a missing port makes the
            // Index access throw.
            IMCBitPort pCUTPort = base.RefBitPortManager.GetBitPort("GXXPort");
            // The port index is handed to the native doer, which must already exist when Configure
            // runs.
            Module1.SetTubeCutOffAddress(m_pDoer, pCUTPort.Index);
        }

       [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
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
