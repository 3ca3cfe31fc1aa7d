/*
 * Represents a synchronised axis that sends and receives pulse data for a physical axis through
 * its own pair of device FIFOs. Build reads the port address, and Configure looks up the
 * referenced physical axis and copies its direction. Configure then sends a configuration block to
 * the device and binds the two FIFOs to the addresses the device returns. These steps must run in
 * that order before Write or Read, because RealAxis and both FIFOs are null until Configure
 * succeeds. Write quantizes displacement with the physical axis's PerPulse and carries the
 * leftover fraction. It raises no events, and Read does not track a position.
 */
using System;
using Bravevia.MotionControl.Core.Properties;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 物理上并不存在的同步轴
    /// </summary>
    public class SynAxis : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// 轴下同步FIFO
        /// </summary>
        public AxisFifo DownFifo { get; private set; }

        /// <summary>
        /// 轴上同步FIFO
        /// </summary>
        public AxisFifo UpFifo { get; private set; }

        /// <summary>
        /// 端口地址
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// 同步轴的输出方向
        /// </summary>
        public int Dir { get; set;}

        /// <summary>
        /// 真正的物理轴
        /// </summary>
        public PhysicalAxis RealAxis { get; private set; }

        /// <summary>
        /// 插值剩余
        /// </summary>
        private double remained = 0;

        /// <summary>
        /// 写位置给下同步FIFO
        /// </summary>
        /// <param name="physicalDisplacement"></param>
        /// <returns></returns>
        public virtual unsafe bool Write(double physicalDisplacement)
        {
            // As in AbstractAxis.Write, the fraction below 1/128 pulse is carried into the next
            // call, so repeated small writes lose no distance.
            double prePhysicalDisplacement = physicalDisplacement + remained;
            // Truncates toward zero, so a negative move such as -0.00251 gives -321 and leaves a
            // negative remainder.
            int pulse128 = (int)(prePhysicalDisplacement / RealAxis.PerPulse*128);
            // The displacement stored is the quantized one, 321 * 0.001 / 128 = 0.00250781, not
            // the requested value; the 0.00000219 left goes to the next call.
            double physicalPrecisionDisplacement =pulse128*RealAxis.PerPulse/128;
            remained = prePhysicalDisplacement - physicalPrecisionDisplacement;
            // Unlike AbstractAxis.Write, the entry stores the quantized displacement rather than
            // the caller's value.
            AxisMotion motion = new AxisMotion{ Pulse128 = pulse128, PhysicalDisplacement = physicalPrecisionDisplacement};

            return DownFifo.Write(&motion);
        }

        /// <summary>
        /// 写位置给下同步FIFO
        /// </summary>
        /// <param name="pulse128"></param>
        /// <returns></returns>
        public virtual bool Write(int pulse128)
        {
            // Converts 1/128 pulses with the physical axis's PerPulse, then quantizes again
            // together with any carried remainder.
            return Write(pulse128 * RealAxis.PerPulse / 128);
        }

        /// <summary>
        /// 从FIFO获取数据
        /// </summary>
        /// <returns></returns>
        public virtual unsafe double Read()
        {
            AxisMotion motion;
            // Only converts; no remainder, event or position is applied on the read side.
            UpFifo.Read(&motion);

            double physicalPrecisionDisplacement = motion.Pulse128 * RealAxis.PerPulse / 128;

            return physicalPrecisionDisplacement;
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            var attr = addInType.Element.GetAttribute("PortAddr");
            // A blank or non-numeric PortAddr makes int.Parse throw, and unlike AbstractAxis.Build
            // nothing here catches it, so the exception leaves Build instead of returning false.
            Address = int.Parse(attr);

            return base.Build(addInType, ref buildError);
        }

        public override unsafe void Configure()
        {
            RealAxis = RefComponentManager.GetComponent<PhysicalAxis>("RealAxis");
            // The direction is copied once at configure time; a later change to the physical
            // axis's direction does not reach Dir or the device.
            Dir = (int)RealAxis.AssemblyDirection;

            FnapConfigureSynAxis configure = new FnapConfigureSynAxis();
            FnapHeader.Initialize(out configure.Header, sizeof(FnapConfigureSynAxis), sizeof(FnapConfigureSynAxis), Owner.Name + "#SYNA", "FnapConfigureSynAxis");

            configure.AssemblyDirection = Dir;
            configure.Addr = Address;
            // Both pointers are cleared before the call, so a null afterwards shows the device did
            // not supply that FIFO.
            configure.m_pDownFifoR3Address = null;
            configure.m_pUpFifoR3Address = null;

            Owner.Owner.Device.DeviceIOControl((FnapHeader*)&configure);
            if (configure.m_pDownFifoR3Address == null ||
                configure.m_pUpFifoR3Address == null)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectInitializeError, Name));
            }

            // Each Configure call creates fresh FIFO wrappers.
            DownFifo = new AxisFifo();
            UpFifo = new AxisFifo();

            unsafe
            {
                DownFifo.Bind((RingBufferAxisMotion8X4096*)configure.m_pDownFifoR3Address);
                UpFifo.Bind((RingBufferAxisMotion8X4096*)configure.m_pUpFifoR3Address);
            }

            // IsConfigured becomes true only when both FIFOs report being bound.
            IsConfigured = DownFifo.IsBound && UpFifo.IsBound;
        }
    }
}
