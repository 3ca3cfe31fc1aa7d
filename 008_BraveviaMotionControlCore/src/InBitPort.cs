/*
 * Input bit that adds signal shielding, a sampling interval, filtering and an abnormal flag on top
 * of BitPort, with the hardware values kept in the owning InputPort. Value reads as false whenever
 * ShieldedSignal is set, without touching the port. Initialize extends the base parameter and
 * state registration. Update extends the base change detection by also raising PropertyChanged for
 * IsAbnormal when the filter result flips.
 */
using System;
using System.Linq;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 输入位端口。
    /// </summary>
    /// <remarks>
    /// 存在一些诸如 inputportstate 的指定不同类型端口端口号的属性，这些属性都是以０为始的一维索引。
    /// 而其余诸如测试等涉及到端口属性或操作的方法，都是以０为始的二维索引。
    /// </remarks>
    public class InBitPort : BitPort<InputPort>, IInBitPort
    {
        /// <summary>
        /// Software-only mask; it is never sent to the port and only forces Value to read false.
        /// </summary>
        private bool shieldedSignal = false;
        /// <summary>
        /// Last IsAbnormal value seen by Update; it starts at false.
        /// </summary>
        private bool isOldAbnormal = false;

        #region Fields and Properties
        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.InBitPort"/> 对象。
        /// </summary>
        public InBitPort() : this(null, 0) { }

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.InBitPort"/> 对象
        /// </summary>
        /// <param name="inputPort">输入端口对象。</param>
        /// <param name="index">输入位端口的索引。</param>
        public InBitPort(InputPort inputPort, int index)
            : base(inputPort, index)
        { }

        /// <summary>
        /// 指示是否是输出位端口。
        /// </summary>
        public override bool IsOutputPort
        {
            get { return false; }
        }

        /// <summary>
        /// 初始化此 运动控制组件。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode pgn = MCRuntime.Instance.DataManager.Parameter.Create(KeyName);
            // The parameter is exposed as an int and truncated to ushort on write, so for example
            // 65537 becomes 1.
            pgn.CreateParamterNode<int>("SampleInterval",
                () => { return SampleInterval; }, // Getter，获取参数的方法
                (d) => { SampleInterval = (ushort)d; } // Setter，设置参数的方法
                );
            pgn.CreateParamterNode<bool>("IsFilter",
                () => { return IsFilter; }, // Getter，获取参数的方法
                (d) => { IsFilter = d; } // Setter，设置参数的方法
                );
            ParameterCategoryNode sgn = MCRuntime.Instance.DataManager.State.Create(KeyName);
            // Registered with a getter only, since the filter result comes from the port and has
            // no setter.
            sgn.CreateParamterNode<bool>("IsAbnormal",
                () => { return IsAbnormal; } // Getter，获取参数的方法
                );
        }

        /// <summary>
        /// 指示端口的状态，该值在不同的端口类型中代表不同的含义。
        /// </summary>
        /// <remarks>
        /// 由于通用输入输出端口及机械配合端口在读取输入引脚的状态时，需
        /// 要经过与各个端口属性的运算，通用输入端口只提供了这一属性接口，
        /// 改变引脚状态的属性并未向外提供。
        /// </remarks>
        public override bool Value
        {
            get
            {
                // Example: the port reads true but ShieldedSignal is true, so Value is false; base
                // Update reads this override too, so shielding a high input makes the next Update
                // raise ValueChanged to false.
                return base.Value && !shieldedSignal;
            }
            set
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// 指示本端口输入端口的状态是否屏蔽不理睬。
        /// </summary>
        public bool ShieldedSignal
        {
            get
            {
                return shieldedSignal;
            }
            set
            {
                // There is no equality check, so both notifications fire even when the flag is
                // unchanged.
                shieldedSignal = value;

                OnPropertyChanged("ShieldedSignal");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// 获取或设置输入位端口的采样间隔。
        /// </summary>
        public ushort SampleInterval
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetBitInterval(this.Index);
            }
            set
            {
                if (this.SampleInterval == value)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetBitInterval(this.Index, value);
                OnPropertyChanged("SampleInterval");
            }
        }

        /// <summary>
        /// 指定位端口是否启用滤波。
        /// </summary>
        public bool IsFilter
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetBitEnableFilter(this.Index);
            }
            set
            {
                if (this.IsFilter == value)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetBitEnableFilter(this.Index, value);
                OnPropertyChanged("IsFilter");
            }
        }

        /// <summary>
        /// 指示端口是否为故障状态。
        /// </summary>
        public bool IsAbnormal
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetFilterResult(this.Index);
            }
        }

        /// <summary>
        /// 更新端口状态。
        /// </summary>
        public override void Update()
        {
            // Base change detection runs first; the Accessibility check is repeated because a
            // return inside the base method does not stop this override.
            base.Update();

            if (!this.Accessibility)
            {
                return;
            }

            bool oldValue = isOldAbnormal;
            bool newValue = IsAbnormal;

            if (oldValue == newValue)
            {
                return;
            }

            OnPropertyChanged("IsAbnormal");
            // Only PropertyChanged is raised for this flag; there is no separate event for it.
            isOldAbnormal = newValue;
        }

        #endregion
    }
}
