// 原生宿主的后处理执行器（Doer）、*_CSharp 管理器块与辅助类的 C++ 类型，此处无定义。
// 偏移取自 Module1 与各构件对字段的读写（32 位原生程序的布局）；+0 处原为虚表，
// 执行器的替身（stubs/nceditor）在那里放它的指令队列。
using System;
using System.Runtime.InteropServices;

namespace NcEditor
{
    /// <summary>扫描切割执行器：+12 运行状态，+80/+84 同步端口地址和掩码，+94/+95 PWM 控制等待与状态，
    /// +96 出光位置表，+120/+124 提前开、延后关端口时间，+136 GXX 端口，+140 版本，+144 开口极性</summary>
    [StructLayout(LayoutKind.Explicit, Size = 152)]
    public struct CScanCuttingDoer
    {
        /// <summary>
        /// Every doer in this file keeps m_nState at offset 12. With explicit layout, undeclared
        /// bytes are only padding, and Size fixes the value sizeof returns.
        /// </summary>
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(80)] public uint m_nSynPortAddr;
        [FieldOffset(84)] public uint m_nSynPortMask;
        /// <summary>
        /// The scan mode byte at 92 sits just before the two PWM bytes at 94 and 95, each of which
        /// is a single byte.
        /// </summary>
        [FieldOffset(92)] public byte m_bScanMode;
        [FieldOffset(94)] public byte m_bWaitCtrlPwm;
        [FieldOffset(95)] public byte m_bCtrlPwmState;
        /// <summary>
        /// The vector here is an empty struct, so only its start offset matters. Bytes up to 120
        /// belong to it natively but are not declared.
        /// </summary>
        [FieldOffset(96)] public std.PortPosVector m_PortPositions;
        [FieldOffset(120)] public int m_nPreOpenPortTime;
        [FieldOffset(124)] public int m_nPostClosePortTime;
        [FieldOffset(136)] public int m_nGXXPortIndex;
        [FieldOffset(140)] public int m_nVersion;
        [FieldOffset(144)] public int m_nOpenPortPolarity;

        /// <summary>出光口位置（24 字节）</summary>
        [StructLayout(LayoutKind.Sequential, Size = 24)]
        public struct PortPos { }
    }

    /// <summary>蛙跳执行器（第二版）：+12 运行状态，+24/+28/+32 下降、Z 抬起到位、跟随到位端口</summary>
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    public struct CFrogLeapingDoer2
    {
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(16)] public int m_nMinCmdTime;
        [FieldOffset(20)] public int m_nMaxCommandSize;
        [FieldOffset(24)] public int m_nDPortIndex;
        [FieldOffset(28)] public int m_nWaitZUpReadyPortIndex;
        [FieldOffset(32)] public int m_nWaitFollowReadyPortIndex;
        /// <summary>
        /// The doubles at 40, 48 and 56 are 8-byte aligned. The last one ends at 64, which matches
        /// Size = 64.
        /// </summary>
        [FieldOffset(40)] public double m_nStartRate;
        [FieldOffset(48)] public double m_nMathTolerance;
        [FieldOffset(56)] public double m_nMinLeapingLength;
    }

    /// <summary>蛙跳执行器（旧版）：+12 运行状态，+24/+28 下降、抬起端口</summary>
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct CFrogLeapingDoer
    {
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(16)] public int m_nMaxLeapingTime;
        [FieldOffset(24)] public int m_nDPortIndex;
        [FieldOffset(28)] public int m_nUPortIndex;
        /// <summary>
        /// The doubles at 32 and 40 end at 48, which is the declared Size of this older doer.
        /// </summary>
        [FieldOffset(32)] public double m_nInverseSafetyFactor;
        [FieldOffset(40)] public double m_nMinLeapingLength;
    }

    /// <summary>随动过棱执行器：+96 旋转轴脉冲当量，+104 旋转角，+200.. 管宽、管高、半对角线和两个角</summary>
    [StructLayout(LayoutKind.Explicit, Size = 240)]
    public struct CFFOverArrisDoer
    {
        [FieldOffset(12)] public int m_nState;
        /// <summary>
        /// The rotary fields use the same offsets, 96 and 104, here and in COverArrisDoer, so code
        /// reading those offsets works with either doer.
        /// </summary>
        [FieldOffset(96)] public double m_nRotaryPerPulse;
        [FieldOffset(104)] public double m_nRotaryAngle;
        /// <summary>
        /// The half diagonal and the two angles that follow the tube size are not declared. Only
        /// width and height are accessed by name.
        /// </summary>
        [FieldOffset(200)] public double m_nTubeWidth;
        [FieldOffset(208)] public double m_nTubeHeight;
    }

    /// <summary>过棱执行器（旧版）：+96 旋转轴脉冲当量，+104 旋转角</summary>
    [StructLayout(LayoutKind.Explicit, Size = 112)]
    public struct COverArrisDoer
    {
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(96)] public double m_nRotaryPerPulse;
        [FieldOffset(104)] public double m_nRotaryAngle;
    }

    /// <summary>焦点蛙跳执行器：+16 最多保持条数，+24 预动作端口，+28 激光端口</summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct CFocusLeapingDoer
    {
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(16)] public int m_nMaxKeepCount;
        [FieldOffset(24)] public int m_nPreActionIndex;
        [FieldOffset(28)] public int m_nLaserPortIndex;
    }

    /// <summary>时间偏移执行器：+8.. 三个回调，+32/+36 两个环形缓冲，+40 累计时间，+48 偏移（±1000 ms）</summary>
    [StructLayout(LayoutKind.Explicit, Size = 56)]
    public struct CTimeOffsettingDoer
    {
        [FieldOffset(12)] public int m_nState;
        /// <summary>
        /// The accumulated time at 40 is a double, and the offset at 48 is an int, which leaves
        /// 52..55 as padding within Size = 56.
        /// </summary>
        [FieldOffset(40)] public double m_nTime;
        [FieldOffset(48)] public int addstate;
    }

    /// <summary>切断执行器：+16.. 状态，+28 GXX 端口地址</summary>
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    public struct CTubeCutOffDoer
    {
        [FieldOffset(12)] public int m_nState;
        [FieldOffset(28)] public int m_nGXXAddress;
    }

    /// <summary>Z 轴规划执行器（20 字节）：+16 到位端口</summary>
    [StructLayout(LayoutKind.Explicit, Size = 20)]
    public struct CZMotionPlanningDoer
    {
        [FieldOffset(12)] public int m_nState;
        /// <summary>
        /// The ready port at 16 ends at 20, matching Size = 20.
        /// </summary>
        [FieldOffset(16)] public int m_nReadyPort;
    }

    /// <summary>旋转轴跟随：+32 宽，+40 高，+48 半对角线，+56/+64 两个角，+72 位置，+80 偏移</summary>
    [StructLayout(LayoutKind.Explicit, Size = 88)]
    public struct CAxisFollowHelper
    {
        /// <summary>
        /// Half diagonal (48) and corner angle (56) are not declared.
        /// Module1.ComputeAxisFollowOffset reads them by raw offset.
        /// </summary>
        [FieldOffset(32)] public double m_nWidth;
        [FieldOffset(40)] public double m_nHeight;
        [FieldOffset(72)] public double m_nPosition;
        [FieldOffset(80)] public double m_nOffset;

        /// <summary>分配并清零一个跟随助手</summary>
        public static unsafe CAxisFollowHelper* Init()
        {
            // Allocates sizeof(CAxisFollowHelper), which is 88 bytes because of Size = 88. The
            // result is cast from the block that @new returns.
            return (CAxisFollowHelper*)Module1.@new((uint)sizeof(CAxisFollowHelper));
        }

        /// <summary>跟随参数：宽和高</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RTFParam
        {
            /// <summary>
            /// Sequential doubles: width at 0 and height at 8, 16 bytes in all.
            /// </summary>
            public double m_nWidth;
            public double m_nHeight;
        }
    }

    /// <summary>NC 文件位置：位 38..59 为行号</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagNCEFILEPOS
    {
        public long m_nPosition;
    }

    /// <summary>状态管理器块：+28 运行状态字</summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct CStateManager_CSharp
    {
        /// <summary>
        /// Offset 28 plus 4 bytes ends at 32, the size ManagerBlock allocates for this manager.
        /// </summary>
        [FieldOffset(28)] public int m_nRunMotions;
    }

    /// <summary>脉冲记录管理器块：+4/+5 开关，+8 反馈、+24 下发记录，+40 记录中，+44 上限</summary>
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct CPulseRecordManager_CSharp
    {
        /// <summary>
        /// Two adjacent one-byte switches are followed by the recording flag at 40 and the limit at
        /// 44, which fill Size = 48.
        /// </summary>
        [FieldOffset(4)] public byte m_bRecordOnRun;
        [FieldOffset(5)] public byte m_bClearOnStop;
        [FieldOffset(40)] public byte m_bRecording;
        [FieldOffset(44)] public int m_nMaxCount;
    }

    /// <summary>与原生编辑器通讯的目标（MFC 对象，132 字节），此处从不创建</summary>
    [StructLayout(LayoutKind.Sequential, Size = 132)]
    public struct CCommunicateTarget_CSharp
    {
        /// <summary>
        /// Both update methods throw, because the communication target is never constructed here.
        /// </summary>
        public void UpdateWorkcoorOffsetXByNCVariable()
        {
            throw new NotSupportedException("原生编辑器不可得");
        }

        public void UpdateWorkcoorOffsetYByNCVariable()
        {
            throw new NotSupportedException("原生编辑器不可得");
        }
    }

    /// <summary>
    /// These empty manager structs exist for their Size. sizeof gives the byte count ManagerBlock
    /// allocates, for example 16 here and 8 for the ESP container.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CStatisticManager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CTrackManager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CLogManager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct CESPContainer_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct CSpeedometerManager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct CSpeedometerManagerMultiFrp_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct CCommandManager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct CConfigManager_CSharp { }
    /// <summary>
    /// The parameter manager reserves 8204 bytes, none of which is declared as a field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8204)]
    public struct CParamManager_CSharp { }
    /// <summary>
    /// Without a declared Size an empty struct measures 1 byte, so these are only ever handled
    /// through pointers.
    /// </summary>
    public struct CLaserCommMgr_CSharp { }
    public struct CRS232Manager_CSharp { }
    [StructLayout(LayoutKind.Sequential, Size = 36)]
    public struct CActionParser { }
    public struct CPPLuaState { }
    public struct CRS232PortImp_EX30A { }

    /// <summary>输入端口锁：在 From 到 To 之间锁定为 LockValue，持续 timeT（8 项）</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LockPort
    {
        /// <summary>
        /// In memory the fields fall at 0, 1 and 2, the uint is aligned to 4, and the struct totals
        /// 8 bytes.
        /// </summary>
        public bool m_bLockValue;
        public sbyte m_nLockFrom;
        public sbyte m_nLockTo;
        public uint m_timeT;
    }

    /// <summary>控制器信息：+0 起最多 8 个控制器名称（char*），+64 个数</summary>
    [StructLayout(LayoutKind.Explicit, Size = 72)]
    public struct ControllerItem
    {
        /// <summary>
        /// Bytes 0..63 are not declared and are reached by offset. The count follows them at 64.
        /// </summary>
        [FieldOffset(64)] public int m_nItemCount;
    }

    /// <summary>板卡的编码器计数 FIFO，无替身：计数取自 008 的 AxisFeedback</summary>
    public struct CFeedbackFifo { }

    /// <summary>原生指令缓冲</summary>
    internal static class NativeCommand
    {
        internal unsafe static void FreeCommand(void* pCommand_)
        {
            // Forwards to Module1.FreeMemory, not to NcFree. A command buffer goes back through
            // that routine.
            Module1.FreeMemory(pCommand_);
        }
    }
}
