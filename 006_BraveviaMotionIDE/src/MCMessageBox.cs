/*
 * Wraps MessageBox and the input boxes as the system's dialogs. The Show overloads pass straight
 * through to MessageBox. Typed input goes through InputStringBox with a validating condition, so
 * the box stays open until the text converts, and the text is converted again after OK.
 * ShowModifyParameterBox picks a boolean box or a text box from the runtime type of the current
 * value, then writes and saves the converted value.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 系统的对话框：消息框，以及建立在输入框（InputStringBox、InputBoolenBox、InputSelectDialog）上的
    /// 字符串、数值、行号范围和参数修改对话框
    /// </summary>
    public static class MCMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return MessageBox.Show(messageBoxText, caption);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
            MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon, defaultResult, options);
        }

        /// <summary>
        /// 没有所有者窗口时居中于屏幕
        /// </summary>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Uses the ownerless overload when owner is null, so the box is placed on the screen
            // rather than over a window.
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button, icon)
                : MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }

        /// <summary>
        /// 输入字符串；确定时 result 为输入的字符串，condition 不成立时显示 notConditionMessage 并留在对话框中
        /// </summary>
        public static bool? ShowString(Window owner, string messageText, string caption, string current, out string result,
            Func<string, bool> condition = null, string notConditionMessage = "")
        {
            return InputStringBox.Show(owner, messageText, caption, current, out result, condition, notConditionMessage);
        }

        /// <summary>
        /// 输入数值；输入不是数值时提示数据类型错误并留在对话框中
        /// </summary>
        public static bool? ShowDouble(Window owner, string messageText, string caption, double current, out double result)
        {
            string text;
            double value;
            // The parsed value is thrown away, because the lambda only decides whether OK is
            // accepted. For example, in a culture with comma decimals "1,5" passes, while "1.5.0"
            // keeps the box open.
            bool? ok = InputStringBox.Show(owner, messageText, caption, current.ToString(CultureInfo.CurrentCulture), out text,
                d => double.TryParse(d, NumberStyles.Float, CultureInfo.CurrentCulture, out value),
                Properties.Resources.MC_DataTypeError);
            // Parse cannot throw here, since OK was only accepted after the same TryParse
            // succeeded. On cancel or close (false or null), the caller gets current back.
            result = ok == true ? double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture) : current;
            return ok;
        }

        /// <summary>
        /// 在 min～max 之间选择一个行号范围
        /// </summary>
        public static bool? ShowSelectDialog(string messageText, string caption, int min, int max, out int start, out int end)
        {
            Tuple<int, int> range;
            // The active window becomes the owner, min and max go in as one tuple, and the chosen
            // range comes back as another.
            bool? ok = InputSelectDialog.Show(Application.Current.GetActiveWindow(), messageText, caption, Tuple.Create(min, max), out range);
            start = range.Item1;
            end = range.Item2;
            return ok;
        }

        public static bool ShowModifyParameterBox(ParameterNodeView parameterNodeView)
        {
            return ShowModifyParameterBox(Application.Current.GetActiveWindow(), parameterNodeView);
        }

        /// <summary>
        /// 修改参数：布尔参数用 InputBoolenBox，其它参数用 InputStringBox（输入须能换算为参数值的类型）。
        /// 确定后写入参数（验证失败时参数恢复原值并抛出异常）并保存，返回是否已修改。
        /// </summary>
        public static bool ShowModifyParameterBox(Window owner, ParameterNodeView parameterNodeView)
        {
            // Without a node no dialog is shown, and false is returned just as for a cancel.
            if (parameterNodeView == null || parameterNodeView.ParameterNode == null)
            {
                return false;
            }
            object current = parameterNodeView.Value;
            string text = parameterNodeView.Description;
            string caption = parameterNodeView.Name;
            object value;
            if (current is bool)
            {
                bool result;
                if (InputBoolenBox.Show(owner, text, caption, (bool)current, out result) != true)
                {
                    return false;
                }
                value = result;
            }
            else
            {
                // A null current value is edited as a string, so any text is accepted and stored
                // as text.
                Type type = current == null ? typeof(string) : current.GetType();
                string result;
                // The condition converts the text to the current value's type. With an int
                // parameter, "12" passes, while "1.5" or "abc" fails and shows the data-type
                // error.
                if (InputStringBox.Show(owner, text, caption, Convert.ToString(current), out result,
                    d => ChangeType(d, type) != null, Properties.Resources.MC_DataTypeError) != true)
                {
                    return false;
                }
                // The text is converted a second time, and the check above ensures the result is
                // not null.
                value = ChangeType(result, type);
            }
            // The value is written before saving, so if the setter's validation throws, Save is
            // never reached.
            parameterNodeView.Value = value;
            parameterNodeView.Save();
            return true;
        }

        /// <summary>
        /// Any conversion exception becomes null, so the caller's check cannot throw. Both
        /// "99999999999" to int (overflow) and "abc" give null.
        /// </summary>
        private static object ChangeType(string text, Type type)
        {
            try
            {
                return Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
