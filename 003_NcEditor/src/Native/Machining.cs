// 原生宿主的加工管理器（Machining）与设备、算法库的 C++ 类型，此处无定义。
// 字段被托管代码读写的类型给出真实布局，其余为不透明结构。
using System.Runtime.InteropServices;

namespace Machining
{
    /// <summary>
    /// 一次加工的统计（376 字节）：+0 是否开始统计，+4 运行时间，+8 缓冲时间，
    /// +304 结束时刻（SYSTEMTIME），+320 标志字节（位 2：正常结束）。
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 376)]
    public struct StatisticItem
    {
        [FieldOffset(0)] public byte m_bOpen;
        [FieldOffset(4)] public int m_iTotalRunTime;
        [FieldOffset(8)] public int m_iBufferTime;
        [FieldOffset(304)] public _SYSTEMTIME m_EndTime;
        [FieldOffset(320)] public byte m_nFlags;
    }

    /// <summary>下发脉冲记录（40 字节）：指令类型、帧时间（微秒）和各轴位移</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SendNode
    {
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
        public int m_nType;
        public double m_nX, m_nY, m_nZ;
    }

    /// <summary>参数值：+0 类型（1 bool … 7 double），+4 数据</summary>
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct ParameterValue
    {
        [FieldOffset(0)] public sbyte m_nType;
    }

    public struct ESPoint { }
    public struct LogItem { }
    public struct SpeedometerNode { }

    public struct CStateManager
    {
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
        public enum TrackType
        {
            None,
            Track2D,
            Track3D,
        }
    }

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
    public struct CAu3tech { }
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
