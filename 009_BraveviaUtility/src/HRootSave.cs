/*
 * Two enums number stored value kinds alike: Boolen through Buffer are 0 to 15 in both;
 * SaveNodeKind, a byte, adds structural kinds after them, and SupportType adds None at -1.
 */
using System;

namespace Bravevia.Utility
{
    /// <summary>
    /// 结点制表类型
    /// </summary>
    public enum SaveNodeKind : byte
    {
        Boolen = 0,
        Char,
        SByte,
        Byte,
        Short,
        UShort,
        Int32,
        Uint32,
        Long,
        ULong,
        Float,
        Double,
        Decimal,
        DateTime,
        String,
        Buffer,
        /// <summary>
        /// Category (16) through Verify (19) have no SupportType counterpart.
        /// </summary>
        Category,
        Node,
        Property,
        Verify
    }

    public enum SupportType
    {
        None = -1,
        Boolen = 0,
        Char,
        SByte,
        Byte,
        Short,
        UShort,
        Int32,
        Uint32,
        Long,
        ULong,
        Float,
        Double,
        Decimal,
        DateTime,
        String,
        Buffer,
    }
}
