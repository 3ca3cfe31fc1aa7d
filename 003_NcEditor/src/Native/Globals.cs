// 原为 C++/CLI 混合程序集时由原生头文件定义、此处无定义的 C++ 类型（全局命名空间部分）。
// 字段被托管代码按偏移读写的类型给出 32 位原生程序的真实布局；其余只作指针使用，声明为不透明结构。
using System;
using System.Runtime.InteropServices;

/// <summary>Win32 SYSTEMTIME</summary>
[StructLayout(LayoutKind.Sequential)]
public struct _SYSTEMTIME
{
    /// <summary>
    /// Eight consecutive ushorts in Win32 order, 16 bytes in total.
    /// </summary>
    public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
}

/// <summary>
/// 时间齿轮（32 字节）：+8 速度比例，+16 累计的仿真时间，+24 上次重置的系统计时。
/// 两组名字是不同版本的轨迹构件对同一字段的称呼。
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct CTimeGear
{
    /// <summary>
    /// Paired fields share an offset, so writing one changes its partner. After ConstructTimeGear
    /// sets MachineSpeed to 1.0, m_nGear also reads 1.0.
    /// </summary>
    [FieldOffset(8)] public double MachineSpeed;
    [FieldOffset(8)] public double m_nGear;
    /// <summary>
    /// SimulateTime and m_nCurrentRunTime are the same 8 bytes at offset 16.
    /// </summary>
    [FieldOffset(16)] public double SimulateTime;
    [FieldOffset(16)] public double m_nCurrentRunTime;
    /// <summary>
    /// A 4-byte tick count at 24 is followed by padding to 32.
    /// </summary>
    [FieldOffset(24)] public uint LastTick;
    [FieldOffset(24)] public uint m_nLastCalculateTick;
}

/// <summary>串口字节环形缓冲：16 字节头（标记、容量、写、读）后接数据，控制器端 480 字节</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CRS232RingBuffer_R0
{
    /// <summary>
    /// The 16-byte header of four ints comes first, so Data starts at offset 16 and the struct is
    /// 496 bytes.
    /// </summary>
    public int Magic, Capacity, WriteIndex, ReadIndex;
    public fixed byte Data[480];
}

/// <summary>串口字节环形缓冲，主机端 48000 字节</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CRS232RingBuffer_R3
{
    /// <summary>
    /// Same header, followed by 48000 data bytes, for a total of 48016.
    /// </summary>
    public int Magic, Capacity, WriteIndex, ReadIndex;
    public fixed byte Data[48000];
}

/// <summary>Module1 的串口读写所用的主机端环形缓冲（布局同 CRS232RingBuffer_R3）</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct ByteRingBuffer
{
    /// <summary>
    /// Matches CRS232RingBuffer_R3 field for field, so a pointer to either can be cast to the other
    /// without changing any offsets.
    /// </summary>
    public int Magic, Capacity, WriteIndex, ReadIndex;
    public fixed byte Data[48000];
}

/// <summary>时间偏移的 64 KiB 环形缓冲：+4 数据，+65540 读位置，+65544 写位置</summary>
[StructLayout(LayoutKind.Explicit, Size = 65548)]
public struct TimeRingBuffer
{
    /// <summary>
    /// The read position sits right after the 4-byte prefix and the 65536 data bytes (4 + 65536 =
    /// 65540). The write position at 65544 ends at 65548, the declared Size.
    /// </summary>
    [FieldOffset(65540)] public int ReadIndex;
    [FieldOffset(65544)] public int WriteIndex;
}

/// <summary>C++/CLI 启动代码的原生初始化状态</summary>
public enum __enative_startup_state
{
    /// <summary>
    /// The implicit values 0, 1 and 2 follow declaration order.
    /// </summary>
    __uninitialized,
    __initializing,
    __initialized,
}

// ATL/MFC、CRT 与 Win32 的类型，只作指针使用
public struct NativeBuffer { }
/// <summary>
/// Opaque placeholders: empty structs of sizeof 1 that are only passed as pointers, with no fields
/// to read through them.
/// </summary>
public struct NativeCopyHelper { }
public struct NativeAssignHelper { }
public struct NativeBlock { }
public struct NativePair { }
public struct NativePointerPair { }
public struct ManagedHandle { }
public struct StringHandle { }
public struct StringArray { }
public struct PostDllMain { }
public struct PostRawDllMain { }
public struct EspPointQueue { }
public struct LogItemQueue { }
public struct SpeedometerNodeQueue { }
public struct TrackNodeQueue { }
public struct CObject { }
public struct CArchive { }
public struct CFile { }
public struct CFileStatus { }
public struct CRuntimeClass { }
public struct CDumpContext { }
public struct CWinThread { }
public struct AFX_MSGMAP { }
public struct CApplication { }
public struct CNceTarget { }
public struct lua_State { }
public struct tm { }
public struct tagPROCESSENTRY32 { }
public struct tagMODULEENTRY32 { }
public struct HWND__ { }
public struct HINSTANCE__ { }
public struct _GUID { }
public struct _EXCEPTION_POINTERS { }
public struct _OVERLAPPED { }
public struct _RTL_CRITICAL_SECTION { }
public struct _SECURITY_ATTRIBUTES { }
public struct _s__ThrowInfo { }

namespace std
{
    /// <summary>
    /// Native standard-library containers and iterators, kept opaque in the same way and used only
    /// as pointer types.
    /// </summary>
    public struct exception { }
    public struct _Container_base0 { }
    public struct _Nonscalar_ptr_iterator_tag { }
    public struct StringVector { }
    public struct SendNodeVector { }
    public struct FeedbackNodeVector { }
    public struct FeedbackNodeAllocator { }
    public struct StatisticItemVector { }
    public struct PortPosVector { }
    public struct PointerList { }
    public struct PointerListIterator { }
    public struct PointerListConstIterator { }
    public struct PointerListHeadHolder { }
    public struct PointerListNodeAllocator { }
    /// <summary>
    /// The nested _Node types let signatures name node pointers of each list.
    /// </summary>
    public struct PointerNodeList { public struct _Node { } }
    public struct ListHeadHolder { }
    public struct ListNodeAllocator { }
    public struct NodeList { public struct _Node { } }
    public struct RecordListHeadHolder { }
    public struct RecordListNodeAllocator { }
    public struct RecordNodeList { public struct _Node { } }
    public struct ActionQueue { }
}

namespace ATL
{
    public struct z { }
    public struct IAtlStringMgr { }
    public struct CAtlTransactionManager { }
}

/// <summary>C++/CLI 模块启动支持（&lt;CrtImplementationDetails&gt;）</summary>
namespace b
{
    public struct LanguageSupport { }

    public class ThisModule { }

    public static class Progress
    {
        public enum State
        {
            /// <summary>
            /// The implicit values 0, 1 and 2 follow declaration order.
            /// </summary>
            NotStarted,
            Started,
            Finished,
        }
    }

    public static class ModuleUninitializer
    {
        public static class _ModuleUninitializer
        {
            public static void AddHandler(EventHandler handler)
            {
                // Adds a subscription to DomainUnload. Each call adds another one, so registering
                // the same handler twice makes it run twice.
                AppDomain.CurrentDomain.DomainUnload += handler;
            }
        }
    }

    public class ModuleLoadException : Exception
    {
        /// <summary>
        /// Both constructors pass their arguments straight to Exception, so Message and
        /// InnerException behave as usual.
        /// </summary>
        public ModuleLoadException(string message) : base(message) { }
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public Exception NestedException { get; private set; }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            // The nested exception is kept apart from InnerException, and its private setter means
            // only this constructor assigns it.
            NestedException = nestedException;
        }
    }
}
