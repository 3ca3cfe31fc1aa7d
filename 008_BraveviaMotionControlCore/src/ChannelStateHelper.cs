/*
 * Extension methods that sort a ChannelState into overlapping groups (running, paused, locked,
 * stoppable) and give its resource description. The groups are not exclusive: Pausing is running,
 * paused and stoppable at once, and Estop is estop, locked and stoppable.
 */
using System;
using Bravevia.MotionControl.Core.Properties;


namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道状态静态暴露类
    /// </summary>
    public static class ChannelStateHelper
    {
        /// <summary>
        /// 测试该状态是否是急停状态
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool IsEstop(this ChannelState state)
        {
            return state == ChannelState.Estop;
        }
        /// <summary>
        /// 测试该状态是否是运行状态
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool IsRunning(this ChannelState state)
        {
            // Six states count as running, Pausing included, so a paused channel makes both
            // IsRunning and IsPause true; Idle, Lock, Estop and Invalid are not running.
            return state == ChannelState.Rising || state == ChannelState.Braking || state == ChannelState.Cranking ||
                state == ChannelState.Falling || state == ChannelState.Running || state == ChannelState.Pausing;
        }
        /// <summary>
        /// 测试该状态是否是空闲状态
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool IsIdle(this ChannelState state)
        {
            return state == ChannelState.Idle;
        }
        /// <summary>
        /// 测试该状态是否是暂停状态
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool IsPause(this ChannelState state)
        {
            return state == ChannelState.Pausing;
        }
        /// <summary>
        /// 测试该状态是否是锁住状态
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool IsLock(this ChannelState state)
        {
            // Both Estop and Lock count as locked, so IsLock is true whenever IsEstop is.
            return state == ChannelState.Estop || state == ChannelState.Lock;
        }
        /// <summary>
        /// 测试该状态是否可以停止
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static bool CanStop(this ChannelState state)
        {
            // True for Estop, Lock, Pausing and Idle; Rising, Braking, Cranking, Falling, Running
            // and Invalid return false.
            return state == ChannelState.Estop || state == ChannelState.Lock || state == ChannelState.Pausing || state == ChannelState.Idle;
        }

        /// <summary>
        /// 相关状态的描述
        /// </summary>
        /// <param name="state">系统状态</param>
        /// <returns></returns>
        public static string GetDescription(this ChannelState state)
        {
            // Every named state, Invalid included, has a resource text; any other numeric value
            // throws ArgumentException whose message shows the value in hexadecimal, e.g. 255 of
            // an int-backed enum appears as 000000FF.
            switch (state)
            {
                case ChannelState.Invalid: return Resources.ChannelState_Invalid;
                case ChannelState.Idle: return Resources.ChannelState_Idle;
                case ChannelState.Pausing: return Resources.ChannelState_Pausing;
                case ChannelState.Lock: return Resources.ChannelState_Lock;
                case ChannelState.Estop: return Resources.ChannelState_Estop;
                case ChannelState.Braking: return Resources.ChannelState_Braking;
                case ChannelState.Cranking: return Resources.ChannelState_Cranking;
                case ChannelState.Running: return Resources.ChannelState_Running;
                case ChannelState.Rising: return Resources.ChannelState_Rising;
                case ChannelState.Falling: return Resources.ChannelState_Falling;
                default: throw new ArgumentException(string.Format(Resources.Exception_UnknownState, state.ToString("X")));
            }
        }
    }
}
