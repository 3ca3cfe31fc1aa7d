/*
 * Defines the token kinds that the lexer produces and that the parser and calculator consume. Each
 * kind exposes its content as a boxed Value: a double for Number, a char for Operator and for
 * Bracket. The parser uses Operator.Priority to tell additive from multiplicative operators, and
 * Bracket.IsLeft to match brackets.
 */
using System;

namespace Bravevia.Utility.ExpressionAnalyzer
{
    /// <summary>
    /// 词法单元
    /// </summary>
    public abstract class Token
    {
        public abstract object Value { get; }

        public override string ToString()
        {
            // Convert.ToString uses the current culture, so a Number may print with a comma
            // decimal separator.
            return Convert.ToString(Value);
        }
    }

    /// <summary>
    /// 数字
    /// </summary>
    public class Number : Token
    {
        private readonly double number;

        public Number(double number)
        {
            this.number = number;
        }

        public override object Value
        {
            get { return number; }
        }
    }

    /// <summary>
    /// 四则运算符：+ - * /
    /// </summary>
    public class Operator : Token
    {
        public Operator(char symbol)
        {
            this.Symbol = symbol;
        }

        public char Symbol { get; private set; }

        /// <summary>
        /// 优先级：* / 高于 + -
        /// </summary>
        public int Priority
        {
            // Any symbol other than '*' or '/', including '+' and '-', counts as priority 1.
            get { return Symbol == '*' || Symbol == '/' ? 2 : 1; }
        }

        public override object Value
        {
            get { return Symbol; }
        }
    }

    /// <summary>
    /// 括号
    /// </summary>
    public class Bracket : Token
    {
        public Bracket(bool isLeft)
        {
            this.IsLeft = isLeft;
        }

        public bool IsLeft { get; private set; }

        public override object Value
        {
            // The char is boxed, so a comparison against Value must unbox it as a char.
            get { return IsLeft ? '(' : ')'; }
        }
    }
}
