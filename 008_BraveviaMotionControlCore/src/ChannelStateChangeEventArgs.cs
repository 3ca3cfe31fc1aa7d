using System;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道状态改变事件参数
    /// </summary>
    public class ChannelStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// 获取改变之前的系统状态。
        /// </summary>
        public ChannelState OldState { get; private set; }
        /// <summary>
        /// 获取改变之后的系统状态
        /// </summary>
        public ChannelState NewState { get; private set; }
        /// <summary>
        /// 改变之前的系统提示状态
        /// </summary>
        public PromptType OldPrompt { get; private set; }
        /// <summary>
        /// 改变之后的系统提示状态
        /// </summary>
        public PromptType NewPrompt { get; private set; }

        /// <summary>
        /// 改变之前的附加数据
        /// </summary>
        public int OldExtinfo { get; private set; }

        /// <summary>
        /// 改变之后的附加数据
        /// </summary>
        public int NewExtinfo { get; private set; }

        /// <summary>
        /// 初始化状态改变参数
        /// </summary>
        /// <param name="oldState">改变之前的状态</param>
        /// <param name="newState">改变之后的状态</param>
        /// <param name="oldPompt">改变之前的提示状态</param>
        /// <param name="newPompt">改变之后的提示状态</param>
        /// <param name="oldExt">改变之前的附加数据</param>
        /// <param name="newExt">改变之后的附加数据</param>
        public ChannelStateChangeEventArgs(ChannelState oldState, ChannelState newState,PromptType oldPompt, PromptType newPompt,int oldExt,int newExt)
        {
            // The old and new values are kept together so handlers can compare state, prompt and
            // extra data.
            OldState = oldState;
            NewState = newState;
            OldPrompt = oldPompt;
            NewPrompt = newPompt;
            OldExtinfo = oldExt;
            NewExtinfo = newExt;
        }
    }
}
