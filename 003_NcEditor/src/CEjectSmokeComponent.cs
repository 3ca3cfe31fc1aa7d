/*
 * Declares the component's shared state: configuration read in Build, per-interval timestamps in
 * unmanaged memory, and the flags that control the shut-off delay.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using System.Windows.Forms;


namespace NcEditor
{
    public unsafe partial class CEjectSmokeComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        protected bool m_bEnable;
        protected IMCBitPort[] m_arrayRefBitPort;
        protected double[] m_arrayIntervals;
        protected PhysicalAxis m_pRefAxis;
        protected int m_nInSampling;
        /// <summary>
        /// The internal count is compared with tick differences, and m_nOutSamplingForUser holds
        /// ten times its value.
        /// </summary>
        protected int m_nOutSampling;
        protected int m_nOutSamplingForUser;
        protected int m_nTolerance;
        protected int* m_pInLastTimes;
        protected int* m_pOutLastTimes;
        protected double m_nStartPos;
        protected ITaskMotion m_motionTaskReal;
        /// <summary>
        /// Static fields are written by static event handlers and are shared by all instances.
        /// </summary>
        protected static bool ms_bEnterRealTask;
        protected int  m_nCutOverDelayTime;
        protected int m_nStartDelayTime; //开始延时时间
        protected int m_nOverDelayTime; //结束延时时间
        protected bool m_bEjectSmokeEnable;//免烟头关闭功能
        protected bool m_bEnableTimer;
        protected bool m_bEnableLockFlag;
        protected static bool ms_bEnableRealAddtionalBehavior;
        protected static bool ms_bEnableEstop;
    }
}
