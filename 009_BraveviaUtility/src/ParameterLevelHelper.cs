/*
 * Maps the ParameterLevel values Manager, Manufacturer and Develop to their localized text from
 * Resources, and throws ArgumentException for any other value.
 */
namespace Bravevia.Utility
{
    using System;
    using Bravevia.Utility.Properties;

    /// <summary>
    /// 参数操作等级的扩展方法。
    /// </summary>
    public static class ParameterLevelHelper
    {
        /// <summary>
        /// 获得此操作等级的文本描述。
        /// </summary>
        public static string GetDescription(this ParameterLevel parameterLevel)
        {
            if (parameterLevel == ParameterLevel.Manager)
            {
                return Resources.ParameterLevel_OperatorParm;
            }
            else if (parameterLevel == ParameterLevel.Manufacturer)
            {
                return Resources.ParameterLevel_ManufacturerParm;
            }
            else if (parameterLevel == ParameterLevel.Develop)
            {
                return Resources.ParameterLevel_DeveloperParm;
            }
            else
            {
                // Any level without a branch above lands here, including integers cast to
                // ParameterLevel that match no named value.
                throw new ArgumentException("paramLevel");
            }
        }
    }
}
