/*
 * Exchanges variable-length byte packets with the device through two shared-memory rings: one
 * carries commands down to the device and the other carries replies up. Configure asks the device
 * for the addresses of both rings, and Bind checks their headers before storing them. WritePacket
 * then fills the down ring and ReadPacket drains the up ring. On each ring the index being
 * advanced is published with Volatile.Write only after the bytes are copied, so the other side
 * never sees a half-copied packet. Until a bind succeeds, both methods return false.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 配置包FIFO：设备返回下发FIFO和上送FIFO的共享内存地址
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public unsafe struct FnapConfigurePacketFifo
    {
        /// <summary>
        /// The header comes first so that the address of the whole struct can be passed as a
        /// FnapHeader pointer.
        /// </summary>
        public FnapHeader Header;
        /// <summary>
        /// These two fields are left null by this code and are read back after the device command
        /// returns.
        /// </summary>
        public void* m_pDownFifo;
        public void* m_pUpFifo;
    }

    /// <summary>
    /// 与设备上某项功能交换命令包和应答包的一对FIFO（下发、上送），包内以包号（pnn）区分功能。
    /// FIFO 是共享内存中的字节环形缓冲区，布局与通道FIFO相同（标识、数据区字节数、写下标、读下标、数据区）；
    /// 每个包的第 0 字节为包头，第 1 字节为包的总字节数。
    /// </summary>
    public unsafe class PnnPacketFifo : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Mirrors the four-int header that sits in front of each ring's data area. The data begins
        /// immediately after it, at fifo + 1.
        /// </summary>
        private struct Buffer
        {
            public int Signature;
            public int DataSize;
            public int WriteIndex;
            public int ReadIndex;
        }

        private Buffer* downFifo;
        private Buffer* upFifo;

        /// <summary>
        /// 在设备上配置本组件的包FIFO并绑定
        /// </summary>
        public override void Configure()
        {
            FnapConfigurePacketFifo op = default(FnapConfigurePacketFifo);
            FnapHeader.Initialize(out op.Header, sizeof(FnapConfigurePacketFifo), sizeof(FnapConfigurePacketFifo), Name, "FnapConfigurePacketFifo");
            Owner.Device.DeviceIOControl((FnapHeader*)&op);
            // A null address means the device did not supply that ring, so the code throws before
            // binding.
            if (op.m_pDownFifo == null || op.m_pUpFifo == null)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectInitializeError, Name));
            }
            Bind(op.m_pDownFifo, op.m_pUpFifo);
            // This is set only after Bind has succeeded, so an exception leaves IsConfigured
            // unchanged.
            IsConfigured = true;
        }

        /// <summary>
        /// 绑定下发FIFO和上送FIFO
        /// </summary>
        public void Bind(void* down, void* up)
        {
            Buffer* d = (Buffer*)down;
            Buffer* u = (Buffer*)up;
            // Requiring a positive DataSize also keeps the modulo operations in GetCount and Data
            // from dividing by zero.
            if (d == null || u == null || d->Signature != ChannelFifo.FifoSignature || u->Signature != ChannelFifo.FifoSignature
                || d->DataSize <= 0 || u->DataSize <= 0)
            {
                throw new ArgumentException();
            }
            downFifo = d;
            upFifo = u;
        }

        private static int GetCount(Buffer* fifo)
        {
            // For example, with DataSize 16, write 3 and read 14, the pending count is (3 - 14 +
            // 16) % 16 = 5 bytes.
            int write = Volatile.Read(ref fifo->WriteIndex);
            int read = Volatile.Read(ref fifo->ReadIndex);
            return (write - read + fifo->DataSize) % fifo->DataSize;
        }

        private static byte* Data(Buffer* fifo, int index)
        {
            // The index wraps at the end of the ring, so with DataSize 16 an index of 18 maps to
            // offset 2.
            return (byte*)(fifo + 1) + index % fifo->DataSize;
        }

        /// <summary>
        /// 写入一个命令包（length 字节）；未绑定或空间不足时不写入，返回 false
        /// </summary>
        public bool WritePacket(byte* packet, byte length)
        {
            // One byte is always kept free so that a full ring never looks empty. With DataSize 16
            // and 5 bytes pending, at most 10 bytes fit.
            if (downFifo == null || length > downFifo->DataSize - 1 - GetCount(downFifo))
            {
                return false;
            }
            int write = downFifo->WriteIndex;
            for (int i = 0; i < length; i++)
            {
                *Data(downFifo, write + i) = packet[i];
            }
            // Example: with DataSize 16, a write index of 14 and a packet of 5 bytes, the new
            // write index is 3.
            Volatile.Write(ref downFifo->WriteIndex, (write + length) % downFifo->DataSize);
            return true;
        }

        /// <summary>
        /// 读出一个应答包到 packet（容量 size 字节，超出部分丢弃）；未绑定或没有完整的包时返回 false
        /// </summary>
        public bool ReadPacket(byte* packet, byte size)
        {
            if (upFifo == null)
            {
                return false;
            }
            int count = GetCount(upFifo);
            int read = upFifo->ReadIndex;
            // Byte 1 holds the packet length and is read only when at least two bytes are pending.
            int length = count < 2 ? 0 : *Data(upFifo, read + 1);
            // If the length is under 2 or exceeds the pending bytes, nothing is consumed and the
            // packet is retried on a later call.
            if (length < 2 || length > count)
            {
                return false;
            }
            for (int i = 0; i < length && i < size; i++)
            {
                packet[i] = *Data(upFifo, read + i);
            }
            // The read index always advances by the full packet length, even when fewer bytes were
            // copied.
            Volatile.Write(ref upFifo->ReadIndex, (read + length) % upFifo->DataSize);
            return true;
        }
    }
}
