/*
 * A single-writer, single-reader byte ring in shared memory that carries variable-length commands,
 * each starting with a CommandHeader whose Size includes the header. Bind checks the header
 * block's signature and size and places the data area right after it. WriteStruct copies a whole
 * command, wrapping at the end of the data area, before it publishes the new write index.
 * ReadStruct reads the header, checks its size, copies the command and then publishes the new read
 * index. Volatile reads and writes of the indexes order these steps against the other side.
 */
using System;
using System.Threading;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 设备共享内存中的通道指令FIFO：字节环形缓冲区，每条指令以 CommandHeader 开头，
    /// 长度为 CommandHeader.Size。写方只移动写下标，读方只移动读下标。
    /// </summary>
    public unsafe class ChannelFifo
    {
        /// <summary>共享内存中FIFO的标识</summary>
        public const int FifoSignature = 0x4F464946;

        /// <summary>
        /// 共享内存中的布局：标识、数据区字节数、写下标、读下标，其后为数据区
        /// </summary>
        private struct Buffer
        {
            public int Signature;
            public int DataSize;
            public int WriteIndex;
            public int ReadIndex;
        }

        private Buffer* buffer = null;
        private byte* data = null;

        public void Bind(void* address)
        {
            Buffer* temp = (Buffer*)address;
            // A null address, a wrong signature or a data size of zero or less is rejected; a zero
            // size would break the modulo arithmetic used throughout.
            if (temp == null || temp->Signature != FifoSignature || temp->DataSize <= 0)
            {
                throw new ArgumentException();
            }
            buffer = temp;
            // temp + 1 advances by sizeof(Buffer), which is 16 bytes, so the data area starts
            // right after the four header ints.
            data = (byte*)(temp + 1);
        }

        public void Unbind()
        {
            buffer = null;
            data = null;
        }

        /// <summary>
        /// FIFO中的字节数
        /// </summary>
        public int GetCount()
        {
            if (buffer == null)
            {
                return 0;
            }
            int write = Volatile.Read(ref buffer->WriteIndex);
            int read = Volatile.Read(ref buffer->ReadIndex);
            // Adding DataSize before the modulo keeps the result nonnegative after a wrap: with
            // DataSize 1024, write 10 and read 1000, the count is 34.
            return (write - read + buffer->DataSize) % buffer->DataSize;
        }

        private int GetFree()
        {
            // One byte is kept free so that a full ring never has WriteIndex equal to ReadIndex,
            // which would read as empty.
            return buffer->DataSize - 1 - GetCount();
        }

        /// <summary>
        /// FIFO是否有足够空间写入该指令
        /// </summary>
        public bool PreWriteStructHeader(CommandHeader* header)
        {
            VerifyBound();
            return header->Size <= GetFree();
        }

        /// <summary>
        /// 写入一条指令；空间不足时不写入，返回 false
        /// </summary>
        public bool WriteStruct(CommandHeader* header)
        {
            if (!PreWriteStructHeader(header))
            {
                return false;
            }
            int write = buffer->WriteIndex;
            // The bytes are copied before the index is published, so the reader does not see the
            // new write index ahead of the data.
            Copy((byte*)header, write, header->Size, true);
            Volatile.Write(ref buffer->WriteIndex, (write + header->Size) % buffer->DataSize);
            return true;
        }

        /// <summary>
        /// 读出一条指令到 command（容量 size 字节）；FIFO为空时返回 false
        /// </summary>
        public bool ReadStruct(CommandHeader* command, int size)
        {
            VerifyBound();
            // Fewer bytes than a header means there is no command to read.
            if (GetCount() < sizeof(CommandHeader))
            {
                return false;
            }
            int read = buffer->ReadIndex;
            // The header is copied first to learn the length; the second copy rereads it together
            // with the body.
            Copy((byte*)command, read, sizeof(CommandHeader), false);
            int length = command->Size;
            // A size smaller than a header or larger than the caller's buffer means the stream
            // cannot be parsed; it throws before ReadIndex moves.
            if (length < sizeof(CommandHeader) || length > size)
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.Exception_ObjectConfigError, "ChannelFifo"));
            }
            Copy((byte*)command, read, length, false);
            Volatile.Write(ref buffer->ReadIndex, (read + length) % buffer->DataSize);
            return true;
        }

        /// <summary>
        /// 清空FIFO
        /// </summary>
        public void Reset()
        {
            VerifyBound();
            // Moves the read index up to the writer's, discarding unread bytes without touching
            // the write side.
            Volatile.Write(ref buffer->ReadIndex, Volatile.Read(ref buffer->WriteIndex));
        }

        private void Copy(byte* local, int index, int length, bool toFifo)
        {
            for (int i = 0; i < length; i++)
            {
                // The modulo on every byte handles a command that wraps past the end of the data
                // area.
                int offset = (index + i) % buffer->DataSize;
                if (toFifo)
                {
                    data[offset] = local[i];
                }
                else
                {
                    local[i] = data[offset];
                }
            }
        }

        private void VerifyBound()
        {
            if (buffer == null)
            {
                throw new Exception(Properties.Resources.Exception_RingBufferNotInitializeOrBinding);
            }
        }
    }
}
