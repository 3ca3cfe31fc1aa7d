/*
 * A numeric token that carries an operand in place of a fixed number. Value gives a "Name:Value"
 * label, and Convert gives the operand's current value, or 0 when no operand was matched.
 */
using System;
using Bravevia.Utility.ExpressionAnalyzer;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 用于替换的扩展变量类型
    /// </summary>
    public class IdeSubstitute : Number
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="nameValue">键值对</param>
        public IdeSubstitute(IdeOperand nameValue):base(0)
        {
            NameValue = nameValue;
        }

        /// <summary>
        /// 键值对信息
        /// </summary>
        public IdeOperand NameValue
        {
            get;
            set;
        }

        public override object Value
        {
            get
            {
                if (NameValue == null)
                {
                    return base.Value;
                }
                // For an operand named X with value 2.5 this yields "X:2.5", with the number
                // formatted in the current culture.
                return NameValue.Name + ":" + NameValue.Value;
            }
        }

        /// <summary>
        /// 将替换值转化为double类型的数字
        /// </summary>
        /// <returns></returns>
        public virtual double Convert()
        {
            if (NameValue == null)
            {
                return 0;
            }
            // The value is read at call time, so changes to the operand after tokenizing are
            // reflected.
            return NameValue.Value;
        }

    }
}
