/*
 * Tests, run without a device, for the frame sequences of the jog and step interpolators, for the
 * deceleration distance, and for the command and axis rings. Each test builds its object directly,
 * drives it through calls, and checks the results against fixed numbers. The ring tests allocate
 * unmanaged memory and write its header or signature by hand before Bind. The memory is freed in
 * finally, so a failed assert does not leak it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bravevia.MotionControl.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules the kernel's jobs rest on that need no device.
    /// </summary>
    public unsafe class KernelTests
    {
        /// <summary>
        /// Drains an interpolator by calling Next while it reports IsBusy; max caps the loop so one
        /// that never stops fails the test instead of hanging it.
        /// </summary>
        private static List<double> Frames(IManualInterpolator interpolator, int max = 10000)
        {
            List<double> frames = new List<double>();
            while (interpolator.IsBusy && frames.Count < max) frames.Add(interpolator.Next());
            return frames;
        }

        [Fact]
        public void JogFramesRampToSpeedAndBackThroughStartup()
        {
            // With Startup 3, Delta 2 and Max 10, the frames start at 3 and rise by 2 until they
            // clamp at 10: 3, 5, 7, 9, 10, 10.
            JogMotionInterpolator jog = new JogMotionInterpolator { Delta = 2, Max = 10, Startup = 3, Direction = Direction.Positive };
            double[] up = { jog.Next(), jog.Next(), jog.Next(), jog.Next(), jog.Next(), jog.Next() };
            Assert.Equal(new double[] { 3, 5, 7, 9, 10, 10 }, up);
            // Reversing ramps down by 2 to the startup speed 3, drops through 0, and restarts at
            // -3 on the other side before ramping again.
            jog.Direction = Direction.Negative;
            Assert.Equal(new double[] { 8, 6, 4, 3, 0, -3, -5 }, new[] { jog.Next(), jog.Next(), jog.Next(), jog.Next(), jog.Next(), jog.Next(), jog.Next() });
            // Undefined direction ramps from -5 to -3, then 0, and then IsBusy turns false, so
            // Frames collects just those two frames.
            jog.Direction = Direction.Undefined;
            Assert.Equal(new double[] { -3, 0 }, Frames(jog));
        }

        [Fact]
        public void StepFramesEndExactlyOnTheDistance()
        {
            // Left is negative while Direction is Positive; the asserts expect every frame to lie
            // between -0.2 and 0 and the frames to sum to Left within nine decimals.
            IncreaseMotionInterpolator step = new IncreaseMotionInterpolator { Delta = 0.01, Max = 0.2, Startup = 0.02, Left = -12.345, Direction = Direction.Positive };
            List<double> frames = Frames(step);
            double sum = 0;
            frames.ForEach(d => sum += d);
            Assert.Equal(-12.345, sum, 9);
            Assert.All(frames, d => Assert.InRange(d, -0.2 - 1e-12, 0));
            // Fewer than 200 frames, with a middle frame at the full 0.2, shows that the step
            // reaches Max rather than crawling.
            Assert.True(frames.Count < 200 && Math.Abs(frames[frames.Count / 2]) == 0.2);

            // A stop drops the rest of the step and ramps down.
            step = new IncreaseMotionInterpolator { Delta = 0.01, Max = 0.2, Left = 100, Direction = Direction.Positive };
            for (int i = 0; i < 30; i++) step.Next();
            // With no Startup, the speed reaches 0.2 after 20 frames. A stop after 30 frames then
            // ramps down 0.19, 0.18 ... 0.01, which sums to 1.9.
            step.IsStop = true;
            double stopping = 0;
            Frames(step).ForEach(d => stopping += d);
            Assert.Equal(1.9, stopping, 9);
        }

        [Fact]
        public void DecelerationDistanceCountsOneMorePeriodOfAcceleration()
        {
            DecelerationDistance distance = new DecelerationDistance();
            distance.UpdateParameters(2, 0, 0);
            // 10 + 2 = 12 this period, then 10 + 8 + 6 + 4 + 2 to stop.
            Assert.Equal(42, distance.GetDecelerationDistance(10, 0));
            // A negative speed gives no distance.
            Assert.Equal(0, distance.GetDecelerationDistance(-1, 0));
        }

        private static IntPtr ChannelRing(int dataSize)
        {
            // The header is four ints (signature, data size and two more set to 0), followed by
            // dataSize bytes of data.
            IntPtr memory = Marshal.AllocHGlobal(16 + dataSize);
            int* header = (int*)memory;
            header[0] = ChannelFifo.FifoSignature;
            header[1] = dataSize;
            header[2] = header[3] = 0;
            return memory;
        }

        [Fact]
        public void ChannelFifoKeepsCommandsWholeAcrossTheWrap()
        {
            IntPtr memory = ChannelRing(64);
            try
            {
                ChannelFifo fifo = new ChannelFifo();
                fifo.Bind(memory.ToPointer());
                CommandWorkcoorNo command = new CommandWorkcoorNo();
                command.Header.CommandType = CommandType.WorkCoorNo;
                command.Header.Size = (ushort)sizeof(CommandWorkcoorNo);
                byte* buffer = stackalloc byte[64];
                // Twenty rounds of filling and draining carry the position around the 64 bytes
                // many times, so some commands straddle the end and must still read back whole.
                for (int round = 0; round < 20; round++)
                {
                    int written = 0;
                    while (true)
                    {
                        // The value encodes the round and the position, so a command read out of
                        // order or torn fails the check.
                        command.WorkcoorNo = round * 100 + written;
                        if (!fifo.WriteStruct(&command.Header)) break;
                        written++;
                    }
                    Assert.Equal(7, written); // 63 usable bytes hold seven 8-byte commands
                    Assert.Equal(56, fifo.GetCount());
                    for (int i = 0; i < written; i++)
                    {
                        Assert.True(fifo.ReadStruct((CommandHeader*)buffer, 64));
                        Assert.Equal(CommandType.WorkCoorNo, ((CommandHeader*)buffer)->CommandType);
                        Assert.Equal(round * 100 + i, ((CommandWorkcoorNo*)buffer)->WorkcoorNo);
                    }
                    Assert.False(fifo.ReadStruct((CommandHeader*)buffer, 64));
                }
                *(int*)memory = 0;
                Assert.Throws<ArgumentException>(() => new ChannelFifo().Bind(memory.ToPointer()));
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }

        [Fact]
        public void AxisFifoReadsFramesInOrderUntilFull()
        {
            IntPtr memory = Marshal.AllocHGlobal(sizeof(RingBufferAxisMotion8X4096));
            try
            {
                RingBufferAxisMotion8X4096* ring = (RingBufferAxisMotion8X4096*)memory;
                *ring = default(RingBufferAxisMotion8X4096);
                ring->DataSize = 32 * 1024 * sizeof(AxisMotion);
                AxisFifo fifo = new AxisFifo();
                // Bind throws while the signature is still zero and accepts the block once it is
                // set.
                Assert.Throws<ArgumentException>(() => fifo.Bind(ring));
                ring->Signature = 1382498918;
                fifo.Bind(ring);
                AxisMotion motion = new AxisMotion();
                int count = 0;
                for (; ; count++)
                {
                    motion.Pulse128 = count;
                    if (!fifo.Write(&motion)) break;
                }
                // The ring holds one frame fewer than its 32 × 1024 size. Reads return frames in
                // write order, and Reset leaves nothing to read.
                Assert.Equal(32 * 1024 - 1, count);
                Assert.Equal(count, fifo.GetCount());
                Assert.True(fifo.Read(&motion) && motion.Pulse128 == 0);
                Assert.True(fifo.Read(&motion) && motion.Pulse128 == 1);
                fifo.Reset();
                Assert.False(fifo.Read(&motion));
            }
            finally
            {
                Marshal.FreeHGlobal(memory);
            }
        }
    }
}
