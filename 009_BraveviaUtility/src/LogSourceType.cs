namespace Bravevia.Utility
{
    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogSourceType
    {
        /// <summary>
        /// 系统
        /// </summary>
        System = 0,
        /// <summary>
        /// 机械
        /// </summary>
        Machine = 1,
        /// <summary>
        /// 操作
        /// </summary>
        Operate = 2,
        /// <summary>
        /// 系统程序
        /// </summary>
        Program = 3,
    }
}
