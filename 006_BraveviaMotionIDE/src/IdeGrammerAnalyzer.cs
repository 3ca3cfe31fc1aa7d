/*
 * Extends the base expression tokenizer so that a run of letters becomes a substitute token bound
 * to a named operand. The base tokenizer gets the first chance. Only when it yields nothing at a
 * letter is the name read and looked up in NameValueCollection, which must therefore be assigned
 * before parsing.
 */
using System;
using System.Linq;
using System.Text;
using Bravevia.Utility.ExpressionAnalyzer;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 扩展的语法分析器，用于分析替换项(IdeOperand)对应的表达式
    /// </summary>
    public class IdeGrammerAnalyzer : GrammerAnalyzer
    {
        public IdeOperandCollection NameValueCollection
        {
            get;
            set;
        }

        public IdeGrammerAnalyzer(string exp)
            : base(exp)
        {

        }
        protected override Token Generate()
        {
            Token token = base.Generate();
            if (token == null && char.IsLetter(CurrentChar))
            {
                bool hasPoint = false;
                StringBuilder strLetter = new StringBuilder();
                // Only letters extend the name, so in "abc2+1" the name is "abc" and the digit
                // starts the next token.
                do
                {
                    char c = CurrentChar;
                    if (hasPoint && c == '.')
                    {
                        throw new Exception(Resources.Exception_InvalidData);
                    }
                    strLetter.Append(c);
                    MoveNext();
                }
                while (HasChar && char.IsLetter(this.CurrentChar));
                // The loop exits one position past the last letter, and stepping back leaves the
                // cursor on that letter.
                MovePrev();
                string name = strLetter.ToString().Trim();
                // The match is exact and case-sensitive, and duplicate names resolve to the first
                // entry. A null collection makes Where throw ArgumentNullException.
                var nvs = NameValueCollection.Where(d => d.Name == name);
                if (nvs != null && nvs.Count() > 0)
                {
                    token = new IdeSubstitute(nvs.FirstOrDefault());
                }
                else
                {
                    // An unknown name still yields a token, carrying no operand, which
                    // IdeSubstitute.Convert turns into 0.
                    token = new IdeSubstitute(null);
                }
            }
            return token;
        }
    }
}
