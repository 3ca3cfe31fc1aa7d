using System;
using System.Windows;
using System.ComponentModel;

namespace Bravevia.Motion.IDE
{
    public class IdeExpressionCollection : FreezableCollection<IdeExpression>
    { }

    /// <summary>
    /// 二元操作数
    /// </summary>
    [Description("二元操作数")]
    public class IdeDualityOperand : IdeFunctionParameter
    {
        /// <summary>
        /// 绑定的结果
        /// </summary>
        [Description("设置的操作数，是表达式的结果")]
        public IdeOperand Result
        {
            get
            {
                return (IdeOperand)GetValue(ResultProperty);
            }
            set
            {
                SetValue(ResultProperty, value);
            }
        }
        /// <summary>
        /// 绑定的第一个值
        /// </summary>
        [Description("第一个操作数")]
        public IdeOperand First
        {
            get
            {
                return (IdeOperand)GetValue(FirstProperty);
            }
            set
            {
                SetValue(FirstProperty, value);
            }
        }
        /// <summary>
        /// 绑定的第二个值
        /// </summary>
        [Description("第二个操作数")]
        public IdeOperand Second
        {
            get
            {
                return (IdeOperand)GetValue(SecondProperty);
            }
            set
            {
                SetValue(SecondProperty, value);
            }
        }
        /// <summary>
        /// 操作符
        /// </summary>
        [Description("操作符")]
        public IdeOperaterWay Operater
        {
            get
            {
                return (IdeOperaterWay)GetValue(OperaterProperty);
            }
            set
            {
                SetValue(OperaterProperty, value);
            }
        }
        /// <summary>
        /// 是使用Show还是使用Invoke
        /// </summary>
        [Description("是使用显示到Target还是要设置到Target")]
        public bool IsShowOrSet
        {
            get
            {
                return (bool)GetValue(IsShowOrSetProperty);
            }
            set
            {
                SetValue(IsShowOrSetProperty, value);
            }
        }
        /// <summary>
        /// Evaluates the operator and writes the result into Result.Value. A null Result or First
        /// does nothing. A null Second with a binary operator throws, and the exception is
        /// swallowed. Division by zero gives infinity or NaN rather than an exception, because the
        /// values are doubles.
        /// </summary>
        protected void CalculatorExpression()
        {
            try
            {
                if (Result == null || First == null)
                {
                    return; 
                }
                switch (Operater)
                {
                    case IdeOperaterWay.none:
                        Result.Value = First.Value;
                        break;
                    case IdeOperaterWay.Add:

                        Result.Value = First.Value  + Second.Value;
                        break;
                    case IdeOperaterWay.Sub:
                        Result.Value = First.Value - Second.Value;
                        break;
                    case IdeOperaterWay.Multi:

                        Result.Value = First.Value * Second.Value;
                        break;
                    case IdeOperaterWay.Div:

                        Result.Value =  First.Value / Second.Value;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            
        }


        /// <summary>
        /// IsShowOrSet selects the path. When it is true, evaluation happens only on Show, the
        /// display refresh. When it is false, it happens only on Invoke, the action.
        /// </summary>
        public override void Show()
        {
            if (IsShowOrSet == true)
            {
                CalculatorExpression();
            }
        }

        public override void Invoke(object parameter)
        {
            if (IsShowOrSet == false)
            {
                CalculatorExpression();
            }
        }

        // Using a DependencyProperty as the backing store for Result.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(IdeOperand), typeof(IdeDualityOperand), new PropertyMetadata());

        // Using a DependencyProperty as the backing store for First.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FirstProperty =
            DependencyProperty.Register("First", typeof(IdeOperand), typeof(IdeDualityOperand));

        // Using a DependencyProperty as the backing store for Second.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SecondProperty =
            DependencyProperty.Register("Second", typeof(IdeOperand), typeof(IdeDualityOperand));

        // Using a DependencyProperty as the backing store for Operater.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty OperaterProperty =
            DependencyProperty.Register("Operater", typeof(IdeOperaterWay), typeof(IdeDualityOperand));

        // Using a DependencyProperty as the backing store for IsShowOrSet.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsShowOrSetProperty =
            DependencyProperty.Register("IsShowOrSet", typeof(bool), typeof(IdeDualityOperand), new PropertyMetadata(true));
    }


}
