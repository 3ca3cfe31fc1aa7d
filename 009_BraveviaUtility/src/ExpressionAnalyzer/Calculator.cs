/*
 * Evaluates a syntax tree from SyntaxAnalyzer by walking it depth first: operand leaves become
 * doubles, and each operator node combines the values of its two evaluated children.
 */
using System;
using System.Globalization;

namespace Bravevia.Utility.ExpressionAnalyzer
{
    /// <summary>
    /// 计算语法树的值
    /// </summary>
    public class Calculator
    {
        /// <summary>
        /// Root of the tree that Calc evaluates; the same tree can be evaluated more than once.
        /// </summary>
        private readonly SyntaxTreeNode tree;

        public Calculator(SyntaxTreeNode tree)
        {
            this.tree = tree;
        }

        public double Calc()
        {
            return Travel(tree);
        }

        /// <summary>
        /// 遍历计算树；操作数取其 Value 的数值
        /// </summary>
        protected virtual double Travel(SyntaxTreeNode tree)
        {
            // A node whose token is not an Operator is treated as a leaf; its Value is converted
            // with the invariant culture, so the Number tokens from the lexer pass their double
            // straight through.
            Operator op = tree.Token as Operator;
            if (op == null)
                return Convert.ToDouble(tree.Token.Value, CultureInfo.InvariantCulture);
            double left = Travel(tree.Left);
            double right = Travel(tree.Right);
            switch (op.Symbol)
            {
                case '+': return left + right;
                case '-': return left - right;
                case '*': return left * right;
                // The default case handles '/' and any other symbol; division is done in double
                // arithmetic, so dividing by zero gives infinity or NaN instead of throwing.
                default: return left / right;
            }
        }
    }
}
