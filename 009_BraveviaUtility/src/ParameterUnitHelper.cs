/*
 * Extension methods on ParameterUnit: one rescales a velocity between per-second and per-minute,
 * the other returns the unit's display symbol. GetDescription checks the built-in units first. For
 * any unit it does not know, it falls back to a single replaceable delegate held in a static
 * field, and it throws when no delegate is set.
 */
using System;

using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 包含所有参数单位的帮助类
    /// </summary>
    public static class ParameterUnitHelper
    {
        /// <summary>
        /// 扩展描述系统。
        /// 如果此值不为空，在其它单位都不匹配时调用此值。
        /// </summary>
        private static Func<ParameterUnit, string> extend;

        /// <summary>
        /// 参数单位改变。主要用于 mm/s  mm/min之间等物理单位进行变换。
        /// parameterUnit == ParameterUnit.VelocityMinute
        /// targetUnit==ParameterUnit.VelocitySecond
        /// </summary>
        /// <param name="parameterUnit"></param>
        /// <param name="value"></param>
        /// <param name="targetUnit"></param>
        /// <returns></returns>
        public static Object ChangeUint(this ParameterUnit parameterUnit, Object value, ParameterUnit targetUnit)
        {
            // Only boxed doubles are converted; an int, float or decimal value comes back
            // unchanged even for a velocity pair.
            if (!(value is double))
                return value;
            else 
            {
                // Per-second to per-minute multiplies by 60, so 2.5 mm/s becomes 150 mm/min; the
                // reverse branch divides, so 150 mm/min becomes 2.5 mm/s.
                if (parameterUnit == ParameterUnit.VelocitySecond && targetUnit == ParameterUnit.VelocityMinute)
                {
                    double perSecond = (double)Convert.ChangeType(value, typeof(double));
                    // The result is converted back to the input's runtime type, which is double
                    // here, so the caller again gets a boxed double.
                    return Convert.ChangeType(perSecond * 60, value.GetType());
                }
                else if (parameterUnit == ParameterUnit.VelocityMinute && targetUnit == ParameterUnit.VelocitySecond)
                {
                    double perMinute = (double)Convert.ChangeType(value, typeof(double));
                    return Convert.ChangeType(perMinute / 60, value.GetType());
                }
            }
            // Any other pair, including the same unit on both sides, returns the input object
            // itself.
            return value;
        }

        /// <summary>
        /// 返回所有枚举描述字符串。
        /// </summary>
        /// <param name="parameterUnit"></param>
        /// <returns></returns>
        public static String GetDescription(this ParameterUnit parameterUnit)
        {
            // Units with no symbol, namely None, BitPort and the NotUsed entries, return an empty
            // string rather than falling through to the extension or the exception.
            if (parameterUnit == ParameterUnit.None)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.Rpm)
                return "Rpm";
            else if (parameterUnit == ParameterUnit.BitPort)
                return "";
            else if (parameterUnit == ParameterUnit.Length)
                return "mm";
            else if (parameterUnit == ParameterUnit.VelocitySecond)
                return "mm/s";
            else if (parameterUnit == ParameterUnit.VelocityMinute)
                return "mm/min";
            else if (parameterUnit == ParameterUnit.Accelerator)
                return "mm/s^2";
            else if (parameterUnit == ParameterUnit.AccAccelerator)
                return "mm/s^3";
            else if (parameterUnit == ParameterUnit.Degree)
                return "deg";
            else if (parameterUnit == ParameterUnit.AcceleratorDegree)
                return "deg/s^2";
            else if (parameterUnit == ParameterUnit.Time)
                return "s";
            else if (parameterUnit == ParameterUnit.Millisecond)
                return "ms";
            else if (parameterUnit == ParameterUnit.Percent)
                return "%";
            else if (parameterUnit == ParameterUnit.DegreePerPulse)
                return "deg/p";
            else if (parameterUnit == ParameterUnit.LengthPerPulse)
                return "mm/p";
            else if (parameterUnit == ParameterUnit.NotUsed1)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.NotUsed2)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.NotUsed3)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.NotUsed4)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.NotUsed5)
                return String.Empty;
            else if (parameterUnit == ParameterUnit.Freq)
                return "Hz";
            else if (parameterUnit == ParameterUnit.Micrometer)
                return "um";
            else if (parameterUnit == ParameterUnit.Radian)
                return "rad";
            else if (parameterUnit == ParameterUnit.RadianPerSecond)
                return "rad/s";
            else if (parameterUnit == ParameterUnit.ArcSecond)
                return "arcsec";
            else if(GetExtendDescription != null)
                return GetExtendDescription(parameterUnit);
            else
                throw new ArgumentException("unitType");
        }


        /// <summary>
        /// 扩展 GetDescription 方法。
        /// </summary>
        public static Func<ParameterUnit, string> GetExtendDescription
        {
            get
            {
                return extend;
            }
            // The extension is a single slot: assigning replaces any earlier delegate, and null
            // removes it, after which unknown units make GetDescription throw. It is consulted
            // only after every built-in unit has been checked, so it cannot change their symbols.
            set
            {
                extend = value;
            }
        }


    }
}
