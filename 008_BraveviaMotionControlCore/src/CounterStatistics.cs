/*
 * Keeps a sliding window of how much a Counter's Count grew between successive Update calls. Each
 * Update stores the growth since the previous Update in a ring buffer of HistoryCount slots and
 * returns the sum of the buffer, which is the growth over the last HistoryCount updates. Reset and
 * a change of HistoryCount zero the buffer and take the counter's current Count as the new
 * baseline.
 */
namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 计数器统计对象
    /// </summary>
    public class CounterStatistics
    {
        /// <summary>
        /// 计数器
        /// </summary>
        private Counter Counter;

        /// <summary>
        /// 上一个统计数
        /// </summary>
        private int LastCount;

        /// <summary>
        /// 统计的历史个数
        /// </summary>
        public int HistoryCount
        {
            get { return historyCount; }
            set
            {
                // Zero or negative sizes are ignored, so the ring buffer keeps at least one slot;
                // a valid size reallocates the buffer and calls Reset, discarding all history.
                if (value <= 0)
                {
                    return;
                }
                historyCount = value;
                Data = new int[historyCount];
                this.Reset();
            }
        }

        /// <summary>
        /// 统计的历史值
        /// </summary>
        private int[] Data;

        /// <summary>
        /// 写入表的索引
        /// </summary>
        private int WriteIndex;

        /// <summary>
        /// 建立一个计数器的统计对象
        /// </summary>
        /// <param name="counter">需要统计的计数器</param>
        public CounterStatistics(Counter counter)
            :this(counter, 32)
        {

        }

        private int historyCount = 32;
        /// <summary>
        /// 建立一个计数器的统计对象
        /// </summary>
        /// <param name="counter">需要统计的计数器</param>
        /// <param name="historyCount">历史数据个数</param>
        public CounterStatistics(Counter counter, int historyCount)
        {
            this.Counter = counter;
            this.historyCount = historyCount;
            // LastCount stays 0 here until Reset is called, so the first Update records the
            // counter's whole Count as one difference.
            Data = new int[historyCount];
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            this.LastCount = this.Counter.Count;
            WriteIndex = 0;
            for (int i = 0; i < HistoryCount; i++)
            {
                Data[i] = 0;
            }
        }

        /// <summary>
        /// 获取历史个数
        /// </summary>
        /// <returns></returns>
        private int GetHistoryTotal()
        {
            int total = 0;

            for (int i = 0; i < HistoryCount; i++)
            {
                total += Data[i];
            }

            return total;
        }

        /// <summary>
        /// 写入历史个数
        /// </summary>
        /// <param name="count">需要写入的个数</param>
        private void WriteHistory(int count)
        {
            int diff = count - LastCount;
            // Example with HistoryCount 4 after Reset at Count 10: Update at 13 stores 3 in slot 0
            // and returns 3; Update at 15 stores 2 in slot 1 and returns 5. After four updates
            // WriteIndex wraps to 0 and the oldest difference is overwritten.
            Data[WriteIndex] = diff;

            int nextIndex = WriteIndex + 1;
            for (; nextIndex < 0; nextIndex += HistoryCount)
            {
                //just to make sure nextIndex is positive value
            }
            WriteIndex = nextIndex % HistoryCount;

            LastCount = count;
        }

        /// <summary>
        /// 是否有增长量
        /// </summary>
        public bool IsIncrementalCount
        {
            get
            {
                return this.IncrementalCount != 0;
            }
        }

        /// <summary>
        /// 增长量
        /// </summary>
        public int IncrementalCount
        {
            get
            {
                // Growth since the last Update or Reset, e.g. Count 18 after an Update at 15 gives
                // 3; reading it does not touch the history.
                return GetCount() - GetLastCount();
            }
        }

        /// <summary>
        /// 获取最近一次统计数
        /// </summary>
        /// <returns>上一次的统计数</returns>
        public int GetLastCount()
        {
            return LastCount;
        }

        /// <summary>
        /// 获取当前统计数
        /// </summary>
        /// <returns>当前的统计数</returns>
        public int GetCount()
        {
            return this.Counter.Count;
        }

        /// <summary>
        /// 更新历史表
        /// </summary>
        /// <returns>本次更新差异个数</returns>
        public int Update()
        {
            this.WriteHistory(this.GetCount());
            return this.GetHistoryTotal();
        }
    }
}
