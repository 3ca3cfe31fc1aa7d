/*
 * Channel component that accepts every instruction without acting on it, so the current layer
 * index stays at the -1 set by the constructor. The static Instance points at the most recently
 * constructed object.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
namespace NcEditor
{
    public class CMachiningLayerInfo : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        int m_nCurParamIndex;
        String m_strCurParamString;
        public static CMachiningLayerInfo Instance = null;

        public CMachiningLayerInfo() : base()
        {
            m_nCurParamIndex = -1;
            Instance = this;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
        }

        /// <summary>
        /// 008 的指令中没有图层指令，图层的序号和参数保持初值
        /// </summary>
        public bool Process(IntPtr commandPtr_)
        {
            // Ignores the command content and returns true for every pointer.
            return true;
        }

        public int GetCurParamIndex()
        {
            return m_nCurParamIndex;
        }
    }
}
