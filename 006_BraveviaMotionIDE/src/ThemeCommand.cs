/*
 * Switches the application's theme to the one named by the string parameter. Initialize subscribes
 * to machine-state and theme-change events. Both handlers post a CanExecuteChanged raise through
 * the runtime's BeginCall so command sources query enablement again. In designer mode nothing is
 * subscribed and the command stays disabled.
 */
namespace Bravevia.Motion.IDE
{
    using System;
    using System.Linq;
    using System.Windows;

    using Bravevia.MotionControl.Core;

    /// <summary>
    /// 切换风格主题命令
    /// </summary>
    public class ThemeCommand : CommandBase
    {
        /// <summary>
        /// 设置命令绑定对象
        /// </summary>
        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }

            // Registered once per command instance when Initialize runs.
            MCRuntime.Instance.Machine.StateChanged += this.OnMachineStateChanged;
            ThemeManager.OnChangedTheme += this.OnThemeManagerChangedTheme;
        }


        /// <summary>
        /// 风格改变事件反应函数
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void OnThemeManagerChangedTheme(object sender, ChangedThemeEventAgrs e)
        {
            // A theme switch changes the current theme, so the buttons for the old and new themes
            // swap their enabled state.
            MCRuntime.Instance.Application.BeginCall(new Action(this.OnRaiseCanExecuteChanged), null);
        }

        /// <summary>
        /// 机床状态改变处理函数
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">机床状态切换事件参数</param>
        private void OnMachineStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            MCRuntime.Instance.Application.BeginCall(new Action(this.OnRaiseCanExecuteChanged), null);
        }

        /// <summary>
        /// 判断命令是否可执行
        /// </summary>
        /// <param name="parameter">命令参数，参数必须是切换性风格名称参数</param>
        /// <returns>如果可执行命令，则返回true，否则返回false</returns>
        public override bool CanExecute(object parameter)
        {
            if (MCRuntime.IsDesignerMode)
            {
                return false;
            }
            // Enabled only when the parameter names a known theme other than the current one and
            // the machine allows parameter changes; for example, with "Dark" current, both "Dark"
            // and an unknown name leave the command disabled.
            return (Application.Current != null
                && MCRuntime.Instance.Machine.CanModifyParameter
                && parameter != null && parameter is string
                && (ThemeManager.Current != null && ThemeManager.Current.ThemeName != (string)parameter)
                && (ThemeManager.Themes != null && ThemeManager.Themes.FirstOrDefault(d => d.ThemeName == (string)parameter) != null));
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">命令参数，参数必须是切换性风格名称参数</param>
        public override void Execute(object parameter)
        {
            // Applies the theme by name to the running application.
            ThemeManager.ApplyTheme(Application.Current, (string)parameter);
        }
    }
}
