/*
 * Builds a catalogue of add-in declarations from *.addin XML files and creates add-in objects from
 * it. Load merges a directory's files with an optional configuration subdirectory, maps each Path
 * element to a virtual directory, and records every child element as an AddInType. GetAddInTypes
 * filters that flat list by exact path, and BuildAddIn instantiates one entry. Virtual directories
 * are shared per full path and linked to their parents. Class types resolve lazily, so a bad Class
 * attribute shows up only when an add-in is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 插件树：读取插件目录中的插件文件（*.addin），按虚拟路径提供插件类型并构建插件。
    /// 插件文件的格式：
    /// &lt;AddIn&gt;
    ///   &lt;Path Name="/NcStudio/Runtime/Kernel"&gt;
    ///     &lt;任意元素名 Class="命名空间.类名, 程序集名" 组件特性... &gt;组件的子元素...&lt;/任意元素名&gt;
    ///   &lt;/Path&gt;
    /// &lt;/AddIn&gt;
    /// </summary>
    public class AddInTree
    {
        /// <summary>
        /// A flat list in load order. A replaced entry is overwritten in place and keeps its
        /// original position.
        /// </summary>
        private readonly List<AddInType> addInTypes = new List<AddInType>();
        private readonly Dictionary<string, AddInVirtualDirectory> directories = new Dictionary<string, AddInVirtualDirectory>();

        /// <summary>
        /// 读取目录中的全部插件文件（按文件名排序）；configuration 是其下存在的子目录时，子目录中的文件代替目录中的同名文件
        /// </summary>
        public void Load(string directory, string configuration = null)
        {
            // Keyed by bare file name, so a configuration file with the same name replaces the
            // base one; base Axis.addin plus Fast/Axis.addin leaves only the latter.
            Dictionary<string, string> files = Directory.GetFiles(directory, "*.addin").ToDictionary(f => Path.GetFileName(f));
            if (!string.IsNullOrEmpty(configuration) && Directory.Exists(Path.Combine(directory, configuration)))
            {
                foreach (string file in Directory.GetFiles(Path.Combine(directory, configuration), "*.addin"))
                {
                    files[Path.GetFileName(file)] = file;
                }
            }
            // Sorting ordinally by file name makes load order independent of which directory a
            // file came from, and that order decides which entry replaces which below.
            foreach (string file in files.Keys.OrderBy(f => f, StringComparer.Ordinal).Select(f => files[f]))
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                foreach (XmlElement path in document.DocumentElement.SelectNodes("Path"))
                {
                    AddInVirtualDirectory virtualDirectory = GetDirectory(path.GetAttribute("Name"));
                    foreach (XmlNode node in path.ChildNodes)
                    {
                        XmlElement element = node as XmlElement;
                        // Non-element children such as comments and whitespace are ignored.
                        if (element != null)
                        {
                            // 后读的文件中同一路径、同一所有者的同名组件替换先读的（如 ZFollow.addin 中通道1的点动和步进）
                            int same = addInTypes.FindIndex(d => d.VirtualDirectory == virtualDirectory && element.HasAttribute("ComponentName")
                                && d.Element.GetAttribute("ComponentName") == element.GetAttribute("ComponentName")
                                && d.Element.GetAttribute("OwnerName") == element.GetAttribute("OwnerName"));
                            // An element without ComponentName never matches and is always
                            // appended. A match keeps its list position but takes the later file's
                            // element.
                            if (same >= 0)
                            {
                                addInTypes[same] = new AddInType(file, element, virtualDirectory);
                            }
                            else
                            {
                                addInTypes.Add(new AddInType(file, element, virtualDirectory));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取虚拟路径下的插件类型（按插件文件中的顺序）
        /// </summary>
        /// <param name="path">虚拟路径</param>
        /// <param name="throwException">没有插件时是否抛出异常</param>
        public List<IAddInType> GetAddInTypes(string path, bool throwException)
        {
            // Matches the full path exactly, so add-ins declared in child directories are not
            // included.
            List<IAddInType> result = addInTypes.Where(d => d.VirtualDirectory.FullPath == path).Cast<IAddInType>().ToList();
            if (result.Count == 0 && throwException)
            {
                throw new KeyNotFoundException(path);
            }
            return result;
        }

        /// <summary>
        /// 创建插件类的实例并调用其 Build；失败时写日志并返回 null
        /// </summary>
        public object BuildAddIn(IAddInType addInType)
        {
            try
            {
                // Needs a public parameterless constructor. A failure here, in type resolution or
                // in Build is logged and turned into null.
                object addIn = Activator.CreateInstance(addInType.ClassType);
                IAddIn buildable = addIn as IAddIn;
                string buildError = string.Empty;
                // Objects that do not implement IAddIn are returned without a Build call.
                if (buildable != null && !buildable.Build(addInType, ref buildError))
                {
                    Log.LogEvent("s.addin.build", LogLevel.Error, addInType.Element.GetAttribute("Class") + ": " + buildError);
                    return null;
                }
                return addIn;
            }
            catch (Exception ex)
            {
                Log.LogEvent("s.addin.build", LogLevel.Error, addInType.Element.GetAttribute("Class") + ": " + ex.Message);
                return null;
            }
        }

        private AddInVirtualDirectory GetDirectory(string fullPath)
        {
            AddInVirtualDirectory directory;
            if (!directories.TryGetValue(fullPath, out directory))
            {
                directory = new AddInVirtualDirectory(fullPath);
                directories.Add(fullPath, directory);
                // Registers missing ancestors recursively: /NcStudio/Runtime/Kernel creates
                // /NcStudio/Runtime and /NcStudio, and recursion stops when the slash is at index
                // 0 or absent.
                int split = fullPath.LastIndexOf('/');
                if (split > 0)
                {
                    GetDirectory(fullPath.Substring(0, split)).Children.Add(directory);
                }
            }
            return directory;
        }

        private class AddInVirtualDirectory : IAddInVirtualDirectory
        {
            public AddInVirtualDirectory(string fullPath)
            {
                FullPath = fullPath;
                Children = new AddInVirtualDirectoryCollection();
            }

            public AddInVirtualDirectoryCollection Children { get; private set; }

            public string FullPath { get; private set; }
        }

        private class AddInType : IAddInType
        {
            private Type classType;

            public AddInType(string addInPath, XmlElement element, IAddInVirtualDirectory virtualDirectory)
            {
                AddInPath = addInPath;
                Element = element;
                VirtualDirectory = virtualDirectory;
            }

            public string AddInPath { get; private set; }

            /// <summary>
            /// Class 特性给出的类型（"命名空间.类名, 程序集名"）
            /// </summary>
            public Type ClassType
            {
                get
                {
                    if (classType == null)
                    {
                        // With throwOnError set to true, an unresolvable name throws, which
                        // BuildAddIn catches; a resolved type is cached for later calls.
                        classType = Type.GetType(Element.GetAttribute("Class"), true);
                    }
                    return classType;
                }
            }

            public XmlElement Element { get; private set; }

            public IAddInVirtualDirectory VirtualDirectory { get; private set; }
        }
    }
}
