/*
 * Stores each new capacitance reading from the device into a 100-slot circular array and then
 * notifies the UI. Configure must run before UpdateCptValue, which reads the device control
 * obtained there.
 */
using System;
using ZFollowSystem.DeviceConnect;

namespace ZFollowSystem.Actions.RealTimeActions.RealTimeData
{
    /// <summary>
    /// Keeps the last 100 capacitance readings in a ring buffer for the capacitance oscilloscope.
    /// </summary>
    public class RealTimeCptValueData : SubComponent
    {
        private DeviceControl _deviceControl;

        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();

            base.Configure();
        }

        /// <summary>
        /// Index of the newest slot; it advances before each write, so the first reading goes into
        /// slot 1, and after 99 the index wraps to 0.
        /// </summary>
        public int WriteIndex { get; private set; }

        //循环队列
        public readonly int[] CptValueList = new int[100];

        private readonly object _lObject = new object();

        public void UpdateCptValue(object o, EventArgs e)
        {
            int curWriteIndex;
            // Only the index update is locked, so concurrent callers each get a distinct slot.
            lock (_lObject)
            {
                WriteIndex = (WriteIndex + 1) % 100;
                curWriteIndex = WriteIndex;
            }

            CptValueList[curWriteIndex] = _deviceControl.CptValueMgr.CpctValue;

            // The callback runs on the thread that raised the update, right after the slot is
            // written.
            var evt = UiRefreshData;
            if (evt != null) evt();
        }

        public Action UiRefreshData { get; set; }
    }
}
