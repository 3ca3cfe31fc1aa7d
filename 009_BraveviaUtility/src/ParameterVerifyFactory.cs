/*
 * Turns a text rule into a verifier for parameter values. Create chooses a range verifier when the
 * rule starts with a bracket and an option list otherwise. Range bounds may be numbers, or names
 * resolved through the static Verify function at check time. Both verifiers first try to read the
 * value as a double through TryGetDouble.
 */
using System;
using System.Globalization;
using System.Linq;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 由验证表达式生成验证器："[0,100]"、"(0,200]" 为范围，"0,1,2" 为可选值。
    /// </summary>
    public static class ParameterVerifyFactory
    {
        /// <summary>
        /// 取得以参数路径（"类别_参数"）表示的范围边界的值
        /// </summary>
        public static Func<string, double> Verify { get; set; }

        /// <summary>
        /// Blank or null rules give null, meaning no verifier; for example, "[0,100]" gives a range
        /// verifier and "0,1,2" gives an option verifier.
        /// </summary>
        public static IParameterVerify Create(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression)) return null;
            string text = expression.Trim();
            if (text[0] == '[' || text[0] == '(')
                return new ParameterRangeVerify(text);
            return new ParameterOptionalVerify(text);
        }

        /// <summary>
        /// 将参数值转换为 double；不能转换时返回 false
        /// </summary>
        internal static bool TryGetDouble(object value, out double result)
        {
            result = 0;
            // Strings are never parsed here, so the string "5" fails a range check; values whose
            // conversion throws InvalidCastException also return false.
            if (value == null || value is string || value is DateTime) return false;
            try
            {
                result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 范围验证："[" "]" 含边界，"(" ")" 不含边界；边界可以是数值或参数路径。
    /// </summary>
    [Serializable]
    public class ParameterRangeVerify : IParameterVerify
    {
        private string expression;
        private string minText;
        private string maxText;
        private bool includeMin;
        private bool includeMax;

        public ParameterRangeVerify(string expression)
        {
            this.Expression = expression;
        }

        public string Expression
        {
            get { return expression; }
            set
            {
                string text = value == null ? string.Empty : value.Trim();
                // Strips the outer brackets and needs exactly two comma-separated parts; "[]" or
                // "[1,2,3]" is rejected.
                string[] bounds = text.Length > 2 ? text.Substring(1, text.Length - 2).Split(',') : null;
                if (bounds == null || bounds.Length != 2
                    || (text[0] != '[' && text[0] != '(')
                    || (text[text.Length - 1] != ']' && text[text.Length - 1] != ')'))
                    throw new ArgumentException(string.Format(Resources.Exception_InvalidExpression, value));
                // Fields are assigned only after validation, so an invalid expression leaves the
                // previous bounds in effect. For example, "(0,200]" gives includeMin false,
                // minText "0", maxText "200" and includeMax true.
                includeMin = text[0] == '[';
                includeMax = text[text.Length - 1] == ']';
                minText = bounds[0].Trim();
                maxText = bounds[1].Trim();
                expression = value;
            }
        }

        /// <summary>
        /// 范围下限
        /// </summary>
        public double Min
        {
            // Bounds are resolved on every access, so a bound named by a parameter path follows
            // that parameter's current value.
            get { return GetBound(minText); }
        }

        /// <summary>
        /// 范围上限
        /// </summary>
        public double Max
        {
            get { return GetBound(maxText); }
        }

        public bool Verify(object value)
        {
            double v;
            if (!ParameterVerifyFactory.TryGetDouble(value, out v)) return false;
            double min = Min;
            double max = Max;
            // For "(0,200]", a value of 0 fails and 200 passes; a value that is not numeric fails
            // before any bound is read.
            return (includeMin ? v >= min : v > min) && (includeMax ? v <= max : v < max);
        }

        private static double GetBound(string text)
        {
            double bound;
            // A numeric bound is used directly; otherwise the text is treated as a parameter path
            // and resolved through the factory's Verify function.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out bound))
                return bound;
            if (ParameterVerifyFactory.Verify == null)
                throw new ArgumentException(string.Format(Resources.Exception_InvalidExpression4, text));
            return ParameterVerifyFactory.Verify(text);
        }
    }

    /// <summary>
    /// 可选值验证：值须为逗号分隔的选项之一。
    /// </summary>
    [Serializable]
    public class ParameterOptionalVerify : IParameterVerify
    {
        private string expression;
        private string[] options = new string[0];

        public ParameterOptionalVerify(string expression)
        {
            this.Expression = expression;
        }

        public string Expression
        {
            get { return expression; }
            set
            {
                expression = value;
                // Options are trimmed, so "0, 1, 2" gives "0", "1" and "2"; a null or empty
                // expression yields one empty option.
                options = (value ?? string.Empty).Split(',').Select(o => o.Trim()).ToArray();
            }
        }

        public bool Verify(object value)
        {
            if (value == null) return false;
            double v, option;
            if (ParameterVerifyFactory.TryGetDouble(value, out v))
                return options.Any(o => double.TryParse(o, NumberStyles.Float, CultureInfo.InvariantCulture, out option) && option == v);
            // Strings and other values that are not numeric match by exact, case-sensitive text.
            return options.Contains(value.ToString());
        }
    }
}
