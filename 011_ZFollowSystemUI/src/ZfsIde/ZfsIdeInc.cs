/*
 * Extends IdeInc so its busy check also considers the channel that owns the manual-motion
 * component. ManualMotion is looked up in MCRuntime on each access, while its owning channel is
 * cached on first use.
 */
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.ZfsIde
{
    public class ZfsIdeInc : IdeInc
    {

        internal AbstractManualMotion ManualMotion
        {
            get { return MCRuntime.Instance.GetComponent<AbstractManualMotion>(ManualMotionPath); }
        }

        private Channel _curChannel = null;
        private Channel CurChannel
        {
            get
            {
                if (_curChannel == null)
                {
                    // The owner is cached once and never refreshed.
                    _curChannel = ManualMotion.Owner;
                }
                return _curChannel;
            }
        }

        protected override bool IsBusy
        {
            get
            {
                bool bIsZFBusy = false; //防止与ZF有轴冲突
                // The flag holds whether the channel is idle: for Channel1 it comes from
                // ZFollowComponent, otherwise from the channel's state.
                if (CurChannel == ZfsComponents.ZFollowComponent.Channel1)
                {
                    //手动运动的通道为通道1,判断Z浮是否忙
                    bIsZFBusy = ZfsComponents.ZFollowComponent.IsChannel1Idle;
                }
                else
                {
                    bIsZFBusy = CurChannel.ChannelState == ChannelState.Idle;
                }

                // A channel that is not idle reports busy at once; only an idle channel defers to
                // the base check.
                if (!bIsZFBusy)
                {
                    return true;
                }

                return base.IsBusy; //返回通用判断
            }
        }
    }
}
