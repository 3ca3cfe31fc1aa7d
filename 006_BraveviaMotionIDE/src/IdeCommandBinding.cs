/*
 * Binds a command looked up by name in MCCommands to a ButtonBase or MenuItem when the element
 * loads, and clears it on unload. Condition limits this to elements that are ICommandSource.
 * CommandParameter is copied alongside the command. If the machine is running at load time, an
 * error is logged and the element is left without a command.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// IdeCommandBinding
    /// </summary>
    /// <seealso cref="Bravevia.Motion.IDE.IdeFunction" />
    public class IdeCommandBinding : IdeFunction
    {
        #region Dependency Properties

        /// <summary>
        /// CommandName
        /// </summary>
        public static readonly DependencyProperty CommandNameProperty = DependencyProperty.Register("CommandName", typeof(string),
            typeof(IdeCommandBinding), new PropertyMetadata(string.Empty));
        #endregion
        /// <summary>
        /// 命令名称
        /// </summary>
        [System.ComponentModel.Description("命令名称")]
        [System.ComponentModel.Category("命令名称")]
        public string CommandName
        {
            get { return (string)GetValue(CommandNameProperty); }
            set
            {
                // The wrapper skips SetValue when the value is unchanged. XAML and bindings set
                // the dependency property directly, bypassing this check.
                if (CommandName != value)
                {
                    SetValue(CommandNameProperty, value);
                }
            }
        }

        /// <summary>
        /// CommandParameter
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object),
            typeof(IdeCommandBinding), null);

        /// <summary>
        /// 命令参数
        /// </summary>
        [System.ComponentModel.Category("命令参数")]
        [System.ComponentModel.Description("命令参数")]
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// 绑定命令
        /// </summary>
        protected System.Windows.Input.ICommand Command
        {
            // The command is looked up by CommandName on every read, so a name change takes effect
            // at the next load.
            get { return MCCommands.GetCommand(CommandName); }
        }

        /// <summary>
        /// 获取一个值，该值指示本次操作是否应该被执行。
        /// </summary>
        /// <returns>
        ///  是否应该执行本次操作。
        /// </returns>
        public override bool Condition
        {
            get
            {
                // Other ICommandSource elements pass this check but are neither bound nor cleared
                // by the load and unload handlers.
                return (AssociatedObject is System.Windows.Input.ICommandSource);
            }
        }

        /// <summary>
        /// 与目标对象对象完成绑定Command前
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // The machine is checked only at load time. An element loaded while running gets no
            // command until it loads again.
            if (MCRuntime.Instance.Machine.IsRunning)
            {
                Log.ShowEvent("s.system.busing", LogLevel.Error, Motion.IDE.Properties.Resources.Log_SystemBusy);
                return;
            }

            if (AssociatedObject is ButtonBase)
            {
                // These are local values, so they replace any command binding set in XAML on the
                // element.
                AssociatedObject.SetValue(ButtonBase.CommandProperty, Command);
                AssociatedObject.SetValue(ButtonBase.CommandParameterProperty, CommandParameter);
            }
            else if (AssociatedObject is System.Windows.Controls.MenuItem)
            {
                AssociatedObject.SetValue(System.Windows.Controls.MenuItem.CommandProperty, Command);
                AssociatedObject.SetValue(System.Windows.Controls.MenuItem.CommandParameterProperty, CommandParameter);
            }
        }

        /// <summary>
        /// 断开目标对象的绑定方法
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject is ButtonBase)
            {
                // Setting null leaves a local null value rather than clearing the property. A
                // binding replaced at load is not restored.
                AssociatedObject.SetValue(ButtonBase.CommandProperty, null);
                AssociatedObject.SetValue(ButtonBase.CommandParameterProperty, null);
            }
            else if (AssociatedObject is System.Windows.Controls.MenuItem)
            {
                AssociatedObject.SetValue(System.Windows.Controls.MenuItem.CommandProperty, null);
                AssociatedObject.SetValue(System.Windows.Controls.MenuItem.CommandParameterProperty, null);
            }
        }
    }
}
