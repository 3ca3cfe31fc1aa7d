using System.Windows;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 页面：标题、序号和界面内容
    /// </summary>
    public interface IPageContent
    {
        /// <summary>
        /// 分页的名称
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 分页序号
        /// </summary>
        int Number { get; }

        /// <summary>
        /// 加载的内容（第一次读取时创建）
        /// </summary>
        UIElement Content { get; }
    }

    /// <summary>
    /// 主题插件
    /// </summary>
    public interface ITheme : IAddIn
    {
        /// <summary>
        /// 主题名称
        /// </summary>
        string ThemeName { get; }

        /// <summary>
        /// 获取主题的资源字典，失败时返回 null
        /// </summary>
        ResourceDictionary GetThemeResourceDictionary();
    }

    /// <summary>
    /// 从 Xaml 文件加载的主题
    /// </summary>
    public interface IXamlTheme : ITheme
    {
    }

    /// <summary>
    /// 从程序集中的资源加载的主题
    /// </summary>
    public interface IAssemblyTheme : ITheme
    {
    }

    /// <summary>
    /// 大文本显示控件的文档：总行数、每屏行数和按行号取行
    /// </summary>
    public interface IHighPerformanceDocment
    {
        int Total { get; }

        int ShowUICount { set; }

        string GetLine(int lineNo);
    }

    /// <summary>
    /// Ide功能（通过行为或动作附加到界面元素）
    /// </summary>
    public interface IIdeFunction
    {
    }
}
