/*
 * Keeps a 100-slot ring of follow-error samples. Each call of UpdateCptValue advances WriteIndex
 * and reads the current capacitance value from DeviceControl. It converts that value to a distance
 * with SampleDataManager, then stores three things in the slot: the distance minus the follow
 * height, the raw value and the current Z. Configure must run first so both collaborators are
 * resolved. After each sample a UI callback fires, and each time a write lands in the last slot
 * the whole ring is appended to two text files in the sample-data directory, but only if those
 * files already exist.
 */
using System;
using System.IO;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Actions.SampleActions;

namespace ZFollowSystem.Actions.RealTimeActions.RealTimeData
{
    public class RealTimeFollowErrorData : SubComponent
    {
        private DeviceControl _deviceControl;
        private SampleDataManager _sampleDataManager;

            /// <summary>
        /// 绑定事件
        /// </summary>
        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();

            _sampleDataManager = Owner.GetSubComponent<SampleDataManager>();

            base.Configure();

        }
        /// <summary>
        /// Index of the slot written last. It starts at 0, so the first sample goes to slot 1 and
        /// slot 0 is filled only on the wrap from 99.
        /// </summary>
        public int WriteIndex { get; private set; }

        //循环队列
        public readonly double[] ErrorValueList = new double[100];
        public readonly int[] CptValueList = new int[100];
        public readonly double[] ZPositionList = new double[100];

        private readonly object _lObject = new object();

        public void UpdateCptValue(object o, EventArgs e)
        {
            lock (_lObject)
            {
                // Advanced under the lock so concurrent callers each get their own increment, e.g.
                // 99 becomes 100 and then 0.
                WriteIndex += 1;
                WriteIndex = WriteIndex % 100;
            }
            int curWriteIndex = WriteIndex;

            int nCptValue = _deviceControl.CptValueMgr.CpctValue;

            double cptDist = _sampleDataManager.GetDist(nCptValue);
            // Positive when the measured distance is above the configured follow height, e.g. a
            // distance of 1.3 with a follow height of 1.0 stores 0.3.
            ErrorValueList[curWriteIndex] = cptDist - _deviceControl.OtherPrmtMgr.FollowHeight;
            CptValueList[curWriteIndex] = nCptValue;
            var axes = Owner.GetSubComponent<ZfsAxes>();
            // Z is recorded as 0 when no ZfsAxes sub-component exists.
            ZPositionList[curWriteIndex] = axes == null ? 0 : axes.CurrentZ;

            UiRefreshDataFuc();

            string dir = Owner.DirDef.SampleDataDir;
            string sampleDataFile = dir + "RealTimeFollowError.txt";
            // The dump happens once per 100 samples, when the write hits slot 99; a missing file
            // means nothing is written, since the code never creates it.
            if (curWriteIndex == 99 && File.Exists(sampleDataFile))
            {
                using (var fileStream = new StreamWriter(sampleDataFile, true))
                {
                    for (int i = 0; i < 100; i++)
                    {
                        fileStream.WriteLine("{0}", ErrorValueList[i]);
                    }
                }
            }
            string realTime = dir + "RealTime.txt";
            if (curWriteIndex == 99 && File.Exists(realTime))
            {
                using (var fileStream = new StreamWriter(realTime, true))
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // Tab-separated columns: raw value, error, Z position. At slot 99 the
                        // slots 0 to 99 are in write order since the last wrap, except that on the
                        // first dump slot 0 still holds zeros.
                        fileStream.WriteLine("{0}\t{1}\t{2}", CptValueList[i], ErrorValueList[i], ZPositionList[i]);
                    }
                }
            }

        }

        /// <summary>
        /// Callback run after every stored sample; it is copied to a local before the null check so
        /// it cannot change between the check and the call.
        /// </summary>
        public Action UiRefreshData { get; set; }

        private void UiRefreshDataFuc()
        {
            var evt = UiRefreshData;
            if (evt != null) evt();
        }
    }
}
