/*
 * Groups several IdeExpression children under one parameter that owns a shared operand collection.
 * Show and Invoke pass through to each child in collection order. Before calling a child, they
 * lend Items to it if its own Items is null, so its expression text can resolve names against the
 * shared operands. Each child then decides from its own IsShowOrSet whether it computes.
 */
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 复合表达式
    /// </summary>
    [Description("复合表达式，统一种类型能够使用多种表达式")]
   [ContentProperty("Items")]
    public class IdeCompositeExpression : IdeFunctionParameter
    {
        /// <summary>
        /// Neither registration supplies a collection default. Without these calls both properties
        /// read as null, and the loops in Show and Invoke would throw.
        /// </summary>
        public IdeCompositeExpression()
        {
            SetValue(ItemsProperty, new IdeOperandCollection());
            SetValue(ExpressionsProperty, new IdeExpressionCollection());
        }
        /// <summary>
        /// 复合表达式集合
        /// </summary>
        [Description("表达式集合")]
        public IdeExpressionCollection Expressions
        {
            get
            {
                return (IdeExpressionCollection)GetValue(ExpressionsProperty);
            }
        }



        /// <summary>
        /// 复合表达式里包含的操作数集合，比如距离，速度，加速比等
        /// </summary>
        [Description("操作数集合")]
        public IdeOperandCollection Items
        {
            get
            {
                return (IdeOperandCollection)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }
        
        public override void Show()
        {
            foreach (var item in Expressions)
            {
                if (item.Items == null)
                {
                    // The reference sticks: once lent, the child keeps this collection even if
                    // Items is later replaced here.
                    item.Items = Items;
                }
               item.Show();
            }
        }

        /// <summary>
        /// The parameter is handed unchanged to every child.
        /// </summary>
        public override void Invoke(object parameter)
        {
            foreach (var item in Expressions)
            {
                if (item.Items == null)
                {
                    item.Items = Items;
                }
                item.Invoke(parameter);
            }
        }

        // Using a DependencyProperty as the backing store for Items.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ExpressionsProperty =
            DependencyProperty.Register("Expressions", typeof(IdeExpressionCollection), typeof(IdeCompositeExpression));

        // Using a DependencyProperty as the backing store for Items.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IdeOperandCollection), typeof(IdeCompositeExpression), new PropertyMetadata());
    }

}
