/*
 * Holds the path of the component that implements IZMotion and resolves it from the runtime during
 * Configure, while passing every instruction on unhandled.
 */
using System.Windows;

using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;
using Bravevia.Motion.IDE;



using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public class CZMotionManagerComponent : MCAbstractComponent<Channel>,IMCReadInstruction
    {
        protected string                m_strZMotionImpPath;
        protected IZMotion              m_pZMotion;


        public CZMotionManagerComponent()
        {
            try
            {
                // Default path; Build replaces it when the add-in element has a non-empty
                // ZMotionImp attribute.
                m_strZMotionImpPath = "/Kernel0/Channel1/ZMotionImpWHComponent1";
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
             string  val;

             val = addInType_.Element.GetAttribute("ZMotionImp");
            if (val.Length > 0)
            {
                m_strZMotionImpPath = val;
            }
             // The base Build runs whether or not the path changed, and its result is returned.
             return  base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void UnInitialize()
        { 
            base.UnInitialize();
        }

        public override void Configure()
        {
            // Resolved in Configure, after Build has fixed the path; m_pZMotion stays null when no
            // runtime instance exists.
            m_pZMotion = _GetZMotionComponent(); 
        }
        /// <summary>
        /// 没有指令由Z轴管理处理，指令照常传给后面的构件
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Process(System.IntPtr commandPtr_)
        {
            return true;
        }
        protected IZMotion _GetZMotionComponent()
        {
            // Guards against resolving before the runtime instance is created.
            if (MCRuntime.Instance == null)
            {
                return null;
            }
            return MCRuntime.Instance.GetComponent<IZMotion>(m_strZMotionImpPath);
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
        {
            // Both paths only forward the flag to the base class.
            if (explicitDisposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
