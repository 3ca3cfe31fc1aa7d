/*
 * Stops whatever motion the shared channel is running or pausing. Initialize looks up the channel
 * component and subscribes to its state and motion changes. Each change hands a CanExecute
 * re-query to the application, so the command is enabled only while a current motion exists in the
 * Running or Pausing state.
 */
using System;


using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>系统停止</summary>
    public class SystemStopCommand : CommandBase
    {
        ///<summary>通道</summary>
        protected Channel channel;

        ///<summary>初始化</summary>
        protected override void Initialize()
        {
            // In designer mode no channel is looked up, so CanExecute stays false.
            if (MCRuntime.IsDesignerMode) return;

            channel = MCRefComponentManager.GetComponent<Channel>("channel");
            if (channel != null)
            {
                channel.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(channel_OnStateChanged);
                channel.ChannelMotionChanged += new EventHandler<ChannelMotionChangedEventAgrs>(channel_OnChannelMotionChanged);
            }
            base.Initialize();
        }

        /// <summary>通道运动改变</summary>
        void channel_OnChannelMotionChanged(object sender, ChannelMotionChangedEventAgrs e)
        {
            // The re-query goes through the application's BeginCall rather than being raised
            // directly from the channel event.
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
        }

        /// <summary>状态改变</summary>
        void channel_OnStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
        }



        /// <summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            return (channel != null)
                       ? (channel.CurrentMotion != null &&
                          (channel.ChannelState == ChannelState.Pausing ||
                           channel.ChannelState == ChannelState.Running))
                       : false;
        }

        /// <summary>执行 </summary>
        public override void Execute(object parameter)
        {
            // The current motion is read again because it may have ended since CanExecute was
            // evaluated.
            if (channel.CurrentMotion != null)
            {
                channel.CurrentMotion.BeginLeave(false, null, null);
            }
        }
    }
}
