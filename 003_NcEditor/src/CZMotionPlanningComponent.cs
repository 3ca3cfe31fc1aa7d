/*
 * Wraps a native planning doer that queues command headers for postprocessing. The constructor
 * allocates and constructs the doer, and Configure hands it the ReadyPort bit index. Put and Get
 * forward headers to the doer and Clear resets it. Dispose destroys the doer on both the explicit
 * and the finalizer paths before the base class disposes.
 */
using System;
using System.Runtime.InteropServices;

using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;
using Bravevia.Utility;

using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CZMotionPlanningComponent : MCAbstractComponent<Channel>,IPostprocessing
    {
        /// <summary>
        /// Null when allocation returns null, and set to null again once the doer is destroyed.
        /// </summary>
        protected unsafe CZMotionPlanningDoer* m_pDoer;
        protected AbstractTaskMotionWithSelection m_pTaskMotion;
        protected bool  m_bEndObj;

        public unsafe CZMotionPlanningComponent()
        {
            CZMotionPlanningDoer* pDoer;

            try
            {
                m_bEndObj = false;
                pDoer = (CZMotionPlanningDoer*)Module1.@new(20u);
                // If construction throws, the raw allocation is freed before the outer catch
                // disposes the component.
                try
                {
                    m_pDoer = (pDoer != null) ? Module1.ConstructDoer(pDoer) : null;
                }
                catch
                {
                    Module1.delete(pDoer);
                    throw;
                }
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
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
            Int32  val;
            IMCBitPort  readyPort;

             readyPort = RefBitPortManager.GetBitPort("ReadyPort");
            if (readyPort == null)
            {
                // -1 is passed when no bit port named ReadyPort is found.
                val = -1;
            }
            else
            {
                val = readyPort.Index;
            }
            Module1.SetReadyPort(m_pDoer, val);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Put(void* pCommandHeader_)
        {
            return Module1.PutCommand(m_pDoer, pCommandHeader_);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(m_pDoer, pCommandHeader_);
        }
        public virtual unsafe void Clear()
        {
            // Resets the end-object flag together with the native queue.
            m_bEndObj = false;
            Module1.ClearDoer(m_pDoer);
        }
        protected Int32 _GetEndObjID()
        {
            if (m_pTaskMotion == null)
            {
                // Resolved on the first call and reused afterwards.
                m_pTaskMotion = RefComponentManager.GetComponent<AbstractTaskMotionWithSelection>("TaskMotion");
            }
            // With a selection active, the end comes from LineNoTo; otherwise it comes from the
            // task's end position in its code file information.
            if (m_pTaskMotion.IsSelection)
            {
                // Keeps bits 38 to 59 of the value, since 4194303 is 2^22 - 1: a value of (7 <<
                // 38) | 500 yields 7.
                return (Int32)(m_pTaskMotion.LineNoTo >> 38) & 4194303;
            }
            return (Int32)(((Bravevia.Motion.Task.Task)m_pTaskMotion.OwnerTask).CodeFileInformation.TaskEndPostion >> 38) & 4194303;
        }  
        protected unsafe void _OnDestroy()
        {
            // The field is nulled right after destruction so it no longer refers to the destroyed
            // doer.
            Module1.DestructDoer(m_pDoer);
            m_pDoer = null;
        }
        protected void _OnFinalize()
        {
            _OnDestroy();
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                // The finally block makes the base class dispose even if destroying the doer
                // throws.
                try
                {
                    _OnDestroy();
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
                    _OnFinalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
