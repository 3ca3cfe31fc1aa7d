/*
 * Opens a modal message box that asks for either a string or a double and stores the answer in
 * Content. Title and Text supply the dialog's title and prompt. Content is both the starting value
 * and the result. IsValueOrString chooses the mode. Content is replaced only when the dialog
 * returns true.
 */
using System;
using System.Windows;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public class IdeShowDialog : IdeFunctionParameter
    {
        #region 弹窗属性

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(IdeShowDialog));

        public string Title
        {
            get
            {
                // A null value reads as an empty string instead of null.
                object val = this.GetValue(IdeShowDialog.TitleProperty);
                if (val != null) return val.ToString();
                return string.Empty;
            }
            set
            {
                if (Title != value)
                    this.SetValue(IdeShowDialog.TitleProperty, value);
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IdeShowDialog));

        public string Text
        {
            get
            {
                object val = this.GetValue(IdeShowDialog.TextProperty);
                if (val != null) return val.ToString();
                return string.Empty;
            }
            set
            {
                if (Text != value)
                    this.SetValue(IdeShowDialog.TextProperty, value);
            }
        }

        /// <summary>
        /// Content is read as the dialog's starting value and overwritten with the confirmed
        /// answer.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(IdeShowDialog));

        public object Content
        {
            get
            {
                return this.GetValue(IdeShowDialog.ContentProperty);
            }
            set
            {
                this.SetValue(IdeShowDialog.ContentProperty, value);
            }
        }


        /// <summary>
        /// False asks for a string, true for a double.
        /// </summary>
        public static readonly DependencyProperty IsValueOrStringProperty = DependencyProperty.Register("IsValueOrString", typeof(bool), typeof(IdeShowDialog));
        /// <summary>
        /// 是否是数值模式
        /// </summary>
        public bool IsValueOrString
        {
            get
            {
                // The property is registered without metadata, so it defaults to false, which
                // means string mode.
                return (bool)this.GetValue(IdeShowDialog.IsValueOrStringProperty);
            }
            set
            {
                if (IsValueOrString != value)
                    this.SetValue(IdeShowDialog.IsValueOrStringProperty, value);
            }
        }
        #endregion

        public override void Invoke(object parameter)
        {
            if (!IsValueOrString)
            {
                var owner = SearchWindow();
                var str = this.Text;
                var title = this.Title;
                string caption = null;
                if (Content != null)
                {
                    // In string mode, Content's text is passed as the fourth argument of
                    // ShowString.
                    caption = Content.ToString();
                }
                string v = string.Empty;
                // The comparison with true means a false or null dialog result leaves Content
                // unchanged.
                if (MCMessageBox.ShowString(owner, str, title, caption, out v) == true)
                {
                    // The entered string replaces Content, so the next Invoke starts from it.
                    Content = v;
                }
            }
            else
            {
                var owner = SearchWindow();
                var str = this.Text;
                var title = this.Title;
                // Content must be convertible to double, or this throws before the dialog opens.
                // For example, "2.5" is parsed with the current culture, and null gives 0.
                var v = Content == null ? 0d : (double)Convert.ChangeType(Content, typeof(double));
                double outValue = 0;
                if (MCMessageBox.ShowDouble(owner, str, title, v, out outValue) == true)
                {
                    // Content becomes a boxed double. A later string-mode Invoke passes its
                    // ToString text instead.
                    Content = outValue;
                }
            }
        }

        public override void Show()
        {

        }
    }
}
