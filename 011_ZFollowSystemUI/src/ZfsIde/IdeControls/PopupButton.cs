/*
 * Button subclass that carries two command and parameter pairs, for up and down clicks, as
 * dependency properties so XAML can bind them. This class never invokes the commands itself.
 * Without metadata, all four properties default to null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    /// <summary>
    /// 带向上、向下点击命令的按钮
    /// </summary>
    public class PopupButton : Button
    {
        /// <summary>
        /// 向上点击时的命令
        /// </summary>
        public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register("UpCommand", typeof(ICommand), typeof(PopupButton));

        /// <summary>
        /// Typed as ICommand, so only command objects can be bound; the value is stored unchanged.
        /// </summary>
        public ICommand UpCommand
        {
            get { return (ICommand)GetValue(UpCommandProperty); }
            set { SetValue(UpCommandProperty, value); }
        }

        /// <summary>
        /// 向上点击时的命令参数
        /// </summary>
        public static readonly DependencyProperty UpCommandParameterProperty = DependencyProperty.Register("UpCommandParameter", typeof(object), typeof(PopupButton));
        /// <summary>
        /// Typed as object, so any value, including null, can be passed along as the up command's
        /// parameter.
        /// </summary>
        public object UpCommandParameter
        {
            get { return GetValue(UpCommandParameterProperty); }
            set { SetValue(UpCommandParameterProperty, value); }
        }

        /// <summary>
        /// 向下点击时的命令
        /// </summary>
        public static readonly DependencyProperty DownCommandProperty = DependencyProperty.Register("DownCommand", typeof(ICommand), typeof(PopupButton));
        /// <summary>
        /// Stored independently of UpCommand; the two are never linked or compared here.
        /// </summary>
        public ICommand DownCommand
        {
            get { return (ICommand)GetValue(DownCommandProperty); }
            set { SetValue(DownCommandProperty, value); }
        }

        /// <summary>
        /// 向下点击时命令参数
        /// </summary>
        public static readonly DependencyProperty DownCommandParameterProperty = DependencyProperty.Register("DownCommandParameter", typeof(object), typeof(PopupButton));
        /// <summary>
        /// Like UpCommandParameter, this accepts any value and defaults to null.
        /// </summary>
        public object DownCommandParameter
        {
            get { return GetValue(DownCommandParameterProperty); }
            set { SetValue(DownCommandParameterProperty, value); }
        }
    }
}
