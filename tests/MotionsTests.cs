/*
 * Drives the kernel's manual motions through their public entry points, then checks where the axes
 * end up and which channel states pass by. Each test opens its own RuntimeFixture in a using block
 * and disposes it at the end. Motions are fetched from the fixture by component path and entered.
 * RunAxis gives them a direction, and they end either through RunAxis with Direction.Undefined or
 * by leaving on their own. The motion runs on the kernel's side while the test thread only
 * observes, so every result is polled with RuntimeFixture.WaitFor rather than read once.
 */
using System;
using System.Collections.Generic;
using Bravevia.MotionControl.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Manual motions of the kernel on the motion card stand-in, entered the way the IDE enters them
    /// (Enter, then RunAxis), and their results on the axis positions.
    /// </summary>
    public class MotionsTests
    {
        /// <summary>
        /// The device moves in steps of 1/128 pulse and the kernel carries what is left below a step
        /// into the next motion, so a position is exact to a step or two.
        /// </summary>
        private static bool IsAt(double expected, AbstractAxis axis)
        {
            // The tolerance PerPulse/64 equals two 1/128-pulse steps; with PerPulse 0.001 an axis
            // counts as at 5 when it is within 0.0000156 of it.
            return Math.Abs(axis.Position - expected) <= axis.PerPulse / 64;
        }

        private static void AssertAt(double expected, AbstractAxis axis)
        {
            // The {1:R} round-trip format prints every digit, so a miss by a fraction of a step
            // shows in the message instead of being rounded to the expected value.
            Assert.True(IsAt(expected, axis), string.Format("{0} is at {1:R}, not {2}", axis.Name, axis.Position, expected));
        }

        private static bool Near(double expected, double value)
        {
            // A loose 0.05 band, used for velocities read mid-motion, where IsAt's step-sized
            // tolerance would be too tight.
            return Math.Abs(expected - value) < 0.05;
        }

        /// <summary>Runs one jog stroke, as the IDE's jog button does, until the motion has left.</summary>
        private static void Jog(JogMotion jog, Direction direction, int index, Func<bool> until)
        {
            // Enter is checked first, since a motion that refuses entry never starts and the wait
            // below would only time out.
            Assert.True(jog.Enter());
            jog.RunAxis(direction, index);
            Assert.True(RuntimeFixture.WaitFor(until));
            // Direction.Undefined releases the stroke the way letting go of the button does; the
            // last wait sees the motion leave through IsEntered.
            jog.RunAxis(Direction.Undefined, index);
            Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered));
        }

        [Fact]
        public void TurboJogMovesAtTheQuickSpeedAndStops()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                AbstractAxis x = rt.Kernel.Axes[0];

                // Turbo selects VelocityQuick, which the stroke below compares with X's velocity,
                // negated for the negative direction.
                jog.IsTurboOn = true;
                // The stroke is held until X runs at about -VelocityQuick and has passed -1, so a
                // stroke released during ramp-up does not count.
                Jog(jog, Direction.Negative, 0, () => Near(-jog.VelocityQuick, x.Velocity) && x.Position < -1);
                double stopped = x.Position;
                Assert.Equal(ChannelState.Idle, rt.Channel0.ChannelState);
                // After 50 ms the position must be exactly the same, showing the axis had stopped
                // and was not merely slowing when the motion left.
                System.Threading.Thread.Sleep(50);
                Assert.Equal(stopped, x.Position);
                // Only axis 0 was jogged, so Y must still be at 0.
                Assert.Equal(0, rt.Kernel.Axes[1].Position);
            }
        }

        /// <summary>
        /// The hand wheel motion itself refuses a simulation board (HandWheelMotion.OnEntered), so what
        /// runs here is its input: the site and multiplier switches.
        /// </summary>
        [Fact]
        public void HandWheelSwitchesSelectAxisAndMultiplier()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                HandWheelMotion wheel = rt.Get<HandWheelMotion>("/Kernel0/Channel0/HandWheelMotion0");
                IInBitPort site = (IInBitPort)rt.Kernel.BitPortManager.GetBitPort("IBP.HandWheelY");
                IInBitPort multiplier = (IInBitPort)rt.Kernel.BitPortManager.GetBitPort("IBP.HandWheelX100");
                // Test mode with TestValue true makes each input read active without a switch; the
                // wait lets both ports' values catch up before the wheel reads them.
                site.IsTested = true;
                site.TestValue = true;
                multiplier.IsTested = true;
                multiplier.TestValue = true;
                Assert.True(RuntimeFixture.WaitFor(() => site.Value && multiplier.Value));

                // UpdateHandwheel reads the switches once: the Y site gives AxisIndex 1, and the
                // X100 switch gives MultipleIndex 2, whose entry in Multiple is 0.1.
                wheel.UpdateHandwheel();
                Assert.Equal(1, wheel.AxisIndex);
                Assert.Equal(2, wheel.MultipleIndex);
                Assert.Equal(0.1, wheel.Multiple[wheel.MultipleIndex]);
            }
        }

        [Fact]
        public void PauseLiftsZAndContinueLowersItBeforeTheMoveEnds()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Channel channel = rt.Kernel.Channels[1];
                IncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel1/IncreaseMotion1");
                AbstractAxis z = rt.Kernel.Axes[2];
                // The pause lifts Z by this 2.0 offset, which is why the lifted position below is
                // checked as paused + 2.
                rt.Runtime.DataManager.SetParameterValue("PauseMotion1_PauseZOffset", 2.0);
                double paused = double.NaN;
                // The handler records Z at the moment the channel enters Pausing; paused stays NaN
                // until then, which the wait below relies on.
                channel.StateChanged += (sender, e) => { if (e.NewState == ChannelState.Pausing) paused = z.Position; };

                Assert.True(step.Enter());
                step.Distance = 5;
                step.RunAxis(Direction.Positive, 0);
                // Pausing once Z has passed 1 puts the pause in the middle of the 5-unit step.
                Assert.True(RuntimeFixture.WaitFor(() => z.Position > 1));
                channel.Pause();
                // Both conditions are needed: the handler must have fired, and Z must have risen
                // by the 2.0 offset from that recorded point.
                Assert.True(RuntimeFixture.WaitFor(() => !double.IsNaN(paused) && IsAt(paused + 2, z)));
                Assert.Equal(ChannelState.Pausing, channel.ChannelState);

                // Continue lowers Z again and resumes, and the step still ends at 5, so the lift
                // is never added to the target.
                channel.Continue();
                Assert.True(RuntimeFixture.WaitFor(() => !step.IsEntered));
                AssertAt(5, z);
                Assert.Equal(ChannelState.Idle, channel.ChannelState);
            }
        }

        [Fact]
        public void SoftLimitLocksAJogBeforeTheLimitAndTheOtherWayStillJogs()
        {
            // Both fixtures share one directory, so the parameters saved by the first are the ones
            // loaded by the second.
            string directory = RuntimeFixture.NewDirectory();
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                rt.Runtime.DataManager.SetParameterValue("AxisX_IsCheckedLimit", true);
                rt.Runtime.DataManager.SetParameterValue("AxisX_UpperLimit", 2.0);
                // Exit saves the limit parameters; the second fixture checks that UpperLimit reads
                // 2 before relying on it.
                rt.Exit();
            }
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                PhysicalAxis x = (PhysicalAxis)rt.Kernel.Axes[0];
                Assert.Equal(2, x.UpperLimit);
                List<ChannelStateChangeEventArgs> states = new List<ChannelStateChangeEventArgs>();
                // StateChanged may fire on another thread, so the list is locked both when adding
                // and when reading.
                rt.Channel0.StateChanged += (sender, e) => { lock (states) states.Add(e); };

                Assert.True(jog.Enter());
                // There is no release here: the soft limit ends the stroke itself, so the motion
                // leaving is the signal.
                jog.RunAxis(Direction.Positive, 0);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered));
                // The Lock state with LockOutOfLimit and extinfo 0 is searched for among all
                // recorded changes, because the channel is back in Idle by now.
                lock (states) Assert.Contains(states, e => e.NewState == ChannelState.Lock && e.NewPrompt == PromptType.LockOutOfLimit && e.NewExtinfo == 0);
                // Stopping between 1.9 and 2 shows the stop came before the limit, not past it.
                Assert.InRange(x.Position, 1.9, 2);
                Assert.Equal(ChannelState.Idle, rt.Channel0.ChannelState);

                double stopped = x.Position;
                // The lock holds only the limited direction: a negative stroke from the stopped
                // point must get more than 0.5 away.
                Jog(jog, Direction.Negative, 0, () => x.Position < stopped - 0.5);
                Assert.True(x.Position < stopped - 0.5);
            }
        }

        [Fact]
        public void ReferenceFlagsOfAxesAndChannelAndDirectSet()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                PhysicalAxis x = (PhysicalAxis)rt.Kernel.Axes[0];
                PhysicalAxis y = (PhysicalAxis)rt.Kernel.Axes[1];
                List<bool> changes = new List<bool>();
                rt.Channel0.ReferencePointChanged += (sender, e) => changes.Add(e.NewIsRefered);

                x.IsRefered = true;
                // One referenced axis is not enough; the channel flag stays false while y is not
                // referenced.
                Assert.False(rt.Channel0.IsRefered);

                // direct set reference (DirectSetReferenceCommand)
                rt.Channel0.IsRefered = true;
                // Setting the channel's flag sets it on its axes, y included.
                Assert.True(y.IsRefered);

                // a new reference point clears the axis's flag
                x.ReferencePoint = 5;
                Assert.False(x.IsRefered);
                Assert.False(rt.Channel0.IsRefered);

                rt.Channel0.IsRefered = true;
                rt.Channel0.IsRefered = false;
                Assert.False(y.IsRefered);
                // x.IsRefered alone raised no event because the channel flag did not change; the
                // four entries are: channel set true, cleared by the new reference point, set
                // true, set false.
                Assert.Equal(new[] { true, false, true, false }, changes);
            }
        }

        /// <summary>
        /// A tripped limit input (test mode stands in for the switch) with the channel in Estop: the
        /// jog masks the input, lets the axis leave the switch and puts the input back on leaving.
        /// </summary>
        private static IInBitPort TripPositiveLimit(RuntimeFixture rt)
        {
            IInBitPort limit = ((PhysicalAxis)rt.Kernel.Axes[0]).PositiveLimit;
            limit.IsTested = true;
            limit.TestValue = true;
            Assert.True(RuntimeFixture.WaitFor(() => limit.Value));
            rt.Kernel.BitPortManager.AlarmPortCount = 1;
            rt.Channel0.SetState(ChannelState.Estop);
            // The port is returned so callers can check that it reads inactive while masked and
            // active again afterwards.
            return limit;
        }

        [Fact]
        public void AutoReleaseLimitJogMasksTheTrippedLimitToJogOffIt()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AutoReleaseLimitJog jog = rt.Get<AutoReleaseLimitJog>("/Kernel0/Channel0/AutoReleaseLimitJog0");
                AbstractAxis x = rt.Kernel.Axes[0];
                IInBitPort limit = TripPositiveLimit(rt);
                // CanReleaseLimit holds only now that the limit is active and the channel is in
                // Estop.
                Assert.True(jog.CanReleaseLimit());

                // Entering masks the input and puts the channel in Idle before any motion runs.
                Assert.True(jog.Enter());
                Assert.True(jog.IsAutoReleaseLimiting);
                Assert.False(limit.Value);
                Assert.Equal(ChannelState.Idle, rt.Channel0.ChannelState);
                jog.RunAxis(Direction.Negative, 0);
                Assert.True(RuntimeFixture.WaitFor(() => x.Position < -0.5));
                jog.RunAxis(Direction.Undefined, 0);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered));
                // The restored input is awaited separately, as it may follow the motion's leaving.
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsAutoReleaseLimiting && limit.Value));
            }
        }

        [Fact]
        public void AutoReleaseLimitJog2ShieldsTheTrippedLimitAndRefusesToJogIntoIt()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AutoReleaseLimitJog2 jog = rt.Get<AutoReleaseLimitJog2>("/Kernel0/Channel0/AutoReleaseLimitJog20");
                AbstractAxis x = rt.Kernel.Axes[0];
                IInBitPort limit = TripPositiveLimit(rt);

                Assert.True(jog.Enter());
                Assert.True(jog.IsAutoReleaseLimiting);
                Assert.False(limit.Value);
                // A positive stroke heads into the tripped switch: the jog leaves at once and the
                // input is restored, while X stays at 0 and the channel stays in Estop.
                jog.RunAxis(Direction.Positive, 0);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered));
                Assert.True(limit.Value);
                Assert.Equal(0, x.Position);
                Assert.Equal(ChannelState.Estop, rt.Channel0.ChannelState);

                // A second entry masks the input again; the negative stroke moves off the switch
                // with the channel Running.
                Assert.True(jog.Enter());
                jog.RunAxis(Direction.Negative, 0);
                Assert.True(RuntimeFixture.WaitFor(() => x.Position < -0.5));
                Assert.Equal(ChannelState.Running, rt.Channel0.ChannelState);
                jog.RunAxis(Direction.Undefined, 0);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered && !jog.IsAutoReleaseLimiting));
                Assert.True(limit.Value);
            }
        }
    }
}
