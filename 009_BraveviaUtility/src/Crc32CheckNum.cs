/*
 * Computes the reflected CRC-32 of a byte range, using a 256-entry lookup table that is built once
 * when the type initializes.
 */
namespace Bravevia.Utility
{
    /// <summary>
    /// CRC32 校验（多项式 0xEDB88320）
    /// </summary>
    public static class Crc32CheckNum
    {
        private static readonly uint[] table = CreateTable();

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint crc = i;
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                result[i] = crc;
            }
            return result;
        }

        /// <summary>
        /// 计算 buffer 中从 offset 开始 length 个字节的 CRC32
        /// </summary>
        public static int GetCRC32(byte[] buffer, int offset, int length)
        {
            // With length 0 the loop does not run and ~0xFFFFFFFF gives 0. offset + length must
            // lie within buffer. The uint result is cast to int, so values above 0x7FFFFFFF come
            // out negative.
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + length; i++)
                crc = (crc >> 8) ^ table[(crc ^ buffer[i]) & 0xFF];
            return (int)~crc;
        }
    }
}
