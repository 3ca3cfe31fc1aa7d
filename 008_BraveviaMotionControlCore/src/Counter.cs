/*
 * Exposes a handwheel pulse count that the device keeps in shared memory. Configure sends a
 * FnapConfigureCounter command through the owner's device, and the device writes back a pointer
 * that Count then reads. Until that pointer is non-null, Count reads 0 and Configure may be called
 * again.
 */
using System.Runtime.InteropServices;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 手轮脉冲计数器，计数值位于设备共享内存中
    /// </summary>
    public class Counter : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// 计数器指针，配置成功前为空
        /// </summary>
        private unsafe int* pCount = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Counter() : this(string.Empty) { }

        /// <summary>
        /// 构造一个新的<see cref="Counter"/>
        /// </summary>
        public Counter(string name)
        {
            Name = name;
        }

        /// <summary>
        /// 当前计数值，配置前为0
        /// </summary>
        public unsafe int Count
        {
            // Each read goes to device memory, so the value is the device's latest count and is
            // not cached here.
            get { return pCount == null ? 0 : *pCount; }
        }

        /// <summary>
        /// 向设备申请计数器的共享内存
        /// </summary>
        public override unsafe void Configure()
        {
            // 手轮和内核都会调用配置，只向设备申请一次
            if (IsConfigured)
            {
                return;
            }
            FnapConfigureCounter cfg = new FnapConfigureCounter();
            // Size and OutSize are both the whole struct, so the device may write back as far as
            // pnCount.
            FnapHeader.Initialize(out cfg.Header, sizeof(FnapConfigureCounter), sizeof(FnapConfigureCounter), Name, "FnapConfigureCounter");
            cfg.pnCount = null;
            // cfg is a stack local, so taking its address needs no pinning. The cast to
            // FnapHeader* is valid because Header is the first field.
            Owner.Device.DeviceIOControl((FnapHeader*)&cfg);
            pCount = cfg.pnCount;
            // 设备未返回地址时保持未配置，可以再次配置
            IsConfigured = pCount != null;
        }

        #region FnapConfigureCounter - 配置计数器
        /// <summary>
        /// 配置计数器：设备返回计数值的共享内存地址
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        internal unsafe struct FnapConfigureCounter
        {
            public FnapHeader Header;
            public int* pnCount;
        }
        #endregion
    }
}
