namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 手摇倍率。
    /// </summary>
    public class HandWheelGear : AbstractHandWheelGear
    {
        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.HandWheelGear"/> 对象。
        /// </summary>
        public HandWheelGear() : base(string.Empty) { }
    }
}
