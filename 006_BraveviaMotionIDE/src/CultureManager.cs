/*
 * Wraps the static LocalizedCulture settings in one lazily created shared instance. It lists the
 * supported culture names, either as they are or paired with each culture's native display name.
 * It also reads and replaces the active culture name.
 */
namespace Bravevia.Motion.IDE
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using Bravevia.Utility;

    /// <summary>
    /// 语言的管理器
    /// </summary>
    public class CultureManager
    {
        /// <summary>
        /// 语言的管理器的实例对象
        /// </summary>
        static CultureManager instance = null;

        /// <summary>
        /// 得到语言的管理器的实例对象
        /// </summary>
        /// <returns>语言的管理器的实例对象</returns>
        public static CultureManager GetInstance()
        {
            // The first call creates the instance and later calls reuse it, so every caller shares
            // one object whose methods all read or write the same static LocalizedCulture state.
            if (instance == null)
            {
                instance = new CultureManager();
            }

            return instance;
        }

        /// <summary>
        /// 得到支持的语言列表
        /// </summary>
        /// <returns>语言列表</returns>
        public List<string> GetCultureList()
        {
            return LocalizedCulture.Cultures.ToList();
        }

        /// <summary>
        /// 得到支持的语言列表
        /// </summary>
        /// <returns>语言列表</returns>
        public List<string> GetCultureListWithDisplayName()
        {
            // Each entry becomes "Name|NativeName", for example "en-US" gives "en-US|English
            // (United States)". A caller can split on the bar to get a code and a label.
            var list = from cul in LocalizedCulture.Cultures
                       select new { name = cul, culture = CultureInfo.GetCultureInfo(cul) } into a
                       select string.Format("{0}|{1}", a.culture.Name, a.culture.NativeName);

            return list.ToList();
        }

        /// <summary>
        /// 设置当前语言
        /// </summary>
        /// <param name="culture">语言</param>
        /// <returns>当前语言是否生效</returns>
        public bool SetActivateCulture(string culture)
        {
            // Null or empty input returns false and leaves the active culture unchanged. Any other
            // string is stored without being checked against the supported list.
            if (string.IsNullOrEmpty(culture))
            {
                return false;
            }

            LocalizedCulture.ActivateCultureName = culture;

            return true;
        }

        /// <summary>
        /// 得到当前语言
        /// </summary>
        /// <returns>当前语言</returns>
        public string GetActivateCulture()
        {
            return LocalizedCulture.ActivateCultureName;
        }
    }
}
