/*
 * Exception types for parameter values that fail verification; both derive from
 * ArgumentOutOfRangeException and carry the offending value.
 */
using System;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数值超出范围
    /// </summary>
    [Serializable]
    public class ParameterRangeOutOfArgumentException : ArgumentOutOfRangeException
    {
        /// <summary>
        /// The parameter name is passed as null; min and max are kept on the exception and also
        /// formatted into the message.
        /// </summary>
        public ParameterRangeOutOfArgumentException(double value, double min, double max)
            : base(null, value, string.Format(Resources.Log_InputValueOuOfRange, value, min, max))
        {
            this.Min = min;
            this.Max = max;
        }

        public double Min { get; private set; }

        public double Max { get; private set; }
    }

    /// <summary>
    /// 参数值不是可选值之一
    /// </summary>
    [Serializable]
    public class ParameterOptionalOutOfArgumentException : ArgumentOutOfRangeException
    {
        /// <summary>
        /// The first and last options are shown as the range, so options must hold at least one
        /// element; with a single option both ends show that option.
        /// </summary>
        public ParameterOptionalOutOfArgumentException(object value, string[] options)
            : base(null, value, string.Format(Resources.Log_InputValueOuOfRange, value, options[0], options[options.Length - 1]))
        {
        }
    }
}
