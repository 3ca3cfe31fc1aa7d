/*
 * Generic event arguments carrying one value of type T, fixed by the constructor because the
 * setter is private.
 */
using System;

namespace Bravevia.Utility
{
    /// <summary>
    /// 事件参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventAgrs<T> : EventArgs
    {
        private T v;
        public T Value
        {
            get { return v; }
            private set { v = value; }
        }
        public EventAgrs(T value)
        {
            this.Value = value;
        }
    }
}
