/*
 * Base for functions that refresh a displayed parameter on a timer and can bind a keyboard
 * shortcut to themselves. When the element loads, it hooks visibility changes and adds the
 * KeyBinding to the containing window if the element is visible. If IsRealTime is set, it also
 * subscribes OnTimerTick to the shared timer. Unloading removes the binding from every open window
 * and undoes the rest. Each tick on a visible element may sync IsEnabled with the busy state, then
 * calls the subclass's Show.
 */
namespace Bravevia.Motion.IDE
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Bravevia.MotionControl.Core;
    using Bravevia.Utility;

    /// <summary>
    /// ide功能参数抽象类
    /// </summary>
    public abstract class IdeFunctionParameter : IdeFunction
    {
        /// <summary>
        /// 函数调用函数
        /// </summary>
        public abstract void Show();

        /// <summary>
        /// 获取或设置当前结果是否是实时的属性项
        /// </summary>
        public static readonly DependencyProperty IsRealTimeProperty =
            DependencyProperty.Register(
            "IsRealTime", typeof(bool), typeof(IdeFunctionParameter), new PropertyMetadata(true));

        /// <summary>
        /// 允许系统在繁忙时调用行为的属性项
        /// </summary>
        public static readonly DependencyProperty IsAllowBusyInvokeProperty =
            DependencyProperty.Register(
            "IsAllowBusyInvoke", typeof(bool), typeof(IdeFunctionParameter), new PropertyMetadata(false));

        /// <summary>
        /// 快捷建属性项
        /// </summary>
        public static readonly DependencyProperty KeyBindingProperty =
            DependencyProperty.Register(
            "KeyBinding", typeof(KeyBinding), typeof(IdeFunctionParameter), new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置当前结果是否是实时
        /// </summary>
        [Description("实时参数，用于不断把参数值更新到界面上")]
        public virtual bool IsRealTime
        {
            get
            {
                return (bool)this.GetValue(IsRealTimeProperty);
            }

            set
            {
                this.SetValue(IsRealTimeProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置当前行为是否允许系统在繁忙时调用
        /// </summary>
        [Description("是否允许系统在繁忙时调用行为")]
        public bool IsAllowBusyInvoke
        {
            get
            {
                return (bool)this.GetValue(IsAllowBusyInvokeProperty);
            }

            set
            {
                this.SetValue(IsAllowBusyInvokeProperty, value);
            }
        }

        /// <summary>
        /// 获取或设置快捷建
        /// </summary>
        [Category("快捷键绑定设定")]
        [Description("用于设定调用弹出信息的对话框的快捷键")]
        public KeyBinding KeyBinding
        {
            get
            {
                return (KeyBinding)this.GetValue(KeyBindingProperty);
            }

            set
            {
               // The comparison is by reference, so assigning the same KeyBinding object again
               // skips SetValue.
               if (this.KeyBinding !=value)
               {
                 this.SetValue(KeyBindingProperty, value);
               }
            }
        }

        /// <summary>
        /// 当视觉元素Loaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">e事件参数</param>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Hooked on every load and unhooked on every unload, so between those events the
            // shortcut follows the element's visibility.
            this.AssociatedObject.IsVisibleChanged += this.OnAssociatedObjectIsVisibleChanged;
            // A hidden element gets its binding later, from the visibility handler, when it
            // becomes visible.
            if (this.KeyBinding != null && this.AssociatedObject.IsVisible == true)
            {
                this.AddCommand();
            }

            if (this.IsRealTime == true)
            {
                SigletonTimerInterval.OnTimerInterval += this.OnTimerTick; 
            }
        }

        /// <summary>
        /// 添加命令
        /// </summary>
        private void AddCommand()
        {
            // The binding goes to the window found by walking the visual tree, which SearchWindow
            // keeps after the first hit.
            Window w = this.SearchWindow();
            if (w == null)
            {
                return;
            }
            if (this.KeyBinding == null)
            {
                return;
            }

            // Adding is skipped when this same binding object is already in the window's list. The
            // check applies only when a command is set, but a null command is filled in just
            // below, before the add.
            if (this.KeyBinding.Command != null && w.InputBindings.Contains(this.KeyBinding)==true )
            {
                return;
            }

            if (this.KeyBinding.Command == null)
            {
                // Created once and kept on the binding, so later visibility changes reuse the same
                // command.
                this.KeyBinding.Command = new DelegateCommand(delegate(object d)
                {
                    // IsRunning, not IsBusy, decides here; a key press during a run logs an
                    // information event and does nothing else.
                    if (MCRuntime.Instance.Machine.IsRunning)
                    {
                        Log.ShowEvent("s.system.busing", LogLevel.Information, Properties.Resources.Log_SystemBusy);
                        return;
                    }
                    // Invoke is the virtual from IdeFunction; the element receives focus after the
                    // function runs.
                    this.Invoke(null); this.AssociatedObject.Focus();
                });

            }

            w.InputBindings.Add(this.KeyBinding);
        }

        /// <summary>
        /// 移除命令
        /// </summary>
        private void RemoveCommand()
        {
            if (this.KeyBinding == null)
            {
                return;
            }

            // Removes the binding from every application window, since the window it was added to
            // is not tracked.
            foreach (var v in Application.Current.Windows)
            {
                if (v is Window)
                {
                    ((Window)v).InputBindings.Remove(this.KeyBinding);
                }
            }
        }


        /// <summary>
        /// 当视觉元素 IsVisibleChanged 时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">DependencyPropertyChangedEventArgs 参数</param>
        private void OnAssociatedObjectIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible adds the shortcut and becoming hidden removes it, so shortcuts act
            // only for visible elements.
            if ((bool)e.NewValue == true)
            {
                this.AddCommand();
                return;
            }

            if ((bool)e.OldValue == true)
            {
                this.RemoveCommand();
            }
        }

        /// <summary>
        /// 当视觉元素unLoaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            // The shortcut is removed first, then the timer and visibility hooks are dropped.
            this.RemoveCommand();

            if (this.IsRealTime == true)
            {
                SigletonTimerInterval.OnTimerInterval -= this.OnTimerTick;
              }  
              this.AssociatedObject.IsVisibleChanged -= this.OnAssociatedObjectIsVisibleChanged;
        }

        /// <summary>
        /// 定时器触发时执行
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">e事件参数</param>
        protected virtual void OnTimerTick(object sender, System.EventArgs e)
        {
            // Hidden elements skip both the enable toggle and the Show refresh, though they stay
            // subscribed to the timer.
            if (this.AssociatedObject.IsVisible == false)
            {
                return;
            }

            // Only action-hosted functions that do not allow busy invocation follow the busy
            // state. While IsBusy is true the element is disabled, and once it turns false the
            // element is enabled again; IsEnabled is written only on a change.
            if (this.IsBehaviorOrAction == false && this.IsAllowBusyInvoke == false)
            {
                if (this.IsBusy == true && this.AssociatedObject.IsEnabled == true)
                {
                    this.AssociatedObject.IsEnabled = false;
                }
                else if (this.IsBusy == false && this.AssociatedObject.IsEnabled == false)
                {
                    this.AssociatedObject.IsEnabled = true;
                }
            }
              // Subclasses read their value here and push it to the UI on each tick.
              Show();
        }
    }
}
