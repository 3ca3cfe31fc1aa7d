/*
 * Configures a hand wheel in two steps: first its Counter, then a configure command sent to the
 * owner's device, whose returned history pointer decides whether the wheel counts as configured.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 提供手摇构造器抽象
    /// </summary>
    public abstract unsafe class AbstractHandWheel : MCAbstractComponent<MCKernel>
    {
        public AbstractHandWheel(string name)
        {
            base.Name = name;
        }

        /// <summary>
        /// 获取手轮上面的物理计数器
        /// </summary>
        public Counter Counter { get; protected set; }

        private int* PHistoryTotal = null;

        /// <summary>
        /// Counter must be set beforehand (DefaultHandWheel does so in Initialize). If the device
        /// leaves pHistoryTotal zero, IsConfigured stays false and a later call repeats both steps,
        /// including Counter.Configure.
        /// </summary>
        public override void Configure()
        {
            if (IsConfigured)
            {
                return;
            }
            //首先配置物理计数器
            Counter.Configure();
            FNAP_CONFIGURE_HANDWHEEL command;
            FnapHeader.Initialize(out command.FnapHeader, sizeof(FnapHeader), sizeof(FNAP_CONFIGURE_HANDWHEEL), Name, "FnapConfigureHandWheel");
            command.pHistoryTotal = (int*)IntPtr.Zero;
            Owner.Device.DeviceIOControl(&command.FnapHeader);
            PHistoryTotal = command.pHistoryTotal;
            //以pHistoryTotal做为配置完成依据
            IsConfigured = (PHistoryTotal != (int*)IntPtr.Zero);
        }
    }
}
