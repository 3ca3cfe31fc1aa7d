using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 轴数据队列。
    /// </summary>
    public interface IAxisFifo
    {
    }

    /// <summary>
    /// 轴的限位端口。
    /// </summary>
    public interface IAxisPort
    {
        /// <summary>
        /// 正限位端口。
        /// </summary>
        IInBitPort PositiveLimit { get; }

        /// <summary>
        /// 负限位端口。
        /// </summary>
        IInBitPort NegativeLimit { get; }
    }

    /// <summary>
    /// 轴的软限位。
    /// </summary>
    public interface ILimit
    {
        /// <summary>
        /// 是否检查软限位。
        /// </summary>
        bool IsCheckedLimit { get; }

        /// <summary>
        /// 软限位下限。
        /// </summary>
        double LowerLimit { get; }

        /// <summary>
        /// 软限位上限。
        /// </summary>
        double UpperLimit { get; }
    }

    /// <summary>
    /// 轴的运动学参数。
    /// </summary>
    public interface IKinetic
    {
        /// <summary>
        /// 起跳速度。
        /// </summary>
        double StartupVelocity { get; }

        /// <summary>
        /// 最大速度。
        /// </summary>
        double MaxVelocity { get; }

        /// <summary>
        /// 最大加速度。
        /// </summary>
        double MaxAcceleration { get; }

        /// <summary>
        /// 最大加加速度。
        /// </summary>
        double MaxAccAcc { get; }
    }

    /// <summary>
    /// 轴的参考点。
    /// </summary>
    public interface IReferencePoint
    {
        /// <summary>
        /// 是否已回参考点。
        /// </summary>
        bool IsRefered { get; set; }

        /// <summary>
        /// 参考点位置。
        /// </summary>
        double ReferencePoint { get; }

        /// <summary>
        /// 参考点变化。
        /// </summary>
        event EventHandler<ReferencePointChangedEventAgrs> ReferencePointChanged;
    }

    /// <summary>
    /// 旋转轴。
    /// </summary>
    public interface IRotary
    {
        /// <summary>
        /// 直径。
        /// </summary>
        double Diameter { get; }

        /// <summary>
        /// 角度换算为弧长。
        /// </summary>
        double AngleToArc(double angle);
    }

    /// <summary>
    /// 轴的反馈位置。
    /// </summary>
    public interface IAxisFeedbackPosition
    {
    }
}
