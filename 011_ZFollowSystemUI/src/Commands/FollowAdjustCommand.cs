/*
 * Toggles a run through the FAPacketFifo component and mirrors its running state in a bindable
 * IsRunning flag. Initialize fetches the fifo and registers a handler on ZfsComponents.UiTimer200.
 * On each tick the handler compares the fifo's runningPort with the cached flag. When they differ,
 * it updates the flag on the UI dispatcher, reads a result byte, and logs it. Execute starts or
 * stops the run and sets the flag at once. CanExecute uses the same flag to decide whether the
 * command is available.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using ZFollowSystem.DeviceConnect;
using System.Timers;
using ZFollowSystemUI.Properties;

namespace ZFollowSystemUI.Commands
{
    public class FollowAdjustCommand : CommandBase, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Backing store for the running flag; write it only through _IsRunning so listeners get a
        /// change notification.
        /// </summary>
        private bool __isRunning;
        private FAPacketFifo packetFifo;

        #endregion

        #region 声明

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Property

        /// <summary>
        /// Value that the view binds to; the setter has no body, so writes from outside do nothing.
        /// </summary>
        public Boolean IsRunning
        {
            get { return _IsRunning; }
            set {}
        }

        /// <summary>
        /// Raises PropertyChanged("IsRunning") only on a real change, so setting true twice in a
        /// row fires one event.
        /// </summary>
        private bool _IsRunning
        {
            get { return __isRunning; }
            set
            {
                if (__isRunning != value)
                {
                    __isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        #endregion

        #region Method

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region CommandBase Members

        protected override void Initialize()
        {
            base.Initialize();
            // Lookup by the name "PacketFifo"; if it returns null, the timer handler never acts,
            // CanExecute returns false and Execute does nothing.
            packetFifo = MCRefComponentManager.GetComponent<FAPacketFifo>("PacketFifo");
            ZfsComponents.UiTimer200.AddElapsedEventHandler(new CustElapsedEventHandler("FollowAdjustCommandUpdate", (o, e) =>
            {
                // Skip ticks until the fifo and its runningPort both exist.
                if (packetFifo == null || packetFifo.runningPort == null)
                {
                    return;
                }
                // React only when the port and the cached flag disagree, so each transition reads
                // and logs one result.
                if (packetFifo.runningPort.Value == _IsRunning)
                {
                    return;
                }
                // Runs on the UI thread when one exists, because it raises PropertyChanged and
                // refreshes UI state.
                Action action = () =>
                {
                    _IsRunning = packetFifo.runningPort.Value;
                    // A result of 255 skips logging and refresh; 0 logs the success text, 1 to 3
                    // each log their own failure text, and any other value logs the generic
                    // failure text.
                    byte result = packetFifo.ReadResult();
                    if (result != 255)
                    {
                        switch (result)
                        {
                            case 0:
                                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FASucceed);
                                break;
                            case 1:
                                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FAFailed_RET1);
                                break;
                            case 2:
                                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FAFailed_RET2);
                                break;
                            case 3:
                                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FAFailed_RET3);
                                break;
                            default:
                                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FAFailed);
                                break;
                        }
                        // Optional delegate, called only after a result has been logged.
                        if (ZfsComponents.RefreshUiState3 != null)
                        {
                            ZfsComponents.RefreshUiState3();
                        }
                    }
                };
                // With no WPF Application the action runs synchronously on the timer's thread
                // instead of being queued.
                if (Application.Current == null)
                {
                    action();
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(action);
                }
            }));
        }

        /// <summary>
        /// While running it returns true whatever the channel state, so stopping stays available; a
        /// new start also needs IsChannel1Idle.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (packetFifo == null)
            {
                return false;
            }
            if (_IsRunning)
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
            if (packetFifo == null)
            {
                return;
            }
            if (!_IsRunning)
            {
                // Reset is called before SendStart, and the flag is set right away rather than
                // waiting for the next timer tick.
                packetFifo.Reset();
                packetFifo.SendStart();
                _IsRunning = true;
                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FAStart);
            }
            else
            {
                // Stopping clears the flag immediately and logs the break message.
                packetFifo.SendStop();
                _IsRunning = false;
                Log.ShowEvent("o.zfs.fa", LogLevel.Information, Resources.Log_Information_FABreak);
            }
        }

        #endregion
    }
}
