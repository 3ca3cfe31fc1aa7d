/*
 * Lets the operator mark both motion channels as referenced without a homing move. Initialize
 * looks up "Channel0" and "Channel1" and subscribes to their state and reference-point events.
 * Each event queues OnRaiseCanExecuteChanged through the application's BeginCall, so CanExecute is
 * re-evaluated. CanExecute allows execution only when both channels are Running, they are not both
 * already referenced, and no limit-checked axis is outside its limits. Execute then sets IsRefered
 * on both channels.
 */
using System;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using ZFollowSystem;

namespace ZFollowSystemUI.Commands
{
    public class DirectSetReferenceCommand : CommandBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            // In design mode no channel is looked up, so both fields stay null and CanExecute
            // always returns false.
            if (AppMode.IsInDesignMode)
                return;
            _channel0 = MCRefComponentManager.GetComponent<Channel>("Channel0");
            // Returning here skips base.Initialize; the command never subscribes to Channel1.
            if (_channel0 == null)
                return;

            _channel0.StateChanged += channel_OnStateChanged;
            _channel0.ReferencePointChanged += channel_OnReferencePointChanged;

            _channel1 = MCRefComponentManager.GetComponent<Channel>("Channel1");
            // Channel0's handlers are already attached here, but base.Initialize is still skipped.
            if (_channel1 == null)
                return;

            _channel1.StateChanged += channel_OnStateChanged;
            _channel1.ReferencePointChanged += channel_OnReferencePointChanged;

            // Reached only when both channels were found and subscribed.
            base.Initialize();
        }

        void channel_OnReferencePointChanged(object sender, ReferencePointChangedEventAgrs e)
        {
            // The re-evaluation is queued through BeginCall rather than run inside the channel's
            // event handler.
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
        }

        void channel_OnStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
        }


        public override bool CanExecute(object parameter)
        {
            //所有轴必须为Running状态
            bool isRunning = _channel0 !=null && _channel0.ChannelState == ChannelState.Running 
                && _channel1 != null && _channel1.ChannelState == ChannelState.Running;
            //所有轴都已回零时不可执行
            bool isReferenced = _channel0 != null && _channel0.IsRefered && _channel1 != null && _channel1.IsRefered;
            // isReferenced is true only when both channels are referenced. If only Channel0 is
            // referenced, execution is still allowed. Once isRunning is true, both fields are
            // known to be non-null, so the loops below can dereference them.
            if (!isRunning || isReferenced)
                return false;

            //轴超限位则退出
            foreach (var axis in _channel0.Axes)
            {
                // Axes that do not implement ILimit, or whose IsCheckedLimit is false, are not
                // checked. The bounds are inclusive. For example, with UpperLimit 100, position
                // 100 passes and 100.5 blocks the command.
                var limit = axis as ILimit;
                if (limit != null && limit.IsCheckedLimit)
                {
                    var pos = axis.Position;
                    if(pos < limit.LowerLimit || pos >limit.UpperLimit)
                    return false;
                }
            }
            // Same inclusive limit check for every axis of Channel1.
            foreach (var axis in _channel1.Axes)
            {
                var limit = axis as ILimit;
                if (limit != null && limit.IsCheckedLimit)
                {
                    var pos = axis.Position;
                    if (pos < limit.LowerLimit || pos > limit.UpperLimit)
                        return false;
                }
            }

            return true;
        }

        public override void Execute(object parameter)
        {
            //由于参考点信号常连接到伺服驱动器上，可以直接置位_channel0->IsRefered和_channel1->IsRefered, 依赖于驱动器保证参考点信号正确
            _channel0.IsRefered = true;
            // Execute itself checks nothing; the running, reference and limit conditions are
            // enforced only through CanExecute.
            _channel1.IsRefered = true;
        }

        /// <summary>
        /// Null until Initialize finds the matching component; both CanExecute and Execute read
        /// these two fields.
        /// </summary>
        Channel _channel0;
        Channel _channel1;
    }
}
