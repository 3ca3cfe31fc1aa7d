using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 没有找到指定索引的引用数据异常
    /// </summary>
    [Serializable]
    public class NotFindRefDataException : ApplicationException
    {
        /// <summary>
        /// 初始化 <see cref="NotFindRefDataException"/> 对象    
        /// </summary>
        public NotFindRefDataException() : base() { }

        /// <summary>
        /// 初始化 <see cref="NotFindRefDataException"/> 对象   
        /// </summary>
        /// <param name="message">异常的消息内容。</param>
        public NotFindRefDataException(string message) : base(message) { }
    }
}
