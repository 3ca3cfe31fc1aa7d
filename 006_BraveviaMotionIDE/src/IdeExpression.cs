/*
 * Evaluates a text expression over named operands and writes the number into the Result operand.
 * The first evaluation builds a calculator: it lexes Expression with Items as the name table,
 * parses the tokens into a syntax tree and wraps the tree. Later evaluations reuse that calculator
 * and only call Calc. IsShowOrSet picks the trigger, with true computing on Show and false on
 * Invoke.
 */
using System;
using System.Windows;

using Bravevia.Utility.ExpressionAnalyzer;

namespace Bravevia.Motion.IDE
{
    ///<summary>表达式计算 内部控制需要显示表达式当中的内容时为false</summary>
    [System.ComponentModel.Description("表达式计算")]
    public class IdeExpression : IdeFunctionParameter
    {
        /// <summary>
        /// Defaults to true, so a new expression computes on Show and ignores Invoke until this is
        /// set false.
        /// </summary>
        public static readonly DependencyProperty IsShowOrSetProperty =
               DependencyProperty.Register("IsShowOrSet", typeof(Boolean), typeof(IdeExpression), new PropertyMetadata(true));

        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(IdeOperand),
             typeof(IdeExpression), new PropertyMetadata(null));

        /// <summary>
        /// The empty default keeps Condition false until text is given.
        /// </summary>
        public static readonly DependencyProperty ExpressionProperty =
                 DependencyProperty.Register("Expression", typeof(string), typeof(IdeExpression),
                 new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
              typeof(IdeOperandCollection), typeof(IdeExpression), new PropertyMetadata(null));

        /// <summary>计算器</summary>
        protected IdeCalculator Calculator;

        /// <summary>构造函数</summary>
        public IdeExpression()
        {
            // The metadata default is null, so each instance gets its own collection here.
            // IdeCompositeExpression only lends its Items to children whose Items is null.
            this.SetValue(ItemsProperty, new IdeOperandCollection());
        }

        /// <summary>是使用显示到Target还是要设置到Target </summary>
        [System.ComponentModel.Description("是使用显示到Target还是要设置到Target")]
        public bool IsShowOrSet
        {
            get { return (Boolean)GetValue(IsShowOrSetProperty); }
            set { SetValue(IsShowOrSetProperty, value); }
        }

        /// <summary> 目标操作数</summary>
        [System.ComponentModel.Description("目标操作数")]
        public IdeOperand Result
        {
            // 目标数
            get { return (IdeOperand)this.GetValue(ResultProperty); }
            set { this.SetValue(ResultProperty, value); }
        }

        /// <summary> 表达式</summary>
        [System.ComponentModel.Description("表达式")]
        public string Expression
        {
            get { return (string)this.GetValue(ExpressionProperty); }
            // Once a calculator has been built, later changes to this text do not affect results,
            // because this class never clears Calculator.
            set { this.SetValue(ExpressionProperty, value); }
        }

        /// <summary>  表达式操作数</summary>
        [System.ComponentModel.Description("表达式操作数集合")]
        public IdeOperandCollection Items
        {
            get { return (IdeOperandCollection)this.GetValue(ItemsProperty); }
            set { this.SetValue(ItemsProperty, value); }
        }

        public override bool Condition
        {
            get
            {
                return base.Condition && !string.IsNullOrWhiteSpace(Expression);
            }
        }
        /// <summary>当执行设置IsShowOrset</summary>
        public override void Invoke(object parameter)
        {
            //执行表达式
            if (!IsShowOrSet)
            {
                CalculatorExpression();
            }
        }

        /// <summary> 计算 </summary>
        protected void CalculatorExpression()
        {
            // Lexing and parsing happen only once; the result is cached in Calculator.
            if (this.Calculator == null)
            {
                try
                {
                    //构造词法分析器
                    IdeGrammerAnalyzer lex = new IdeGrammerAnalyzer(this.Expression);
                    //设置名字字典
                    lex.NameValueCollection = this.Items;
                    lex.Analyze();
                    //构造语法分析其
                    SyntaxAnalyzer syn = new SyntaxAnalyzer(lex.TokenList);
                    //语法分析
                    syn.Analyze();
                    this.Calculator = new IdeCalculator(syn.SyntaxTree);
                }
                catch (Exception)
                {
                }
            }
            // A failed build leaves Calculator null with the exception swallowed. Nothing is
            // written, and the build is tried again on the next call.
            if (this.Calculator == null) return;

            if (Result != null)
            {
                // With Result null the calculator is still built, but Calc is skipped.
                this.Result.Value = this.Calculator.Calc();
            }
        }

        /// <summary>当执行更新IsShowOrset</summary>
        public override void Show()
        {
            if (IsShowOrSet)
            {
                CalculatorExpression();
            }
        }
    }


}
