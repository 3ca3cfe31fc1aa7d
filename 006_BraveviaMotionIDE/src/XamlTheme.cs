/*
 * Describes a theme stored as a loose XAML file. Build reads ThemeName, Description and XamlPath
 * from the add-in XML, resolving a relative path against the add-in's folder.
 * GetThemeResourceDictionary parses that file again on every call. Description is taken as
 * written, without StringParser.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class XamlTheme : IXamlTheme
    {
        public string XamlPath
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
        /// Returns true whenever the attributes are read. XamlPath is set only when the resolved
        /// file exists, so a missing file shows up later as a null dictionary.
        /// </summary>
        public bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                buildError = string.Empty;
                XmlElement xmlElement = addInType.Element;
                string name = xmlElement.GetAttribute("ThemeName");
                this.ThemeName = name;

                this.Description = xmlElement.GetAttribute("Description");
                string xamlPath = xmlElement.GetAttribute("XamlPath");

                if (Path.IsPathRooted(xamlPath))
                {
                    if (File.Exists(xamlPath))
                    {
                        this.XamlPath = xamlPath;
                    }
                }
                else
                {
                    xamlPath = Path.Combine(Path.GetDirectoryName(addInType.AddInPath), xamlPath);
                    if (File.Exists(xamlPath))
                    {
                        this.XamlPath = xamlPath;
                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                buildError = ex.Message;
            }
            return false;
        }




        public ResourceDictionary GetThemeResourceDictionary()
        {

            try
            {
                // The file is opened read-only with shared read access and closed after parsing.
                // An unset path, a parse error or a root that is not a ResourceDictionary all
                // return null.
                using (System.IO.FileStream stream = new System.IO.FileStream(this.XamlPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    return XamlReader.Load(stream) as ResourceDictionary;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
