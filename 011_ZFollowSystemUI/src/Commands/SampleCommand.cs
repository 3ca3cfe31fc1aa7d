/*
 * Drives a sampling toggle button. When no sampling runs, Execute turns following off and sends
 * the "Sample" macro through the base task-memory command. While sampling runs, the same click
 * stops all motions. CanExecute copies the sampling flag into IsInSampleState so bound UI can show
 * it, and otherwise allows a start only when every channel is idle. Initialize subscribes to
 * follow and sample changes so the button re-queries CanExecute. The constructor also forwards
 * gradual and segmental punch requests as macro calls.
 */
using System;
using Bravevia.Motion.IDE;
using ZFollowSystem;
using static ZFollowSystemUI.ZfsComponents;
using System.ComponentModel;

namespace ZFollowSystemUI.Commands
{
    public class SampleCommand : TaskMemoryCodeCommand, INotifyPropertyChanged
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
        private bool _isInSampleState = false;
        public bool IsInSampleState
        {
            get { return _isInSampleState; }
            set
            {
                if (_isInSampleState == value)
                    return;

                _isInSampleState = value;
                OnPropertyChanged("IsInSampleState");
            }
        }
        #endregion

        public SampleCommand()
        {
            // Current is read before the punch handlers are attached; the console line prints only
            // when it returns null.
            if (LogManager.Instance.Current == null)
            {
                Console.WriteLine("调用一下LogManager.Instance.Current,否则一条日志会有问题");
            }
            // Each punch request arrives with a sub-program name, so "Abc" becomes G65 P"Abc" L1
            // and runs on the matching punch command.
            ZMotionCmpt.GradualPunchObject.ExecuteCommand += delegate(string subPublicName)
            {
                ZfsCommands.GrdPunchCmd.Execute(string.Format("G65 P\"{0}\" L1", subPublicName));
            };

            ZMotionCmpt.SegmentalPunchObject.ExecuteCommand += delegate(string subPublicName)
            {   
                ZfsCommands.SegPunchCmd.Execute(string.Format("G65 P\"{0}\" L1", subPublicName));
            };
        }

        protected override void Initialize()
        {
            DeviceControlCmpt.IsInFollowChanged += delegate(OneEventArgs<bool> e)
            {
                base.OnRaiseCanExecuteChanged();
            };

            SampleCmpt.IsInSampleChanged += delegate(object o, OneEventArgs<bool> e)
            {
                base.OnRaiseCanExecuteChanged();
            };

            base.Initialize();
        }

        public override bool CanExecute(object parameter)
        {
            // While sampling runs, the command stays enabled whatever the channel state, so the
            // click can stop it.
            if (SampleCmpt.IsInSample)
            {
                IsInSampleState = true;
                return true;
            }
            IsInSampleState = false;

            // CanExecute sets IsInSampleState as a side effect, so bindings update whenever the
            // button is re-queried.
            return ZfsComponents.ZFollowComponent.IsAllChannelIdle;
        }

        public override void Execute(object parameter)
        {
            bool isInSample = SampleCmpt.IsInSample;
            if (!isInSample)
            {
                //有可能在跟随中取样，此时则关闭跟踪
                DeviceControlCmpt.OpenOrCloseFollowing = false;
                base.Execute("G65 P\"Sample\" L1");
            }
            else
            {
                StopOrEstopCmpt.StopAllMotions();
            }
        }
    }
}
