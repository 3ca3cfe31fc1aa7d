using System;

namespace ZFollowSystemUI.MathMethods
{
    /// <summary>
    /// 自定义数学函数库
    /// </summary>
    public static class CstmMath
    {
        /// <summary>
        /// 获取数值组成总的数位数
        /// (1)可正确计算正负小数的数字长度
        /// (2)可正确计算整数的数字长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(double digit)
        {
            // The count is a sign character, plus floor(log10) + 1 digits of the rounded integer
            // part, plus the point and the fraction digits. Example: -12.5 rounds to -13, giving
            // 1 + 2 + 1 + 1 = 5.
            int count = 0;
            int intValue = 0;
            //1.获取四舍五入后的整数
            double roundNum = Math.Round(digit, 0, MidpointRounding.AwayFromZero);
            //2.判断数值是否为负数
            if (digit < 0)
            {
                count++;
            }

            //3.正数表示的数字个数为处理后的数的对数的向下取整加一
            // 如百位数即为三个数字表示-->log后为范围为2-2.99之间-->向下取整加一为3
            intValue = roundNum == 0 ? 1 : (int)Math.Log10(Math.Abs(roundNum)) + 1;
            count += intValue;

            // The point and fraction digits are counted only when the value is not a whole number.
            if (roundNum != digit)
            {
                //小数点长度是1
                count++;

                //若存在小数点，则需获取小数点后数字的长度
                int length = DecimalPartLength(digit);
                count += length;
            }
            return count;
        }

        /// <summary>
        /// 获取小数（负一倍到正一倍）的小数部分长度
        /// </summary>
        /// <param name="digit">小数</param>
        /// <returns>返回小数部分长度</returns>
        public static int DecimalPartLength(double digit)
        {
            int length = 0;
            double rounded = Math.Round(digit, length);
            // Counts the decimals needed until rounding reproduces the value. Example: 0.25 gives
            // 2. Math.Round(double, n) accepts n only up to 15, so a binary value that is still
            // unmatched at 15 is counted as 15.
            while (rounded != digit && length < 15)
            {
                length++;
                rounded = Math.Round(digit, length);
            }
            return length;
        }

        /// <summary>
        /// 获取数值组成总的数位数
        /// (1)可正确计算正负小数的数字长度
        /// (2)可正确计算整数的数字长度
        /// (3)可计算有效数字为1E-28左右的小数长度
        /// (4)该重载能计算小数点字符的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(decimal digit)
        {
            // This is the same rule as the double version, applied to exact decimal values.
            int count = 0;
            int intValue = 0;
            //1.获取四舍五入后的整数
            decimal roundNum = Math.Round(digit, 0, MidpointRounding.AwayFromZero);
            //2.判断数值是否为负数
            if (digit < 0)
            {
                count++;
            }

            //3.正数表示的数字个数为处理后的数的对数的向下取整加一
            // 如百位数即为三个数字表示-->log后为范围为2-2.99之间-->向下取整加一为3
            intValue = roundNum == 0 ? 1 : (int)Math.Log10((double)Math.Abs(roundNum)) + 1;
            count += intValue;

            if (roundNum != digit)
            {
                //小数点长度是1
                count++;
                //若存在小数点，则需获取小数点后数字的长度
                int callLength;
                callLength = DecimalPartLength(digit);
                count += callLength;
            }
            return count;
        }

        /// <summary>
        /// 获取小数（负二十七倍方到正二十七倍方）的小数部分长度
        /// 由于小数是用二进制储存，则存在有效数字误差
        /// 当误差小于当前浮点数类型可储存最小数时，会出现溢出
        /// 此时会等效于四舍六入后的小数长度，故仍然可以到54位长度
        /// 当误差大于当前浮点数类型可储存最小数时，能够输出实际小数长度（截止到54位）
        /// </summary>
        /// <param name="digit">小数</param>
        /// <returns>返回小数部分长度</returns>
        public static int DecimalPartLength(decimal digit)
        {
            int length = 0;
            decimal rounded = Math.Round(digit, length);
            // Decimal holds exactly what was written, so 0.1m gives 1. Math.Round(decimal, n)
            // accepts n up to 28, so the loop ends by then.
            while (rounded != digit)
            {
                length++;
                rounded = Math.Round(digit, length);
            }
            return length;
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(int digit)
        {
            // Every integer overload widens to decimal, which holds any long or ulong exactly. A
            // whole number never reaches the fraction branch.
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(short digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(long digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(sbyte digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(uint digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(ushort digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(ulong digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取整数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(byte digit)
        {
            decimal digit1 = (decimal)digit;
            return GetDigitLength(digit1);
        }

        #region "非精确数据计算"
        /// <summary>
        /// 获取数值组成总的数位数
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int GetDigitLength(float digit)
        {
            // The float is widened to double, which can carry binary fraction tails. Example: 0.1f
            // becomes 0.100000001490116…, so the lengths can differ from the printed float.
            double digit1 = (double)digit;
            return GetDigitLength(digit1);
        }

        /// <summary>
        /// 获取小数部分的长度
        /// </summary>
        /// <param name="digit"></param>
        /// <returns></returns>
        public static int DecimalPartLength(float digit)
        {
            double digit1 = (double)digit;
            return DecimalPartLength(digit1);
        }



        #endregion
    }
}
