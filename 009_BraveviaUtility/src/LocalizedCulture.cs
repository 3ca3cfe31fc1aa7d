/*
 * Chooses the UI culture at startup and applies it to resource classes. Initialize records the
 * allowed cultures and the default, and restores a saved choice from UserStorage when that choice
 * is in the list. It then sets the current thread's cultures and the static Culture property of
 * each loaded and later-loaded assembly's Properties.Resources class. ActivateCultureName saves
 * any change at once, but only Initialize and the first CurrentCulture read build the CultureInfo,
 * so a later change affects image lookups and the next start.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Bravevia.Utility
{
    public static class LocalizedCulture
    {
        /// <summary>
        /// Key under which the chosen culture name is saved in UserStorage.
        /// </summary>
        private static System.Guid guid = new System.Guid("{65D7EEAA-5EE6-451F-BDB0-92CAC3B202DC}");
        private static string activateCultureName = "zh-CN";
        private static CultureInfo currentCulture = null;
        private static string[] _cultures = null;
        public static string[] Cultures { get => _cultures; private set => _cultures = value; }

        public static void Initialize(StringCollection cultureList, string defaultculture, System.AppDomain appDomain, string resourcesDirectory)
        {
            Cultures = new string[cultureList.Count];
            cultureList.CopyTo(Cultures, 0);

            activateCultureName = defaultculture;

            var cultureName = UserStorage.Instance.Get(guid);
            // A missing or unlisted stored name falls back to the default; a valid one is written
            // back through the property, which saves storage again.
            if (string.IsNullOrWhiteSpace(cultureName) || !Cultures.Contains(cultureName))
            {
                cultureName = ActivateCultureName;
            }
            else
            {
                ActivateCultureName = cultureName;
            }
            currentCulture = new CultureInfo(cultureName);
            System.Threading.Thread.CurrentThread.CurrentUICulture = currentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
            Assembly[] assemblies = appDomain.GetAssemblies();//获取此应用程序域中加载的程序集
            foreach (Assembly assembly in assemblies)
            {
                Modified(assembly);
            }
            // Assemblies loaded after Initialize get the same culture as they load.
            appDomain.AssemblyLoad += delegate(object s, AssemblyLoadEventArgs e)//添加程序集加载事件
            {
                Modified(e.LoadedAssembly);
            };
            ResourceService.InitializeService(resourcesDirectory);
        }

        public static string ActivateCultureName
        {
            get { return activateCultureName; }
            set 
            { 
                activateCultureName = value;
                UserStorage.Instance.Set(guid, activateCultureName);
                UserStorage.Instance.Save();
            }
        }

        public static CultureInfo CurrentCulture
        {
            get
            {
                return currentCulture ?? (currentCulture = new CultureInfo((ActivateCultureName)));
            }
        }

        public static void Modified(Assembly assembly)
        {
            // Looks for a generated resource class named after the assembly, e.g. assembly
            // Foo.Core gives Foo.Core.Properties.Resources; assemblies without it, or without a
            // static Culture property, are skipped.
            string assemblyName = assembly.GetName().Name;
            string resourceName = assemblyName + ".Properties.Resources";
            string propertyName = "Culture";
            Type type = assembly.GetType(resourceName);
            if (type == null)
            {
                return;
            }
            PropertyInfo pi = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
            if (pi == null)
            {
                return;
            }
            pi.SetValue(null, CurrentCulture, null);
        }


        public static string ActivateImagePath(string imageName)
        {
            // The path is relative, e.g. culture en-US and logo.png give the en-US folder's
            // logo.png if that file exists, otherwise just logo.png.
            string tempPath = System.IO.Path.Combine(activateCultureName, imageName);
            if (System.IO.File.Exists(tempPath))
                return tempPath;
            else
                return imageName;
        }

    }
}
