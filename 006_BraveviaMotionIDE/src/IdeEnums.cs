namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 日志列表的显示级别
    /// </summary>
    public enum DisplayLevel
    {
        /// <summary>
        /// 信息
        /// </summary>
        Information,
        /// <summary>
        /// 警告
        /// </summary>
        Warning,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 只显示系统日志（来源以 s 开头）
        /// </summary>
        System,
        /// <summary>
        /// 显示本次启动之前的日志
        /// </summary>
        OutDated,
    }

    /// <summary>
    /// 文件列表中条目的类型
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// 文件
        /// </summary>
        File,
        /// <summary>
        /// 文件夹
        /// </summary>
        Folder,
        /// <summary>
        /// 上一级目录
        /// </summary>
        Root,
    }

    /// <summary>
    /// 二元运算的运算符
    /// </summary>
    public enum IdeOperaterWay
    {
        /// <summary>
        /// 无运算，取第一个操作数
        /// </summary>
        none,
        /// <summary>
        /// 加
        /// </summary>
        Add,
        /// <summary>
        /// 减
        /// </summary>
        Sub,
        /// <summary>
        /// 乘
        /// </summary>
        Multi,
        /// <summary>
        /// 除
        /// </summary>
        Div,
    }
}
