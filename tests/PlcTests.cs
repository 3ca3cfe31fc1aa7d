/*
 * Runs the shipped soft PLC program against the kernel and checks the ports, data registers,
 * relays and messages mapped between the two. Each test starts a RuntimeFixture and usually opens
 * the door input through OpenDoorAfterLoaded. It then reads PLC resources straight from the
 * mapping's IO block with Resource, or watches what the program does to the kernel. Timing rests
 * on the kernel's timer: WaitForTicks posts callbacks and waits for each one. Application.Run
 * comes first wherever scans are expected, since the first test shows nothing is scanned before
 * the application has loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Bravevia.Motion.PLC;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using GuttaPlcManager;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The soft PLC (002) of the shipped configuration (config/Plc.addin, program config/Machine.plc) on the
    /// PLC runtime stand-in in stubs/plc: X9 door, Y6 lamp (output 262), M11 step instead of jog, D0 channel state.
    /// </summary>
    public class PlcTests
    {
        private const int Door = 9, Lamp = 262;

        /// <summary>Waits for a few kernel ticks, so that every scan started before has ended.</summary>
        private static void WaitForTicks(RuntimeFixture rt, int ticks = 3)
        {
            for (int i = 0; i < ticks; i++)
            {
                // Each round waits for its own posted callback with a 5 s limit, so a stalled
                // timer fails the test instead of hanging it.
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    rt.Kernel.MultimediaTimer.Post(o => done.Set(), null);
                    Assert.True(done.Wait(5000));
                }
            }
        }

        private static unsafe int Resource(MapPlcManager map, string address)
        {
            // IoBlock is cast to an IO_BLOCK pointer, hence unsafe; PlcPort.Parse turns an address
            // such as X9 or D3 into the port whose value GetResourceValue returns.
            return ((IO_BLOCK*)map.IoBlock)->GetResourceValue(PlcPort.Parse(address));
        }

        /// <summary>Lets the application load, opens the door and waits until the scans have seen it.</summary>
        private static void OpenDoorAfterLoaded(RuntimeFixture rt)
        {
            rt.Application.Run();
            rt.Kernel.BitPortManager.GetBitPort("IBP.Door").Value = true;
            // The wait confirms the kernel sees input 9 before the ticks are counted.
            Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.BitPortManager.GetBitValue(Door)));
            WaitForTicks(rt);
        }

        [Fact]
        public void NothingIsScannedBeforeTheApplicationHasLoaded()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MapPlcManager map = rt.Get<MapPlcManager>("/Kernel0/PlcManager0/MapPlcManager0");
                // The door opens without Application.Run, so X9, D3 and the lamp must all still
                // read 0 after the ticks.
                rt.Kernel.BitPortManager.GetBitPort("IBP.Door").Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.BitPortManager.GetBitValue(Door)));

                WaitForTicks(rt);

                Assert.Equal(0, Resource(map, "X9"));
                Assert.Equal(0, Resource(map, "D3"));
                Assert.False(rt.Kernel.BitPortManager.GetBitValue(Lamp));
            }
        }

        [Fact]
        public void PortsAreMirroredAndThePlcOwnsItsOutput()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MapPlcManager map = rt.Get<MapPlcManager>("/Kernel0/PlcManager0/MapPlcManager0");
                IMCBitPort lamp = rt.Kernel.BitPortManager.GetBitPort("OBP.Lamp");

                OpenDoorAfterLoaded(rt);

                Assert.Equal(1, Resource(map, "X9"));
                Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.BitPortManager.GetBitValue(Lamp)));
                // A write from elsewhere only stages the output's value; the next scan stages the PLC's again.
                lamp.Value = false;
                WaitForTicks(rt);
                // PreparationValue is the staged value, true again after the outside write of
                // false.
                Assert.True(((IBitPortPreparationSet)lamp).PreparationValue);
            }
        }

        [Fact]
        public void ParametersAndConstantsGoInAndAMappedParameterComesBack()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MapPlcManager map = rt.Get<MapPlcManager>("/Kernel0/PlcManager0/MapPlcManager0");

                OpenDoorAfterLoaded(rt);

                Assert.Equal((int)ChannelState.Idle, Resource(map, "D0"));
                // D2 holds MaxVelocity scaled by 1000 and cut to an int; a MaxVelocity of 1.5
                // would read 1500.
                Assert.Equal((int)((double)rt.Runtime.DataManager.GetParameterValue("AxisX/MaxVelocity") * 1000), Resource(map, "D2"));
                Assert.Equal(2500, Resource(map, "D3"));
                // The global state is written on the application's thread.
                IParameterNode doorOpen = rt.Runtime.DataManager.GetParaemterNode("GlobalState/DoorOpen");
                // Value is boxed as a double, so it is unboxed before the comparison with 1.
                Assert.True(RuntimeFixture.WaitFor(() => (double)doorOpen.Value == 1));
            }
        }

        [Fact]
        public void AChangedRelayRunsTheIdesCommandWithTheParameterItsValuePicks()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AbstractMotion step = rt.Get<AbstractMotion>("/Kernel0/Channel0/IncreaseMotion0");

                OpenDoorAfterLoaded(rt);

                // Opening the door is the only change made, and the step motion of channel 0 being
                // entered shows the relay's command ran.
                Assert.True(RuntimeFixture.WaitFor(() => step.IsEntered));
            }
        }

        [Fact]
        public void MessageOneShowsItsLogEntryOnce()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                List<LogItem> shown = new List<LogItem>();
                // Log.AddNewLogEvent is static, so entries are collected under a lock and the
                // handler is removed in finally, keeping it from outliving this test.
                EventHandler<LogItemEventArgs> collect = (s, e) => { lock (shown) shown.Add(e.LogItem); };
                Log.AddNewLogEvent += collect;
                try
                {
                    OpenDoorAfterLoaded(rt);

                    // Flush runs before the check so work queued for the application's thread is
                    // included.
                    rt.Application.Flush();
                    lock (shown)
                    {
                        // Assert.Single fails on zero entries from that source and on two, which
                        // is how "once" is checked.
                        LogItem entry = Assert.Single(shown, e => e.Source == "m.plc.message.door");
                        Assert.Equal("安全门已打开（输入 X9）", entry.Text);
                        Assert.Equal(LogLevel.Warning, entry.Level);
                    }
                }
                finally
                {
                    Log.AddNewLogEvent -= collect;
                }
            }
        }

        /// <summary>A command of the tests bound to a request bit, as the IDE's commands are bound (under Mono
        /// their own binding fails for want of WPF's weak events): it counts its runs.</summary>
        public class RequestCommand : IMCCommand, IMCBitPortBindCommand
        {
            /// <summary>
            /// Counts Execute calls; CanExecute always allows a run.
            /// </summary>
            public int Runs;
            public string CommandName { get { return "PlcRequest"; } }
            public IMCBitPort BitPort { get; set; }
            public bool CanExecute(object parameter) { return true; }
            public void Execute(object parameter) { Runs++; }
        }

        [Fact]
        public void MessageTwoRunsTheCommandsOfItsIndexAndClearsTheirRequestBits()
        {
            // The add-in registers RequestCommand under the IDE's command path, with + naming the
            // nested type, and binds PlcRequest to SBP.Start at index 1 of a message command
            // manager.
            string addIn =
                "<AddIn><Path Name=\"/NcStudio/Runtime/IDE/Command\"><Command Class=\"Tests.PlcTests+RequestCommand, Tests\" /></Path>"
                + "<Path Name=\"/NcStudio/Runtime/Kernel/PlcManager\"><MapMsgCommandManager Class=\"GuttaPlcManager.MapMsgCommandManager, GuttaPlcManager\""
                + " ComponentName=\"MapMsgCommandManager1\"><Commands><Command Name=\"PlcRequest\" BitPort=\"SBP.Start\" Index=\"1\" /></Commands>"
                + "</MapMsgCommandManager></Path></AddIn>";
            // The dictionary adds PlcRequest.addin to the fixture's configuration.
            using (RuntimeFixture rt = new RuntimeFixture(new Dictionary<string, string> { { "PlcRequest.addin", addIn } }))
            {
                rt.Application.Run();
                AbstractTask task = rt.Get<AbstractTask>("/Kernel0/Channel0/Task0");
                TaskReal real = rt.Get<TaskReal>("/Kernel0/Channel0/TaskReal0");
                string file = Path.Combine(rt.Directory, "door.nc");
                File.WriteAllLines(file, new[] { "G01 X20 F600" });
                Assert.True(task.LoadFile(file));
                Assert.True(real.Enter());
                // The G01 move to X20 is paused once X passes 1, giving the paused program that
                // message 2 acts on.
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.Axes[0].Position > 1));
                rt.Channel0.Pause();
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Pausing));
                IMCBitPort request = rt.Kernel.BitPortManager.GetBitPort("SBP.Start");
                // Setting the request bit alone runs nothing: after ticks and a flush, the channel
                // is still Pausing and the bit still set.
                request.Value = true;
                WaitForTicks(rt);
                rt.Application.Flush();
                Assert.True(rt.Channel0.ChannelState == ChannelState.Pausing && request.Value);

                // The door opens while the program is paused: message 2 runs SystemStop, which ends the program,
                // and the request bound to the other command of index 1 is cleared after it has run.
                rt.Kernel.BitPortManager.GetBitPort("IBP.Door").Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && task.IsIdle));
                // X short of 20 shows the program was ended rather than completed.
                Assert.True(rt.Channel0.Axes[0].Position < 20);
                rt.Application.Flush();
                // Exactly one run, and the request bit is cleared after it.
                Assert.Equal(1, ((RequestCommand)rt.Runtime.DataManager.Commands.GetCommand("PlcRequest")).Runs);
                Assert.False(request.Value);
            }
        }
    }
}
