/*
 * Keeps a run-state bit word in the native state manager at byte offset 28, setting a bit when a
 * named motion enters and clearing it when the motion leaves. It publishes that word and related
 * flags as parameter and state nodes. Configure looks up each motion and attaches its pair of
 * static handlers, and each handler does a read-modify-write on the shared word. Writes to the
 * PerforateState and IsEnterAddtionalBehaviorState nodes are turned into events, which
 * CEjectSmokeComponent uses to arm its shut-off delay. The bits are: 0x1 task, 0x2 simulation, 0x4
 * dry run, 0x8 SimuCut code or frame check, 0x10 BackR, 0x20 BackWorkOrg, 0x40 BackFP, and 0x80
 * and 0x100 for forward and backward empty run.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace NcEditor
{
    public unsafe partial class CRunningStateComponent : MCAbstractComponent<Channel>
    {

        /// <summary>
        /// The component holds no unmanaged memory of its own, so Dispose only forwards to the
        /// base.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            base.Dispose(disposing);
            return;
        }

        public CRunningStateComponent()
            : base()
        {
            m_motionTask = null;
            m_motionSimu = null;
            m_motionDryRun = null;
            m_motionBackWorkOrg = null;
            m_motionBackR = null;
            m_motionBackFP = null;
            m_TaskMemoryCode = null;
            m_motionEmptyRun = null;
            // -1 matches neither 0 nor 1, so the first SetPerforateState call with either value
            // counts as a change and raises its event.
            m_nPerforateState = -1;
            return;
        }

        public override void Initialize()
        {
            base.Initialize();
            // RunningState is registered read-only, with a getter only; the state nodes below
            // expose single bits and the two settable flags.
            MCRuntime.Instance.DataManager.Parameter.Create(this.Name).CreateParamterNode<uint>("RunningState", ParameterUnit.None, this.GetRunningState);

            ParameterCategoryNode paramState = MCRuntime.Instance.DataManager.State.Create(this.Name);
            paramState.CreateParamterNode<bool>("IsBPResuming", ParameterUnit.None, this.IsBPResuming);
            paramState.CreateParamterNode<bool>("IsNearStart", ParameterUnit.None, this.IsNearStart);
            paramState.CreateParamterNode<int>("PerforateState", ParameterUnit.None, this.GetPerforateState, this.SetPerforateState);
            paramState.CreateParamterNode<bool>("IsEnterAddtionalBehaviorState", ParameterUnit.None, this.GetEnterAddtionalBehaviorState, this.SetEnterAddtionalBehaviorState);
        }
        /// <summary>
        /// 运行状态字（状态管理器 +28）
        /// </summary>
        public uint GetRunningState()
        {
            // Reads the same uint that the static Enter and Left handlers write, fetching the
            // state manager pointer again on each call.
            return *(uint*)((byte*)Module1.GetStateManager() + 28);
        }

        /// <summary>
        /// 断点恢复：正向空移到断点（位 0x80）
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBPResuming()
        {
            return (GetRunningState() & 0x00000080u) != 0;
        }

        /// <summary>
        /// 移到起点附近：反向空移（位 0x100）
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsNearStart()
        {
            return (GetRunningState() & 0x00000100u) != 0;
        }

        /// <summary>
        /// Compares two positions packed into 64 bits, field by field: bits 38-59 first, then bits
        /// 16-37, then bits 0-15. The first field that differs decides the result, and equal
        /// positions count as forward. For example, start (2&lt;&lt;38) and end (3&lt;&lt;38) give
        /// 2&lt;3 and return true. Dividing the low field by 65535 preserves its order, so it
        /// compares like the raw 16-bit values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static unsafe bool IsGoForward(long StartPos_, long EndPos_)
        {
            int ns = (int)(EndPos_ >> 38) & 0x3fffff;
            int nks = (int)(StartPos_ >> 38) & 0x3fffff;
            if (nks < ns)
                return true;
            else if (nks > ns)
                return false;

            int nt = (int)(EndPos_ >> 16) & 0x3fffff;
            int nkt = (int)(StartPos_ >> 16) & 0x3fffff;
            if (nkt < nt)
                return true;
            else if (nkt > nt)
                return false;

            double nu = (double)(StartPos_ & 0xffff) / 65535;
            double nv = (double)(EndPos_ & 0xffff) / 65535;
            if (nu < nv)
                return true;
            else if (nu > nv)
                return false;

            // Reached only when all three fields are equal.
            return true;
        }
        /// <summary>
        /// Each lookup may return null. A missing motion just leaves its bits in the state word
        /// untouched.
        /// </summary>
        public override void Configure()
        {
            // Each motion's Entering handler sets its bit and its Left handler clears it, so a bit
            // reflects only motions that entered after Configure ran.
            ITaskMotion pRefTask = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("TaskMotion");
            m_motionTask = pRefTask;
            if (pRefTask != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionTask)).Entering += new System.EventHandler<System.EventArgs>(_EnterTask);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionTask)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftTask);
            }
            ITaskMotion pRefSimu = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("SimulationMotion");
            m_motionSimu = pRefSimu;
            if (pRefSimu != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionSimu)).Entering += new System.EventHandler<System.EventArgs>(_EnterSimu);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionSimu)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftSimu);
            }
            ITaskMotion pRefDryrun = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("DryRunMotion");
            m_motionDryRun = pRefDryrun;
            if (pRefDryrun != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionDryRun)).Entering += new System.EventHandler<System.EventArgs>(_EnterDryRun);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionDryRun)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftDryRun);
            }
            // BackWorkOrg uses bit 0x20 and BackR uses 0x10, the reverse of the order in which
            // they are wired here.
            ITaskMotion pRefBackWorkOrg = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("BackWorkOrgMotion");
            m_motionBackWorkOrg = pRefBackWorkOrg;
            if (pRefBackWorkOrg != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackWorkOrg)).Entering += new System.EventHandler<System.EventArgs>(_EnterBackWorkOrg);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackWorkOrg)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftBackWorkOrg);
            }
            ITaskMotion pRefBackR = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("BackRMotion");
            m_motionBackR = pRefBackR;
            if (pRefBackR != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackR)).Entering += new System.EventHandler<System.EventArgs>(_EnterBackR);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackR)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftBackR);
            }
            ITaskMotion pRefBackFP = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("BackFPMotion");
            m_motionBackFP = pRefBackFP;
            if (pRefBackFP != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackFP)).Entering += new System.EventHandler<System.EventArgs>(_EnterBackFP);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionBackFP)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftBackFP);
            }
            // RunCodeMotion is cast to AbstractMotion rather than IMotion, and its handlers choose
            // the bit from the command text in its MemoryCode.
            TaskMemoryCode pRefRunCodeMotion = base.RefComponentManager.GetComponent<TaskMemoryCode>("RunCodeMotion");
            m_TaskMemoryCode = pRefRunCodeMotion;
            if (pRefRunCodeMotion != null)
            {
                ((Bravevia.MotionControl.Core.AbstractMotion)(m_TaskMemoryCode)).Entering += new System.EventHandler<System.EventArgs>(_EnterRunCode);
                ((Bravevia.MotionControl.Core.AbstractMotion)(m_TaskMemoryCode)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftRunCode);
            }
            ITaskMotion pRefTaskEmptyRun = base.RefComponentManager.GetComponent<Bravevia.MotionControl.Core.ITaskMotion>("TaskEmptyRunning2Motion");
            m_motionEmptyRun = pRefTaskEmptyRun;
            if (pRefTaskEmptyRun != null)
            {
                ((Bravevia.MotionControl.Core.IMotion)(m_motionEmptyRun)).Entering += new System.EventHandler<System.EventArgs>(_EnterEmptyRun);
                ((Bravevia.MotionControl.Core.IMotion)(m_motionEmptyRun)).Left += new System.EventHandler<Bravevia.MotionControl.Core.MotionLeaveEventAgrs>(_LeftEmptyRun);
            }
            return;
        }

        //穿孔开始==　进入快速加工状态
        public event EventHandler<System.EventArgs> PerforateEntering
        {
            // Add and remove are synchronized on the instance and combine delegates explicitly;
            // the same pattern is repeated for the other three events.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_evtPerforateEntering = (System.EventHandler<System.EventArgs>)global::System.Delegate.Combine(m_evtPerforateEntering, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_evtPerforateEntering = (System.EventHandler<System.EventArgs>)global::System.Delegate.Remove(m_evtPerforateEntering, value); }
        }
        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot leave a null to invoke.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_PerforateEntering(object value0, System.EventArgs value1)
        {
            System.EventHandler<System.EventArgs> eh = m_evtPerforateEntering;
            if (eh != null)
                eh(value0, value1);
        }
        //穿孔结束==　退出快速加工状态
        public event EventHandler<System.EventArgs> PerforateLeft
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_evtPerforateLeft = (System.EventHandler<System.EventArgs>)global::System.Delegate.Combine(m_evtPerforateLeft, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_evtPerforateLeft = (System.EventHandler<System.EventArgs>)global::System.Delegate.Remove(m_evtPerforateLeft, value); }
        }
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_PerforateLeft(object value0, System.EventArgs value1)
        {
            System.EventHandler<System.EventArgs> eh = m_evtPerforateLeft;
            if (eh != null)
                eh(value0, value1);
        }
        //=============================================
        public int GetPerforateState()
        {
            return m_nPerforateState;
        }
        /// <summary>
        /// Events are raised only on a change of value: 0 raises PerforateEntering, 1 raises
        /// PerforateLeft, and any other value is stored silently. For example, going from -1 to 0
        /// raises Entering, a second 0 raises nothing, and a following 1 raises Left.
        /// </summary>
        public void SetPerforateState(int nState_)
        {
            if (m_nPerforateState != nState_)
            {
                m_nPerforateState = nState_;
                if (nState_ == 0)
                {
                    raise_PerforateEntering(this, new System.EventArgs());
                }
                else if (nState_ == 1)
                {
                    raise_PerforateLeft(this, new System.EventArgs());
                }
            }
            return;
        }
        //============================================
        //进入输出烟雾延时状态
        public event EventHandler<System.EventArgs> AddtionalBehaviorEntering
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_evtAddtionalBehaviorEntering = (System.EventHandler<System.EventArgs>)global::System.Delegate.Combine(m_evtAddtionalBehaviorEntering, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_evtAddtionalBehaviorEntering = (System.EventHandler<System.EventArgs>)global::System.Delegate.Remove(m_evtAddtionalBehaviorEntering, value); }
        }
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_AddtionalBehaviorEntering(object value0, System.EventArgs value1)
        {
            System.EventHandler<System.EventArgs> eh = m_evtAddtionalBehaviorEntering;
            if (eh != null)
                eh(value0, value1);
        }
        //退出输出烟雾延时状态
        public event EventHandler<System.EventArgs> AddtionalBehaviorLeft
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_evtAddtionalBehaviorLeft = (System.EventHandler<System.EventArgs>)global::System.Delegate.Combine(m_evtAddtionalBehaviorLeft, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_evtAddtionalBehaviorLeft = (System.EventHandler<System.EventArgs>)global::System.Delegate.Remove(m_evtAddtionalBehaviorLeft, value); }
        }
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_AddtionalBehaviorLeft(object value0, System.EventArgs value1)
        {
            System.EventHandler<System.EventArgs> eh = m_evtAddtionalBehaviorLeft;
            if (eh != null)
                eh(value0, value1);
        }
        //===========================================
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEnterAddtionalBehaviorState()
        {
            return m_bIsEnterAddtionalBehavior;
        }
        /// <summary>
        /// Writing true raises AddtionalBehaviorEntering and writing false raises
        /// AddtionalBehaviorLeft, but only when the value changes. These events drive the static
        /// flag that lets CEjectSmokeComponent arm its shut-off delay.
        /// </summary>
        public void SetEnterAddtionalBehaviorState([MarshalAs(UnmanagedType.U1)] bool nState_)
        {
            bool bState = true;
            if (m_bIsEnterAddtionalBehavior != nState_)
            {
                m_bIsEnterAddtionalBehavior = nState_;
                if (nState_ == bState)
                {
                    raise_AddtionalBehaviorEntering(this, new System.EventArgs());
                }
                else if (nState_ == false)
                {
                    raise_AddtionalBehaviorLeft(this, new System.EventArgs());
                }
            }
            return;
        }
        /// <summary>
        /// Each of these handlers locates the word at byte offset 28 of the state manager and sets
        /// (on Enter) or clears (on Left) exactly one bit, leaving the other bits untouched.
        /// </summary>
        protected unsafe static void _EnterTask(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = (uint)(((uint)(*pState) | 0x00000001));
            return;
        }
        protected unsafe static void _LeftTask(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000001u;
            return;
        }
        protected unsafe static void _EnterSimu(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000002;
            return;
        }
        protected unsafe static void _LeftSimu(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000002u;
            return;
        }
        protected unsafe static void _EnterDryRun(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000004;
            return;
        }
        protected unsafe static void _LeftDryRun(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000004u;
            return;
        }
        /// <summary>
        /// The frame-check pair uses bit 0x8, the same bit that the SimuCut run code sets and
        /// clears.
        /// </summary>
        protected unsafe static void _EnterFrameCheck(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000008;
            return;
        }
        protected unsafe static void _LeftFrameCheck(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000008u;
            return;
        }
        protected unsafe static void _EnterBackWorkOrg(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000020;
            return;
        }
        protected unsafe static void _LeftBackWorkOrg(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000020u;
            return;
        }
        protected unsafe static void _EnterBackR(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000010;
            return;
        }
        protected unsafe static void _LeftBackR(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000010u;
            return;
        }
        protected unsafe static void _EnterBackFP(object sender_, System.EventArgs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState | 0x00000040;
            return;
        }
        protected unsafe static void _LeftBackFP(object sender_, MotionLeaveEventAgrs e_)
        {
            CStateManager_CSharp* sm = Module1.GetStateManager();
            uint* pState = (uint*)((byte*)sm + 28);
            *pState = *pState & ~0x00000040u;
            return;
        }
        /// <summary>
        /// Only a SimuCut command sets bit 0x8; an empty or unrecognised command changes nothing.
        /// The sender must be a TaskMemoryCode, because the result of the as-cast is dereferenced
        /// directly.
        /// </summary>
        protected unsafe static void _EnterRunCode(object sender_, System.EventArgs e_)
        {
            string strCmd = GetGGodeMotionType((sender_ as TaskMemoryCode).MemoryCode);
            if (strCmd.Equals(""))
                return;
            CStateManager_CSharp* sm;
            if (strCmd.Equals("SimuCut") == true)
            {
                sm = Module1.GetStateManager();
                uint* pState_1 = (uint*)((byte*)sm + 28);
                *pState_1 = *pState_1 | 0x00000008;
                return;
            }
        }
        /// <summary>
        /// For SimuCut this clears bit 0x8. After FindMidOneSide or FindMidFourSide it sends a
        /// fixed message through Module1.SendTargetMessage instead of touching the state word.
        /// </summary>
        protected unsafe static void _LeftRunCode(object sender_, MotionLeaveEventAgrs e_)
        {
            string strCmd = GetGGodeMotionType((sender_ as TaskMemoryCode).MemoryCode);
            if (strCmd.Equals(""))
                return;
            if (strCmd.Equals("SimuCut") == true)
            {
                CStateManager_CSharp* sm = Module1.GetStateManager();
                uint* pState_1 = (uint*)((byte*)sm + 28);
                *pState_1 = *pState_1 & ~0x00000008u;
                return;
            }
            if (strCmd.Equals("FindMidOneSide") == true || strCmd.Equals("FindMidFourSide") == true)
            {
                Module1.SendTargetMessage(0u, 33818u, 0u, 0);
                return;
            }
            return;
        }
        //移动任务
        protected unsafe static void _EnterEmptyRun(object sender_, System.EventArgs e_)
        {
            // The direction comes from IsGoForward applied to the selection's LineNoFrom and
            // LineNoTo. Forward sets 0x80, which IsBPResuming reads; otherwise 0x100 is set, which
            // IsNearStart reads.
            ISelectionTaskMotion pCaller = sender_ as ISelectionTaskMotion;
            CStateManager_CSharp* sm = Module1.GetStateManager();
            if (CRunningStateComponent.IsGoForward(pCaller.LineNoFrom, pCaller.LineNoTo) == true)
            {
                uint* pState = (uint*)((byte*)sm + 28);
                *pState = *pState | 0x00000080;
                return;
            }
            uint* pState_1 = (uint*)((byte*)sm + 28);
            *pState_1 = *pState_1 | 0x00000100;
        }
        /// <summary>
        /// The direction is recomputed from the same two values, so this clears the bit that Enter
        /// set as long as LineNoFrom and LineNoTo are unchanged between enter and leave.
        /// </summary>
        protected unsafe static void _LeftEmptyRun(object sender_, MotionLeaveEventAgrs e_)
        {
            ISelectionTaskMotion pCaller = sender_ as ISelectionTaskMotion;
            CStateManager_CSharp* sm = Module1.GetStateManager();
            if (CRunningStateComponent.IsGoForward(pCaller.LineNoFrom, pCaller.LineNoTo) == true)
            {
                uint* pState = (uint*)((byte*)sm + 28);
                *pState = *pState & ~0x00000080u;
                return;
            }
            uint* pState_1 = (uint*)((byte*)sm + 28);
            *pState_1 = *pState_1 & ~0x00000100u;
        }
        /// <summary>
        /// Returns the trimmed text between "Command=" (8 characters, hence the +8) and the next
        /// newline. For example, "Command= SimuCut" followed by a newline gives "SimuCut". A
        /// missing key, or a command on the last line with no trailing newline, gives an empty
        /// string.
        /// </summary>
        protected static string GetGGodeMotionType(string strGGode_)
        {
            string strCmd;
            int nPos = strGGode_.IndexOf("Command=");
            if (nPos == -1)
                return "";
            int nEndPos = strGGode_.IndexOf("\n", nPos);
            if (nEndPos == -1)
                return "";
            strCmd = strGGode_.Substring(nPos + 8, nEndPos - nPos - 8);
            strCmd = strCmd.Trim();
            return strCmd;
        }
    }
}
