using System;

namespace Bravevia.Utility
{
    /// <summary>
    /// 日志项
    /// </summary>
    public class LogItem
    {
        /// <summary>
        /// 日志时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 日志来源，如 "s.kernel"
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 日志级别
        /// </summary>
        public LogLevel Level { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 状态变化记录
        /// </summary>
        public LogState State { get; set; }

        /// <summary>
        /// 显示方式
        /// </summary>
        public LogAppearLevel Appear { get; set; }

        /// <summary>
        /// 日志文件中的一行
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}", Time, Level, State, Source, Text);
        }
    }

    /// <summary>
    /// 日志事件参数
    /// </summary>
    public class LogItemEventArgs : EventArgs
    {
        public LogItemEventArgs(LogItem logItem)
        {
            this.LogItem = logItem;
        }

        public LogItem LogItem { get; private set; }
    }
}
