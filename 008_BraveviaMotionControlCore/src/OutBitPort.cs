/*
 * Output bit whose writes are deferred onto the owning device's multimedia timer and can be held
 * back in a preparation slot. With EnablePreparation off, setting Value posts a write of the
 * actual output; with it on, Value only records PreparationValue. ActualValue always posts an
 * output write and also records PreparationValue when preparation is enabled. Reads of both Value
 * and ActualValue return the current port state directly.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示端口的位置，表示端口是输出端口还是输入端口或者同时表示输入输出端口。
    /// </summary>
    public class OutBitPort : BitPort<AbstractPort>, IOutBitPort, IBitPortPreparationSet
    {
        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.OutBitPort"/> 对象。
        /// </summary>
        public OutBitPort() : this(null, 0) { }
        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.OutBitPort"/> 对象。
        /// </summary>
        /// <param name="inputPort">输出端口对象。</param>
        /// <param name="index">输出位端口的索引。</param>
        public OutBitPort(AbstractPort inputPort, int index)
            : base(inputPort, index)
        {
            // Preparation starts off, so writes to Value reach the output.
            this.EnablePreparation = false;
        }

        /// <summary>
        /// 指示是否是输出位端口。
        /// </summary>
        public override bool IsOutputPort
        {
            get { return true; }
        }

        /// <summary>
        /// 指示端口的状态，该值在不同的端口类型中代表不同的含义。
        /// </summary>
        /// <remarks>
        /// 由于通用输入输出端口及机械配合端口在输出端口引脚时，需要
        /// 经过多步处理，通用输出端口只提供了这一属性接口，改变引脚状态
        /// 的属性并未向外提供。
        /// </remarks>
        public override bool Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The write runs later on the timer, so reading Value right after setting it may
                // still return the previous state; the posted lambda captures the value being set.
                this.AbstractPort.Owner.Owner.MultimediaTimer.Post((o) =>
                {
                    if (this.EnablePreparation)
                    {
                        PreparationValue = value;
                    }
                    else
                    {
                        SetActual(value);
                    }
                }, this);
            }
        }

        /// <summary>
        /// 获取或指定端口是否启用准备点技术。
        /// </summary>
        public bool EnablePreparation { get; set; }

        /// <summary>
        /// 指示端口状态的准备值，该值在不同的端口类型中代表不同的含义。
        /// </summary>
        public bool PreparationValue { get; set; }

        /// <summary>
        /// 指示端口状态的实际值，该值在不同的端口类型中代表不同的含义。
        /// </summary>
        public bool ActualValue
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Unlike Value, this always writes the output, even with preparation enabled.
                this.AbstractPort.Owner.Owner.MultimediaTimer.Post((o) =>
                {
                    if (this.EnablePreparation)
                    {
                        PreparationValue = value;
                    }
                    SetActual(value);
                }, this);
            }
        }

        private bool GetActual()
        {
            return base.Value;
        }

        private void SetActual(bool value)
        {
            base.Value = value;
        }
    }

}
