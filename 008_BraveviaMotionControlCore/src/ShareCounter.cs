/*
 * Wraps a device share counter. Build reads the counter type and the in and out byte addresses
 * from the plug-in element's attributes. Initialize reserves a ShareCounter resource under the
 * component's name. Configure sends those three values to the device in one configuration request
 * and keeps the count pointer the device writes back into that request. Count reads through that
 * pointer, so it only has a value after Configure has succeeded.
 */
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core {
    /// <summary>
    /// 共享计数器
    /// </summary>
    public class ShareCounter : MCAbstractComponent<MCKernel> {
        #region 属性

        /// <summary>
        /// 计数器类型
        /// </summary>
        public uint CounterType { set; get; }

        /// <summary>
        /// 输出地址
        /// </summary>
        public uint OutByteAddr { set; get; }

        /// <summary>
        /// 输入地址
        /// </summary>
        public uint InByteAddr { set; get; }

        /// <summary>
        /// 当前计数值
        /// </summary>
        public virtual unsafe int Count {
            // Reads through the pointer stored by Configure; PCount stays null until the device
            // returns a pointer.
            get { return *PCount; }
        }

        /// <summary>
        /// 计数器指针
        /// </summary>
        private unsafe int* PCount = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShareCounter() : this(string.Empty) { }

        /// <summary>
        /// 构造一个新的<see cref="ShareCounter"/>
        /// </summary>
        public unsafe ShareCounter(string name) {
            Name = name;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 从插件配置创建
        /// </summary>
        /// <param name="addInType">插件配置</param>
        /// <param name="buildError">创建错误信息</param>
        public override bool Build(IAddInType addInType, ref string buildError) {
            try {
                // Cleared first, because the catch appends to this string rather than replacing
                // it.
                buildError = System.String.Empty;
                // A missing attribute or an unparsable number throws into the catch, so base.Build
                // is skipped and the method returns false with the exception message in
                // buildError.
                CounterType = System.UInt32.Parse(addInType.Element.Attributes["CounterType"].Value);
                OutByteAddr = System.UInt32.Parse(addInType.Element.Attributes["OutByteAddr"].Value);
                InByteAddr = System.UInt32.Parse(addInType.Element.Attributes["InByteAddr"].Value);
                return base.Build(addInType, ref buildError);
            } catch(System.Exception e) {
                buildError += e.Message;
            }
            return false;
        }

        /// <summary>
        /// 共享计数器初始化
        /// </summary>
        public override void Initialize() {
            Owner.Device.AllocResource(ResourceType.ShareCounter, Name, 0);
            base.Initialize();
        }

        /// <summary>
        /// 共享计数器配置
        /// </summary>
        public override unsafe void Configure() {
            // Once a pointer has been obtained, later calls return here, so the request reaches
            // the device only once.
            if(IsConfigured) {
                return;
            }
            FNAP_SHARE_COUNTER_ADDR_CONFIGURE cfg = new FNAP_SHARE_COUNTER_ADDR_CONFIGURE();
            // The header is given the structure size twice, plus the component name and the
            // operation name that label this request.
            FnapHeader.Initialize(out cfg.FnapHeader, sizeof(FNAP_SHARE_COUNTER_ADDR_CONFIGURE), sizeof(FNAP_SHARE_COUNTER_ADDR_CONFIGURE), Name, "FnapConfigureShareCounter");
            cfg.m_nCounterType = this.CounterType;
            cfg.m_nInByteAddr = this.InByteAddr;
            cfg.m_nOutByteAddr = this.OutByteAddr;            
            // The device receives the address of cfg, and pnCount is read back from that same
            // structure afterwards.
            Owner.Device.DeviceIOControl((FnapHeader*)&cfg);
            PCount = cfg.pnCount;
            // A null pointer leaves IsConfigured false, so the next Configure call sends the
            // request again.
            IsConfigured = (PCount == null) ? false : true;
        }
        #endregion
    }
}
