// Stand-in for the native interpreter core's command layouts (NcInterpAxes3::CMD_HEADER, NCNODE) and the
// device commands it emits. The layouts mirror 008's Commands.cs (CommandHeader and the Command* structs,
// CommandType 20..35) byte for byte, because 007's Task reads the same pointer as a 008 CommandHeader.
// They are mirrored rather than referenced: the interpreter core knew the device protocol itself, and
// 004 uses no other module.
using System.Runtime.InteropServices;

namespace NcInterpAxes3
{
    /// <summary>
    /// Head of every command the engine hands to its command callback: the command code and the byte size
    /// of the whole command (008 CommandHeader.CommandType and Size), followed by the first bytes of the
    /// legacy per-axis commands whose axis count 004's ConvertCmd rewrites (codes 1, 2, 12, 106, 114, 115;
    /// this engine never emits them).
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct CMD_HEADER
    {
        [FieldOffset(0)] public ushort command;
        [FieldOffset(2)] public short messageSize;
        [FieldOffset(4)] public CMD_POSITION position;
        [FieldOffset(6)] public CMD_ARRAY_LIMIT arrayLimit;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct CMD_POSITION
    {
        [FieldOffset(0)] public TR32VEL tr32Vel;
        [FieldOffset(0)] public TR32S tr32s;
    }

    public struct TR32VEL
    {
        public short first;
        public short last;
    }

    public struct TR32S
    {
        public int dataCount;
    }

    public struct CMD_ARRAY_LIMIT
    {
        public sbyte iApValue;
    }

    /// <summary>
    /// A tracking node (the node callback). This engine runs no tracking, so it never emits nodes.
    /// </summary>
    public struct NCNODE
    {
        public int axisNum;
    }

    /// <summary>Command codes: 008 CommandType.</summary>
    internal static class Cmd
    {
        public const ushort Begin = 20, Down = 21, End = 24, Delay = 25, Port = 26, Message = 32, FilePositionG = 35;
        /// <summary>008 MotionType: Gxx | G01 for a linear feed move, 0 for a rapid move.</summary>
        public const byte MotionG01 = 0x01 | 0x08, MotionG00 = 0;
        /// <summary>008 CommandMessage.MaxLength</summary>
        public const int MessageLength = 256;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct Header
    {
        public ushort CommandType;
        public ushort Size;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandBegin
    {
        public Header Header;
        public int nMSN;
        public int nReserved;
    }

    /// <summary>A frame: followed by one double per axis, the axis displacement in mm for one device period.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandMotion
    {
        public Header Header;
        public byte MotionType;
        public byte Reserved;
        /// <summary>frame time in microseconds</summary>
        public ushort Time;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandEnd
    {
        public Header Header;
        public int EndType;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandDelay
    {
        public Header Header;
        /// <summary>milliseconds</summary>
        public int Time;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandPort
    {
        public Header Header;
        public int PlcAddress;
        public int Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CommandFilePositionG
    {
        public Header Header;
        public long FilePosition;
    }
}
