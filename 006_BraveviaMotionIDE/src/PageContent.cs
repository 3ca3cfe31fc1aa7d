/*
 * Describes an IDE page add-in. Build reads its title, order number and referenced components from
 * the add-in element, and Content supplies the page's visual, created on first request and then
 * reused. The generic base creates the visual with T's parameterless constructor. The two
 * subclasses load it from a XAML file on disk or from an application resource URI, and report a
 * loading failure as a TextBlock showing the error instead of throwing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;
using System.Windows.Markup;
using Bravevia.Utility;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 页面信息
    /// </summary>
    public class PageContent<T> : IPageContent, IAddIn where T:UIElement, new()
    {
        /// <summary>
        /// 分页的名称
        /// </summary>
        public virtual string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 分页序号
        /// </summary>
        public virtual int Number
        {
            get;
            set;
        }

        /// <summary>
        /// 加载内容
        /// </summary>
        public virtual UIElement Content
        {
            get
            {
                // First access calls GetContent and stores the result, so subclasses that do not
                // cache in GetContent still get one shared instance here.
                if (content == default(T))
                {
                    content = GetContent();
                }
                return content;
            }
        }

        /// <summary>
        /// 新内容
        /// </summary>
        public virtual UIElement NewContent
        {
            get
            {
                // In the base class GetContent returns the cached instance, so this equals
                // Content. The XAML subclasses build a fresh element on each call.
                return GetContent();
            }
        }

        /// <summary>
        /// 已加载的内容
        /// </summary>
        protected T content = default(T);

        protected virtual T GetContent()
        {
            // T is created once and cached in content.
            if (content == null)
            {
                content = new T();
            }
            return content;
        }

        private MCRefComponentManager refComponentManager = new MCRefComponentManager();

        /// <summary>
        /// 通过RefDataManager管理
        /// </summary>
        public MCRefComponentManager MCRefComponentManager
        {
            get
            {
                return refComponentManager;
            }
        }

        /// <summary>
        /// 构建插件
        /// </summary>
        /// <param name="addInType"></param>
        /// <returns></returns>
        public virtual bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                var element = addInType.Element;
                // Title goes through StringParser.Parse. Number defaults to 0 when blank, and a
                // non-numeric value throws, which the catch turns into a false result.
                Title = StringParser.Parse(element.GetAttribute("Title"));
                string strNumber = element.GetAttribute("Number");
                Number = string.IsNullOrWhiteSpace(strNumber) ? 0 : int.Parse(strNumber);
                // Referenced components are built from the same element only after both attributes
                // have parsed.
                refComponentManager.Build(addInType.Element);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// 通过Xaml的路径加载
    /// </summary>
    public class XamlPathPageContent:PageContent<UIElement>
    {
        /// <summary>
        /// 加载路径
        /// </summary>
        public string XamlPath
        {
            get;
            set;
        }

        /// <summary>
        /// 构建插件
        /// </summary>
        /// <param name="addInType"></param>
        /// <param name="buildError"></param>
        /// <returns></returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // Cleared first, so a rebuild whose file is missing does not keep an earlier path.
                XamlPath = string.Empty;
                var element = addInType.Element;
                string tmpPath = element.Attributes["XamlPath"].Value;
                if (Path.IsPathRooted(tmpPath))
                {
                    if (File.Exists(tmpPath))
                    {
                        XamlPath = tmpPath;
                    }
                }
                else
                {
                    // Relative paths are resolved against the add-in file's folder, so an add-in
                    // at AddIns\a.addin with Pages\Main.xaml resolves to AddIns\Pages\Main.xaml.
                    tmpPath = Path.Combine(Path.GetDirectoryName(addInType.AddInPath), tmpPath);
                    if (File.Exists(tmpPath))
                    {
                        XamlPath = tmpPath;
                    }
                }
                // A nonexistent file does not stop the build: XamlPath stays empty and the failure
                // only shows later as the placeholder TextBlock.
                return base.Build(addInType,ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }


        protected override UIElement GetContent()
        {
            if (string.IsNullOrWhiteSpace(XamlPath))
            {
                return new TextBlock() { Text = Resources.AddinManager_GetComponentFailed };
            }
            try
            {
                // FileShare.ReadWrite lets the file be opened while another process has it open
                // for writing. The stream is closed once parsing ends.
                using (var reader = new FileStream(XamlPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // A root element that is not a UIElement fails the cast and lands in the
                    // catch, just like a parse error.
                    return (UIElement)XamlReader.Load(reader);
                }
            }
            catch (Exception ex)
            {
                return new TextBlock() { Text = ex.Message };
            }
        }
    }

    /// <summary>
    /// 通过Xaml的Url位置进行加载
    /// </summary>
    public class XamlUrlPageContent : PageContent<UIElement>
    {
        /// <summary>
        /// Url位置
        /// </summary>
        public string XamlUrl
        {
            get;
            set;
        }

        /// <summary>
        /// 构建插件
        /// </summary>
        /// <param name="addInType"></param>
        /// <param name="buildError"></param>
        /// <returns></returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                XamlUrl = string.Empty;
                var element = addInType.Element;
                // The URL is stored as given, without checking. A missing attribute throws, and
                // Build returns false.
                XamlUrl = element.Attributes["XamlUrl"].Value;
                return base.Build(addInType,ref buildError);
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override UIElement GetContent()
        {
            if (string.IsNullOrWhiteSpace(XamlUrl))
            {
                return new TextBlock() { Text = Resources.AddinManager_GetComponentFailed };
            }
            try
            {
                // The string is taken as a relative URI resolved against the application, so an
                // absolute URL string throws and is shown as the error text.
                return (UIElement)System.Windows.Application.LoadComponent(new Uri(XamlUrl,UriKind.Relative));
            }
            catch (Exception ex)
            {
                return new TextBlock() { Text = ex.Message };
            }
        }
    }
}
