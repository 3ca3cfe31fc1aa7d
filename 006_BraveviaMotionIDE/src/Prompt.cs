/*
 * Loads prompt texts from add-in XML into a two-level lookup: category key first, then value. Each
 * child element contributes one Key/Value/Desc entry. The most recently constructed instance is
 * reachable through GetInstance. PromptDicContainsKey returns the description, or an empty string
 * when either level is missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class Prompt : IAddIn
    {
        public Prompt()
        {
            // Each construction replaces the shared instance; GetInstance returns null until one
            // has been created.
            instance = this;
        }
        public static Prompt GetInstance()
        {
            return instance;
        } 
        // < Category , < Name , Description > >
        Dictionary<string, Dictionary<string, string>> dict = new Dictionary<string, Dictionary<string, string>>();


        public bool Build(IAddInType addInType, ref string buildError)
        {
            string key = string.Empty;
            Dictionary<string, string> promptDic = null;

            XmlElement element = addInType.Element;
            foreach (XmlElement item in element.ChildNodes.OfType<XmlElement>())
            {
                string Key = item.GetAttribute("Key");
                string Value = item.GetAttribute("Value");
                string Desc = StringParser.Parse(item.GetAttribute("Desc"));

                // A new inner dictionary starts whenever Key differs from the previous element's
                // Key, so elements sharing a Key must be adjacent. With keys A, A, B, A, the last
                // A goes into a dictionary that is never stored, because A is already present.
                if (key != Key)
                {
                    key = Key;
                    promptDic = new Dictionary<string, string>();
                }

                if (!dict.ContainsKey(key))
                {
                    dict.Add(key,promptDic);
                }


                // Within a run, the first description for a value wins and later duplicates are
                // ignored.
                if (!promptDic.ContainsKey(Value))
                {
                    promptDic.Add(Value, Desc);
                }

            }

            return true;

        }

        public string PromptDicContainsKey(string key, string val)
        {
            if (!dict.ContainsKey(key) || !dict[key].ContainsKey(val))
            {
                return string.Empty;
            }
            else
            {
                return  dict[key][val];
            }
        }

        private static Prompt instance;
    }
}
