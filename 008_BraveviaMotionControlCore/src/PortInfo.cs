/*
 * Keeps a rolling history of up to 1024 samples from one bit port. Sample adds the port's current
 * value and drops the oldest sample when the buffer is full. Switching ports, directly or by name,
 * clears the history, so all samples come from a single port.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    public class PortInfo
    {
        private const int BufferSize = 1024;

        protected readonly AbstractBitPortManager BitPortManager;
         
        /// <summary>
        /// 存储采集的IO信号
        /// </summary>
        public RingBuffer<bool> Buffer { get; private set; }

        /// <summary>
        /// 采集IO
        /// </summary>
        public IMCBitPort BitPort
        {
            get
            {
                return bitPort;
            }
            set
            {
                // Null is ignored, so the current port and its history stay unchanged.
                if (value == null)
                {
                    return;
                }
                this.bitPort = value;
                this.Buffer.Clear();
            }
        }
        private IMCBitPort bitPort;

        public PortInfo(IMCBitPort bitPort, AbstractBitPortManager bitPortManager)
        {
            // With a null argument the constructor returns early, leaving Buffer and the manager
            // unset.
            if (bitPort == null || bitPortManager == null)
            {
                return;
            }

            this.Buffer = new RingBuffer<bool>(BufferSize);

            this.bitPort = bitPort;

            this.BitPortManager = bitPortManager;
        }

        /// <summary>
        /// 采集一次IO信号
        /// </summary>
        public virtual void Sample()
        {
            if (this.BitPort == null) 
            {
                return;
            }

            // When full, the oldest sample is read out and dropped before the new one is written.
            if (this.Buffer.IsFull)
            {
                bool obj;
                this.Buffer.Read(out obj);
            }
            this.Buffer.Write(this.BitPort.Value);
        }

        /// <summary>
        /// 根据名称改变IO
        /// </summary>
        /// <param name="portName"></param>
        public void ChangeBitPort(string portName)
        {
            if ( this.bitPort == null  || this.BitPortManager == null)
            {
                return;
            }
            // A name the manager does not find leaves the current port and history unchanged.
            IMCBitPort port = this.BitPortManager.GetBitPort(portName);
            if (port == null)
            {
                return; 
            }
            this.BitPort = port;
        }
    }
}
