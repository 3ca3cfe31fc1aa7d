/*
 * An operand whose numeric Value is read from and written back into a free-form Content dependency
 * property, which XAML can set as element content.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 指定的固定变量，使用Content表达替换式影响的变量
    /// </summary>
    [ContentProperty("Content")]
    public class IdeRegularOperand : IdeOperand
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(IdeRegularOperand), new PropertyMetadata(null));
        [Description("指定的变量内容")]
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        [Browsable(false)]
        public override double Value
        {
            get
            {
                // Without content or a name, the inherited value is used. Otherwise Content is
                // converted, so a string "2.5" reads as 2.5 under the current culture. Content
                // that cannot be converted also falls back to base.Value.
                if (Content == null || string.IsNullOrWhiteSpace(Name))
                {
                    return base.Value;
                }
                try
                {
                    return (double)Convert.ChangeType(Content, typeof(double));
                }
                catch (Exception)
                {
                    return base.Value;
                }
            }
            set
            {
                if (Content == null || string.IsNullOrWhiteSpace(Name))
                {
                    Content = value;
                    return;
                }
                try
                {
                    // Writes keep Content's existing type. With Content of type int, setting 4.7
                    // stores 5; with a string Content, the text of the number is stored. A failed
                    // conversion leaves Content unchanged and raises nothing.
                    Content = Convert.ChangeType(value, Content.GetType());
                }
                catch (Exception)
                {
                }
            }

        }
    }
}
