/*
 * Caches the latest state-change arguments of the owner's two channels and the description of the
 * non-channel motion, so other code can read the last known state. Each field stays null until its
 * first change.
 */
using System;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Actions.InitializeAction
{
    public class TaskInfomation : SubComponent
    {
        public string CurMotion1Description;
        public ChannelStateChangeEventArgs Channel0ChangeArgs;
        public ChannelStateChangeEventArgs Channel1ChangeArgs;

        public event Action<String> NonChannelMotionChanged;
        public void OnNonChannelMotionChanged(String des)
        {
            // Stores the description before raising the event, so handlers already see the new
            // value.
            CurMotion1Description = des;  //没有重新创建轨迹时，motion中描述不变；在这样处理
            if (NonChannelMotionChanged != null)
            {
                NonChannelMotionChanged(des);
            }
        }

        public override void Configure()
        {
            Owner.Channel0.StateChanged += (o, e) =>
            {
                Channel0ChangeArgs = e;
            };
            Owner.Channel1.StateChanged += (o, e) =>
            {
                Channel1ChangeArgs = e;
            };
            // After Configure, this handler stores the same description again on each raise.
            NonChannelMotionChanged += (des) =>
            {
                CurMotion1Description = des;  //没有重新创建轨迹时，motion中描述不变；在这样处理
            };
            base.Configure();
        }
    }
}
