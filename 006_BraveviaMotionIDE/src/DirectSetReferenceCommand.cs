/*
 * Marks a channel as referenced by setting IsRefered directly. Initialize finds the component
 * named "channel" and subscribes to its state and reference-point events. Each handler queues a
 * CanExecuteChanged notification through the application's BeginCall. CanExecute then requires an
 * idle, unreferenced channel with every limit-checked axis inside its soft limits.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 直接设定参考点命令
    /// </summary>
    public class DirectSetReferenceCommand : CommandBase
    {
        protected Channel channel;

        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode)
                return;
            // A channel that is already set is kept, and only a null one is looked up.
            if (channel == null)
                channel = MCRefComponentManager.GetComponent<Channel>("channel");
            // With no channel, no handlers are attached and base.Initialize is skipped.
            if (channel == null)
                return;
            channel.StateChanged += channel_OnStateChanged;
            channel.ReferencePointChanged += channel_OnReferencePointChanged;
            base.Initialize();
        }

        /// <summary>
        /// 当参考点发生改变时，重新判断是否满足直接设定 的条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void channel_OnReferencePointChanged(object sender, ReferencePointChangedEventAgrs e)
        {
            // The notification is queued through BeginCall instead of being raised inside the
            // channel's event.
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
        }

        /// <summary>
        /// 通道状态发生该表时，重新判断是否满足直接设定 的条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void channel_OnStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            MCRuntime.Instance.Application.BeginCall(new Action(OnRaiseCanExecuteChanged));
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
            // A channel that is already referenced is rejected, so after Execute this returns
            // false until IsRefered is cleared elsewhere.
            bool isCanDirectSet = channel != null && channel.ChannelState == ChannelState.Idle && !channel.IsRefered;
            if (!isCanDirectSet) return false;
            //判断是否在软限位内
            foreach (var axis in channel.Axes)
            {
                if (axis is ILimit)
                {
                    ILimit limit = axis as ILimit;
                    // Axes whose limit check is off are ignored even if they are outside their
                    // limits.
                    if (!limit.IsCheckedLimit)
                        continue;
                    var pos = axis.Position;
                    // Both bounds are inclusive. With limits -100 and 100, a position of 100
                    // passes, while 100.5 blocks the command.
                    if (pos < limit.LowerLimit || pos > limit.UpperLimit)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            // Execute assumes CanExecute found a channel, because channel is not checked for null
            // here.
            channel.IsRefered = true;
        }
    }
}
