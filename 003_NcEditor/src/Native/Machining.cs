// 原生宿主的加工管理器（Machining）与设备、算法库的 C++ 类型，此处无定义。
// 字段被托管代码读写的类型给出真实布局，其余为不透明结构。
using System.Runtime.InteropServices;

namespace Machining
{
    /// <summary>
    /// 一次加工的统计（376 字节）：+0 是否开始统计，+4 运行时间，+8 缓冲时间（毫秒），+12.. 空移、切割、延时、
    /// 主端口打开的时间（毫秒），+28 出光次数，+32/+40 空移、切割长度，+48 图元号，+288 开始时刻，
    /// +304 结束时刻（SYSTEMTIME），+320 标志字节（位 0：仿真，位 1：选段，位 2：正常结束）。
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 376)]
    public struct StatisticItem
    {
        [FieldOffset(0)] public byte m_bOpen;
        [FieldOffset(4)] public int m_iTotalRunTime;
        [FieldOffset(8)] public int m_iBufferTime;
        [FieldOffset(12)] public int m_iG00Time;
        [FieldOffset(16)] public int m_iGxxTime;
        [FieldOffset(20)] public int m_iDelayTime;
        [FieldOffset(24)] public int m_iMainPortTime;
        [FieldOffset(28)] public int m_nCamCount;
        [FieldOffset(32)] public double m_nG00Length;
        [FieldOffset(40)] public double m_nGxxLength;
        /// <summary>
        /// Bytes 52 to 287 have no field, so managed code cannot read them. Explicit layout does
        /// not shift later fields, so any added field must use its native offset.
        /// </summary>
        [FieldOffset(48)] public int m_nEntityID;
        /// <summary>
        /// SYSTEMTIME is eight two-byte members (16 bytes), so the begin time fills 288 to 303 and
        /// the end time starts right after it.
        /// </summary>
        [FieldOffset(288)] public _SYSTEMTIME m_BeginTime;
        [FieldOffset(304)] public _SYSTEMTIME m_EndTime;
        /// <summary>
        /// Test bits with masks. For example, 5 (binary 101) means a simulated run that ended
        /// normally and was not a section run.
        /// </summary>
        [FieldOffset(320)] public byte m_nFlags;
    }

    /// <summary>下发脉冲记录（40 字节）：指令类型、帧时间（微秒）和各轴位移</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SendNode
    {
        /// <summary>
        /// The two ints fill the first 8 bytes, so the doubles start at offset 8 without padding,
        /// and the record is 4 + 4 + 4×8 = 40 bytes, matching the native stride.
        /// </summary>
        public int m_nType;
        public int m_nTime;
        public double m_nX, m_nY, m_nZ, m_nA;
    }

    /// <summary>反馈脉冲记录（32 字节）</summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    public struct FeedbackNode { }

    /// <summary>轨迹节点：运动类型和段终点坐标</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TrackNode
    {
        /// <summary>
        /// Sequential layout aligns the doubles to 8, so 4 padding bytes follow m_nType, the
        /// coordinates sit at 8, 16 and 24, and sizeof is 32.
        /// </summary>
        public int m_nType;
        public double m_nX, m_nY, m_nZ;
    }

    /// <summary>参数值：+0 类型（1 bool … 7 double），+4 数据</summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct ParameterValue
    {
        /// <summary>
        /// Only the type byte is mapped, so the data at offset 4 must be reached through a pointer
        /// and read according to the type code. The 12-byte size leaves room for an 8-byte double
        /// there.
        /// </summary>
        [FieldOffset(0)] public sbyte m_nType;
    }

    /// <summary>寻边点：寻边端口打开时的工件坐标</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ESPoint
    {
        public double m_nX, m_nY;
    }

    /// <summary>
    /// This struct has no fields and no layout attribute, and C# gives such a struct a size of 1.
    /// Use it only as a pointee, never for indexing arrays or sizing buffers.
    /// </summary>
    public struct LogItem { }

    /// <summary>速度计节点：一帧的合成速度（mm/s）和帧时间（微秒）</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SpeedometerNode
    {
        /// <summary>
        /// The int is padded out to the double's alignment, so each node is 16 bytes, not 12.
        /// </summary>
        public double m_nSpeed;
        public int m_nTime;
    }

    public struct CStateManager
    {
        /// <summary>
        /// The members take the values 0 to 9 in declaration order (Ready 0, Tap 9). Reordering or
        /// inserting a member changes which native state each number maps to.
        /// </summary>
        public enum State
        {
            Ready,
            Move,
            On,
            Pause,
            Hold,
            Stop,
            Reset,
            Off,
            Abort,
            Tap,
        }
    }

    public struct CTrackManager
    {
        /// <summary>
        /// The values are None 0, Track2D 1 and Track3D 2, so the order must stay as it is.
        /// </summary>
        public enum TrackType
        {
            None,
            Track2D,
            Track3D,
        }
    }

    /// <summary>
    /// These are opaque handles with no fields: managed code can hold pointers to these native
    /// objects but can read nothing through them.
    /// </summary>
    public struct CStatisticManager { }
    public struct CCommandManager { }
    public struct CConfigManager { }
    public struct CESPContainer { }
    public struct CLaserCommMgr { }
    public struct CLogManager { }
    public struct CParamManager { }
    public struct CPortsManager { }
    public struct CPulseRecordManager { }
    public struct CRS232Manager { }
    public struct CSpeedometerManager { }
    public struct CSpeedometerManagerMultiFrp { }
}

/// <summary>激光器通讯库</summary>
namespace RS232
{
    public struct CRS232 { }
    public struct CRS232Port { }

    /// <summary>激光器的一个数值</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Parameter
    {
        public double Value;
    }
}

/// <summary>Au3tech 调高器设备库</summary>
namespace Au3tech
{
    /// <summary>调高器：按参数 ID 读写数值，替身（stubs/nceditor）模拟设备</summary>
    public unsafe struct CAu3tech
    {
        /// <summary>
        /// The returned pointer is the handle the other entry points take. The config path must be
        /// a null-terminated byte string, since sbyte* carries no length.
        /// </summary>
        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techCreate")]
        public static extern CAu3tech* CreateObject(sbyte* pszConfigFile_);

        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techDestroy")]
        public static extern void DestroyObject(CAu3tech* pAu3tech_);

        /// <summary>
        /// U1 marshals a one-byte native bool. Without it, the default four-byte BOOL marshaling
        /// would read bytes the function never set.
        /// </summary>
        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techIsConnected")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsConnected(CAu3tech* pAu3tech_);

        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techConnect")]
        public static extern void Connect(CAu3tech* pAu3tech_);

        /// <summary>按键码（如 13 确认、27 取消）</summary>
        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techSendKey")]
        public static extern void SendKey(CAu3tech* pAu3tech_, int nKey_);

        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techSendCommand")]
        public static extern void SendCommand(CAu3tech* pAu3tech_, int nCmdID_);

        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techGetValue")]
        public static extern double GetValue(CAu3tech* pAu3tech_, int nID_);

        [DllImport("NcEditor.Native.dll", EntryPoint = "Au3techSetValue")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetValue(CAu3tech* pAu3tech_, int nID_, double nValue_);
    }
}

/// <summary>手轮库</summary>
namespace XHC
{
    public struct CPHBXWrapper { }
    public struct Parameter { }
}

/// <summary>象限误差补偿库</summary>
namespace QEC
{
    /// <summary>象限误差补偿器：+0 替身的指令队列（补偿量为零）</summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct CQECompensator { }
    public struct ParameterHeader { }
}

/// <summary>样条库</summary>
namespace spline
{
    public struct CSpline { }
    public struct ParameterHeader { }
}

/// <summary>速度计库</summary>
namespace speed
{
    public struct CSpeedometerXY { }
    public struct ParameterHeader { }
}

/// <summary>管材坐标变换库</summary>
namespace tubecoortranslator
{
    public struct CTubeCoorTranslator { }
    public struct ParameterHeader { }
    public struct TubeCoor { }
}
