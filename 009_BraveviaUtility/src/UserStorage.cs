/*
 * Keeps per-user string values keyed by Guid in an XML file in the assembly's isolated storage for
 * the user. The single instance loads the file when the type is first used. Get and Set work only
 * on the in-memory dictionary under a lock, and nothing reaches disk until Save rewrites the whole
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace Bravevia.Utility
{
    /// <summary>
    /// 当前用户的键值存储，保存在用户的独立存储区中。
    /// </summary>
    public sealed class UserStorage
    {
        private const string FileName = "UserStorage.xml";
        /// <summary>
        /// An exception in the loading constructor surfaces as TypeInitializationException on first
        /// use of the type.
        /// </summary>
        private static readonly UserStorage instance = new UserStorage();
        private readonly Dictionary<Guid, string> values = new Dictionary<Guid, string>();
        private readonly object sync = new object();

        private UserStorage()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!store.FileExists(FileName)) return;
                using (Stream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    // Expects Item elements with Key and Value attributes under the root; a
                    // malformed Key throws, and for a repeated key the last one wins.
                    foreach (XElement item in XDocument.Load(stream).Root.Elements("Item"))
                        values[new Guid((string)item.Attribute("Key"))] = (string)item.Attribute("Value");
                }
            }
        }

        public static UserStorage Instance
        {
            get { return instance; }
        }

        public string Get(Guid key)
        {
            lock (sync)
            {
                string value;
                // A missing key and a stored null both return null.
                return values.TryGetValue(key, out value) ? value : null;
            }
        }

        public void Set(Guid key, string value)
        {
            lock (sync)
            {
                values[key] = value;
            }
        }

        public void Save()
        {
            lock (sync)
            {
                XElement root = new XElement("UserStorage");
                foreach (KeyValuePair<Guid, string> item in values)
                    root.Add(new XElement("Item", new XAttribute("Key", item.Key), new XAttribute("Value", item.Value ?? string.Empty)));
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
                using (Stream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                {
                    new XDocument(root).Save(stream);
                }
            }
        }
    }
}
