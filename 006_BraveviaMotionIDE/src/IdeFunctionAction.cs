/*
 * Trigger action that hosts an IdeFunction declared as its XAML content and passes each trigger
 * firing to the function's Invoke. On attach it lends the function its element and checks the
 * function's Condition with the element set. If the check fails it clears the element again;
 * otherwise it marks the function as action-hosted and calls its OnAttached. Detaching reverses
 * this. Setting IsBehaviorOrAction to false here is what makes subclasses manage the element's
 * IsEnabled from their timer.
 */
namespace Bravevia.Motion.IDE
{
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Controls;
    using System.ComponentModel;
    using System.Windows.Markup;
    using Bravevia.MotionControl.Core;

    /// <summary>
    /// Ide功能行为类
    /// </summary>
    [ContentProperty("TargetFunction")]
    public class IdeFunctionAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// 目标Ide功能属性
        /// </summary>
        public static readonly DependencyProperty TargetFunctionProperty =
            DependencyProperty.Register("TargetFunction",
                                        typeof(IdeFunction),
                                        typeof(IdeFunctionAction),
                                        new PropertyMetadata(null));

        /// <summary>
        /// 获取或设置目标Ide功能
        /// </summary>
        [Category("行为功能")]
        [Description("用于建立某一特定功能的")]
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

            // Set before Condition is read so that a subclass's Condition can inspect the element.
            this.TargetFunction.AssociatedObject = this.AssociatedObject;
            if (this.Condition == false)
            {
                //如果条件不成立时，就退出次操作功能
                this.TargetFunction.AssociatedObject = null;
                base.OnAttached();
                return;
            }

            // False marks the action host; IdeFunctionBehavior sets true on the same property.
            this.TargetFunction.IsBehaviorOrAction = false;
            this.TargetFunction.AssociatedObject = this.AssociatedObject;
            // Hooks Loaded and Unloaded on the element just assigned.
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
            // Uses the same Condition test as OnAttached, so a function that was skipped at attach
            // is also skipped here.
            if (this.Condition == false)
            {
                //如果条件不成立时，就退出次操作功能
                base.OnDetaching();
                return;
            }

            // The element is cleared after the function's OnDetaching, which unhooks Loaded and
            // Unloaded through AssociatedObject and therefore throws when it is null.
            this.TargetFunction.OnDetaching();
            this.TargetFunction.AssociatedObject = null;

            base.OnDetaching();
        }

        /// <summary>
        /// 执行操作，调用绑定功能的invoke函数
        /// </summary>
        /// <param name="parameter">参数</param>
        protected override void Invoke(object parameter)
        {
            // Trigger firings are dropped while there is no function or its Condition is false.
            if (this.Condition == false)
            {
                //如果条件不成立时，就退出次操作功能
                return;
            }

            // The trigger's parameter is passed through unchanged.
            this.TargetFunction.Invoke(parameter);
        }
    }
}
