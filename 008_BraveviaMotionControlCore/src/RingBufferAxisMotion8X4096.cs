/*
 * A fixed-capacity ring of AxisMotion entries stored inline, with a header (Signature, DataSize)
 * that AxisFifo checks before use.
 */
using System.Diagnostics;

namespace Bravevia.MotionControl.Core
{
    public unsafe struct RingBufferAxisMotion8X4096
    {
        private const int Capacity = 32 * 1024;

        public int Signature;
        public int DataSize;

        private int writeIndex;
        private int readIndex;

        private fixed byte bufferData[Capacity * 16];

        public bool IsEmpty()
        {
            return readIndex == writeIndex;
        }

        /// <summary>
        /// One slot always stays empty so that full and empty differ: the ring holds at most
        /// Capacity - 1 = 32767 entries.
        /// </summary>
        public bool IsFull()
        {
            int free = (writeIndex - readIndex + Capacity) % Capacity;
            return free == Capacity - 1;
        }
        public int GetFree()
        {
            // Example: readIndex 5 and writeIndex 3 give (5 - 3 - 1 + 32768) % 32768 = 1 free
            // slot, so GetCount returns 32766.
            return (readIndex - writeIndex - 1 + Capacity) % Capacity;
        }

        public int GetCount()
        {
            return Capacity - 1 - GetFree();
        }


        public bool Read(AxisMotion* data)
        {
            Trace.Assert(data != (AxisMotion*)0);
            if (IsEmpty())
            {
                return false;
            }
            fixed (byte* p = bufferData)
            {
                AxisMotion* pBuffer = (AxisMotion*)p;
                *data = pBuffer[readIndex];
            }
            readIndex = (readIndex + 1) % Capacity;
            return true;
        }
        public bool Write(AxisMotion* data)
        {
            Trace.Assert(data != (AxisMotion*)0);
            if (IsFull())
            {
                return false;
            }
            fixed (byte* p = bufferData)
            {
                AxisMotion* buffer = (AxisMotion*)p;
                buffer[writeIndex] = *data;
            }
            writeIndex = (writeIndex + 1) % Capacity;
            return true;
        }

        /// <summary>
        /// Discards every unread entry by moving the read index up to the write index; the stored
        /// bytes are left in place.
        /// </summary>
        public void Reset()
        {
            readIndex = writeIndex;
        }
    }
}
