/*
 * Tracks one pending synchronization for a task. While IsHavingSynNo is set, a Step call or the
 * task owner's CurrentMotionLeft event releases it by reporting SynNo through
 * UpdateSynInformation.
 */
namespace Bravevia.MotionControl.Core
{
    public class SynContext
    {
        public bool IsHavingSynNo
        {
            get;
            set;
        }
        public uint SynNo
        {
            get;
            set;
        }

        public int Address
        {
            get;
            set;
        }
        public bool Value
        {
            get;
            set;
        }
        public uint TimeOut
        {
            get;
            set;
        }
        public int LeftTime
        {
            get;
            set;
        }
        private AbstractTask task;
        private System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
        public SynContext(AbstractTask task)
        {
            this.task = task;
            task.Owner.CurrentMotionLeft += OnTaskEnd;
            watch.Start();
        }
        private void OnTaskEnd(object sender, MotionLeaveEventAgrs e)
        {
            if (!IsHavingSynNo)
            {
                return;
            }
            task.UpdateSynInformation(SynNo);
            IsHavingSynNo = false;
            LeftTime = 0;
        }
        long now = 0;
        long last = 0;
        /// <summary>
        /// Times calls with the stopwatch; on the first call the interval counts from construction.
        /// When Address, Value, TimeOut and LeftTime are all zero or false, the context releases at
        /// once. Otherwise it waits until the bit at Address equals Value or LeftTime runs out:
        /// with LeftTime 100 and calls every 30 ms, LeftTime goes 70, 40, 10, and the context
        /// releases at -20.
        /// </summary>
        public void Step()
        {
            now = watch.ElapsedMilliseconds;
            var imtervel = now - last;
            last = now;
            if (!IsHavingSynNo)
            {
                return;
            }
            if (Address == 0 && Value == false && TimeOut == 0 && LeftTime == 0)
            {
                task.UpdateSynInformation(SynNo);
                IsHavingSynNo = false;
                return;
            }
            bool value = task.GetBitPort(Address);
            LeftTime -= (int)imtervel;
            if (LeftTime > 0 && value != Value)
            {
                return;
            }
            task.UpdateSynInformation(SynNo);
            IsHavingSynNo = false;
            LeftTime = 0;
        }
        public void Stop()
        {
            watch.Stop();
        }
    }
}
