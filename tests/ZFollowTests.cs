/*
 * Tests for the Z follow add-in's logic that runs without WPF: turning samples into a capacitance
 * table, the packet FIFOs to the follower, G-code macros run on Channel1 (segmental punch, sample,
 * back to machine origin), the table upload in packets, follow status polling, the capacitance
 * ring and variable-step motions. Some tests build sub-components directly, through NewZFollow or
 * new, and feed them hand-made data, raw ring memory or the recording device. Others start a
 * RuntimeFixture with extra add-in files. These are either pared copies of the shipped ZFollow
 * add-ins (NewRuntimeWithShipped) or small port definitions (NewRuntimeWithFollowerPorts). Those
 * tests then drive components and channels through the runtime. Each runtime fixture is disposed
 * with using, which exits the runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Bravevia.MotionControl.Core;
using Xunit;
using ZFollowSystem;
using ZFollowSystem.Actions.RealTimeActions.RealTimeData;
using ZFollowSystem.Actions.SampleActions;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.DeviceConnect.DeviceStruct;
using ZFollowSystem.Override;

namespace Tests
{
    /// <summary>
    /// What 010 (the Z-height follow) computes in methods that name no WPF type. ZFollow0 itself cannot be
    /// built under Mono (its Build, Initialize, Dispose and every range-checked setter name WPF types), so
    /// its sub-components are created as its Build creates them and driven directly.
    /// </summary>
    public class ZFollowTests
    {
        /// <summary>
        /// ZFollow0 with the sub-components its Build adds (AddObject). Its finalizer would run its Dispose,
        /// which names WPF types, so it is suppressed.
        /// </summary>
        private static ZFollowComponent NewZFollow(string sampleDataDir)
        {
            // The finalizer is suppressed right after construction. Then AddObject, which is
            // non-public, is invoked by reflection with no arguments to add the sub-components.
            // The test that processes samples reads OriginalData.txt and Data.txt directly from
            // the folder given here.
            ZFollowComponent zfollow = new ZFollowComponent();
            GC.SuppressFinalize(zfollow);
            typeof(ZFollowComponent).GetMethod("AddObject", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(zfollow, null);
            zfollow.DirDef.SampleDataDir = sampleDataDir + Path.DirectorySeparatorChar;
            return zfollow;
        }

        /// <summary>A runtime with the follower's input ports of ZFollow.addin (capacitance, status word).</summary>
        private static RuntimeFixture NewRuntimeWithFollowerPorts()
        {
            // Two input ports on Kernel0: CptVluAnlgPrt is a word at two addresses, and
            // FollowState is a byte. Tests set each port's Value to feed the code under test.
            return new RuntimeFixture(new Dictionary<string, string> { { "FollowerPorts.addin",
                "<AddIn><Path Name=\"/NcStudio/Runtime/Kernel\">"
                + "<AnalogPort Class=\"Bravevia.MotionControl.Core.AnalogPort, Bravevia.MotionControl.Core\" ComponentName=\"CptVluAnlgPrt\" OwnerName=\"Kernel0\" AnalogPortType=\"Input\" AnalogPortLength=\"Word\" Address1=\"0x40\" Address2=\"0x41\" />"
                + "<AnalogPort Class=\"Bravevia.MotionControl.Core.AnalogPort, Bravevia.MotionControl.Core\" ComponentName=\"FollowState\" OwnerName=\"Kernel0\" AnalogPortType=\"Input\" AnalogPortLength=\"Byte\" Address1=\"0x42\" />"
                + "</Path></AddIn>" } });
        }

        /// <summary>Records the Fnap packets sent to it.</summary>
        private unsafe class RecordingDevice : AbstractDevice
        {
            /// <summary>
            /// Packets and Times are filled in pairs under the lock on Packets, because the test
            /// reads them while uploads may still be arriving. Times lets a test check the spacing
            /// between packets.
            /// </summary>
            public readonly List<byte[]> Packets = new List<byte[]>();
            public readonly List<DateTime> Times = new List<DateTime>();

            /// <summary>
            /// Copies pFnap-&gt;Size bytes from the start of the header, so each recorded packet
            /// holds the header and its payload. Returning true reports the send as done.
            /// </summary>
            public override bool DeviceIOControl(FnapHeader* pFnap)
            {
                byte[] packet = new byte[pFnap->Size];
                Marshal.Copy((IntPtr)pFnap, packet, 0, packet.Length);
                lock (Packets)
                {
                    Packets.Add(packet);
                    Times.Add(DateTime.Now);
                }
                return true;
            }

            /// <summary>
            /// Reports a simulation board; the other members do nothing.
            /// </summary>
            public override bool IsSimulation { get { return true; } protected set { } }
            public override void UpdateBoardInfomation() { }
            public override void UpdateRemainTime() { }
            public override bool Register(string registerCode) { return false; }
            public override void Open() { }
            public override void Close() { }
        }

        /// <summary>
        /// A runtime with the named components of the shipped ZFollow.addin and ZFollowUI.addin (the others
        /// name WPF types or rest on ZFollow0) and the shipped ZFollow.dat.
        /// </summary>
        private static RuntimeFixture NewRuntimeWithShipped(params string[] components)
        {
            // Each shipped add-in is loaded, and every element under /AddIn/Path whose
            // ComponentName is not listed is removed. ToList takes a snapshot first, so removing
            // elements does not disturb the loop. The pared XML is then written into the
            // configuration under the same file name.
            Dictionary<string, string> files = new Dictionary<string, string>();
            foreach (string name in new[] { "ZFollow.addin", "ZFollowUI.addin" })
            {
                XmlDocument addIn = new XmlDocument();
                addIn.Load(Path.Combine(RuntimeFixture.ShippedConfig, name));
                foreach (XmlElement element in addIn.SelectNodes("/AddIn/Path/*").Cast<XmlElement>().ToList())
                    if (!components.Contains(element.GetAttribute("ComponentName"))) element.ParentNode.RemoveChild(element);
                files[name] = addIn.OuterXml;
            }
            // ZFollow.dat is passed on unchanged.
            files["ZFollow.dat"] = File.ReadAllText(Path.Combine(RuntimeFixture.ShippedConfig, "ZFollow.dat"));
            return new RuntimeFixture(files);
        }

        /// <summary>Runs a stored code on Channel1 (TaskCode1) and returns Z, sampled every 5 ms until the channel is idle again.</summary>
        private static List<double> RunOnChannel1(RuntimeFixture rt, string code)
        {
            // The WaitFor condition records Z on each poll. WaitFor sleeps 5 ms between polls,
            // which gives the 5 ms sampling. The run ends when the task is neither entered nor
            // leaving and the channel is idle, or fails after 20 s.
            TaskMemoryCode task = rt.Get<TaskMemoryCode>("/Kernel0/Channel1/TaskCode1");
            Channel channel = rt.Kernel.Channels[1];
            List<double> z = new List<double>();
            task.MemoryCode = code;
            Assert.True(task.Enter());
            Assert.True(RuntimeFixture.WaitFor(() =>
            {
                z.Add(channel.Axes[0].Position);
                return !task.IsEntered && !task.IsLeaving && channel.ChannelState == ChannelState.Idle;
            }, 20000));
            return z;
        }

        [Fact]
        public void SampleIsProcessedIntoAMonotonicCapacitanceTable()
        {
            // The new temporary folder becomes the sample data folder, so the assertions below
            // find its files there.
            string directory = RuntimeFixture.NewDirectory();
            ZFollowComponent zfollow = NewZFollow(directory);
            SampleDataManager manager = zfollow.GetSubComponent<SampleDataManager>();
            // The manager is configured before any data is added.
            manager.Configure();

            // Z rises 15 mm from the plate at 0.001 mm a sample; the capacitance count saturates with height.
            for (int i = 0; i <= 15000; i++)
            {
                // At i = 0, Z is -20 and the count is 200. At i = 15000, Z is -5 and the count is
                // about 200 + 3800 × (1 - e^-3), roughly 3811.
                double z = -20 + i * 0.001;
                manager.SampleOriginalDataAdd(new DistAndCptValue(z, (int)(200 + 3800 * (1 - Math.Exp(-(z + 20) / 5)))));
            }
            // The 5 mm down onto the plate before it retraces the same curve.
            for (int i = 0; i <= 5000; i++)
            {
                // This runs from -15 down to -20 with the same formula, so the way down matches
                // the way up over that stretch.
                double z = -15 - i * 0.001;
                manager.FiveMmDownDataAdd(new DistAndCptValue(z, (int)(200 + 3800 * (1 - Math.Exp(-(z + 20) / 5)))));
            }
            // The table's upload to the follower (UploadSampleData) names WPF types: under Mono it ends in the
            // error branch, after the table, the stability and the smoothness have been computed.
            manager.AnalyzeAllData();

            // ErrorValue and SmoothValue are non-public, so they are read by reflection.
            Func<string, double> value = name => (double)typeof(SampleDataManager)
                .GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager, null);
            // The stability: the mean distance between the two runs at five capacitances of the way down.
            Assert.InRange(value("ErrorValue"), 0, 0.01);
            // The smoothness: how far the samples lie from the smoothed table.
            Assert.InRange(value("SmoothValue"), 1, 50000);

            // One line is written for each original sample, 15001 in all.
            Assert.Equal(15001, File.ReadAllLines(Path.Combine(directory, "OriginalData.txt")).Length);
            // Data.txt: capacitance, tab, distance in 0.01 mm; every 0.01 mm up to 5 mm, sparser beyond.
            int[][] table = File.ReadAllLines(Path.Combine(directory, "Data.txt"))
                .Select(d => d.Split('\t').Select(int.Parse).ToArray()).ToArray();
            // The first row's distance is 0 to 2 in 0.01 mm, and the last row's is near 15 mm. Row
            // 100's capacitance must lie within 5 counts of the formula at its distance, where
            // distance / 500 converts 0.01 mm to units of 5 mm. Distances must rise strictly and
            // capacitances must never fall.
            Assert.InRange(table.Length, 500, 700);
            Assert.InRange(table[0][1], 0, 2);
            Assert.InRange(table.Last()[1], 1490, 1500);
            Assert.InRange(table[100][0] - (200 + 3800 * (1 - Math.Exp(-table[100][1] / 500.0))), -5, 5);
            for (int i = 1; i < table.Length; i++)
            {
                Assert.True(table[i][1] > table[i - 1][1] && table[i][0] >= table[i - 1][0], "row " + i);
            }
            // Each stage of the processing leaves its points in the sample data folder.
            Assert.True(File.Exists(Path.Combine(directory, "4afterSimpliyToSameIntervalList.nc")));
        }

        [Fact]
        public void PacketFifosAreBoundOnTheBoardWhichTakesTheirPackets()
        {
            // Only ZfsInputPort and the two FIFOs are kept from the shipped add-ins; both FIFOs
            // are configured by the runtime's start. Even packets are FA starts and odd ones SZC
            // stops. Each send is retried for up to 1 s while it returns false.
            using (RuntimeFixture rt = NewRuntimeWithShipped("ZfsInputPort", "FAPacketFifo0", "SZCPacketFifo0"))
            {
                FAPacketFifo fa = rt.Get<FAPacketFifo>("/Kernel0/FAPacketFifo0");
                SZCPacketFifo szc = rt.Get<SZCPacketFifo>("/Kernel0/SZCPacketFifo0");
                Assert.True(fa.IsConfigured && szc.IsConfigured);

                // Twice the down ring's 64 KiB in 6-byte packets: they fit only as the board takes them.
                for (int i = 0; i < 22000; i++)
                    Assert.True(RuntimeFixture.WaitFor(() => i % 2 == 0 ? fa.SendStart() : szc.SendStop(), 1000), "packet " + i);
            }
        }

        [Fact]
        public void SegmentalPunchGoesDownInItsSegmentsAfterEachSegmentsTime()
        {
            // The four named values are set first, then the macro is called with G65. Z must peak
            // at 3 and end at 0. At 3, 2 and 1 mm it must stay for at least 30 samples (150 ms),
            // with the segment time set to 300.
            using (RuntimeFixture rt = NewRuntimeWithShipped("Task1", "TaskCode1"))
            {
                // As SegmentalPunch.Execute sets them (SegPunchCmd runs the call on Channel1's task).
                List<double> z = RunOnChannel1(rt, "#ZFollow0_SegmentalPunchDist=3\n#ZFollow0_SegmentalPunchSegCount=3\n"
                    + "#ZFollow0_SegmentalPunchTime=300\n#ZFollow0_SegmentalPunchVelocity=1200\nG65 P\"SegmentalPunch\" L1");

                Assert.Equal(3, z.Max(), 3);
                Assert.Equal(0, z.Last(), 3);
                // Z rests a segment's time at each step down: 3, 2 and 1 mm.
                foreach (double step in new[] { 3.0, 2.0, 1.0 })
                    Assert.True(z.Count(d => Math.Abs(d - step) < 1e-3) * 5 >= 150, "rests at " + step);
            }
        }

        [Fact]
        public void SampleGoesDownOntoThePlateRecordingThenUpTheSampleLength()
        {
            using (RuntimeFixture rt = NewRuntimeWithShipped("Task1", "TaskCode1"))
            {
                // EngineData holds the named parameters that the macro reads and sets.
                Bravevia.Motion.Task.EngineData values = rt.Get<Bravevia.Motion.Task.Task>("/Kernel0/Channel1/Task1").EngineData;
                TaskMemoryCode task = rt.Get<TaskMemoryCode>("/Kernel0/Channel1/TaskCode1");
                Channel channel = rt.Kernel.Channels[1];
                // The Z of each change of a recording flag (the flags ZFollow0's Sample reads to record).
                List<string> flags = new List<string>();
                double last5Mm = 0, lastRecord = 0;
                // Z's top speed (mm/s) on the way down (5 mm data) and on the way up (samples).
                double[] peak = new double[2];
                // Every value the program reads or sets is in place before it runs, so that it only changes them.
                foreach (string name in new[] { "IsInSample", "IsInRecord5MmData", "IsInRecordData" })
                    values.SetNamedParam("ZFollow0_" + name, 0);
                // The sample length is 2. The expected peaks below, 10 and 2 mm/s, are these two
                // velocities divided by 60.
                values.SetNamedParam("ZFollow0_SampleLength", 2);
                values.SetNamedParam("ZFollow0_SampleReadyVeloctiy", 600);
                values.SetNamedParam("ZFollow0_SampleVeloctiy", 120);
                task.MemoryCode = "G65 P\"Sample\" L1";
                Assert.True(task.Enter());
                Assert.True(RuntimeFixture.WaitFor(() =>
                {
                    // Z is rounded to 0.1 mm, and adding 0.0 turns -0 into 0, so the flag text
                    // reads "at 0".
                    double z = channel.Axes[0].Position, fiveMm = 0, record = 0;
                    values.GetNamedParam("ZFollow0_IsInRecord5MmData", ref fiveMm);
                    values.GetNamedParam("ZFollow0_IsInRecordData", ref record);
                    if (fiveMm != last5Mm) flags.Add("5mm " + fiveMm + " at " + (Math.Round(z, 1) + 0.0));
                    if (record != lastRecord) flags.Add("record " + record + " at " + (Math.Round(z, 1) + 0.0));
                    // Peaks are indexed by the record flag: 0 before recording (the way down) and
                    // 1 while recording (the way up).
                    peak[(int)record] = Math.Max(peak[(int)record], Math.Abs(channel.Axes[0].Velocity));
                    last5Mm = fiveMm;
                    lastRecord = record;
                    return !task.IsEntered && !task.IsLeaving && channel.ChannelState == ChannelState.Idle;
                }, 20000));

                // The 5 mm flag comes on at 0 and goes off at -5, and recording starts at -5. Z
                // then rises the sample length of 2 and ends at -3.
                Assert.Equal(new[] { "5mm 1 at 0", "5mm 0 at -5", "record 1 at -5" }, flags);
                Assert.Equal(-3, channel.Axes[0].Position, 3);
                Assert.InRange(peak[0], 9.5, 10.5);
                Assert.InRange(peak[1], 1.5, 2.5);
            }
        }

        [Fact]
        public void BackToMachineOriginCodesGoToMachineZero()
        {
            using (RuntimeFixture rt = NewRuntimeWithShipped("Task1", "TaskCode1", "BackMachineOrgin0", "BackMachineOrgin1"))
            {
                // Offsets that the codes must not add (Channel1's task takes GWorkcoor0's X offset for Z).
                ICoor coor = rt.Get<ICoor>("/Kernel0/Channel0/GWorkcoor0");
                // Offsets of 7 and 3 are set on GWorkcoor0. The relative G00 Z4 moves Channel1's Z
                // to 4. The Z code runs first, then the XY code, each awaited until its channel is
                // idle. All three axes end at 0, so neither code added the offsets.
                coor.SetWorkcoorOffset(0, 7);
                coor.SetWorkcoorOffset(1, 3);
                RunOnChannel1(rt, "G91 G00 Z4");
                Assert.Equal(4, rt.Kernel.Channels[1].Axes[0].Position, 3);
                CoordsTests.Step(rt, 0, 3);
                CoordsTests.Step(rt, 1, 2);

                TaskMultipleMemoryCode z = rt.Get<TaskMultipleMemoryCode>("/Kernel0/Channel1/BackMachineOrgin1");
                TaskMultipleMemoryCode xy = rt.Get<TaskMultipleMemoryCode>("/Kernel0/Channel0/BackMachineOrgin0");
                z.Run("Z");
                Assert.True(RuntimeFixture.WaitFor(() => !z.IsEntered && rt.Kernel.Channels[1].ChannelState == ChannelState.Idle));
                xy.Run("XY");
                Assert.True(RuntimeFixture.WaitFor(() => !xy.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle));

                Assert.Equal(0, rt.Kernel.Channels[1].Axes[0].Position, 3);
                Assert.Equal(0, rt.Channel0.Axes[0].Position, 3);
                Assert.Equal(0, rt.Channel0.Axes[1].Position, 3);
            }
        }

        [Fact]
        public unsafe void SampleTableGoesToTheFollowerInPackagesOf57()
        {
            // The device's finalizer is suppressed. 120 entries go out as 57 + 57 + 6, so there
            // are three packets. Byte 79 holds a packet's entry count, and byte 70 the number of
            // bytes after offset 71. The int at 73 is the packet index, and the ushort at 77 the
            // step value of 7. Each entry packs the capacitance into the high 16 bits and the
            // distance into the low 16. For example, entry 58 (packet 1, entry 1) is (300 + 406)
            // << 16 | 290. The last packet follows the second by at least 250 ms.
            RecordingDevice device = new RecordingDevice();
            GC.SuppressFinalize(device);
            SetUploadLambdaPackage upload = new SetUploadLambdaPackage();
            upload.ConfigureDevice(device);
            upload.NCount = 120;
            upload.NStepValue = 7;
            upload.CptValueList = Enumerable.Range(0, 120).Select(i => (uint)(300 + 7 * i)).ToList();
            upload.DistList = Enumerable.Range(0, 120).Select(i => (uint)(5 * i)).ToList();

            upload.UploadData();

            Assert.True(RuntimeFixture.WaitFor(() => { lock (device.Packets) return device.Packets.Count == 3; }));
            Assert.Equal(new[] { 57, 57, 6 }, device.Packets.Select(d => (int)d[79]));
            for (int p = 0; p < 3; p++)
            {
                byte[] packet = device.Packets[p];
                Assert.Equal(FnapLambdaPackage.GetSize(packet[79]), packet.Length);
                Assert.Equal("Device0", System.Text.Encoding.ASCII.GetString(packet, 8, 7));
                Assert.Equal("FnapWritePackage", System.Text.Encoding.ASCII.GetString(packet, 32, 16));
                Assert.Equal(packet.Length - 71, packet[70]);
                Assert.Equal(2, BitConverter.ToUInt16(packet, 71));
                Assert.Equal(p, BitConverter.ToInt32(packet, 73));
                Assert.Equal(7, BitConverter.ToUInt16(packet, 77));
                for (int i = 0; i < packet[79]; i++)
                {
                    int entry = 57 * p + i;
                    Assert.Equal((uint)((300 + 7 * entry) << 16 | 5 * entry), BitConverter.ToUInt32(packet, 80 + 4 * i));
                }
            }
            Assert.True(device.Times[2] - device.Times[1] >= TimeSpan.FromMilliseconds(250));
        }

        [Fact]
        public unsafe void PacketFifosSendCommandsAndReadTheResultOr255()
        {
            // Two rings of the channel FIFO layout (signature, data size, write and read index, data).
            const int DataSize = 64;
            // Each ring is a 16-byte header of four ints followed by 64 data bytes; the up ring
            // follows the down ring. Both indices start at 60, so a 6-byte packet wraps: it fills
            // bytes 60 to 63, then 0 and 1, and the write index ends at 2.
            IntPtr memory = Marshal.AllocHGlobal(2 * (16 + DataSize));
            try
            {
                int* down = (int*)memory, up = (int*)((byte*)memory + 16 + DataSize);
                down[0] = up[0] = ChannelFifo.FifoSignature;
                down[1] = up[1] = DataSize;
                down[2] = down[3] = up[2] = up[3] = 60;
                FAPacketFifo fa = new FAPacketFifo();
                GC.SuppressFinalize(fa);
                fa.Bind(down, up);

                Assert.True(fa.SendStart());
                byte* data = (byte*)(down + 4);
                Assert.Equal(new byte[] { 6, 6, 1, 3, 1, 0 }, new[] { 60, 61, 62, 63, 0, 1 }.Select(i => data[i]));
                Assert.Equal(2, down[2]);

                // An empty up ring reads 255. With the write index at 61, only one byte of the
                // reply is available, so the result is still 255. At (60 + 14) % 64 = 10 the whole
                // reply is there: the result is 2, the read index moves up to the write index, and
                // the next read gives 255 again.
                Assert.Equal(255, fa.ReadResult());
                // An FA reply (14 bytes, result 2) written across the end of the ring; first only its header byte.
                byte[] reply = { 6, 14, 1, 3, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
                data = (byte*)(up + 4);
                for (int i = 0; i < reply.Length; i++) data[(60 + i) % DataSize] = reply[i];
                up[2] = 61;
                Assert.Equal(255, fa.ReadResult());
                up[2] = (60 + reply.Length) % DataSize;
                Assert.Equal(2, fa.ReadResult());
                Assert.Equal(up[2], up[3]);
                Assert.Equal(255, fa.ReadResult());

                // SZC uses packet number 768 and its own reply layout (result 0 is success).
                SZCPacketFifo szc = new SZCPacketFifo();
                GC.SuppressFinalize(szc);
                szc.Bind(down, up);
                // The SZC FIFO shares the rings. The down write index is at 2 after the FA packet,
                // so the stop packet fills data bytes 2 to 7, and the 8-byte reply is written at
                // the up write index, 10.
                Assert.True(szc.SendStop());
                data = (byte*)(down + 4);
                Assert.Equal(new byte[] { 6, 6, 0, 3, 0, 0 }, Enumerable.Range(2, 6).Select(i => data[i]));
                byte[] szcReply = { 6, 8, 0, 3, 0, 0x10, 0, 0 };
                data = (byte*)(up + 4);
                for (int i = 0; i < szcReply.Length; i++) data[(up[2] + i) % DataSize] = szcReply[i];
                up[2] = (up[2] + szcReply.Length) % DataSize;
                Assert.Equal(0, szc.ReadResult());
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }

        [Fact]
        public void FollowStatusIsPolledFromTheStatePortIntoFlagsAndEvents()
        {
            using (RuntimeFixture rt = NewRuntimeWithFollowerPorts())
            {
                // The events arrive while the test thread polls, so each handler locks its list.
                // The port value is set before ConfigureDevice, so the first poll already sees it.
                // The test waits for three updates. Ready must have changed only once, to true.
                // Switching to a simulated driver drops ready; setting the simulated in-place flag
                // brings it back, so the ready list reads true, false, true.
                DeviceControl control = new DeviceControl();
                GetFollowStatus status = control.StatusMgr;
                List<bool> ready = new List<bool>();
                List<StatusEventArgs> updates = new List<StatusEventArgs>();
                List<bool> feedback = new List<bool>();
                status.IsReadyChangedAction += e => { lock (ready) ready.Add(e.FirstArg); };
                status.UpdateStatusChangedAction += (o, e) => { lock (updates) updates.Add(e); };
                status.FollowStateFeedback += (o, e) => { lock (feedback) feedback.Add(e.FirstArg); };
                AnalogPort port = rt.Get<AnalogPort>("/Kernel0/FollowState");
                // Initialized, ready and collided.
                port.Value = 0x0D;
                status.ConfigureDevice(rt.Kernel.Device, control);
                DeviceTimer20.Instance.Start();
                try
                {
                    Assert.True(RuntimeFixture.WaitFor(() => { lock (updates) return updates.Count >= 3; }));
                    Assert.True(status.IsInitialized && status.IsReady && status.IsCollided);
                    Assert.False(status.IsStarted || status.IsCpctValueSmall || status.IsJump || status.IsDynErrorBig || status.IsSpeedBig);
                    lock (updates) Assert.True(updates.All(d => d.IsReady && d.IsCollided && !d.IsStarted));
                    lock (feedback) Assert.True(feedback.Count >= 3 && feedback.All(d => !d));
                    lock (ready) Assert.Equal(new[] { true }, ready);

                    // On a simulation board started is the follow switch and ready the simulated in-place flag.
                    AppMode.IsSimulatedDriver = true;
                    Assert.True(RuntimeFixture.WaitFor(() => !status.IsReady));
                    control.SimSt.IsSimuInPlace = true;
                    Assert.True(RuntimeFixture.WaitFor(() => status.IsReady));
                    Assert.True(status.IsCollided && !status.IsStarted);
                    lock (ready) Assert.Equal(new[] { true, false, true }, ready);
                }
                finally
                {
                    // DeviceTimer20 and AppMode are static. Stopping the timer, removing its
                    // handlers and resetting the flag keeps this test's state out of later tests.
                    DeviceTimer20.Instance.Stop();
                    DeviceTimer20.Instance.RemoveAllElapsedEventHandler();
                    AppMode.IsSimulatedDriver = false;
                }
            }
        }

        [Fact]
        public void CapacitanceRingKeepsTheLast100Readings()
        {
            using (RuntimeFixture rt = NewRuntimeWithFollowerPorts())
            {
                // The capacitance manager is configured with the parameter manager before the data
                // ring. Each UpdateCptValue call reads the port and calls UiRefreshData once.
                // Reading i is stored at index i mod 100, and WriteIndex names the newest: reading
                // 150 sits at 50, reading 100 at 0, and reading 51 at 51, since no reading 151
                // ever overwrites it.
                ZFollowComponent zfollow = NewZFollow(rt.Directory);
                DeviceControl control = zfollow.GetSubComponent<DeviceControl>();
                control.CptValueMgr.Configure(control.PrePrmtMgr);
                RealTimeCptValueData data = zfollow.GetSubComponent<RealTimeCptValueData>();
                data.Configure();
                int refreshed = 0;
                data.UiRefreshData = () => refreshed++;
                AnalogPort port = rt.Get<AnalogPort>("/Kernel0/CptVluAnlgPrt");

                for (uint i = 1; i <= 150; i++)
                {
                    port.Value = 1000 + i;
                    data.UpdateCptValue(null, EventArgs.Empty);
                }

                Assert.Equal(150, refreshed);
                Assert.Equal(50, data.WriteIndex);
                Assert.Equal(1150, data.CptValueList[50]);
                Assert.Equal(1051, data.CptValueList[51]);
                Assert.Equal(1100, data.CptValueList[0]);
            }
        }

        [Fact]
        public void AVariableStepOfASecondAxisMovesItWhileTheFirstStillMoves()
        {
            // The add-in puts a VariableStepMotion on Channel0. The second call, for axis 1, is
            // issued once axis 0 has passed 0.1. Axis 1 must then reach 1 within 1e-3.
            using (RuntimeFixture rt = new RuntimeFixture(new Dictionary<string, string> { { "VarStep.addin",
                "<AddIn><Path Name=\"/NcStudio/Runtime/Kernel/Channel\">"
                + "<VariableStepMotion Class=\"ZFollowSystem.Motions.VariableStepMotion, ZFollowSystem\" ComponentName=\"VarStepMotion0\" OwnerName=\"Channel0\" />"
                + "</Path></AddIn>" } }))
            {
                ZFollowSystem.Motions.VariableStepMotion step = rt.Get<ZFollowSystem.Motions.VariableStepMotion>("/Kernel0/Channel0/VarStepMotion0");
                ZFollowSystem.Motions.VarStepMotionType type = new ZFollowSystem.Motions.VarStepMotionType(2, "Test");
                Assert.True(step.MoveDistValue(0, 10, 1, type));
                Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.Axes[0].Position > 0.1));
                Assert.True(step.MoveDistValue(1, 1, 10, type));
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Kernel.Axes[1].Position - 1) < 1e-3));
            }
        }

        [Fact]
        public void AVariableStepLeftOnItsWayDownBrakesDownwards()
        {
            // ModifiedLeft is negative, so the steps go downwards. After five driven steps,
            // NormalLeave starts braking. Every later step must stay at or below 0 until IsRunning
            // clears, and the whole path must total -27.5.
            ZFollowSystem.Motions.VariableStepMotionInterpolator step = new ZFollowSystem.Motions.VariableStepMotionInterpolator { AccVelocity = 1, MaxVelocity = 10, IsRunning = true, ModifiedLeft = -100 };
            double position = 0;
            for (int i = 0; i < 5; i++)
            {
                position += step.Next();
            }
            step.NormalLeave();
            while (step.IsRunning)
            {
                double next = step.Next();
                Assert.True(next <= 0);
                position += next;
            }
            Assert.Equal(-27.5, position, 6);
        }
    }
}
