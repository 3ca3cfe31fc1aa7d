/*
 * Toggles a zero-speed comparison run on a packet FIFO component and keeps a bindable running flag
 * in step with the device. Initialize looks up the FIFO and registers a handler on the shared UI
 * timer. Execute starts or stops the run, and CanExecute decides whether the toggle is allowed.
 * When the FIFO's running port disagrees with the local flag, the timer handler copies the port
 * value on the UI thread and logs the comparison result. So the flag is set directly by Execute
 * and later corrected by the polling handler.
 */
namespace ZFollowSystemUI.Commands
{
    using System;
    using System.ComponentModel;
    using ZFollowSystem.DeviceConnect;
    using Bravevia.MotionControl.Core;
    using Bravevia.Motion.IDE;
    using Bravevia.Utility;

    public class SerZeroComCommand : CommandBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Backing store for the running state, written only through _IsRunning so that each change
        /// raises exactly one notification.
        /// </summary>
        private bool __isRunning = false;

        /// <summary>
        /// Bindings read this property, but its setter discards any assignment, so the state
        /// changes only through _IsRunning.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return this._IsRunning;
            }
            set
            {
                ;
            }
        }

        /// <summary>
        /// Private writable view that raises PropertyChanged under the public name IsRunning, so
        /// internal changes reach bindings on the read-only property.
        /// </summary>
        private bool _IsRunning
        {
            get
            {
                return this.__isRunning;
            }
            set
            {
                if (this.__isRunning == value)
                    return;
                this.__isRunning = value;
                this.OnPropertyChanged("IsRunning");
            }
        }

        SZCPacketFifo packetFifo = null;

        protected override void Initialize()
        {
            base.Initialize();
            // The lookup may leave packetFifo null, and CanExecute, Execute and the timer handler
            // each check for that and bail out.
            packetFifo = this.MCRefComponentManager.GetComponent<SZCPacketFifo>("PacketFifo");
            ZfsComponents.UiTimer200.AddElapsedEventHandler(new CustElapsedEventHandler("SerZeroComCommandUpdate",
                                                            (o, e) =>
                                                            {
                                                                //刷新 只读 “结果
                                                                if (this.packetFifo == null || this.packetFifo.runningPort == null) return;
                                                                // This check runs on the timer's thread, so the UI
                                                                // thread is only involved when the port and the flag
                                                                // differ, e.g. the port reads false while the flag
                                                                // is still true.
                                                                if (this.packetFifo.runningPort.Value == this._IsRunning) return;
                                                                Action uiBeginInvokeAction = new Action(
                                                                    () =>
                                                                    {
                                                                        // The port is read again here on the UI thread
                                                                        // rather than reusing the value seen by the timer
                                                                        // check.
                                                                        this._IsRunning = this.packetFifo.runningPort.Value;
                                                                        byte result = this.packetFifo.ReadResult();
                                                                        // A result of 0xFF logs nothing, 0x00 logs success,
                                                                        // and any other byte logs failure.
                                                                        if (result == 0xFF) { }
                                                                        else if (result == 0x00)
                                                                        {
                                                                            Bravevia.Utility.Log.ShowEvent("o.zfs.szc", LogLevel.Information, Properties.Resources.Log_Information_SZCSucceed); //“零速比较成功”
                                                                        }
                                                                        else
                                                                        {
                                                                            Bravevia.Utility.Log.ShowEvent("o.zfs.szc", LogLevel.Information, Properties.Resources.Log_Information_SZCFailed);// “零速比较失败”
                                                                        }
                                                                    });

                                                                // Without a WPF Application there is no dispatcher
                                                                // to post to, so the update runs directly on the
                                                                // timer's thread.
                                                                if (System.Windows.Application.Current == null)
                                                                {
                                                                    uiBeginInvokeAction();
                                                                }
                                                                else
                                                                {
                                                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(uiBeginInvokeAction);
                                                                }
                                                            }));
        }

        public override bool CanExecute(object parameter)
        {
            if (this.packetFifo == null) return false;
            // While a run is active the command stays enabled so it can stop the run, and starting
            // requires channel 1 of the follow component to be idle.
            if (this._IsRunning)
            {
                return true;
            }
            else
            {
                return ZfsComponents.ZFollowComponent.IsChannel1Idle;
            }
        }

        public override void Execute(object parameter)
        {
            if (this.packetFifo == null) return;
            if (this._IsRunning == false)
            {
                // The FIFO is reset before the start packet is sent, and the flag is set at once
                // rather than waiting for the port.
                this.packetFifo.Reset();
                this.packetFifo.SendStart();
                this._IsRunning = true;
                Log.ShowEvent("o.zfs.szc", LogLevel.Information, Properties.Resources.Log_Information_SZCStart); // “零速比较开始”
            }
            else
            {
                // Stopping clears the flag without waiting for the port, and the polling handler
                // reconciles the two afterwards.
                this.packetFifo.SendStop();
                this._IsRunning = false;
                Log.ShowEvent("o.zfs.szc", LogLevel.Information, Properties.Resources.Log_Information_SZCBreak); // “零速比较终止”
            }

        }
    }
}
