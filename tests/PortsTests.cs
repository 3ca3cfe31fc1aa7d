/*
 * Exercises the kernel's port layer: bit ports by index and name, input polarity, test mode on
 * inputs and outputs, port diagnosis, and the spindle's ports. It also covers limit release, the
 * machine state derived from channels, and device registration. Writes by index take effect on a
 * timer tick, so the tests either poll with RuntimeFixture.WaitFor or post to MultimediaTimer
 * through WaitForTick and read afterwards. Test mode, IsTested with TestValue, makes a port read a
 * chosen value without hardware and is how the door and limits are tripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using Bravevia.MotionControl.Core;
using Xunit;

namespace Tests
{
    public class PortsTests
    {
        /// <summary>Waits until everything posted to the kernel's timer so far has run.</summary>
        private static void WaitForTick(RuntimeFixture rt)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The posted callback is what signals; 5 s bounds the wait so a stalled timer
                // fails the test.
                rt.Kernel.MultimediaTimer.Post(o => done.Set(), null);
                Assert.True(done.Wait(5000));
            }
        }

        [Fact]
        public void BitPortsReadInputsSetOutputsAndSimulationPorts()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                BitPortManager ports = rt.Get<BitPortManager>("/Kernel0/BitPortManager0");
                List<BitStateChangedEventAgrs> changes = new List<BitStateChangedEventAgrs>();
                // Events may arrive on another thread, hence the lock on every access to the list.
                ports.BitPortValueChanged += (s, e) => { lock (changes) changes.Add(e); };

                // An output set by index lands on the next timer tick.
                ports.SetBitValue(257, true);
                // Polling, because the write lands only on a later tick.
                Assert.True(RuntimeFixture.WaitFor(() => ports.GetBitValue(257)));
                Assert.True(((IOutBitPort)ports.GetBitPort("OBP.Laser")).Value);

                // The manager drops writes to inputs (the door, input 9).
                ports.SetBitValue(9, true);
                WaitForTick(rt);
                // After a tick the dropped write would have shown, so false here confirms it was
                // dropped.
                Assert.False(ports.GetBitValue(9));

                // Test mode on an input: the board reads the test value until the test is cancelled.
                IBitPort doorTest = (IBitPort)ports.GetBitPort("IBP.Door");
                doorTest.IsTested = true;
                doorTest.TestValue = true;
                Assert.True(RuntimeFixture.WaitFor(() => ports.GetBitValue(9)));
                Assert.True(RuntimeFixture.WaitFor(() => { lock (changes) return changes.Any(e => e.Index == 9 && e.NewValue); }));
                doorTest.IsTested = false;
                Assert.True(RuntimeFixture.WaitFor(() => !ports.GetBitValue(9)));

                // Software-only ports of the simulation port component.
                ports.SetBitValue(20000, true);
                // No wait here: this software-only port reads back right after the write, unlike
                // the board's output at 257.
                Assert.True(ports.GetBitValue(20000));
                Assert.Equal("SBP.Start", ports.GetBitPort(20000).KeyName);
            }
        }

        [Fact]
        public void InputPolarityInvertsWhatTheKernelReads()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AbstractBitPortManager ports = rt.Kernel.BitPortManager;
                IBitPort door = (IBitPort)ports.GetBitPort("IBP.Door");
                IBitPort limit = (IBitPort)ports.GetBitPort("IBP.XPositiveLimit");
                // Door starts with Polarity true and the limit with false, yet both read false;
                // flipping either inverts what the kernel reads, and flipping door back restores
                // false.
                Assert.True(door.Polarity);
                Assert.False(limit.Polarity);
                Assert.False(door.Value);
                Assert.False(limit.Value);

                door.Polarity = false;
                Assert.True(RuntimeFixture.WaitFor(() => door.Value));
                limit.Polarity = true;
                Assert.True(RuntimeFixture.WaitFor(() => limit.Value));
                door.Polarity = true;
                Assert.True(RuntimeFixture.WaitFor(() => !door.Value));
            }
        }

        [Fact]
        public void TestedOutputReadsTestValueNotSetValue()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AbstractBitPortManager ports = rt.Kernel.BitPortManager;
                IBitPort gas = (IBitPort)ports.GetBitPort("OBP.Gas");
                gas.IsTested = true;
                gas.TestValue = true;
                // The test value is read at once, before any tick.
                Assert.True(gas.Value);

                ports.SetBitValue(gas.Index, false);
                WaitForTick(rt);
                // A false set by index is held back while tested; after a tick the port still
                // reads the test value.
                Assert.True(ports.GetBitValue(gas.Index));

                // Leaving test mode puts back the value last set.
                gas.IsTested = false;
                // Read right away with no tick, it shows the false set earlier.
                Assert.False(ports.GetBitValue(gas.Index));
            }
        }

        [Fact]
        public void PortDiagnosisSamplesNothingOnceStopped()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                IPortAnalyze analyze = rt.Get<IPortAnalyze>("/Kernel0/BitPortManager0/PortAnalyze0");
                PortInfo laser = analyze.Ports[0];
                // Ports[0] is pointed at OBP.Laser before Start, so sampling fills its buffer.
                laser.ChangeBitPort("OBP.Laser");
                analyze.Start();
                Assert.True(RuntimeFixture.WaitFor(() => laser.Buffer.Count >= 3));
                analyze.Stop();
                // One tick lets any sample already under way land; the count taken then must stay
                // the same across two more ticks.
                WaitForTick(rt);
                int count = laser.Buffer.Count;
                WaitForTick(rt);
                WaitForTick(rt);
                Assert.Equal(count, laser.Buffer.Count);
            }
        }

        [Fact]
        public unsafe void SpindleSpeedAndStartThroughItsPorts()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Spindle spindle = rt.Get<Spindle>("/Kernel0/Spindle0");
                Assert.True(spindle.IsConfigured);
                // ProgramRpm 12000 of MaxRpm 24000 on the 0..255 output.
                Assert.Equal(127u, spindle.AnalogOutPort.Value);
                // Rpm reads 0 while disabled; the 127 above comes from 12000/24000 × 255 = 127.5
                // with the fraction dropped.
                Assert.False(spindle.IsEnable);
                Assert.Equal(0u, spindle.Rpm);

                spindle.IsEnable = true;
                // Enabling sets output 259, after which Rpm follows ProgramRpm.
                Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.BitPortManager.GetBitValue(259)));
                Assert.Equal(12000u, spindle.Rpm);
                Assert.False(spindle.AlarmingPort.Value);
                Assert.Equal("IBP.SpindleAlarm", spindle.AlarmingPort.KeyName);

                // The program's spindle command goes down the channel FIFO and comes back up to the
                // kernel's components.
                CommandSpindle command = new CommandSpindle();
                command.Header.CommandType = CommandType.DownAndUp;
                // Size counts the whole CommandSpindle, not only its header; &command.Header needs
                // no fixed because command is a local.
                command.Header.Size = (ushort)sizeof(CommandSpindle);
                command.ProgSpindlerev = 6000;
                Assert.True(rt.Channel0.DownFifo.WriteStruct(&command.Header));
                Assert.True(RuntimeFixture.WaitFor(() => spindle.ProgramRpm == 6000));
                Assert.Equal(6000u, spindle.Rpm);
                // 6000/24000 × 255 = 63.75, which gives 63.
                Assert.Equal(63u, spindle.AnalogOutPort.Value);
            }
        }

        [Fact]
        public void AutoReleaseLimitShieldsTheActiveLimitAndClearsTheEstop()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AutoReleaseLimit release = rt.Get<AutoReleaseLimit>("/Kernel0/Channel0/AutoReleaseLimit0");
                IInBitPort limit = ((IAxisPort)rt.Kernel.Axes[0]).PositiveLimit;
                Assert.Equal("IBP.XPositiveLimit", limit.KeyName);
                rt.Kernel.BitPortManager.AlarmPortCount = 1;

                // X+ is hit: the limit reads active and the channel stops in Estop.
                ((IBitPort)limit).IsTested = true;
                ((IBitPort)limit).TestValue = true;
                Assert.True(RuntimeFixture.WaitFor(() => limit.Value));
                // An active limit alone does not allow release; the channel must also be in Estop.
                Assert.False(release.CanReleaseLimit());
                rt.Channel0.SetState(ChannelState.Estop);
                Assert.True(release.CanReleaseLimit());
                // Release is allowed only in the direction away from the tripped positive limit.
                Assert.False(release.CanReleaseLimit(Direction.Positive, 0));
                Assert.True(release.CanReleaseLimit(Direction.Negative, 0));

                // Backup masks the limit so it reads inactive, and only negative runs are allowed
                // until Restore.
                release.Backup();
                Assert.True(release.IsAutoReleaseLimiting);
                Assert.False(limit.Value);
                Assert.False(release.CanRunAxis(Direction.Positive, 0));
                Assert.True(release.CanRunAxis(Direction.Negative, 0));

                // SetReady takes the channel out of Estop into Idle.
                release.SetReady();
                Assert.Equal(ChannelState.Idle, rt.Channel0.ChannelState);

                release.Restore();
                Assert.False(release.IsAutoReleaseLimiting);
                Assert.True(limit.Value);
                Assert.True(release.CanRunAxis(Direction.Positive, 0));
            }
        }

        [Fact]
        public void MachineStateFollowsTheChannels()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCMachineState machine = rt.Runtime.Machine;
                List<ChannelState> states = new List<ChannelState>();
                machine.StateChanged += (s, e) => { lock (states) states.Add(e.NewState); };
                Assert.False(machine.IsBusy);
                Assert.False(machine.IsRunning);
                Assert.True(machine.CanModifyParameter);
                Assert.True(machine.CanCloseSystem);

                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                Assert.True(jog.Enter());
                jog.RunAxis(Direction.Positive, 0);
                // Jogging makes the machine running and busy, and refuses parameter changes and
                // closing.
                Assert.True(RuntimeFixture.WaitFor(() => machine.IsRunning));
                Assert.True(machine.IsBusy);
                Assert.False(machine.CanModifyParameter);
                Assert.False(machine.CanCloseSystem);

                jog.RunAxis(Direction.Undefined, 0);
                Assert.True(RuntimeFixture.WaitFor(() => !machine.IsBusy));
                Assert.False(machine.IsRunning);
                Assert.True(machine.CanModifyParameter);
                Assert.True(machine.CanCloseSystem);
                // The channel's state is set just before its event is raised on the reading thread.
                Assert.True(RuntimeFixture.WaitFor(() => { lock (states) return states.Contains(ChannelState.Idle); }));
                // Distinct folds repeated events; what remains must be Running followed by Idle,
                // with nothing else.
                lock (states) Assert.Equal(new[] { ChannelState.Running, ChannelState.Idle }, states.Distinct().ToArray());
            }
        }

        [Fact]
        public void RegistrationIsRefused()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                ResourceManager resources = new ResourceManager("Bravevia.MotionControl.Core.Properties.Resources", typeof(Device).Assembly);
                // The code is refused with the resource text Device_Exception_InvalidRegcode, and
                // the device reports itself expired with no time left and OEM-expired.
                Exception refused = Assert.Throws<Exception>(() => rt.Kernel.Device.Register("0123-4567-89AB"));
                Assert.Equal(resources.GetString("Device_Exception_InvalidRegcode"), refused.Message);
                Assert.True(rt.Kernel.Device.IsExpired);
                Assert.Equal(0, rt.Kernel.Device.ExpiredTimeLeft);
                Assert.True(rt.Kernel.Device.IsOemExpired);
            }
        }
    }
}
