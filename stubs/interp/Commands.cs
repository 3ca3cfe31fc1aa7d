// Stand-in for the native interpreter core's command layouts (NcInterpAxes3::CMD_HEADER, NCNODE). The
// device commands it emits are 008's (Commands.cs), because 007's Task reads the same pointer as a 008
// CommandHeader.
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
}
