/*
 * Wraps a caller-supplied pointer to a RingBufferAxisMotion8X4096, checking its header when bound
 * and forwarding reads, writes, counts and resets to it.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    unsafe public class AxisFifo
    {
        private RingBufferAxisMotion8X4096* ringBuffer = null;

        /// <summary>
        /// Accepts the buffer only if its Signature matches and its DataSize equals 32 × 1024
        /// AxisMotion entries, else throws ArgumentException. The pointer is kept as is, so that
        /// memory must stay at its address until Unbind.
        /// </summary>
        public void Bind(RingBufferAxisMotion8X4096* buffer)
        {
            if (buffer->Signature != 1382498918
                || buffer->DataSize != 32 * 1024 * sizeof(AxisMotion))
            {
                throw new ArgumentException();
            }
            ringBuffer = buffer;
        }
        public void Unbind()
        {
            ringBuffer = null;
        }

        public bool IsBound
        {
            get { return ringBuffer != null; }
        }

        public bool Read(AxisMotion* axisMotion)
        {
            if (ringBuffer == null)
            {
                throw new Exception(Properties.Resources.Exception_RingBufferNotInitializeOrBinding);
            }
            return ringBuffer->Read(axisMotion);
        }

        public bool Write(AxisMotion* axisMotion)
        {
            if (ringBuffer == null)
            {
                throw new Exception(Properties.Resources.Exception_RingBufferNotInitializeOrBinding);
            }
            return ringBuffer->Write(axisMotion);
        }

        /// <summary>
        /// Unlike Read and Write, GetCount and Reset do not check binding, so call them only while
        /// IsBound.
        /// </summary>
        public int GetCount()
        {
            return ringBuffer->GetCount();
        }
        public void Reset()
        {
            ringBuffer->Reset();
        }
    }
}
