/*
 * Publishes, as a bindable property, whether any channel is idle. It recomputes the value whenever
 * either channel's motion changes or the device's follow state changes, and notifies only when the
 * value flips.
 */
using System.ComponentModel;
using Bravevia.MotionControl.Core;
using ZFollowSystem;
using ZFollowSystem.DeviceConnect;

namespace ZFollowSystemUI
{
    public class ZfsUiState : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as true, so bindings show idle until the first recompute after configuration.
        /// </summary>
        private bool _isAnyChannelIdle = true;

        public ZfsUiState(ZFollowComponent zFollowComponent)
        {
            // Every handler ignores its arguments and runs the same recompute.
            zFollowComponent.Channel0.ChannelMotionChanged +=
                (o, e) => StateChanged();
            zFollowComponent.Channel1.ChannelMotionChanged +=
                (o, e) => StateChanged();
            zFollowComponent.GetSubComponent<DeviceControl>().IsInFollowChanged +=
                e => StateChanged();
        }
        private void StateChanged()
        {
            // Before configuration the last value is kept rather than queried.
            if(!ZfsComponents.ZFollowComponent.IsConfigured)
            {
                return;
            }
            // Reads the shared ZfsComponents instance, not the component passed to the
            // constructor.
            IsAnyChannelIdle = ZfsComponents.ZFollowComponent.IsAnyChannelIdle;
        }
        #region Observer members

        public bool IsAnyChannelIdle
        {
            get { return _isAnyChannelIdle; }
            set
            {
                // Repeated events with an unchanged result raise no notification; for example, two
                // idle reports in a row notify once.
                if (_isAnyChannelIdle != value)
                {
                    _isAnyChannelIdle = value;
                    OnPropertyChanged("IsAnyChannelIdle");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
