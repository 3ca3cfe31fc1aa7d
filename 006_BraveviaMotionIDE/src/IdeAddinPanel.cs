/*
 * Attaches to an element that accepts children and fills it with add-in pages built from
 * VirtualDirectory. Add-in types under the directory are built, and those that are IPageContent
 * are kept. They are sorted by Number and added as TabItems for a TabControl, ListBoxItems for a
 * ListBox, or raw content otherwise. A page that throws while being added is replaced by a Button
 * showing the exception message, and the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.ComponentModel;

namespace Bravevia.Motion.IDE
{
    public class IdeAddinPanel : IdeFunction
    {
        #region mef管理定义
        /// <summary>
        /// This sorts pages by ascending Number. For example, pages numbered 3, 1, 2 end up in the
        /// order 1, 2, 3.
        /// </summary>
        private static Comparison<IPageContent> comparison = (a, b) => (a.Number >= b.Number ? 1 : -1);
        #endregion 

        #region 附加属性
        /// <summary>
        /// VirtualDirectory
        /// </summary>
        public static readonly DependencyProperty VirtualDirectoryProperty = DependencyProperty.Register("VirtualDirectory", typeof(string), typeof(IdeAddinPanel), new PropertyMetadata(string.Empty
            , null, null));
        /// <summary>
        /// 加载插件的虚拟路径，必须是‘/NcStudio/Runtime/IDE/’开头
        /// </summary>
        [Description("加载插件的虚拟路径，必须是‘/NcStudio/Runtime/IDE/’开头")]
        public string VirtualDirectory
        {
            get { return (string)GetValue(VirtualDirectoryProperty); }
            set { SetValue(VirtualDirectoryProperty, value); }
        }
        #endregion

        #region  IDE
        #region 格式化部分
        /// <summary>
        /// 已加载的页面集合
        /// </summary>
        private System.Collections.Generic.List<IPageContent> pageList = new System.Collections.Generic.List<IPageContent>();

        /// <summary>
        /// 将扩展文件创建成类型，生成Page或者UserControl
        /// </summary>
        /// <param name="path"></param>
        private System.Collections.Generic.List<IPageContent> GetPages(string path)
        {
            IAddInType[] addinTypes = MCRuntime.Instance.AddIns.GetAddInTypes(path, false).ToArray();
            IPageContent page;
            foreach (IAddInType type in addinTypes)
            {
                // Built add-ins that are not IPageContent are dropped silently.
                page = MCRuntime.Instance.AddIns.BuildAddIn(type) as IPageContent;
                if (page != null)
                {
                    // Pages are appended to the pageList field, not to a local list. The returned
                    // list therefore also holds pages from any earlier call.
                    pageList.Add(page);
                }
            }
            pageList.Sort(comparison);
            return pageList;
        }
        /// <summary>
        /// UI对象集合创建
        /// </summary>
        private void CreateMainPages()
        {
            // Nothing is loaded unless the path is non-blank and starts with the required prefix.
            // A blank path or any other path leaves the element empty.
            if (string.IsNullOrWhiteSpace(VirtualDirectory) || !VirtualDirectory.StartsWith("/NcStudio/Runtime/IDE/"))
            {
                return;
            }
            var parent = AssociatedObject as IAddChild;
            if (parent == null)
            {
                return;
            }
            var pages = GetPages(VirtualDirectory);

            foreach (var page in pages)
            {
                try
                {
                    // For a TabControl, Title becomes the visible tab header.
                    if (AssociatedObject is TabControl)
                    {
                        var tabItem = new TabItem();
                        tabItem.Header = page.Title;
                        tabItem.Content = page.Content;
                        parent.AddChild(tabItem);
                    }
                    else if (AssociatedObject is ListBox)
                    {
                        var listBoxItem = new ListBoxItem();
                        // For a ListBox, Title goes into Tag, so it is not displayed as item text.
                        listBoxItem.Tag = page.Title;
                        listBoxItem.Content = page.Content;
                        parent.AddChild(listBoxItem);
                    }
                    else
                    {
                        parent.AddChild(page.Content);
                    }
                }
                catch (Exception ex)
                {
                    // One failing page does not stop the rest. Its slot shows the exception
                    // message as a Button.
                    parent.AddChild(new Button() { Content = ex.Message });
                    continue;
                }
            }
        }
        #endregion

        public override void OnAttached()
        {
            // Pages are built once, at attach time. Later changes to VirtualDirectory do not
            // rebuild them.
            if (AssociatedObject is IAddChild)
            {
                CreateMainPages();
            }
        }
        #endregion
    }


}
