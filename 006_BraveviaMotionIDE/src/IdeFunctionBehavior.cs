/*
 * Behavior that hosts an IdeFunction as its XAML content for as long as it is attached, with no
 * trigger; the function then runs only from its own Loaded, Unloaded and timer handlers. Attach
 * and detach follow the same steps as IdeFunctionAction. The one difference is that
 * IsBehaviorOrAction is set to true, which tells subclasses not to toggle the element's IsEnabled
 * on busy state.
 */
namespace Bravevia.Motion.IDE
{
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Markup;
    using Bravevia.MotionControl.Core;

    /// <summary>
    /// IDE功能行为类
    /// </summary>
    [ContentProperty("TargetFunction")]
    public class IdeFunctionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// 目标Ide功能属性
        /// </summary>
        public static readonly DependencyProperty TargetFunctionProperty =
            DependencyProperty.Register("TargetFunction",
                                        typeof(IdeFunction),
                                        typeof(IdeFunctionBehavior),
                                        new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置目标Ide功能
        /// </summary>
        [System.ComponentModel.Category("行为功能")]
        [System.ComponentModel.Description("用于建立某一特定功能的")]
        public IdeFunction TargetFunction
        {
            get
            {
                return (IdeFunction)GetValue(TargetFunctionProperty);
            }

            set
            {
                SetValue(TargetFunctionProperty, value);
            }
        }

        /// <summary>
        /// 当功能被附加行为的时候执行
        /// </summary>
        protected override void OnAttached()
        {
            if (this.TargetFunction == null)
            {
                base.OnAttached();
                return;
            }

            // The function gets the element first so its Condition can look at it; the element is
            // cleared below if the condition fails.
            this.TargetFunction.AssociatedObject = this.AssociatedObject;
            if (this.Condition == false)
            {
                //如果条件不成立时，就退出次操作功能
                this.TargetFunction.AssociatedObject = null;
                base.OnAttached();
                return;
            }

            // True marks the behavior host, so the timer handlers in IdeFunctionParameter and
            // CallMethodBehavior leave IsEnabled alone.
            this.TargetFunction.IsBehaviorOrAction = true;
            this.TargetFunction.AssociatedObject = this.AssociatedObject;
            this.TargetFunction.OnAttached();

            base.OnAttached();
        }

        /// <summary>
        /// 获取功能条件是否允许
        /// </summary>
        protected bool Condition
        {
            get
            {
               return (this.TargetFunction != null && this.TargetFunction.Condition);
            }
        }

        /// <summary>
        /// 当功能被脱离行为的时候执行
        /// </summary>
        protected override void OnDetaching()
        {
            // Same test as at attach, so a function that was never attached is not detached.
            if (this.Condition == false)
            {
                //如果条件不成立时，就退出次操作功能
                base.OnDetaching();
                return;
            }

            // Cleared after the function's OnDetaching, which reads AssociatedObject to unhook
            // events and so throws when it is null.
            this.TargetFunction.OnDetaching();
            this.TargetFunction.AssociatedObject = null;

            base.OnDetaching();
        }
    }
}
