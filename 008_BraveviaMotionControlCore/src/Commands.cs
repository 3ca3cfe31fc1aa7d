/*
 * Defines the commands exchanged through ChannelFifo: a CommandHeader with the CommandType code
 * and byte size, followed by a body specific to each type in sequential layout. Field order and
 * types must match the device's layout, because commands are copied byte for byte and cast from
 * raw pointers, as Channel.Process does with CommandState and CommandBegin. CommandMessage also
 * decodes its zero-terminated text.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道FIFO中的指令类型（编号不与解释器按轴数调整长度的指令 1、2、12、106、114、115 重叠）
    /// </summary>
    public enum CommandType : ushort
    {
        /// <summary>运动开始</summary>
        Begin = 20,
        /// <summary>下发的一帧运动（各轴位移在轴FIFO中）</summary>
        Down = 21,
        /// <summary>设备上发的通道状态</summary>
        Up = 22,
        /// <summary>下发后原样上发的指令（主轴转速）</summary>
        DownAndUp = 23,
        /// <summary>运动结束</summary>
        End = 24,
        /// <summary>延时</summary>
        Delay = 25,
        /// <summary>输出端口</summary>
        Port = 26,
        /// <summary>暂停动作状态</summary>
        PauseState = 27,
        /// <summary>暂停时不抬落</summary>
        PauseNoUpDown = 28,
        /// <summary>字符串指令</summary>
        String = 29,
        /// <summary>等待输入端口</summary>
        SynNo = 30,
        /// <summary>工件坐标系选择</summary>
        WorkCoorNo = 31,
        /// <summary>解释器消息</summary>
        Message = 32,
        /// <summary>整数数据</summary>
        RawInt = 33,
        /// <summary>文件位置（实体）</summary>
        FilePositionNce = 34,
        /// <summary>文件位置（G代码）</summary>
        FilePositionG = 35,
    }

    /// <summary>
    /// 指令头：指令类型和包括指令头在内的指令字节数
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CommandHeader
    {
        /// <summary>
        /// Size counts the 4-byte header plus the body; ChannelFifo uses it to find the next
        /// command, so it must equal the number of bytes actually written.
        /// </summary>
        public CommandType CommandType;
        /// <summary>
        /// As a ushort it caps one command at 65535 bytes; readers limit it further to their
        /// buffer, 512 bytes in ReadCmdFromUpFifo.
        /// </summary>
        public ushort Size;
    }

    /// <summary>
    /// 运动序号
    /// </summary>
    public static class CommandMotionMsn
    {
        /// <summary>手动运动</summary>
        public const int Manual = 0;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandBegin
    {
        public CommandHeader Header;
        /// <summary>
        /// Channel.Process stores this as Msn; a value of 0 marks manual motion, as in
        /// CommandMotionMsn.Manual.
        /// </summary>
        public int nMSN;
        public int nReserved;
    }

    /// <summary>
    /// ReadCmdFromUpFifo adds Time to TotalTime for each Down frame; as a ushort, one frame is at
    /// most 65535 microseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CommandMotion
    {
        public CommandHeader Header;
        public MotionType MotionType;
        public byte Reserved;
        /// <summary>帧时间，单位微秒</summary>
        public ushort Time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandEnd
    {
        public CommandHeader Header;
        public EndType EndType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandState
    {
        public CommandHeader Header;
        /// <summary>
        /// Channel.Process passes State, Prompt and ExtInfo to SetAdapterState.
        /// </summary>
        public ChannelState State;
        public PromptType Prompt;
        public int ExtInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandPuaseState
    {
        public CommandHeader Header;
        public PauseStateType PauseState;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandPauseNoUpDown
    {
        public CommandHeader Header;
        public bool PauseNoUpDown;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandDelay
    {
        public CommandHeader Header;
        /// <summary>延时，单位毫秒</summary>
        public int Time;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandPort
    {
        public CommandHeader Header;
        /// <summary>输出端口的Index</summary>
        public int PlcAddress;
        public int Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandSyn
    {
        public CommandHeader Header;
        /// <summary>等待的输入端口Index</summary>
        public int PlcAddress;
        /// <summary>超时，单位毫秒，0为不等待</summary>
        public int TimeOut;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandSpindle
    {
        public CommandHeader Header;
        public int ProgSpindlerev;
        public int Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandWorkcoorNo
    {
        public CommandHeader Header;
        public int WorkcoorNo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CommandMessage
    {
        public const int MaxLength = 256;
        public CommandHeader Header;
        /// <summary>以 '\0' 结尾的消息文本</summary>
        public fixed byte Text[MaxLength];

        public string GetMessageAnsi()
        {
            fixed (byte* text = Text)
            {
                int length = 0;
                // The scan is bounded both by the fixed buffer and by the bytes the command
                // declares, so a Size of 20 allows at most 16 characters even without a
                // terminator.
                int max = System.Math.Min(MaxLength, Header.Size - sizeof(CommandHeader));
                while (length < max && text[length] != 0) length++;
                // Encoding.Default is the system ANSI code page on .NET Framework but UTF-8 on
                // .NET Core and later, so the decoded text depends on the runtime.
                return Encoding.Default.GetString(text, length);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandRawInt
    {
        public CommandHeader Header;
        /// <summary>
        /// The long needs 8-byte alignment, so under default sequential packing Val starts at
        /// offset 8, after 4 bytes of padding.
        /// </summary>
        public long Val;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandFilePositionNce
    {
        public CommandHeader Header;
        public int EntityID;
        public uint IndexOff;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CommandFilePositionG
    {
        public CommandHeader Header;
        public long FilePosition;
    }
}
