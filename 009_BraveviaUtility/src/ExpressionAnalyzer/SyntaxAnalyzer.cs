/*
 * Builds a binary syntax tree from the lexer's tokens by recursive descent. ParseExpression
 * handles '+' and '-' chains over terms, ParseTerm handles '*' and '/' chains over factors, and
 * ParseFactor handles signs, operands and bracketed sub-expressions. All three share the position
 * cursor in the token list. Analyze runs the descent and rejects any tokens left over, and only
 * then publishes SyntaxTree for the Calculator.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility.ExpressionAnalyzer
{
    /// <summary>
    /// 语法树节点：数字节点没有子节点，运算符节点有左右两个子节点。
    /// </summary>
    public class SyntaxTreeNode
    {
        public SyntaxTreeNode(Token token, SyntaxTreeNode left, SyntaxTreeNode right)
        {
            // A leaf has a null Left and Right; Calculator relies on operator nodes always having
            // both children.
            this.Token = token;
            this.Left = left;
            this.Right = right;
        }

        public Token Token { get; private set; }

        public SyntaxTreeNode Left { get; private set; }

        public SyntaxTreeNode Right { get; private set; }
    }

    /// <summary>
    /// 语法分析器：按四则运算的优先级和括号把词法单元组成语法树。
    /// 表达式 := 项 {(+|-) 项}；项 := 因子 {(*|/) 因子}；因子 := (+|-) 因子 | 操作数 | ( 表达式 )。
    /// 运算符和括号以外的单元都是操作数。
    /// </summary>
    public class SyntaxAnalyzer
    {
        private readonly List<Token> tokens;
        /// <summary>
        /// Index of the next token to consume; it is reset at the start of each Analyze.
        /// </summary>
        private int position;

        public SyntaxAnalyzer(List<Token> tokens)
        {
            this.tokens = tokens;
        }

        public SyntaxTreeNode SyntaxTree { get; private set; }

        public void Analyze()
        {
            position = 0;
            SyntaxTreeNode tree = ParseExpression();
            // Leftover tokens mean the input did not form a single expression. For example,
            // "(1+2))" leaves a ')' and raises Exception_InvalidExpression1, while "1 2" leaves a
            // Number and raises Exception_InvalidExpression5.
            if (position < tokens.Count)
                throw new FormatException(tokens[position] is Bracket ? Resources.Exception_InvalidExpression1 : Resources.Exception_InvalidExpression5);
            // The tree is assigned only on success, so a failed Analyze leaves the previous
            // SyntaxTree unchanged.
            SyntaxTree = tree;
        }

        private SyntaxTreeNode ParseExpression()
        {
            SyntaxTreeNode left = ParseTerm();
            Operator op;
            while ((op = CurrentOperator(1)) != null)
            {
                position++;
                // Folding into the left operand makes the operators left-associative: "8-3-2"
                // becomes (8-3)-2, which is 3, not 8-(3-2).
                left = new SyntaxTreeNode(op, left, ParseTerm());
            }
            return left;
        }

        /// <summary>
        /// Same loop as ParseExpression at priority 2, so "*" and "/" bind tighter: "1+2*3" groups
        /// as 1+(2*3).
        /// </summary>
        private SyntaxTreeNode ParseTerm()
        {
            SyntaxTreeNode left = ParseFactor();
            Operator op;
            while ((op = CurrentOperator(2)) != null)
            {
                position++;
                left = new SyntaxTreeNode(op, left, ParseFactor());
            }
            return left;
        }

        private SyntaxTreeNode ParseFactor()
        {
            // Running out of tokens where an operand is expected, as with an empty list or a
            // trailing "3+", is a format error.
            if (position >= tokens.Count)
                throw new FormatException(Resources.Exception_InvalidExpression5);
            Token token = tokens[position++];
            Operator op = token as Operator;
            if (op != null)
            {
                // Only '+' and '-' can start a factor; a leading '*' or '/' is rejected.
                if (op.Priority != 1)
                    throw new FormatException(Resources.Exception_InvalidExpression5);
                // 正负号：0 + x 或 0 - x
                return new SyntaxTreeNode(op, new SyntaxTreeNode(new Number(0), null, null), ParseFactor());
            }
            // Any token other than an operator or bracket becomes a leaf, which lets a derived
            // lexer add new operand kinds.
            Bracket bracket = token as Bracket;
            if (bracket == null)
                return new SyntaxTreeNode(token, null, null);
            if (!bracket.IsLeft)
                throw new FormatException(Resources.Exception_InvalidExpression1);
            SyntaxTreeNode inner = ParseExpression();
            // After the inner expression the next token must be a right bracket; "(1+2" or "(1+2("
            // both raise Exception_InvalidExpression1.
            if (position >= tokens.Count || !(tokens[position] is Bracket) || ((Bracket)tokens[position]).IsLeft)
                throw new FormatException(Resources.Exception_InvalidExpression1);
            position++;
            return inner;
        }

        /// <summary>
        /// Returns the current token only when it is an operator of the given priority, so each
        /// loop stops at a closing bracket, at the end, or at a lower-priority operator.
        /// </summary>
        private Operator CurrentOperator(int priority)
        {
            Operator op = position < tokens.Count ? tokens[position] as Operator : null;
            return op != null && op.Priority == priority ? op : null;
        }
    }
}
