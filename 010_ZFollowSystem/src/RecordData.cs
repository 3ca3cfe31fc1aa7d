/*
 * Collects diagnostic text lines and objects in memory, keyed by target file name, and writes them
 * all out on Save. Text goes to one file per key, named with a save-time timestamp, and objects
 * are binary-serialized as one list per key. Save clears both caches only after everything has
 * been written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZFollowSystem
{
    public static class RecordData
    {
        /// <summary>
        /// 是否记录运行日志
        /// </summary>
        public static bool WhetherRecordRuntimeLog { get; set; }

        /// <summary>
        /// key是否存在
        /// </summary>
        public static bool ContainsRecord(string key)
        {
            // Looks only at text records, not at image records.
            return StringCache.ContainsKey(key);
        }

        public static void RecordRunString(string value)
        {
            // Dropped entirely unless runtime logging is on.
            if(!WhetherRecordRuntimeLog) { return;}

            // Prefixed with local time down to milliseconds and appended under the RunLog.txt key.
            var s = string.Format("{0}: {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"), value);
            RecordString("RunLog.txt", s);
        }

        public static void RecordString(string fileName, string value)
        {
            // Empty names and null values are rejected with an exception instead of being cached.
            if(string.IsNullOrEmpty(fileName) || value == null)
            {
                throw new Exception("string.IsNullOrEmpty(fileName) || value == null");
            }

            // Lines for an existing key are appended, so repeated calls build up one file.
            if(StringCache.ContainsKey(fileName))
            {
                StringCache[fileName].Add(value);
            }
            else
            {
                var v = new List < string > ();
                v.Add(value);
                StringCache.Add(fileName, v);
            }
        }

        public static void RecordImage(string fileName, object value)
        {
            if(string.IsNullOrEmpty(fileName) || value == null)
            {
                throw new Exception("string.IsNullOrEmpty(fileName) || value == null");
            }

            if(ImageCache.ContainsKey(fileName))
            {
                ImageCache[fileName].Add(value);
            }
            else
            {
                var v = new List < object > ();
                v.Add(value);
                ImageCache.Add(fileName, v);
            }
        }

        public static void RecordString(string fileName, IList < string > value)
        {
            if(string.IsNullOrEmpty(fileName) || value == null)
            {
                throw new Exception("string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(valuevalue == null)");
            }

            if(StringCache.ContainsKey(fileName))
            {
                StringCache[fileName].AddRange(value);
            }
            else
            {
                var v = new List < string > ();
                v.AddRange(value);
                StringCache.Add(fileName, v);
            }
        }

        public static void RecordString(string fileName, System.Collections.IList value)
        {
            if(string.IsNullOrEmpty(fileName) || value == null)
            {
                throw new Exception("string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(valuevalue == null)");
            }

            List < string > v = null;
            if(StringCache.ContainsKey(fileName))
            {
                v = StringCache[fileName];
            }
            else
            {
                v = new List < string > ();
                StringCache.Add(fileName, v);
            }
            // Each element is stored as its ToString text, and a null element throws
            // NullReferenceException. The list is already cached by then, so elements added before
            // the failure stay.
            foreach(var o in value)
            {
                v.Add(o.ToString());
            }
        }

        public static void Save(string baseDirectory)
        {
            foreach(var keyValuePair in StringCache)
            {
                // baseDirectory is concatenated as is, so it must end with a separator. The
                // timestamp is taken per key, so keys saved across a second boundary get different
                // prefixes.
                string sPath = baseDirectory + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss ") + keyValuePair.Key;
                if(File.Exists(sPath))
                {
                    File.Delete(sPath);
                }

                using(StreamWriter wr = File.CreateText(sPath))
                {
                    foreach(string t in keyValuePair.Value)
                    {
                        wr.WriteLine(t);
                    }
                }
            }

            foreach(var keyValuePair in ImageCache)
            {
                // Object files use the bare key name, so each save overwrites the previous file.
                string sPath = baseDirectory + keyValuePair.Key;
                if(File.Exists(sPath))
                {
                    File.Delete(sPath);
                }

                using(Stream sm = new FileStream(sPath, System.IO.FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    IFormatter f = new BinaryFormatter();
                    // The whole List<object> is serialized, so every recorded object must be
                    // serializable by BinaryFormatter.
                    f.Serialize(sm, keyValuePair.Value);
                }
            }
            // Reached only if every write succeeded; an exception leaves both caches intact.
            Reset();
        }

        public static void Reset()
        {
            StringCache.Clear();
            ImageCache.Clear();
        }

        private static readonly Dictionary < string, List < string > > StringCache = new Dictionary < string, List < string > > ();
        private static readonly Dictionary < string, List < object > > ImageCache = new Dictionary < string, List < object > > ();
    }
}
