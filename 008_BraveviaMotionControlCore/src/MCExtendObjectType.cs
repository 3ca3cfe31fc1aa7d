namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 扩展属性所在的数据类别。
    /// </summary>
    internal enum MCExtendObjectType
    {
        /// <summary>
        /// 参数（ExtendProperties/Property）
        /// </summary>
        Property = 0,
        /// <summary>
        /// 动态数据（ExtendProperties/Dynamic）
        /// </summary>
        Dynamic = 1,
        /// <summary>
        /// 状态数据（ExtendProperties/State）
        /// </summary>
        State = 2,
    }
}
