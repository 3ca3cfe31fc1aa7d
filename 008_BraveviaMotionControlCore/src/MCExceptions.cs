using System;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 组件尚未配置（Configure）就被使用的异常
    /// </summary>
    [Serializable]
    public class ComponentNotConfiguredException : ApplicationException
    {
        /// <summary>
        /// 初始化 <see cref="ComponentNotConfiguredException"/> 对象
        /// </summary>
        /// <param name="message">异常的消息内容，说明是哪个组件。</param>
        public ComponentNotConfiguredException(string message) : base(message) { }
    }

    /// <summary>
    /// 组件配置（Configure）失败的异常
    /// </summary>
    [Serializable]
    public class ComponentConfigureFalieException : ApplicationException
    {
        /// <summary>
        /// 初始化 <see cref="ComponentConfigureFalieException"/> 对象
        /// </summary>
        /// <param name="message">异常的消息内容，说明是哪个组件。</param>
        public ComponentConfigureFalieException(string message) : base(message) { }
    }

    /// <summary>
    /// 位置超出轴的软限位的异常
    /// </summary>
    [Serializable]
    public class LimitException : ApplicationException
    {
        /// <summary>
        /// 初始化 <see cref="LimitException"/> 对象
        /// </summary>
        public LimitException() : base(Resources.PromptType_LockOutOfLimit) { }
    }

    /// <summary>
    /// 伪旋转轴的每脉冲距离超出范围的异常。派生自 <see cref="ArgumentOutOfRangeException"/>，
    /// 设定直径时据此改报直径的异常。
    /// </summary>
    [Serializable]
    public class RotaryAxisUintChangedHelperException : ArgumentOutOfRangeException
    {
        /// <summary>
        /// 初始化 <see cref="RotaryAxisUintChangedHelperException"/> 对象
        /// </summary>
        /// <param name="message">异常的消息内容。</param>
        public RotaryAxisUintChangedHelperException(string message) : base(null, message) { }

        /// <summary>
        /// 初始化 <see cref="RotaryAxisUintChangedHelperException"/> 对象。距离值按直径换算成
        /// 角度写入消息，与参数显示的单位（度/脉冲）一致。
        /// </summary>
        /// <param name="value">设定的每脉冲距离。</param>
        /// <param name="min">允许的最小距离。</param>
        /// <param name="max">允许的最大距离。</param>
        /// <param name="diameter">旋转轴直径。</param>
        public RotaryAxisUintChangedHelperException(double value, double min, double max, double diameter)
            : base(null, string.Format(Resources.Exception_ParameterRangeError,
                ArcToAngle(value, diameter), ArcToAngle(min, diameter), ArcToAngle(max, diameter)))
        {
        }

        private static double ArcToAngle(double arc, double diameter)
        {
            return arc * 360 / (Math.PI * diameter);
        }
    }
}
