/*
 * Reads and writes one marked segment inside a parameter-file string while leaving other text
 * untouched. Find locates the first unescaped begin marker and the next unescaped end marker.
 * DealWithStr unescapes the text between them. WriteParseProperty escapes a value and wraps it in
 * markers. rebuildString swaps the segment for a new one, or appends a segment when none exists.
 */
using System.Text;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数文件中字符串（名称、描述、字符串值）的保存格式。
    /// 文件中的字符串可由多段组成，本程序的一段为 "{net}值{/net}"，值中的 "\" 与 "{" 以 "\" 转义；
    /// 其它段原样保留。
    /// </summary>
    public sealed class StringCache
    {
        private const string Begin = "{net}";
        private const string End = "{/net}";

        /// <summary>
        /// Single shared instance; the constructor is private.
        /// </summary>
        public static readonly StringCache Instance = new StringCache();

        /// <summary>
        /// 读取到不含本程序段的字符串时置位，表示文件需要以新格式重新保存
        /// </summary>
        public bool mark;

        private StringCache()
        {
        }

        /// <summary>
        /// 从文件格式的字符串中取出本程序段的值；没有本程序段时返回 false
        /// </summary>
        public bool DealWithStr(string raw, out string value)
        {
            value = string.Empty;
            int begin, end;
            if (!Find(raw, out begin, out end))
            {
                // This class only sets the flag; an empty or null input does not set it.
                if (!string.IsNullOrEmpty(raw)) mark = true;
                return false;
            }
            StringBuilder result = new StringBuilder();
            for (int i = begin + Begin.Length; i < end; i++)
            {
                // A backslash copies the next character literally, so "{net}a\{b{/net}" yields
                // "a{b". A backslash just before the end marker is kept as is.
                if (raw[i] == '\\' && i + 1 < end) i++;
                result.Append(raw[i]);
            }
            value = result.ToString();
            return true;
        }

        /// <summary>
        /// 将普通字符串转换为文件格式的一段
        /// </summary>
        public string WriteParseProperty(string value)
        {
            if (value == null) value = string.Empty;
            // Backslashes are escaped before braces, because doing it the other way would double
            // the backslashes added for '{'. For example, "a{b" becomes "{net}a\{b{/net}".
            return Begin + value.Replace("\\", "\\\\").Replace("{", "\\{") + End;
        }

        /// <summary>
        /// 以新值替换文件格式字符串中本程序段的值，其它段不变
        /// </summary>
        public string rebuildString(string raw, string value)
        {
            int begin, end;
            if (!Find(raw, out begin, out end))
                return raw + WriteParseProperty(value);
            // Text before and after the old segment is kept; only the marker-delimited part is
            // replaced.
            return raw.Substring(0, begin) + WriteParseProperty(value) + raw.Substring(end + End.Length);
        }

        private static bool Find(string raw, out int begin, out int end)
        {
            begin = -1;
            end = -1;
            if (raw == null) return false;
            for (int i = 0; i < raw.Length; i++)
            {
                // Skipping the escaped character means an escaped "{" cannot start a marker, so
                // the text of a written value is never taken for an end marker.
                if (raw[i] == '\\')
                    i++;
                else if (begin < 0 && string.CompareOrdinal(raw, i, Begin, 0, Begin.Length) == 0)
                {
                    begin = i;
                    // Jumps past the begin marker, so the search for the end starts right after
                    // it.
                    i += Begin.Length - 1;
                }
                else if (begin >= 0 && string.CompareOrdinal(raw, i, End, 0, End.Length) == 0)
                {
                    end = i;
                    return true;
                }
            }
            return false;
        }
    }
}
