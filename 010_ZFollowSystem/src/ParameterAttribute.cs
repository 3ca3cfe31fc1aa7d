using System;
using Bravevia.Utility;

namespace ZFollowSystem
{
    /// <summary>
    /// 标明属性对应的参数及其名称、描述、生效时间和级别。仅作说明，运行时不读取。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ParameterAttribute : Attribute
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 生效时间
        /// </summary>
        public ParameterEffectTime EffectTime { get; set; }

        /// <summary>
        /// 参数级别
        /// </summary>
        public ParameterLevel Level { get; set; }
    }
}
