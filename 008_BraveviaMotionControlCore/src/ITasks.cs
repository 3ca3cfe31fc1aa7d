using System.Collections.Specialized;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 加工任务运动。
    /// </summary>
    public interface ITaskMotion : IMotion
    {
    }

    /// <summary>
    /// 可选择行段的任务运动。
    /// </summary>
    public interface ISelectionTaskMotion
    {
        /// <summary>
        /// 起始行。
        /// </summary>
        long LineNoFrom { get; }

        /// <summary>
        /// 结束行。
        /// </summary>
        long LineNoTo { get; }
    }

    /// <summary>
    /// 加工任务。
    /// </summary>
    public interface ITask
    {
    }

    /// <summary>
    /// 实际加工任务运动。
    /// </summary>
    public interface ITaskReal
    {
        /// <summary>
        /// 断点继续。
        /// </summary>
        bool Resume();
    }

    /// <summary>
    /// 任务的解释器操作。
    /// </summary>
    public interface ITaskOperational
    {
    }

    /// <summary>
    /// 任务加工文件。
    /// </summary>
    public interface ITaskFile
    {
        /// <summary>
        /// 文件名。
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// 是否已加载。
        /// </summary>
        bool IsLoad { get; }

        /// <summary>
        /// 任务起始位置。
        /// </summary>
        long TaskStartPostion { get; }

        /// <summary>
        /// 任务结束位置。
        /// </summary>
        long TaskEndPostion { get; }

        /// <summary>
        /// 界面结束位置（行数）。
        /// </summary>
        long UiEndPostion { get; }

        /// <summary>
        /// 读取指定行开始的若干行。
        /// </summary>
        StringCollection GetLines(long startLineNo, int count);

        /// <summary>
        /// 界面行段转换为任务位置段。
        /// </summary>
        void SectionMotionUiToTask(long uiFrom, long uiTo, out long taskFrom, out long taskTo);
    }

    /// <summary>
    /// 执行多段存储代码的任务运动。
    /// </summary>
    public interface ITaskMultipleMemoryCode
    {
        /// <summary>
        /// 当前代码名。
        /// </summary>
        string CurrentCode { get; }

        /// <summary>
        /// 运行指定名称的代码。
        /// </summary>
        void Run(string name);
    }

    /// <summary>
    /// 执行存储代码的任务运动。
    /// </summary>
    public interface ITaskMemoryCode
    {
        /// <summary>
        /// 存储的代码。
        /// </summary>
        string MemoryCode { get; set; }
    }
}
