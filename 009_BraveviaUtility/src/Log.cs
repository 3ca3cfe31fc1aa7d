/*
 * Static logging facade over one FileLog, which the type initializer opens at
 * LogSetting.FullLogFileName. Every public record method calls CreateItem synchronously and
 * chooses only the LogState (Event, StatusIn or StatusOut) and the LogAppearLevel. CreateItem has
 * the FileLog build the item, then raises AddNewLogEvent only for Show, Box and Always. Overloads
 * taking a LogSourceType first fold the type into a short prefixed source string, then call the
 * string overloads. Delete, Close, Abort and GetBuffer forward to the same FileLog instance, which
 * is never replaced.
 */
using System;
using System.Collections.Generic;

namespace Bravevia.Utility
{
    /// <summary>
    /// 系统日志记录类
    /// </summary>
    public static class Log
    {
        private delegate LogItem Callback(bool isWriteable, string source, LogLevel level,
                                  string text, LogState state, LogAppearLevel appear);
        private static Callback callback;

        private static FileLog internalLog;

        /// <summary>
        /// The explicit static constructor runs on first access to any Log member. If the FileLog
        /// constructor throws, the type initializer fails and every later Log call throws
        /// TypeInitializationException.
        /// </summary>
        static Log()
        {
            //初始化回调
            callback = CreateItem;
            // Local clock time taken when the type initializes, which is at the first touch of Log
            // and not at process start.
            LogStartTime = DateTime.Now;
            //初始化日志文件
            internalLog = new FileLog(LogSetting.FullLogFileName);
        }
        
        /// <summary>
        /// 获取日志缓冲区中的日志项
        /// </summary>
        public static IEnumerable<LogItem> GetBuffer()
        {
            // Pure pass-through; what the buffer holds and how long it lasts are decided by the
            // FileLog.
            return internalLog.GetBuffer();
        }

        /// <summary>
        /// 系统的启动时间，可以以此来计算系统的日志时间
        /// DateTime.Now - LogStartTime = (System)Time
        /// </summary>
        public static DateTime LogStartTime { get; private set; }


        /// <summary>
        /// 当日志被添加时
        /// </summary>
        public static event EventHandler<LogItemEventArgs> AddNewLogEvent;
        
        /// <summary>
        /// 删除日志文件
        /// 同时开启新的日志文件
        /// </summary>
        public static void Delete()
        {
            // internalLog keeps the same FileLog after deletion, so later logging calls still
            // reach it.
            internalLog.Delete();
        }
        
        /// <summary>
        /// 关闭日志文件,但是可以在下次进行打开(新建的Log)
        /// </summary>
        public static void Close()
        {
            // The internalLog reference is left unchanged, so logging calls made after Close still
            // go to this FileLog instance.
            internalLog.StopFileThread();
        }

        /// <summary>
        /// 立即停止并强制安全退出Log文件线程
        /// 一般情况下不需要强制终止线程
        /// </summary>
        public static void Abort()
        {
            // Forwards to the same FileLog; internalLog is not reset afterwards.
            internalLog.Abort();
        }

        /// <summary>
        /// Common path for every record method: the FileLog creates the item first, and the event
        /// is raised only afterwards. A subscriber therefore sees an item that has already been
        /// created, and the item is returned whether or not any event fired.
        /// </summary>
        private static LogItem CreateItem(bool isWriteable, string source, LogLevel level,
                                          string text, LogState state, LogAppearLevel appear)
        {
            //写日志
            LogItem logItem = internalLog.CreateItem(isWriteable, source, level, text, state, appear);
            //产生事件消息
            var e = new LogItemEventArgs(logItem);
            //获取事件句柄
            var handler = AddNewLogEvent;
            //只有设置显示时候才去发送事件
            if (appear == LogAppearLevel.Show
                || appear == LogAppearLevel.Box
                || appear == LogAppearLevel.Always)
            {
                // The handler was copied to a local before the null check, so an unsubscribe on
                // another thread between the check and the call cannot cause a
                // NullReferenceException. Subscribers run synchronously on the caller's thread
                // with the FileLog as sender. A slow or throwing handler delays the caller or
                // propagates its exception to the caller, after the item already exists.
                if (handler != null) handler(internalLog, e);
            }

            // The public wrappers discard this value; it is only reachable by code that calls
            // CreateItem directly.
            return logItem;
        }

        private static void BeginCreateItem(string source, LogLevel level,
                                            string text, LogState state, LogAppearLevel appear)
        {
            //采用异步回调方式调用CreateItem
            callback.BeginInvoke(true, source, level, text, state, appear, null, null);
        }

        private static void OnlyShowEvent(string source, LogLevel level, string text)
        {
            CreateItem(false, source, level, text, LogState.Event, LogAppearLevel.Show);
        }

        private static void OnlyShowStatus(string source, LogLevel level, bool isStatusIn, string text)
        {
            CreateItem(false, source, level, text, isStatusIn ? LogState.StatusIn : LogState.StatusOut,
                       LogAppearLevel.Show);
        }

        /// <summary>
        /// 记录一个日志事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void LogEvent(string source, LogLevel level, string text)
        {
            // Appear level None writes the item but never raises AddNewLogEvent, even when
            // handlers are registered.
            CreateItem(true, source, level, text, LogState.Event, LogAppearLevel.None);
        }

        /// <summary>
        /// 记录一个状态的发生或取消
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="isStatusIn">这个日志项是否是开始，true->状态发生 false->状态取消 </param>
        /// <param name="text">日志内容</param>
        public static void LogStatus(string source, LogLevel level, bool isStatusIn, string text)
        {
            // isStatusIn true maps to StatusIn and false to StatusOut; with level None there is
            // still no event.
            CreateItem(true, source, level, text, isStatusIn ? LogState.StatusIn : LogState.StatusOut,
                       LogAppearLevel.None);
        }

        /// <summary>
        /// 记录一个日志事件。如果有注册日志事件处理器，则会产生一个关于该日志的显示事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void ShowEvent(string source, LogLevel level, string text)
        {
            // Same record as LogEvent, but level Show makes CreateItem raise AddNewLogEvent when
            // at least one handler is attached.
            CreateItem(true, source, level, text, LogState.Event, LogAppearLevel.Show);
        }

        /// <summary>
        /// 记录一个日志事件。如果有注册日志事件处理器，则会产生一个关于该日志的显示事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void AlwaysShowEvent(string source, LogLevel level, string text)
        {
            // CreateItem treats Always exactly like Show and Box: the event is raised if anyone is
            // subscribed, with no other difference in this class.
            CreateItem(true, source, level, text, LogState.Event, LogAppearLevel.Always);
        }

        /// <summary>
        /// 记录一个状态的发生或取消
        /// 如果有注册日志事件处理器，则会产生一个关于该日志的显示事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void ShowStatus(string source, LogLevel level, bool isStatusIn, string text)
        {
            CreateItem(true, source, level, text, isStatusIn ? LogState.StatusIn : LogState.StatusOut,
                       LogAppearLevel.Show);
        }

        /// <summary>
        /// 展示日志
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="text"></param>
        public static void BoxEvent(string source, LogLevel level, string text)
        {
            // Level Box also raises the event; only the LogAppearLevel value differs from
            // ShowEvent.
            CreateItem(true, source, level, text, LogState.Event, LogAppearLevel.Box);
        }

        /// <summary>
        /// 展示日志
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="text"></param>
        public static void BoxStatus(string source, LogLevel level, bool isStatusIn, string text)
        {
            // Status counterpart of BoxEvent, mapping isStatusIn to StatusIn or StatusOut.
            CreateItem(true, source, level, text, isStatusIn ? LogState.StatusIn : LogState.StatusOut,
                       LogAppearLevel.Box);
        }

        /// <summary>
        /// Builds a compact source string from the type and source. Machine, Operate, Program and
        /// System become "m", "o", "p" and "s", and the source is appended after a dot. For
        /// example, (Machine, "axis") gives "m.axis" and (System, null) gives "s".
        /// </summary>
        private static string GetLogSourceTypeString(LogSourceType type, string source)
        {
            // Fallback for values outside the switch: the enum name, or its number for an
            // undefined value. For example, an unlisted value with source "x" gives "<name>.x".
            string typeResult = type.ToString();
            switch (type)
            {
                case LogSourceType.Machine:
                    typeResult = "m";
                    break;
                case LogSourceType.Operate:
                    typeResult = "o";
                    break;
                case LogSourceType.Program:
                    typeResult = "p";
                    break;
                case LogSourceType.System:
                    typeResult = "s";
                    break;
            }

            // Null and empty source are treated alike, so no trailing dot is produced.
            return string.IsNullOrEmpty(source) ? typeResult : typeResult + "." + source;
        }

        /// <summary>
        /// 记录一个日志事件。
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void LogEvent(LogSourceType type, string source, LogLevel level, string text)
        {
            // Only the source string changes; state and appear level come from the string overload
            // LogEvent.
            LogEvent(GetLogSourceTypeString(type, source), level, text);
        }

        /// <summary>
        /// 记录一个状态的发生或取消
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="isStatusIn">这个日志项是否是开始，true->状态发生 false->状态取消 </param>
        /// <param name="text">日志内容</param>
        public static void LogStatus(LogSourceType type, string source, LogLevel level, bool isStatusIn, string text)
        {
            // Delegates to the string LogStatus after prefixing the source.
            LogStatus(GetLogSourceTypeString(type, source), level, isStatusIn, text);
        }

        /// <summary>
        /// 记录一个日志事件。如果有注册日志事件处理器，则会产生一个关于该日志的显示事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void ShowEvent(LogSourceType type, string source, LogLevel level, string text)
        {
            // Prefixes the source, then behaves as the string ShowEvent and raises the event if
            // subscribed.
            ShowEvent(GetLogSourceTypeString(type, source), level, text);
        }

        /// <summary>
        /// 记录一个状态的发生或取消
        /// 如果有注册日志事件处理器，则会产生一个关于该日志的显示事件
        /// </summary>
        /// <param name="source">日志来源</param>
        /// <param name="level">日志级别</param>
        /// <param name="text">日志内容</param>
        public static void ShowStatus(LogSourceType type, string source, LogLevel level, bool isStatusIn, string text)
        {
            // Prefixes the source, then follows the string ShowStatus path with level Show.
            ShowStatus(GetLogSourceTypeString(type, source), level, isStatusIn, text);
        }

        /// <summary>
        /// 展示日志
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="text"></param>
        public static void BoxEvent(LogSourceType type, string source, LogLevel level, string text)
        {
            // Prefixes the source, then follows the string BoxEvent path with level Box.
            BoxEvent(GetLogSourceTypeString(type, source), level, text);
        }

        /// <summary>
        /// 展示日志
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <param name="text"></param>
        public static void BoxStatus(LogSourceType type, string source, LogLevel level, bool isStatusIn, string text)
        {
            // Prefixes the source, then follows the string BoxStatus path.
            BoxStatus(GetLogSourceTypeString(type, source), level, isStatusIn, text);
        }

    }
    
    
    /// <summary>
    /// 附加的一个公共属性枚举
    /// </summary>
    public enum LogAppearLevel : byte
    {
        /// <summary>
        /// 0-不显示(无需进行显示的日志)
        /// </summary>
         None = 0,
        /// <summary>
        /// 1-在界面上显示的日志
        /// </summary>
         Show = 1,
        /// <summary>
        /// 2-显示在对话框上的日志
        /// </summary>
         Box =  2,
        /// <summary>
        /// 3-必定显示的日志
        /// </summary>
         Always =  3,
    }


}
