using System.Windows;
using Bravevia.Utility;


namespace ZFollowSystem.Extend
{
    /// <summary>
    /// These values start at 100, presumably to stay clear of the base ParameterUnit values, since
    /// the two sets share one byte range.
    /// </summary>
    public enum ExtendParameterUnit : byte
    {
        /// <summary>
        /// 脉冲数
        /// </summary>
        Pf = 100,
        /// <summary>
        /// 频率
        /// </summary>
        Hz = 101
    }
}
