/*
 * Pairs a value's string form with the text to display for it. Both are dependency properties that
 * default to the empty string, so lists of these can be declared in XAML and bound. As a Freezable
 * it can be frozen and cloned. CreateInstanceCore makes the empty copy from the instance's runtime
 * type through its parameterless constructor, and the base Freezable then copies the property
 * values into it.
 */
namespace Bravevia.Motion.IDE
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// IDE值字典
    /// </summary>
    [Description("值描述")]
    public class IdeValueDescription : Freezable
    {
        /// <summary>
        /// 值属性项
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
            "Value", typeof(string), typeof(IdeValueDescription), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 描述属性项
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(
            "Description", typeof(string), typeof(IdeValueDescription), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 获取或设置值的字符串表示
        /// </summary>
        [Description("值的字符串表示")]
        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置将要显示值的描述形式
        /// </summary>
        [Description("将要显示值的描述形式")]
        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }

            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// 创建实例的核心部分
        /// </summary>
        /// <returns>返回一个实例对象</returns>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }
}
