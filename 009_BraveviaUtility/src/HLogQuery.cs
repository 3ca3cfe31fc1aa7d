namespace Bravevia.Utility
{
    /// <summary>
    /// 日志类型枚举
    /// </summary>
    public enum LogCategory : byte
    {
        /// <summary>
        /// Numbering differs from LogSourceType, where Machine is 1 and Program 3, so converting
        /// between the two by number mixes up categories.
        /// </summary>
        System = 0,
        Program,
        Machine,
        Operation,
    }
    /// <summary>
    /// 日志详细类别枚举
    /// </summary>
    public enum LogLevel : byte
    {
        /// <summary>
        /// 正常提示
        /// </summary>
        Information = 0,

        /// <summary>
        /// 警告
        /// </summary>
        Warning,

        /// <summary>
        /// 错误
        /// </summary>
        Error
    }
    /// <summary>
    /// 状态变化记录
    /// </summary>
    public enum LogState : byte
    {
        /// <summary>
        /// 事件性记录
        /// </summary>
        Event = 0,

        /// <summary>
        /// 进入状态
        /// </summary>
        StatusIn,

        /// <summary>
        /// 退出状态
        /// </summary>
        StatusOut,
    }
}
