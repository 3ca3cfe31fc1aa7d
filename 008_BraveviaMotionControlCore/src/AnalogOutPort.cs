namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 模拟量输出端口（主轴转速输出）
    /// </summary>
    public class AnalogOutPort : AnalogPort
    {
        /// <summary>
        /// 构造一个新的<see cref="AnalogOutPort"/>
        /// </summary>
        /// <param name="name">端口名称，设备按此名称配置端口</param>
        public AnalogOutPort(string name)
            : base(name)
        {
        }
    }
}
