/*
 * Defines the fixed-layout command blocks exchanged with the device. Each block starts with a
 * FnapHeader naming the target component and command, followed by input fields and output fields
 * that the device fills in; many outputs are pointers into shared memory. The caller builds a
 * block, calls FnapHeader.Initialize, and passes its address to the device's DeviceIOControl, as
 * Counter does. Sequential layout with Pack = 8 fixes every field offset, so reordering, resizing
 * or inserting fields changes the binary layout the device reads.
 */
using System.Runtime.InteropServices;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 设备命令头（64字节）：命令的总长度、输出长度、组件名称和命令名称。
    /// 设备按命令名称执行命令，输出数据写回命令之后的字段。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapHeader
    {
        /// <summary>
        /// The header is 4 + 4 + 24 + 32 = 64 bytes. Changing either length shifts every field
        /// after the header in every command.
        /// </summary>
        public const int ComponentNameLength = 24;
        public const int CommandNameLength = 32;

        /// <summary>
        /// This is the byte size of the whole command block including the header; Counter passes
        /// sizeof of its full struct.
        /// </summary>
        public int Size;
        public int OutSize;
        public fixed byte ComponentName[ComponentNameLength];
        public fixed byte CommandName[CommandNameLength];

        /// <summary>
        /// 初始化命令头
        /// </summary>
        public static void Initialize(out FnapHeader header, int size, int outSize, string componentName, string commandName)
        {
            // Resetting to default zeroes both name buffers, so any bytes StringToAsciiz does not
            // write stay zero.
            header = default(FnapHeader);
            header.Size = size;
            header.OutSize = outSize;
            // A fixed statement is required to take the address of a fixed buffer reached through
            // the out parameter.
            fixed (byte* component = header.ComponentName)
            {
                Helper.StringToAsciiz(componentName, component, ComponentNameLength);
            }
            fixed (byte* command = header.CommandName)
            {
                Helper.StringToAsciiz(commandName, command, CommandNameLength);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureDevice
    {
        /// <summary>
        /// Every command struct puts its header first, at offset 0. That placement is what makes
        /// casting a command's address to FnapHeader* valid.
        /// </summary>
        public FnapHeader Header;
        /// <summary>中断计数器（输出）</summary>
        public uint* pInterruptCounterInSW;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapErrorInfo
    {
        public FnapHeader Header;
        public uint TestCode;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapResourceAlloc
    {
        public FnapHeader Header;
        /// <summary>
        /// The numeric values come from ResourceType and are passed as-is to the device.
        /// </summary>
        public ResourceType Resource;
        public byte Index;
        /// <summary>
        /// This 16-byte name is separate from the header's 24-byte component name.
        /// </summary>
        public fixed byte ComponentName[16];
    }

    /// <summary>
    /// 串口资源（ResourceType.Uart）的 FIFO：设备按资源名返回发送、接收两个字节环（标志、容量、写索引、读索引，其后为数据）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureUart
    {
        public FnapHeader Header;
        /// <summary>
        /// The device fills both pointers in; each points to a byte ring in the layout described
        /// above.
        /// </summary>
        public void* pTxFifo;
        public void* pRxFifo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureAxis
    {
        public FnapHeader Header;
        public int AssemblyDirection;
        public bool CheckLimit;
        public long LimitLower128;
        public long LimitUpper128;
        public int Pulse128PerRound;
        public bool Revolving;
        /// <summary>以下为设备返回的共享内存地址</summary>
        public void* m_pUpFifoR3Address;
        /// <summary>
        /// Like the field above, this and the following addresses are written by the device, not by
        /// the caller.
        /// </summary>
        public void* m_pDownFifoR3Address;
        public void* m_pPauseDownFifoR3Address;
        public void* m_pJiggleDownFifoR3Address;
        public void* m_pCurSendPulseR3Address;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapUpdateAxis
    {
        public FnapHeader Header;
        public int nAssembleDir;
        public bool bCheckLimit;
        public long nLimitLower128;
        public long nLimitUpper128;
        public bool bRevolving;
        public int m_nIndex;
        public long nPos128;
        public int nAcc128;
        public int nVini128;
        public int nVmax128;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapSetRefPoint
    {
        public FnapHeader Header;
        public bool Enable;
        public long Pos128;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureSynAxis
    {
        public FnapHeader Header;
        public int Addr;
        public int AssemblyDirection;
        public void* m_pDownFifoR3Address;
        public void* m_pUpFifoR3Address;
    }

    /// <summary>
    /// 配置通道：设备返回通道的上下FIFO和手轮档位切换时间的共享内存地址
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureChannel
    {
        public FnapHeader Header;
        public int Index;
        public void* m_pNormalDownFifo;
        public void* m_pPauseDownFifo;
        public void* m_pJiggleDownFifo;
        public void* m_pNormalUpFifo;
        /// <summary>
        /// The device returns this address, and the handwheel gear time is read through it.
        /// </summary>
        public int* m_pHandwheelGearFrpTimeInSW;
    }

    /// <summary>
    /// 设置通道包含的轴（按轴的Index）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapSetChannelAxes
    {
        public FnapHeader Header;
        public int NumOfAxis;
        /// <summary>
        /// There is room for 16 axis indices inline in the command.
        /// </summary>
        public fixed int AxisIndex[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapSetState
    {
        public FnapHeader Header;
        public ChannelState State;
        public PromptType Prompt;
        public int ExtInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapSetSingleBlock
    {
        public FnapHeader Header;
        public bool bSingleBlock;
        public bool bOptionalStop;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapSetFrp
    {
        public FnapHeader Header;
        public int nMaxUserFrp100;
        public int nFrp100to0Time;
        public int nUserFrpTime;
        public int nG00FrpTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapClearBuffer
    {
        public FnapHeader Header;
        public ShareDownFifoType DownFifoType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct FnapApplyConfig
    {
        public FnapHeader Header;
        public bool m_bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureInputPort
    {
        /// <summary>
        /// The field is named after its type but is still first, so a pointer to this struct can be
        /// cast to FnapHeader*.
        /// </summary>
        public FnapHeader FnapHeader;
        public void* pInputPortAddress;
        public void* pFilterAddress;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapSetInputPort
    {
        public FnapHeader FnapHeader;
        public Bitset Polarity;
        public Bitset Accessibility;
        public Bitset TestMap;
        public Bitset TestMask;
        public Bitset BitEnableFilter;
        /// <summary>
        /// Address takes 32 × 4 = 128 bytes and BitInterval 256 × 2 = 512 bytes inline, which both
        /// count toward the header's Size.
        /// </summary>
        public fixed uint Address[32];
        public fixed ushort BitInterval[256];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigureOutPort
    {
        /// <summary>
        /// The device writes this pointer; per its comment, the output mask lies directly after the
        /// output value.
        /// </summary>
        public FnapHeader FnapHeader;
        /// <summary>输出值，其后紧接输出掩码</summary>
        public Bitset* pOutputPortAddress;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapSetOutputPort
    {
        public FnapHeader FnapHeader;
        public Bitset Polarity;
        public Bitset Accessibility;
        public fixed uint Address[32];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FNAP_CONFIGURE_HANDWHEEL
    {
        public FnapHeader FnapHeader;
        /// <summary>
        /// The device returns this address, which the caller reads the value through.
        /// </summary>
        public int* pHistoryTotal;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FNAP_SHARE_COUNTER_ADDR_CONFIGURE
    {
        public FnapHeader FnapHeader;
        public uint m_nCounterType;
        public uint m_nOutByteAddr;
        public uint m_nInByteAddr;
        /// <summary>
        /// As in Counter's configure command, the device returns the count's address here.
        /// </summary>
        public int* pnCount;
    }
}
