using System;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数属性
    /// </summary>
    [Serializable]
    public class ParameterProperty
    {
        /// <summary>
        /// 代表参数的ID
        /// </summary>
        public int Id;

        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 参数描述
        /// </summary>
        public string Desc;

        /// <summary>
        /// nameCache and descCache are kept apart from Name and Desc, so a cached value can differ
        /// from the current one.
        /// </summary>
        private string nameCache;

        private string descCache;

        /// <summary>
        /// 缓存的参数名称
        /// </summary>
        internal string NameCache
        {
            get
            {
                return nameCache;
            }
            set
            {
                nameCache = value;
            }
        }

        /// <summary>
        /// 缓存的参数描述
        /// </summary>
        internal string DescCache
        {
            get
            {
                return descCache;
            }
            set
            {
                descCache = value;
            }
        }
        /// <summary>
        /// 由文件读入的缓存取得名称和描述
        /// </summary>
        internal void ParseCache()
        {
            string text;
            if (StringCache.Instance.DealWithStr(nameCache, out text)) Name = text;
            if (StringCache.Instance.DealWithStr(descCache, out text)) Desc = text;
        }

        /// <summary>
        ///获得或设置 修改生效时间
        /// </summary>
        public ParameterEffectTime EffectTime;

        /// <summary>
        ///获得或设置 参数等级
        /// </summary>
        public ParameterLevel Level;


        /// <summary>
        /// 设置参数操作方式
        /// </summary>
        public ParameterOperateWay ShowType;
    }
}
