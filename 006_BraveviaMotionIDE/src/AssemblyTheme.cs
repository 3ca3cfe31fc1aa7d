/*
 * Describes a theme packaged in a separate assembly. Build reads the ThemeName, Description,
 * PackUri and AssemblyPath attributes from the add-in's XML element and works out where the
 * assembly file is. GetThemeResourceDictionary later loads that assembly and pulls out the
 * resource dictionary at PackUri. Build must run first, since the lookup depends on both paths it
 * sets.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using Bravevia.Utility;


namespace Bravevia.Motion.IDE
{
    public class AssemblyTheme : IAssemblyTheme
    {
        public string AssemblyPath
        {
            get;
            set;
        }

        public string PackUri
        {
            get;
            set;
        }

        public string ThemeName
        {
            get;
            set;
        }


        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true once the attributes are read, even when no existing assembly file was
        /// found. It returns false only when an exception is raised, and then buildError holds its
        /// message.
        /// </summary>
        public bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                XmlElement element = addInType.Element;
                string name = element.GetAttribute("ThemeName");
                this.ThemeName = name;

                this.Description =  Bravevia.Utility.StringParser.Parse(element.GetAttribute("Description"));
                this.PackUri = element.GetAttribute("PackUri");
                string assemblyPath = element.GetAttribute("AssemblyPath");

                // A rooted path is used only if the file exists; otherwise AssemblyPath keeps
                // whatever value it had before.
                if (Path.IsPathRooted(assemblyPath))
                {
                    if (File.Exists(assemblyPath))
                    {
                        this.AssemblyPath = assemblyPath;
                    }
                }
                else
                {
                    // A relative path is tried first against the folder that holds the add-in
                    // file.
                    string dlLPath = Path.Combine(Path.GetDirectoryName(addInType.AddInPath), assemblyPath);
                    if (File.Exists(dlLPath))
                    {
                        this.AssemblyPath = dlLPath;
                    }
                    else
                    {
                        // Cuts three trailing segments from the add-in path and combines the
                        // relative path there without checking that it exists. For example,
                        // C:\a\b\c\d\x.addin gives C:\a\b\. If the path has fewer backslashes,
                        // Substring throws and Build returns false.
                        string fatherPath = addInType.AddInPath.Substring(0, addInType.AddInPath.LastIndexOf("\\"));
                        fatherPath = fatherPath.Substring(0, fatherPath.LastIndexOf("\\"));
                        fatherPath = fatherPath.Substring(0, fatherPath.LastIndexOf("\\"))+"\\";
                        assemblyPath = Path.Combine(fatherPath, assemblyPath);

                        this.AssemblyPath = assemblyPath;
                    }

                }


                return true;
            }
            catch (System.Exception ex)
            {
                buildError = ex.Message;
            }
            return false;
        }

        public ResourceDictionary GetThemeResourceDictionary()
        {
            try
            {
                // Loading the assembly first lets the relative pack URI resolve to a component
                // inside it. Any failure returns null instead of throwing.
                Assembly.LoadFrom(this.AssemblyPath);
                return Application.LoadComponent(new Uri(this.PackUri, UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
