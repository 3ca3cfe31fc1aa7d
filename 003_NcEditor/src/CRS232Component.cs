/*
 * Moves serial bytes between two pairs of byte ring buffers. One transmit/receive pair, with
 * capacity 48000, is allocated in the constructor; the other pair, with capacity 480, is handed
 * back by the device in answer to a UART configuration request in Configure. On each multimedia
 * timer tick, bytes go from the large transmit buffer into the device transmit buffer, and from
 * the device receive buffer into the large receive buffer. Each loop stops when its source is
 * empty or its destination is full. A static table of 15 slots gives each configured instance an
 * ID, which UnInitialize releases again.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;



namespace NcEditor
{
    public class CRS232Component : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Each ring buffer starts with four ints (a magic value, the capacity, the write index and
        /// the read index), followed by the data bytes.
        /// </summary>
        private const int c_nRingBufferHeaderSize = 16;
        private const int c_nRingBufferMagic = 1382498918;
        private const uint c_nR0Capacity = 480u;
        /// <summary>
        /// Because "full" is detected at capacity minus one, a buffer holds at most 47999 bytes
        /// here and 479 in the device buffers.
        /// </summary>
        private const uint c_nR3Capacity = 48000u;

        /// <summary>
        /// Shared across all instances: slot i holds the component with ID i + 1, and an ID of 0
        /// means no slot was taken.
        /// </summary>
        public static CRS232Component[] ms_arrayCRS232Components;
        public uint m_nID;
        public uint m_nDeviceID;
        public uint m_nBaudrate;
        /// <summary>
        /// Device-supplied buffers from Configure. They stay null if the request fails and are
        /// never freed by this class.
        /// </summary>
        public unsafe CRS232RingBuffer_R0* m_pTxFifoR0;
        public unsafe CRS232RingBuffer_R0* m_pRxFifoR0;
        public unsafe CRS232RingBuffer_R3* m_pTxFifoR3;
        public unsafe CRS232RingBuffer_R3* m_pRxFifoR3;

        static CRS232Component()
        {
        }

        public unsafe CRS232Component()
        {
            this.m_nID = 0u;
            this.m_nDeviceID = 0u;
            this.m_nBaudrate = 0u;
            this.m_pTxFifoR0 = null;
            this.m_pRxFifoR0 = null;

            // Allocated at construction, so the large buffers exist even when the device supplies
            // no FIFOs.
            this.m_pTxFifoR3 = AllocRingBufferR3();
            this.m_pRxFifoR3 = AllocRingBufferR3();

            // The registry is created lazily by the first instance and shared by all later ones.
            if (CRS232Component.ms_arrayCRS232Components == null)
            {
                CRS232Component.ms_arrayCRS232Components = new CRS232Component[15];
                for (int i = 0; i < CRS232Component.ms_arrayCRS232Components.Length; i++)
                {
                    CRS232Component.ms_arrayCRS232Components[i] = null;
                }
            }
        }

        private static unsafe CRS232RingBuffer_R3* AllocRingBufferR3()
        {
            // The allocation is the 16-byte header plus 48000 data bytes. The header is written in
            // place with read and write index both 0, so the buffer starts empty.
            int* pHeader = (int*)Marshal.AllocHGlobal(c_nRingBufferHeaderSize + (int)c_nR3Capacity).ToPointer();
            pHeader[0] = c_nRingBufferMagic;
            pHeader[1] = (int)c_nR3Capacity;
            pHeader[2] = 0;
            pHeader[3] = 0;
            return (CRS232RingBuffer_R3*)pHeader;
        }

        /// <summary>
        /// Frees both large buffers and nulls the fields; the null checks make a second call do
        /// nothing.
        /// </summary>
        unsafe private void ReleaseRingBuffers()
        {
            CRS232RingBuffer_R3* pTempBuf1 = this.m_pTxFifoR3;
            if (pTempBuf1 != null)
            {
                Marshal.FreeHGlobal(new IntPtr(pTempBuf1));
                this.m_pTxFifoR3 = null;
            }
            CRS232RingBuffer_R3* pTempBuf2 = this.m_pRxFifoR3;
            if (pTempBuf2 != null)
            {
                Marshal.FreeHGlobal(new IntPtr(pTempBuf2));
                this.m_pRxFifoR3 = null;
            }
        }

        /// <summary>
        /// Same steps as ReleaseRingBuffers, used on the finalizer path.
        /// </summary>
        unsafe private void FinalizeRingBuffers()
        {
            CRS232RingBuffer_R3* pTempBuf1 = this.m_pTxFifoR3;
            if (pTempBuf1 != null)
            {
                Marshal.FreeHGlobal(new IntPtr(pTempBuf1));
                this.m_pTxFifoR3 = null;
            }
            CRS232RingBuffer_R3* pTempBuf2 = this.m_pRxFifoR3;
            if (pTempBuf2 != null)
            {
                Marshal.FreeHGlobal(new IntPtr(pTempBuf2));
                this.m_pRxFifoR3 = null;
            }
        }


        public override void Initialize()
        {
            base.Initialize();
            // Reserves the UART resource named RS232, index 0, on the owning device; Configure
            // later asks that same device for its FIFOs.
            base.Owner.Device.AllocResource(ResourceType.Uart, "RS232", 0);
        }


        /// <summary>
        /// 占用串口登记表的第一个空位，串口号为位置加 1（1～15）。取设备交出的 UART 的两个 FIFO（控制器端的缓冲），
        /// 取到时每个定时周期转发一次。
        /// </summary>
        public override unsafe void Configure()
        {
            FnapConfigureUart uart = default(FnapConfigureUart);
            FnapHeader.Initialize(out uart.Header, sizeof(FnapConfigureUart), sizeof(FnapConfigureUart), "RS232", "FnapConfigureUart");
            // The timer handler is subscribed only when the call succeeds and both FIFO pointers
            // are non-null, so OnMmTimerElapsed never runs on null device buffers.
            if (base.Owner.Device.DeviceIOControl(&uart.Header) && uart.pTxFifo != null && uart.pRxFifo != null)
            {
                this.m_pTxFifoR0 = (CRS232RingBuffer_R0*)uart.pTxFifo;
                this.m_pRxFifoR0 = (CRS232RingBuffer_R0*)uart.pRxFifo;
                base.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
            }
            // The loop stops at the first free slot because m_nID becomes nonzero there. If all 15
            // slots are taken, m_nID stays 0.
            for (int i = 0; i < CRS232Component.ms_arrayCRS232Components.Length && this.m_nID == 0u; i++)
            {
                if (CRS232Component.ms_arrayCRS232Components[i] == null)
                {
                    CRS232Component.ms_arrayCRS232Components[i] = this;
                    this.m_nID = (uint)i + 1u;
                }
            }
        }

        public override void UnInitialize()
        {
            base.Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            // Frees the slot taken in Configure, using the ID minus one as the index.
            CRS232Component.ms_arrayCRS232Components[(int)this.m_nID - 1] = null;
            base.UnInitialize();
        }


        unsafe public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // Example: with 10 bytes queued and the device transmit buffer holding 475 of its 479
            // usable bytes, 4 bytes move on this tick and the other 6 wait for a later tick.
            while (!IsRingBufferEmpty(this.m_pTxFifoR3) && !IsRingBufferFull(this.m_pTxFifoR0, c_nR0Capacity))
            {
                byte data = PopRingBuffer(this.m_pTxFifoR3, c_nR3Capacity);
                PushRingBuffer(this.m_pTxFifoR0, c_nR0Capacity, data);
            }
            while (!IsRingBufferEmpty(this.m_pRxFifoR0) && !IsRingBufferFull(this.m_pRxFifoR3, c_nR3Capacity))
            {
                byte data = PopRingBuffer(this.m_pRxFifoR0, c_nR0Capacity);
                PushRingBuffer(this.m_pRxFifoR3, c_nR3Capacity, data);
            }
        }

        /// <summary>
        /// The buffer is empty when the read index (slot 3) equals the write index (slot 2).
        /// </summary>
        private static unsafe bool IsRingBufferEmpty(void* pBuffer_)
        {
            int* pHeader = (int*)pBuffer_;
            return pHeader[3] == pHeader[2];
        }

        private static unsafe bool IsRingBufferFull(void* pBuffer_, uint nCapacity_)
        {
            int* pHeader = (int*)pBuffer_;
            // Counts the stored bytes as write minus read, wrapped by the capacity. Example with
            // capacity 480: write 5 and read 10 give 475 bytes, which is not full; write 479 and
            // read 0 give 479, which equals capacity minus one, so the buffer is full.
            return (uint)(pHeader[2] - pHeader[3] + (int)nCapacity_) % nCapacity_ == nCapacity_ - 1u;
        }

        /// <summary>
        /// Returns 0 without moving the read index when the buffer is empty. The callers check
        /// emptiness first, so that 0 is never forwarded.
        /// </summary>
        private static unsafe byte PopRingBuffer(void* pBuffer_, uint nCapacity_)
        {
            int* pHeader = (int*)pBuffer_;
            byte* pData = (byte*)pBuffer_ + c_nRingBufferHeaderSize;
            byte data = 0;
            int nTail = pHeader[3];
            if (nTail != pHeader[2])
            {
                data = pData[nTail];
                // The read index wraps to 0 after the last slot; for example, 47999 + 1 becomes 0
                // with capacity 48000.
                pHeader[3] = (int)((uint)(nTail + 1) % nCapacity_);
            }
            return data;
        }

        private static unsafe void PushRingBuffer(void* pBuffer_, uint nCapacity_, byte data_)
        {
            int* pHeader = (int*)pBuffer_;
            // A byte pushed into a full buffer is dropped without notice.
            if (!IsRingBufferFull(pBuffer_, nCapacity_))
            {
                byte* pData = (byte*)pBuffer_ + c_nRingBufferHeaderSize;
                pData[pHeader[2]] = data_;
                pHeader[2] = (int)((uint)(pHeader[2] + 1) % nCapacity_);
            }
        }

        /// <summary>
        /// Both disposal paths free the same two large buffers, and the finally makes base.Dispose
        /// run even if freeing throws. The device buffers are left alone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    ReleaseRingBuffers();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    FinalizeRingBuffers();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
