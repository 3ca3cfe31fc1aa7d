/*
 * Drives one bit port to a configured Value and enables itself only while the port differs from
 * that target. Port names the port. Path optionally names the manager, and when blank
 * "/Kernel0/BitPortManager0" is used. On first successful resolution the command registers as a
 * weak listener for the port's "Value" property changes. ReceiveWeakEvent then re-raises
 * CanExecuteChanged, so bound controls refresh as the port changes.
 */
using System;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public class CommonBitPortCommand : CommandModel, System.Windows.IWeakEventListener
    {
        private IMCBitPort bitPort;

        public string Path { get; set; }

        public string Port { get; set; }

        public bool Value { get; set; }

        protected IMCBitPort BitPort
        {
            get
            {
                // The port is resolved lazily and retried on every access while it is still null
                // and Port is non-blank. Once it is found, it is cached and never re-resolved.
                if (bitPort == null && !string.IsNullOrWhiteSpace(this.Port))
                {
                    var bitPortManager = string.IsNullOrWhiteSpace(Path) ? MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0") : MCRuntime.Instance.GetComponent<AbstractBitPortManager>(Path);
                    this.bitPort = bitPortManager == null ? null : bitPortManager.GetBitPort(this.Port);
                    if (this.bitPort != null && this.bitPort is System.ComponentModel.INotifyPropertyChanged)
                    {
                        // The weak listener lets the port notify the command without holding it
                        // alive. It is added only on the first successful resolution, because
                        // later reads hit the cache.
                        System.ComponentModel.PropertyChangedEventManager.AddListener((System.ComponentModel.INotifyPropertyChanged)this.bitPort, this, "Value");
                    }
                }
                return this.bitPort;
            }
        }


        /// <summary>
        ///  开关量变化事件回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnBitPortValueChanged(Object sender, BitStateChangedEventAgrs e)
        {
            this.OnRaiseCanExecuteChanged();
        }



        /// <summary>
        /// 定义一个方法，该方法确定此命令是否可以在其当前状态下执行。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        /// <returns>
        ///  如果可以执行此命令，则为 true；否则为 false。
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // For example, with Value true and the port already true, this returns false, so the
            // control disables once the target is reached.
            return !MCRuntime.IsDesignerMode && this.BitPort != null && !(this.BitPort.Value == this.Value);
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            // This assumes CanExecute succeeded. If BitPort is null here, the call throws.
            this.BitPort.Value = this.Value;
        }
        /// <summary>
        /// 开关量值改变通知
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only property-change notifications from the registered manager are handled. Any
            // other manager type is reported back as not handled.
            if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
            {
                this.OnRaiseCanExecuteChanged();
                return true;
            }
            return false;
        }
    }
}
