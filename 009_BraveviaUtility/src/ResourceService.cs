/*
 * Loads localized strings and bitmaps from .resources files in one directory and serves lookups by
 * name. InitializeService must run once first. It records the directory and fills three tables for
 * the current culture: neutral strings, culture strings and culture images. Table loading and
 * every lookup take the same lock, so lookups wait while a set is being loaded.
 */
using System;
using System.Collections;
using System.IO;
using System.Resources;

namespace Bravevia.Utility
{
    public static class ResourceService
    {
        private const string stringResources = "StringResources";
        private const string imageResources = "BitmapResources";
        private static readonly object loadLock = new object();

        private static string resourceDirectory;

        private static Hashtable defaultLocalStrings = null;
        private static Hashtable localStrings = null;
        private static Hashtable localIcons = null;

        public static void InitializeService(string resourceDirectory)
        {
            // A second call throws instead of reloading, and a null directory is rejected because
            // file paths are built from it.
            if (ResourceService.resourceDirectory != null)
                throw new InvalidOperationException("Service is already initialized.");
            if (resourceDirectory == null)
                throw new ArgumentNullException("resourceDirectory");
            ResourceService.resourceDirectory = resourceDirectory;

            LoadLanguageResources(LocalizedCulture.CurrentCulture.Name);
        }

        private static void LoadLanguageResources(string language)
        {
            lock (loadLock)
            {
                // A missing file yields null for its table; lookups then skip that table rather
                // than failing.
                defaultLocalStrings = Load(stringResources, null);
                localStrings = Load(stringResources, language);
                localIcons = Load(imageResources, language);
            }
        }
        static Hashtable Load(string fileName)
        {
            // Every entry of the resource file is copied into a Hashtable, so the file can be
            // closed once loading ends.
            if (File.Exists(fileName))
            {
                Hashtable localStrings = new Hashtable();

                ResourceReader resourceReader = new ResourceReader(fileName);

                foreach (DictionaryEntry entry in resourceReader)
                {
                    localStrings.Add(entry.Key, entry.Value);
                }

                resourceReader.Close();
                return localStrings;
            }
            else
            {
                return null;
            }
        }

        static Hashtable Load(string name, string language)
        {
            // Builds the file path: with directory res and language zh-CN this is res, separator,
            // StringResources.zh-CN.resources; a null or empty language picks the neutral
            // StringResources.resources.
            if (string.IsNullOrEmpty(language))
                return Load(resourceDirectory + Path.DirectorySeparatorChar + name + ".resources");
            else
            {
                return Load(resourceDirectory + Path.DirectorySeparatorChar + name + "." + language + ".resources");
            }
        }

        public static string GetString(string name)
        {
            bool isFind = false;
            return GetString(name, ref isFind);
        }
        /// <param name="isFind">是否在字符串定义中找到</param>
        public static string GetString(string name, ref bool isFind)
        {
            lock (loadLock)
            {
                // Culture strings win over neutral ones; when neither has the key, the name itself
                // comes back with isFind false, so callers still get a displayable string.
                if (localStrings != null && localStrings[name] != null)
                {
                    isFind = true;
                    return localStrings[name].ToString();
                }
                else if (defaultLocalStrings != null && defaultLocalStrings[name] != null)
                {
                    isFind = true;
                    return defaultLocalStrings[name].ToString();
                }
                else
                {
                    isFind = false;
                    return name;
                }
            }
        }

        /// <summary>
        /// 返回的是位图
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetImageResource(string name)
        {
            Object result;
            lock (loadLock)
            {
                result = null;

                // Images have no neutral fallback: only the culture table is searched and null is
                // returned when the name is absent.
                if (localIcons != null && localIcons[name] != null)
                {
                    result = localIcons[name];
                }
                return result;
            }
        }
    }
}
