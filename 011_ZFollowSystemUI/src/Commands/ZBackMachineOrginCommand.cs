/*
 * Toggles a Z return-to-origin run on channel 1. The first click sets _isInZBackRef and runs the
 * base command with the given parameter. A click while the flag is set asks channel 1's current
 * motion to leave, which cancels the run. The flag is cleared when channel 1 raises
 * CurrentMotionNextReady, and that event also re-queries CanExecute. IsInZBackRefState exposes the
 * flag to bindings and is updated as a side effect of CanExecute.
 */
using ZFollowSystem;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using static ZFollowSystemUI.ZfsComponents;
using System.ComponentModel;

namespace ZFollowSystemUI.Commands
{
    public class ZBackMachineOrginCommand : TaskMemoryCodeCommand, INotifyPropertyChanged
    {
        #region 实现接口INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region
        private bool _isInZBackRefState = false;
        public bool IsInZBackRefState
        {
            get { return _isInZBackRefState; }
            set
            {
                if (_isInZBackRefState == value)
                    return;

                _isInZBackRefState = value;
                OnPropertyChanged("IsInZBackRefState");
            }
        }
        #endregion

        protected override void Initialize()
        {
            // Channel index 1 is used both here and in Execute. The handler is attached only when
            // that channel exists.
            Channel channelOne = MCRuntime.Instance.CurrentKernel.Channels[1];
            if (channelOne != null)
            {
                channelOne.CurrentMotionNextReady += delegate(object o, MotionNextReadyEventArgs e)
                {
                    _isInZBackRef = false;
                    base.OnRaiseCanExecuteChanged();
                };
            }

            base.Initialize();
        }

        private bool _isInZBackRef = false;
        public override bool CanExecute(object parameter)
        {
            // While the return runs, the command stays enabled so the same click can cancel it.
            if (_isInZBackRef)
            {
                IsInZBackRefState = true;
                return true;
            }
            IsInZBackRefState = false;

            // Otherwise a start needs channel 1 to be idle, then the base checks.
            if (!ZfsComponents.ZFollowComponent.IsChannel1Idle)
            {
                return false;
            }

            return base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {

            if (_isInZBackRef)
            {
                Channel channelOne = MCRuntime.Instance.CurrentKernel.Channels[1];
                if (channelOne.CurrentMotion != null)
                {
                    //正在回零时点击则取消回零
                    channelOne.CurrentMotion.BeginLeave(false, null, null);
                }
            }
            else
            {
                // The flag is set before the base call, so the next CanExecute already reports the
                // running state.
                _isInZBackRef = true;
                base.Execute(parameter);
            }
        }
    }
}
