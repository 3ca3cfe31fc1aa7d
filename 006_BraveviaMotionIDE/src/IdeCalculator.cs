/*
 * Evaluates a syntax tree as the base Calculator does, except that a node whose token is an
 * IdeSubstitute takes its value from that token's own Convert call.
 */
using Bravevia.Utility.ExpressionAnalyzer;

namespace Bravevia.Motion.IDE
{
    /// <summary>计算部分修改 </summary>
    public class IdeCalculator : Calculator
    {
        public IdeCalculator(SyntaxTreeNode tree) : base(tree) { }
        /// <summary>遍历计算树 </summary>
        ///  <param name="tree">语法树</param>
        ///  <returns>Double,计算结果 </returns>
        protected override double Travel(Bravevia.Utility.ExpressionAnalyzer.SyntaxTreeNode tree)
        {
            //若是操作数则计算操作数
            if (tree.Token is IdeSubstitute)
            {
                // Substitute nodes return here without reaching base.Travel.
                IdeSubstitute operand = (IdeSubstitute)tree.Token;
                return operand.Convert();
            }
            return base.Travel(tree);
        }
    }
}
