/*
 * Blittable value types and a pointer wrapper that mirror layouts in memory shared with the
 * device. Bitset packs 256 flags into four longs, AxisMotion is one frame of an axis FIFO, and
 * ShareInterge reads and writes an int through a bound pointer, returning 0 and dropping writes
 * while unbound.
 */
using System.Runtime.InteropServices;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 256位的位集合，与设备共享内存中的端口映像布局相同
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Bitset
    {
        public const int BitCount = 256;

        /// <summary>
        /// Bit i lives in bits[i &gt;&gt; 6] at position i &amp; 63, so index 70 is bit 6 of
        /// bits[1]; the index must lie in 0..255.
        /// </summary>
        private fixed long bits[4];

        /// <summary>
        /// Copies the first four elements, so values must hold at least four; assigning default
        /// first initializes the struct before the fixed buffer is touched.
        /// </summary>
        public Bitset(long[] values)
        {
            this = default(Bitset);
            for (int i = 0; i < 4; i++)
            {
                bits[i] = values[i];
            }
        }

        public bool GetIndexBit(int index)
        {
            return (bits[index >> 6] & (1L << (index & 63))) != 0;
        }

        public void SetIndexBit(int index, bool value)
        {
            if (value)
            {
                bits[index >> 6] |= 1L << (index & 63);
            }
            else
            {
                // ANDing with the inverted mask clears only the one bit.
                bits[index >> 6] &= ~(1L << (index & 63));
            }
        }

        /// <summary>
        /// 所有位清零
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < 4; i++)
            {
                bits[i] = 0;
            }
        }
    }

    /// <summary>
    /// 轴FIFO中的一帧：1/128脉冲单位的位移和对应的物理位移（16字节）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AxisMotion
    {
        public int Pulse128;
        public double PhysicalDisplacement;
    }

    /// <summary>
    /// 绑定到设备共享内存中的一个整数
    /// </summary>
    public unsafe class ShareInterge
    {
        private int* address = null;

        public void Bind(int* address)
        {
            this.address = address;
        }

        /// <summary>
        /// 解除绑定，此后的值为0
        /// </summary>
        public void Unbind()
        {
            this.address = null;
        }

        /// <summary>
        /// 共享的值；未绑定时为0
        /// </summary>
        public int Value
        {
            get { return address == null ? 0 : *address; }
            set
            {
                if (address != null)
                {
                    *address = value;
                }
            }
        }
    }
}
