/*
 * Turns an expression string into a flat token list by scanning one character at a time. Analyze
 * skips whitespace and asks Generate for a token at each other character. Generate leaves the
 * cursor on the token's last character, and Analyze then steps past it. For example, "12 + 3"
 * yields Number 12, Operator '+', Number 3.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility.ExpressionAnalyzer
{
    /// <summary>
    /// 词法分析器：把表达式分成数字、运算符和括号。
    /// Generate 从当前字符开始生成一个词法单元，结束时当前字符停在该单元的最后一个字符上；
    /// 不能识别时返回 null，派生类可以在此基础上识别其它单元。
    /// </summary>
    public class GrammerAnalyzer
    {
        /// <summary>
        /// A null expression is replaced by an empty string, so Analyze on it yields an empty list
        /// instead of failing.
        /// </summary>
        private readonly string expression;
        /// <summary>
        /// Index of the character being examined; it is shared by Analyze and Generate and by any
        /// overrides of Generate.
        /// </summary>
        private int position;

        public GrammerAnalyzer(string expression)
        {
            this.expression = expression ?? string.Empty;
            this.TokenList = new List<Token>();
        }

        public List<Token> TokenList { get; private set; }

        protected char CurrentChar
        {
            get { return expression[position]; }
        }

        protected bool HasChar
        {
            get { return position < expression.Length; }
        }

        protected void MoveNext()
        {
            position++;
        }

        protected void MovePrev()
        {
            position--;
        }

        /// <summary>
        /// 分析整个表达式，结果在 TokenList 中
        /// </summary>
        public void Analyze()
        {
            // Clearing the list and resetting the cursor lets Analyze be called again on the same
            // instance without keeping earlier tokens.
            TokenList.Clear();
            position = 0;
            while (HasChar)
            {
                if (!char.IsWhiteSpace(CurrentChar))
                {
                    Token token = Generate();
                    // A character that no Generate override recognises stops the whole analysis,
                    // and the message includes the expression and that character.
                    if (token == null)
                        throw new FormatException(string.Format(Resources.Exception_InvalidChar, expression, CurrentChar));
                    TokenList.Add(token);
                }
                // This single step moves past the last character of the token, which is where
                // Generate left the cursor, or past a whitespace character.
                MoveNext();
            }
        }

        protected virtual Token Generate()
        {
            char c = CurrentChar;
            if (c == '+' || c == '-' || c == '*' || c == '/')
                return new Operator(c);
            if (c == '(' || c == ')')
                return new Bracket(c == '(');
            // Signs are not part of numbers; a leading '-' becomes an Operator token, and the
            // syntax analyzer turns it into a unary minus.
            if (!char.IsDigit(c) && c != '.')
                return null;
            StringBuilder digits = new StringBuilder();
            // Collects the longest run of digits and dots, so "3.14" is one token while "1.2.3" is
            // also collected as one run and then fails to parse.
            do
            {
                digits.Append(CurrentChar);
                MoveNext();
            }
            while (HasChar && (char.IsDigit(CurrentChar) || CurrentChar == '.'));
            // Steps back onto the last digit, because the loop stopped one character past it and
            // Analyze will advance again.
            MovePrev();
            double value;
            // AllowDecimalPoint without sign or exponent styles accepts only digits and at most
            // one dot; a lone "." or a run with two dots raises the invalid-number format error.
            if (!double.TryParse(digits.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
                throw new FormatException(string.Format(Resources.Exception_InvalidNumber, expression, digits));
            return new Number(value);
        }
    }
}
