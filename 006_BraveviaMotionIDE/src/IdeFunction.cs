/*
 * Base for UI functions that attach to a FrameworkElement through IdeFunctionBehavior or
 * IdeFunctionAction. The host sets AssociatedObject and IsBehaviorOrAction, then calls OnAttached,
 * which hooks the element's Loaded and Unloaded events to virtual handlers that subclasses
 * override. OnDetaching unhooks them and needs AssociatedObject to still be set. Deriving from
 * Freezable lets instances be declared as XAML content, and CreateInstanceCore builds copies by
 * runtime type.
 */
namespace Bravevia.Motion.IDE
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Bravevia.MotionControl.Core;

    /// <summary>
    /// Ide功能类
    /// </summary>
    public abstract class IdeFunction : Freezable, IIdeFunction
    {
        /// <summary>
        /// 相关视觉元素成员
        /// </summary>
        private Window windowCache;

        /// <summary>
        /// 获取或设置相关视觉元素
        /// </summary>
        public FrameworkElement AssociatedObject { get; protected internal set; }

        /// <summary>
        /// 获取功能条件是否允许
        /// </summary>
        public virtual bool Condition
        {
            // By default every function may run; both hosts read this before attaching and before
            // invoking, and skip the function when it is false.
            get { return true; }
        }

        /// <summary>
        /// 获取或设置当前功能是否被behavior或action 进行调用
        /// </summary>
        public bool IsBehaviorOrAction { protected internal get; set; }

        /// <summary>
        /// 调用函数
        /// </summary>
        /// <param name="parameter">参数</param>
        public virtual void Invoke(object parameter)
        {
        }
        /// <summary>
        /// 当功能被附加行为的时候执行
        /// </summary>
        public virtual void OnAttached()
        {
            // AssociatedObject must be set before this call or these lines throw; both hosts
            // assign it first.
            this.AssociatedObject.Loaded += this.OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded += this.OnAssociatedObjectUnloaded;
        }

        /// <summary>
        ///当功能被脱离行为的时候执行
        /// </summary>
        public virtual void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded -= this.OnAssociatedObjectUnloaded;
        }

        /// <summary>
        /// 当视觉元素unLoaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected virtual void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 当视觉元素Loaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">e事件参数</param>
        protected virtual void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 搜索 窗口
        /// </summary>
        /// <returns>窗口</returns>
        protected Window SearchWindow()
        {
            if (this.AssociatedObject == null)
            {
                return null;
            }

            // The first window found is kept and returned on later calls, even if the element is
            // later moved to another window.
            if (this.windowCache != null)
            {
                return this.windowCache;
            }

            // Walks visual parents from the element upward; an element not yet in a visual tree
            // has no parent, so the loop ends and null is returned.
            for (DependencyObject d = this.AssociatedObject; d != null; d = VisualTreeHelper.GetParent(d))
            {
                if (d is Window)
                {
                    this.windowCache = d as Window;
                    return this.windowCache;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取数控系统 是否很忙
        /// </summary>
        protected virtual bool IsBusy
        {
            get
            {
                // Subclasses read this on each timer tick to decide whether to disable or
                // re-enable their element.
                return MCRuntime.Instance.Machine.IsBusy;
            }
        }

        /// <summary>
        /// 创建实例核心
        /// </summary>
        /// <returns>返回一个实例</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Copies are made through the parameterless constructor of the actual subclass, so
            // every subclass used as a Freezable needs one.
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }
}
