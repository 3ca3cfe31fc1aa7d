/*
 * Exchanges fixed-layout packets through the PnnPacketFifo base. SendStart and SendStop write a
 * 6-byte command packet carrying command 1 or 0, Reset drains pending replies, and ReadResult
 * reads one reply and returns its succeed byte. The packets are blittable structs kept as fields
 * and pinned with fixed while their bytes go to WritePacket and ReadPacket. Initialize obtains the
 * Running bit port after base initialization.
 */
using System.Runtime.InteropServices;
using System.Security;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.DeviceConnect
{
    public class FAPacketFifo : PnnPacketFifo
    {
        public IMCBitPort runningPort;
        FASendPacket sendPacket;
        FAReceivePacket receivePacket;
        public override void Initialize()
        {
            base.Initialize();
            runningPort = RefBitPortManager.GetBitPort("Running");
        }
        public unsafe bool SendStart()
        {
            // Initialize rewrites every field before the write, so nothing from an earlier send is
            // carried over.
            sendPacket.Initialize(1);
            fixed (FASendPacket* packet = &sendPacket)
            {
                byte* packet2 = (byte*)packet;
                // sizeof is 6 here (last field at offset 5), so the byte cast cannot truncate.
                return WritePacket(packet2, (byte)sizeof(FASendPacket));
            }
        }
        public unsafe bool SendStop()
        {
            sendPacket.Initialize(0);
            fixed (FASendPacket* packet = &sendPacket)
            {
                byte* packet2 = (byte*)packet;
                return WritePacket(packet2, (byte)sizeof(FASendPacket));
            }
        }
        public unsafe void Reset()
        {
            fixed (FAReceivePacket* packet = &receivePacket)
            {
                byte* packet2 = (byte*)packet;
                // Reads until ReadPacket reports no packet, discarding every reply left over.
                while (ReadPacket(packet2, (byte)sizeof(FAReceivePacket)))
                {
                }
            }
        }

        /// <summary>
        /// 读出一个应答包，返回其结果（0 为成功）；没有应答时返回 255
        /// </summary>
        public unsafe byte ReadResult()
        {
            fixed (FAReceivePacket* packet = &receivePacket)
            {
                if (!ReadPacket((byte*)packet, (byte)sizeof(FAReceivePacket)))
                {
                    return 255;
                }
                return packet->succeed;
            }
        }

        /// <summary>
        /// Explicit offsets with Pack = 1 fix the wire layout: header, length, 16-bit pnn, command
        /// and a trailing byte, 6 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        private struct FASendPacket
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
                // length records the struct's own size; the pnn constant differs from the one
                // SZCSendPacket writes.
                this.header = 6;
                this.length = (byte)sizeof(FASendPacket);
                this.pnn = 769;
                this.command = command;
                this.crc32 = 0;
            }
        }

        /// <summary>
        /// Reply layout of 255 bytes: succeed at offset 4, four 16-bit values at offsets 5 to 12, a
        /// byte at 13 and a 241-byte fixed buffer from offset 14.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        private unsafe struct FAReceivePacket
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
            public short controlLevel;
            [FieldOffset(7)]
            public short kp;
            [FieldOffset(9)]
            public short ti;
            [FieldOffset(11)]
            public short feedForRation;
            [FieldOffset(13)]
            byte crc32;
            [FieldOffset(14)]
            fixed byte NNA[241];
        }
    }
}
