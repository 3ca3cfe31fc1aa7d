/*
 * Exchanges packets through the PnnPacketFifo base in the same way as FAPacketFifo, but with its
 * own packet types. It sends 6-byte start and stop command packets, drains replies in Reset, and
 * has ReadResult return the succeed byte of one reply. Packets are struct fields pinned with fixed
 * for the raw byte calls, and Initialize obtains the Running bit port.
 */
using System.Runtime.InteropServices;
using System.Security;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect
{
    public class SZCPacketFifo : PnnPacketFifo
    {
        public IMCBitPort runningPort;
        SZCSendPacket sendPacket;
        SZCReceivePacket receivePacket;
        public override void Initialize()
        {
            base.Initialize();
            runningPort = RefBitPortManager.GetBitPort("Running");
        }
        public unsafe bool SendStart()
        {
            // Every field is rewritten before the write, so nothing from an earlier send remains.
            sendPacket.Initialize(1);
            fixed (SZCSendPacket* packet = &sendPacket)
            {
                byte* packet2 = (byte*)packet;
                // sizeof is 6 here, so the byte cast cannot truncate.
                return WritePacket(packet2, (byte)sizeof(SZCSendPacket));
            }
        }
        public unsafe bool SendStop()
        {
            sendPacket.Initialize(0);
            fixed (SZCSendPacket* packet = &sendPacket)
            {
                byte* packet2 = (byte*)packet;
                return WritePacket(packet2, (byte)sizeof(SZCSendPacket));
            }
        }
        public unsafe void Reset()
        {
            fixed (SZCReceivePacket* packet = &receivePacket)
            {
                byte* packet2 = (byte*)packet;
                // Loops until ReadPacket reports no packet, discarding replies left over.
                while (ReadPacket(packet2, (byte)sizeof(SZCReceivePacket)))
                {
                }
            }
        }

        /// <summary>
        /// 读出一个应答包，返回其结果（0 为成功）；没有应答时返回 255
        /// </summary>
        public unsafe byte ReadResult()
        {
            fixed (SZCReceivePacket* packet = &receivePacket)
            {
                if (!ReadPacket((byte*)packet, (byte)sizeof(SZCReceivePacket)))
                {
                    return 255;
                }
                return packet->succeed;
            }
        }

        /// <summary>
        /// Pack = 1 with explicit offsets gives header, length, 16-bit pnn, command and a trailing
        /// byte, 6 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        private struct SZCSendPacket
        {
            [FieldOffset(0)]
            byte header;
            [FieldOffset(1)]
            byte length;
            [FieldOffset(2)]
            ushort pnn;
            [FieldOffset(4)]
            byte command;
            [FieldOffset(5)]
            byte crc32;
            public unsafe void Initialize(byte command)
            {
                this.header = 6;
                this.length = (byte)sizeof(SZCSendPacket);
                // The pnn constant differs from the one FASendPacket writes.
                this.pnn = 768;
                this.command = command;
                this.crc32 = 0;
            }
        }
        /// <summary>
        /// Reply layout of 255 bytes: succeed at offset 4, a 16-bit result at 5, a byte at 7 and a
        /// 247-byte fixed buffer from offset 8; ReadResult uses only succeed.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        private unsafe struct SZCReceivePacket
        {
            [FieldOffset(0)]
            byte header;
            [FieldOffset(1)]
            byte length;
            [FieldOffset(2)]
            ushort pnn;
            [FieldOffset(4)]
            public byte succeed;
            [FieldOffset(5)]
            public short result;
            [FieldOffset(7)]
            byte crc32;
            [FieldOffset(8)]
            fixed byte NNA[247];
        }
    }
}
