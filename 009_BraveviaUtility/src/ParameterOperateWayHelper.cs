/*
 * Maps each ParameterEffectTime value to its localized text from the resource table, as an
 * extension method on the enum.
 */
using System;


using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数的操作方式。见ParameterOperateWay。
    /// </summary>
    public static class ParameterOperateWayHelper
    {
        /// <summary>
        /// 返回生效方式各种枚举所代表的字符串值。
        /// </summary>
        /// <param name="parameterEffectTime"></param>
        /// <returns></returns>
        public static String GetDescription(this ParameterEffectTime parameterEffectTime)
        {
            // Only Load, Now and Restart have texts; any other value, such as an integer cast to
            // the enum, throws ArgumentException naming effectTime.
            if (parameterEffectTime == ParameterEffectTime.Load)
                return Resources.ParameterEffectTime_LoadEffect;                    //  "加载后生效";
            else if (parameterEffectTime == ParameterEffectTime.Now)
                return Resources.ParameterEffectTime_NowEffect;                     //  "立即生效";
            else if (parameterEffectTime == ParameterEffectTime.Restart)
                return Resources.ParameterEffectTime_RestartEffect;                 //  "重启生效";
            else
                throw new ArgumentException("effectTime");
        }

    }
}
