/*
 * Expands ${...} tokens in strings, replacing ${res:key} and ${res:key@@default} with localized
 * text from ResourceService. Parse scans left to right, copies the plain text between tokens and
 * asks GetValue for each token body. Any token that GetValue cannot resolve is left in place.
 * Resolved resource text is itself parsed again, so resources may contain further tokens.
 */
using System;
using System.Linq;
using System.Text;

namespace Bravevia.Utility
{
    public static class StringParser
    {
        /// <summary>
        /// Rewrites each element of the array in place.
        /// </summary>
        public static void Parse(string[] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                inputs[i] = Parse(inputs[i]);
            }
        }
        public static string Parse(string input)
        {
            if (input == null) return null;
            int pos = 0;
            StringBuilder b = null;
            do
            {
                int copyPos = pos;
                pos = input.IndexOf("${", pos, StringComparison.Ordinal);
                if (pos < 0)
                {
                    // When the string has no token at all, the original instance is returned and
                    // no builder is allocated.
                    if (b == null)
                    {
                        return input;
                    }
                    else
                    {
                        if (copyPos < input.Length)
                        {
                            b.Append(input, copyPos, input.Length - copyPos);
                        }
                        return b.ToString();
                    }
                }
                if (b == null)
                {
                    // The builder starts with the text before the first token, sized with 16
                    // characters of headroom.
                    if (pos == 0)
                        b = new StringBuilder();
                    else
                        b = new StringBuilder(input, 0, pos, pos + 16);
                }
                else
                {
                    if (pos > copyPos)
                    {
                        b.Append(input, copyPos, pos - copyPos);
                    }
                }
                int endPos = input.IndexOf('}', pos + 1);
                // An opening ${ with no closing brace after it is copied literally, and scanning
                // resumes just after it.
                if (endPos < 0)
                {
                    b.Append("${");
                    pos += 2;
                }
                else
                {
                    string propertyName = input.Substring(pos + 2, endPos - pos - 2);
                    string propertyValue = GetValue(propertyName);
                    if (propertyValue == null)
                    {
                        // Unresolved tokens are kept verbatim: in a${x}b, x has no colon, so the
                        // result is a${x}b.
                        b.Append("${");
                        b.Append(propertyName);
                        b.Append('}');
                    }
                    else
                    {
                        b.Append(propertyValue);
                    }
                    pos = endPos + 1;
                }
            } while (pos < input.Length);
            return b.ToString();
        }

        private static string GetValue(string propertyName)
        {
            if (propertyName == null) throw new ArgumentNullException("propertyName");

            int colonPos = propertyName.IndexOf(':');
            // Only a res: prefix, matched ignoring case, is expanded; other prefixes and names
            // without a colon yield null.
            if (colonPos > 0)
            {
                if (propertyName.StartsWith("res:", StringComparison.OrdinalIgnoreCase))
                {

                    string name = propertyName.Substring(4).Trim();

                    string foundKey = name, defaultString = name;

                    int split = name.IndexOf(@"@@");
                    if (split != -1)
                    {

                        // More than one @@ is rejected with a warning logged through
                        // Log.ShowEvent, and the whole text after res: is returned.
                        if (split != name.LastIndexOf(@"@@"))
                        {
                            Log.ShowEvent(LogSourceType.Program, "res.find", LogLevel.Warning, "flag @@ is keyword in resources string");

                            return name;
                        }

                        foundKey = name.Substring(0, split).Trim();
                        // For Greet @@ Hello the key becomes Greet and the default Hello; without
                        // @@ both are the name, so ${res:Title} falls back to Title.
                        defaultString = name.Substring(split + 2, name.Length - split - 2).Trim();

                    }

                    try
                    {
                        bool isfind = false;
                        string rs = ResourceService.GetString(foundKey, ref isfind);
                        if (isfind)
                        {
                            // Found text is parsed again, letting one resource embed other tokens.
                            return StringParser.Parse(rs);
                        }
                        else
                        {
                            return defaultString;
                        }
                    }
                    catch
                    {
                        return defaultString;
                    }


                }
            }
            return null;
        }

    }
}
