/*
 * Registers a KeyBinding on the hosting window while the associated element is loaded and removes
 * it on unload, so the shortcut is live only while that element is. If the binding has no command
 * of its own and the element is a command source, such as a button, the element's command,
 * parameter and target are first copied onto the binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 快捷键行为
    /// </summary>
    [Description("快捷键行为")]
    public class IdeShortcutKey : IdeFunction
    {
        public static readonly DependencyProperty KeyBindingProperty = DependencyProperty.Register("KeyBinding", typeof(KeyBinding), typeof(IdeShortcutKey), new PropertyMetadata(null));
        [Category("快捷键绑定设定")]
        [Description("用于设定调用弹出信息的对话框的快捷键")]
        public KeyBinding KeyBinding
        {
            get { return (KeyBinding)GetValue(KeyBindingProperty); }
            // Assigning the same binding again is skipped, avoiding a redundant property change.
            set { if (KeyBinding != value) { SetValue(KeyBindingProperty, value); } }
        }

        /// <summary>
        /// 在目标对象被加载后执行的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Both handlers do nothing when there is no binding or when SearchWindow finds no
            // window.
            if (KeyBinding == null)
            {
                return;
            }
            Window window = this.SearchWindow();
            if (window == null)
            {
                return;
            }
            // The copy happens only once. After the first load the binding owns a command, so
            // later reloads keep it even if the element's command has changed.
            if (KeyBinding.Command == null && AssociatedObject is ICommandSource)
            {
                var btn = (ICommandSource)AssociatedObject;
                KeyBinding.Command = btn.Command;
                KeyBinding.CommandParameter = btn.CommandParameter;
                KeyBinding.CommandTarget = btn.CommandTarget;
            }
            window.InputBindings.Add(KeyBinding);
        }

        /// <summary>
        /// 在目标对象被卸载后执行的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            if (KeyBinding == null)
            {
                return;
            }
            Window window = this.SearchWindow();
            if (window == null)
            {
                return;
            }
            // Removal is by instance, so the binding must be the same object that was added on
            // load.
            window.InputBindings.Remove(KeyBinding);
        }

        [Conditional("DEBUG")]
        void WriteShortcutKeyBehaviorInfo()
        {
            var binding = KeyBinding;
        }

        [Conditional("DEBUG")]
        void WriteLoadShortcutKeyBehavior()
        {
        }

        [Conditional("DEBUG")]
        void WriteUnLoadShortcutKeyBehavior()
        {
        }
    }
}
