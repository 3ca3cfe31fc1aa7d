using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道运动。
    /// </summary>
    public interface IMotion
    {
        /// <summary>
        /// 运动描述。
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 是否正在运动。
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// 是否已进入。
        /// </summary>
        bool IsEntered { get; }

        /// <summary>
        /// 是否正在退出。
        /// </summary>
        bool IsLeaving { get; }

        /// <summary>
        /// 进入运动。
        /// </summary>
        bool Enter();

        /// <summary>
        /// 退出运动。
        /// </summary>
        bool Leave(bool normal);

        /// <summary>
        /// 异步退出运动。
        /// </summary>
        void BeginLeave(bool normal, AsyncCallback callback, object state);

        /// <summary>
        /// 处理通道状态变化。
        /// </summary>
        void ProcessChannelStateChanged(object sender, ChannelStateChangeEventArgs e);

        /// <summary>
        /// 正在进入。
        /// </summary>
        event EventHandler<EventArgs> Entering;

        /// <summary>
        /// 已进入。
        /// </summary>
        event EventHandler<EventArgs> Entered;

        /// <summary>
        /// 正在退出。
        /// </summary>
        event EventHandler<MotionLeaveEventAgrs> Leaving;

        /// <summary>
        /// 已退出。
        /// </summary>
        event EventHandler<MotionLeaveEventAgrs> Left;

        /// <summary>
        /// 准备好下一段。
        /// </summary>
        event EventHandler<MotionNextReadyEventArgs> NextReady;
    }

    /// <summary>
    /// 点动运动。
    /// </summary>
    public interface IJogMotion : IMotion
    {
        /// <summary>
        /// 慢速点动速度。
        /// </summary>
        double Velocity { get; set; }

        /// <summary>
        /// 快速点动速度。
        /// </summary>
        double VelocityQuick { get; set; }

        /// <summary>
        /// 是否快速点动。
        /// </summary>
        bool IsTurboOn { get; set; }

        /// <summary>
        /// 按方向运动指定轴。
        /// </summary>
        void RunAxis(Direction direction, int index);
    }

    /// <summary>
    /// 步进运动。
    /// </summary>
    public interface IIncreaseMotion : IMotion
    {
        /// <summary>
        /// 步长。
        /// </summary>
        double Distance { get; set; }

        /// <summary>
        /// 步进速度。
        /// </summary>
        double Velocity { get; set; }

        /// <summary>
        /// 按方向运动指定轴。
        /// </summary>
        void RunAxis(Direction direction, int index);
    }

    /// <summary>
    /// 手轮运动。
    /// </summary>
    public interface IHandWheelMotion
    {
    }

    /// <summary>
    /// 手轮倍率引导。
    /// </summary>
    public interface IHandWheelGear
    {
        /// <summary>
        /// 是否已进入。
        /// </summary>
        bool IsEntered { get; }

        /// <summary>
        /// 进入。
        /// </summary>
        void Enter();

        /// <summary>
        /// 退出。
        /// </summary>
        void Leave();
    }

    /// <summary>
    /// 手动运动的单轴插补器。
    /// </summary>
    public interface IManualInterpolator
    {
        /// <summary>
        /// 是否正在插补。
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// 下一周期的位移。
        /// </summary>
        double Next();

        /// <summary>
        /// 复位。
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// 可自动解除限位的运动。
    /// </summary>
    public interface IAutoReleaseLimit
    {
        /// <summary>
        /// 当前能否解除限位。
        /// </summary>
        bool CanReleaseLimit();

        /// <summary>
        /// 指定轴按指定方向运动能否解除限位。
        /// </summary>
        bool CanReleaseLimit(Direction direction, int index);
    }
}
