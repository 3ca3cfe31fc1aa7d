/*
 * Sends capacitance and distance samples to the follow controller through the configured device.
 * Callers fill the two lists and the count and step properties, call ConfigureDevice, then call
 * UploadData. The packages are built from the lists on the calling thread, so later list changes
 * do not affect an upload already started. Sending runs on a pool thread under a lock, so two
 * uploads from this object do not interleave.
 */
using System.Collections.Generic;
using System.Threading;
using Bravevia.MotionControl.Core;
using ZFollowSystem.DeviceConnect.DeviceStruct;

namespace ZFollowSystem.DeviceConnect
{
    /// <summary>调焦数据是每300毫秒上传一个包，每个包里最多57个位置数据和电容数据。根据上传的电容值，反推出原始的高度和距离值</summary>
    public class SetUploadLambdaPackage
    {
        private AbstractDevice _device;


        /// <summary>起始脉冲数</summary>
        public int NStartCapPluse { get; set; }

        /// <summary>每个脉冲值</summary>
        public int NStepValue { get; set; }

        /// <summary>总脉冲数量</summary>
        public int NCount { get; set; }

        public List<uint> CptValueList = new List<uint>();
        public List<uint> DistList = new List<uint>();

        public void ConfigureDevice(AbstractDevice device)
        {
            _device = device;
        }

        private readonly object _uploadLocker = new object();

        /// <summary>
        /// 将前 NCount 个样本数据分包下发到随动控制器。每个包最多57个数据，每个数据的高16位为电容值、
        /// 低16位为距离值（0.01mm）；包在调用时生成，由后台线程每300毫秒发送一个，前一次下发未完成时排在其后。
        /// </summary>
        public void UploadData()
        {
            // Without a device the call does nothing and no packages are built.
            if (_device == null)
                return;
            var packages = new List<byte[]>();
            // NCount 120 gives packages numbered 0, 1 and 2 holding 57, 57 and 6 samples; NCount 0
            // or less gives none. Both lists must hold at least NCount entries.
            for (int start = 0; start < NCount; start += 57)
            {
                packages.Add(CreatePackage(packages.Count, start, System.Math.Min(57, NCount - start)));
            }
            ThreadPool.QueueUserWorkItem(o =>
            {
                lock (_uploadLocker)
                {
                    for (int i = 0; i < packages.Count; i++)
                    {
                        if (i > 0)
                            Thread.Sleep(300);
                        // A failed send is logged and the remaining packages are still sent.
                        if (!SendPackage(packages[i]))
                            RecordData.RecordRunString("DeviceIo错误");
                    }
                }
            });
        }

        private unsafe byte[] CreatePackage(int packageNo, int start, int count)
        {
            // The buffer is sized for exactly count samples, and its length goes into the header.
            var buffer = new byte[FnapLambdaPackage.GetSize(count)];
            fixed (byte* p = buffer)
            {
                var package = (FnapLambdaPackage*)p;
                FnapHeader.Initialize(out package->Header, buffer.Length, 0, "Device0", "FnapWritePackage");
                package->InitializeParameters(count);
                package->nPackageNo = packageNo;
                package->nDistStepValue = (ushort)NStepValue;
                package->nCount = (byte)count;
                // The capacitance value is shifted into the upper 16 bits, which drops any of its
                // bits above 16, and the distance is masked to the lower 16 bits; NStepValue and
                // count are cut to ushort and byte by the casts above.
                for (int i = 0; i < count; i++)
                {
                    package->UshortDataList[i] = (CptValueList[start + i] << 16) | (DistList[start + i] & 0xFFFF);
                }
            }
            return buffer;
        }

        private unsafe bool SendPackage(byte[] package)
        {
            fixed (byte* p = package)
            {
                // The buffer stays pinned only while DeviceIOControl runs.
                return _device.DeviceIOControl((FnapHeader*)p);
            }
        }
    }
}
