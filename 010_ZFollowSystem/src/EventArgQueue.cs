/*
 * Event argument types. OneEventArgs carries one public, writable value, which lets handlers pass
 * a result back to the raiser, as the channel 1 busy query does. StatusEventArgs carries eight
 * status flags, all set by its constructor.
 */
using System;

namespace ZFollowSystem
{
    // 这不泛型不是正统的，比较简单，主要用于泛型把类型隔绝了
    public class OneEventArgs<T> : EventArgs
    {
        public T FirstArg;
        public OneEventArgs(T e)
        {
            FirstArg = e;
        }
    }

    public class StatusEventArgs : EventArgs
    {
        /// <summary>
        /// The fields are public and writable, so handlers can change them after construction.
        /// </summary>
        public bool IsInitialized;
        public bool IsStarted;
        public bool IsReady;
        public bool IsCollided;
        public bool IsCpctValueSmall;
        public bool IsJump;
        public bool IsDynErrorBig;
        public bool IsSpeedBig;

        public StatusEventArgs(bool isInitialized,
            bool isStarted,
            bool isReady,
            bool isCollided,
            bool isCpctValueSmall,
            bool isJump,
            bool isDynErrorBig,
            bool isSpeedBig)
        {
            IsInitialized = isInitialized;
            IsStarted = isStarted;
            IsReady = isReady;
            IsCollided = isCollided;
            IsCpctValueSmall = isCpctValueSmall;
            IsJump = isJump;
            IsDynErrorBig = isDynErrorBig;
            IsSpeedBig = isSpeedBig;
        }
    }
}
