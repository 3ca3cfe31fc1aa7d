using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 具有名称的控制器组件。
    /// </summary>
    public interface IMCName
    {
        /// <summary>
        /// 组件名称。
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// 可配置的组件。
    /// </summary>
    public interface IMCConfigure
    {
    }

    /// <summary>
    /// 可初始化的组件。
    /// </summary>
    public interface IMCInitialize
    {
    }

    /// <summary>
    /// 可反初始化的组件。
    /// </summary>
    public interface IMCUnInitialize
    {
    }

    /// <summary>
    /// 可周期刷新的对象。
    /// </summary>
    public interface IMCUpdate
    {
    }

    /// <summary>
    /// 包含子组件的组件。
    /// </summary>
    public interface IMCContainer
    {
        /// <summary>
        /// 子组件。
        /// </summary>
        IMCName[] Components { get; }
    }

    /// <summary>
    /// 处理上行指令的组件。
    /// </summary>
    public interface IMCReadInstruction
    {
        /// <summary>
        /// 处理一条上行指令，返回 false 表示处理失败。
        /// </summary>
        /// <param name="commandPtr">指令头指针</param>
        bool Process(IntPtr commandPtr);
    }

    /// <summary>
    /// 内核扩展组件。
    /// </summary>
    public interface IMCComponent
    {
    }

    /// <summary>
    /// 控制器命令。
    /// </summary>
    public interface IMCCommand
    {
        /// <summary>
        /// 命令名称。
        /// </summary>
        string CommandName { get; }

        /// <summary>
        /// 能否执行。
        /// </summary>
        bool CanExecute(object parameter);

        /// <summary>
        /// 执行。
        /// </summary>
        void Execute(object parameter);
    }

    /// <summary>
    /// 可绑定位端口的命令。
    /// </summary>
    public interface IMCBitPortBindCommand
    {
        /// <summary>
        /// 绑定的位端口。
        /// </summary>
        IMCBitPort BitPort { get; set; }
    }

    /// <summary>
    /// 宿主应用程序，负责在界面线程上调用委托。
    /// </summary>
    public interface IMCApplication
    {
        /// <summary>
        /// 运行应用程序。
        /// </summary>
        void Run();

        /// <summary>
        /// 应用程序加载完成。
        /// </summary>
        event EventHandler<EventArgs> Loaded;

        /// <summary>
        /// 同步调用委托。
        /// </summary>
        object Call(Delegate method, params object[] arguments);

        /// <summary>
        /// 异步调用委托。
        /// </summary>
        void BeginCall(Delegate method, params object[] arguments);
    }
}
