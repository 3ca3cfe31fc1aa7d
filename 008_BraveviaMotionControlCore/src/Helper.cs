/*
 * Converts between .NET strings and fixed-size ASCII byte buffers used by unsafe code.
 */
using System;
using System.Linq;
using System.Text;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示辅助类
    /// </summary>
    public unsafe class Helper
    {
        public const int RegisterCodeLength = 20;
        /// <summary>
        /// 将字符串转化到指定的目标缓冲区
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="destBufferLength"></param>
        /// <returns></returns>
        public static int StringToAsciiz(string source, byte* destination, int destBufferLength)
        {
            if (source == null)
            {
                return 0;
            }
            if ((IntPtr)destination == IntPtr.Zero || destBufferLength == 0)
            {
                throw new ArgumentException(Properties.Resources.Exception_TargetBufferDisableEmpty);
            }
            byte[] bytes = Encoding.ASCII.GetBytes(source);
            if (bytes.Length >= destBufferLength)
            {
                throw new ArgumentException(Properties.Resources.Exception_TargetBufferSmaller);
            }
            int  length = Math.Min(bytes.Length, destBufferLength);
            fixed (byte* pSource = bytes)
            {
                for (int i = 0; i < length; i++)
                {
                    destination[i] = pSource[i];
                }
            }
            return length;
        }

        /// <summary>
        /// 将以'\0'结尾的字符串，转化为对应的字符串数组
        /// </summary>
        /// <param name="sourceByte"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string AsciizToString(byte* sourceByte, int size)
        {
            StringBuilder builder = new StringBuilder(size);
            for (int i = 0; i < size-1; i++)
            {
                if (sourceByte[i] == 0)
                {
                    return builder.ToString();
                }
                builder.Append((char)sourceByte[i]);
            }
            return builder.ToString();
        }

    }
}
