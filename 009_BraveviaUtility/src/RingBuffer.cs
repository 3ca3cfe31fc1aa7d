/*
 * Fixed-size FIFO queue over an array with one spare slot. Equal read and write indices mean
 * empty, and a write index one slot behind the read index means full. Write refuses new items when
 * full instead of overwriting, and Read refuses when empty. Data and enumeration copy items out
 * oldest first without consuming them.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Runtime;
using System.Collections;

namespace Bravevia.Utility
{
    /// <summary>  
    /// 环形缓冲区中,WriteIndex总是指向下次写入的元素的位置,ReadIndex总是指向下次读取元素的位置  
    /// </summary>  
    /// <typeparam name="T">the type of the element</typeparam>  
    public class RingBuffer<T>
    {
        int writeIndex;
        int readIndex;
        T[] data;
        public RingBuffer() : this(10) { }
        private int capacity = 0;
        public RingBuffer(int capacity)
        {
            // The extra slot separates full from empty: asking for 3 gives 4 slots, and Capacity
            // reports that 4.
            this.capacity = (capacity) + 1;
            data = new T[this.capacity];
        }
        public int Capacity
        {
            get
            {
                return capacity;
            }
        }

        public bool IsEmpty
        {
            get { return readIndex == writeIndex; }
        }

        public bool IsFull
        {
            // With 4 slots, readIndex 0 and writeIndex 3, (3 - 0 + 4) % 4 is 3, so three items
            // fill the buffer; Free is then (0 - 3 - 1 + 4) % 4 = 0 and Count is 3.
            get { return ((writeIndex - readIndex + capacity) % (capacity)) == (capacity - 1); }
        }

        public int Free
        {
            get { return (readIndex - writeIndex - 1 + capacity) % capacity; }
        }

        public int Count
        {
            get { return capacity - 1 - Free; }
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public bool Read(out T value)
        {
            value = default(T);

            if (IsEmpty) return false;

            value = data[readIndex];

            // Advances and wraps, for example from 3 to 4 % 4 = 0.
            readIndex = ++readIndex % capacity;
            return true;
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        public bool Write(T value)
        {
            if (IsFull) return false;

            data[writeIndex] = value;

            writeIndex = ++writeIndex % capacity;
            return true;
        }

        [TargetedPatchingOptOut("Performance critical to inline across NGen image boundaries")]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public void Clear()
        {
            // Drops every item by moving the read index to the write index; the array still holds
            // the old values until they are overwritten.
            readIndex = writeIndex;
        }

        public T[] Data
        {
            get
            {
                // Reads out each item through Read, then restores both indices so the buffer keeps
                // its contents.
                int oldReadIndex = readIndex;
                int oldWriteIndex = writeIndex;
                int count = Count;
                T[] temp = new T[count];
                for (int i = 0; i < count; i++)
                {
                    Read(out temp[i]);
                }
                readIndex = oldReadIndex;
                writeIndex = oldWriteIndex;
                return temp;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            int riTemp = readIndex;
            int wiTemp = writeIndex;
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                T t = data[(riTemp + i) % capacity];
                yield return t;
            }
            readIndex = riTemp;
            writeIndex = wiTemp;
        }
    }
}
