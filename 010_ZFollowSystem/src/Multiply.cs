/*
 * Multiplies two doubles, clamping to ±double.MaxValue, with the product's sign, when the
 * magnitude would exceed it.
 */
using System;

namespace ZFollowSystem
{
    /// <summary>
    /// 相乘避免←_←溢出
    /// </summary>
    public static class Multiply
    {
        public static double DoubleMultiply(double d1, double d2)
        {
            return (double.MaxValue / Math.Abs(d1)) < Math.Abs(d2) ? double.MaxValue * (Math.Sign(d1) * Math.Sign(d2)) : d1 * d2;
        }
         
         
    }
}
