using System;
using System.Windows.Forms;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    public unsafe partial class CRunningStateComponent
    {
        private System.EventHandler<System.EventArgs> m_evtPerforateEntering;
        private System.EventHandler<System.EventArgs> m_evtPerforateLeft;
        public int m_nPerforateState;//快进穿孔状态
        private System.EventHandler<System.EventArgs> m_evtAddtionalBehaviorEntering;
        private System.EventHandler<System.EventArgs> m_evtAddtionalBehaviorLeft;
        public bool m_bIsEnterAddtionalBehavior;//进入输出烟雾延时状态
        protected ITaskMotion m_motionTask, m_motionSimu, m_motionDryRun,
            m_motionBackWorkOrg, m_motionBackR, m_motionBackFP;
        protected TaskMemoryCode m_TaskMemoryCode;
        protected ITaskMotion m_motionEmptyRun;
    }
}
