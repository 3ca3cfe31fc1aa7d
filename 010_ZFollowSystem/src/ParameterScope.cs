/*
 * Validation helpers for parameter setters. Each check either returns true or throws, never
 * returning false, so callers' "if (!...) return" branches do not run on failure. Range checks
 * convert the value and bounds to double and treat both bounds as inclusive. A failed conversion
 * shows a modal message box before throwing. Overloads taking strings fetch the bounds from
 * MCRuntime's DataManager by parameter name, then delegate to a value-based check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Windows;

namespace ZFollowSystem
{
    public static class ParameterScope
    {
        /// <summary>
        /// 检查参数范围
        /// </summary>
        /// <typeparam name="T">可转换为double的数值类型</typeparam>
        /// <param name="value">需要检查的值</param>
        /// <param name="minValue">下范围</param>
        /// <param name="maxValue">上范围</param>
        /// <param name="prmtName">参数名</param>
        public static bool CheckScope<T>(T value, T minValue, T maxValue, string prmtName = "") where T : struct
        {
            double dValue = 0;
            double dMin = 0;
            double dMax = 0;
            try
            {
                dValue = Convert.ToDouble(value);
                dMin = Convert.ToDouble(minValue);
                dMax = Convert.ToDouble(maxValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw new ParameterRangeOutOfArgumentException(dValue, dMin, dMax);
            }

            // Bounds are inclusive: with min 0.05 and max 655, 655 passes while 700 throws with
            // (700, 0.05, 655). If min exceeds max, every value throws.
            if (dValue < dMin || dValue > dMax)
                throw new ParameterRangeOutOfArgumentException(dValue, dMin, dMax);
            return true;
        }

        public static bool CheckNotEqual<T>(T value, List<T> errorValues,string prmtName = "")
        {
            // IndexOf uses default equality, so only an exact match of a forbidden value is
            // rejected. The exception reports that matched value as both bounds.
            int index = errorValues.IndexOf(value);
            if (index != -1)
            {
                double dValue = 0;
                double dMatch = 0;
                try
                {
                    dValue = Convert.ToDouble(value);
                    dMatch = Convert.ToDouble(errorValues[index]);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // A conversion failure here throws a plain Exception that carries only the
                    // stack trace text.
                    throw new Exception(ex.StackTrace);
                }

                throw new ParameterRangeOutOfArgumentException(dValue, dMatch, dMatch);
            }
            return true;
        }

        public static bool CheckEqual<T>(T value, List<T> valueList, string prmtName = "")
        {
            // The exception lists every allowed option by its ToString text.
            if (!valueList.Contains(value))
                throw new ParameterOptionalOutOfArgumentException(value, valueList.Select(item => item.ToString()).ToArray());

            return true;
        }
        

        private static bool CheckScope(object value, object minValue, object maxValue, string prmtName = "")
        {
            double dValue = 0;
            double dMin = 0;
            double dMax = 0;
            try
            {
                dValue = Convert.ToDouble(value);
                dMin = Convert.ToDouble(minValue);
                dMax = Convert.ToDouble(maxValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                throw new ParameterRangeOutOfArgumentException(dValue, dMin, dMax);
            }

            if (dValue < dMin || dValue > dMax)
                throw new ParameterRangeOutOfArgumentException(dValue, dMin, dMax);
            return true;
        }

        public static bool CheckScope<T>(T value, string minValuePara, T maxValue, string prmtName = "") where T : struct
        {
            // This is an unboxing cast, so the stored parameter's runtime type must be exactly T.
            // For example, a boxed int read for T double throws InvalidCastException.
            var minValue = (T)MCRuntime.Instance.DataManager.GetParameterValue(minValuePara);
            return CheckScope(value, minValue, maxValue, prmtName);
        }
        public static bool CheckScope<T>(T value, string minValuePara, string maxValuePara, string prmtName = "") where T : struct
        {
            var minValue = (T)MCRuntime.Instance.DataManager.GetParameterValue(minValuePara);
            var maxValue = (T)MCRuntime.Instance.DataManager.GetParameterValue(maxValuePara);
            return CheckScope(value, minValue, maxValue, prmtName);
        }
        public static bool CheckScope<T>(T value, T minValue, string maxValuePara, string prmtName = "") where T : struct
        {
            var maxValue = MCRuntime.Instance.DataManager.GetParameterValue(maxValuePara);
            return CheckScope(value, minValue, maxValue, prmtName);
        }

    }
}
