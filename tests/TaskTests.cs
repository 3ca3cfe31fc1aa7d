/*
 * Drives NC programs through Channel0 of a runtime built from the shipped configuration and checks
 * positions, prompts, output ports, work counters, history records and log messages. Each test
 * builds a Rig, which waits for a kernel timer pass, writes and loads programs, and reads axis
 * positions and ports. A run starts when a task motion is entered and is followed by polling with
 * RuntimeFixture.WaitFor until the motion has left and the channel and task are idle. Disposing
 * the Rig exits its runtime, so every test has its own working directory and state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Running NC programs on Channel0 of the shipped configuration: the task (007), its interpreter (004 on
    /// the stand-in in stubs/interp) and the task motions, entered as 006's task commands enter them.
    /// Output PLC addresses: 257 laser, 258 gas (the start code switches the gas on, the stop code off).
    /// </summary>
    public class TaskTests
    {
        private const int Laser = 257, Gas = 258;

        /// <summary>
        /// Harness around one RuntimeFixture per test. The fixture is created in the field
        /// initializer, so the runtime is already started when the constructor body posts to its
        /// timer.
        /// </summary>
        private class Rig : IDisposable
        {
            public readonly RuntimeFixture Rt = new RuntimeFixture();

            public Rig()
            {
                // The kernel sets the outputs to their reset values on its timer after starting: a run
                // begins after that.
                bool ready = false;
                // The callback sets ready on the timer's side while this thread polls it. If the
                // timer does not run it within WaitFor's default 5000 ms, the assertion fails
                // inside the constructor, before any test body runs.
                Rt.Kernel.MultimediaTimer.Post(o => ready = true, null);
                Assert.True(RuntimeFixture.WaitFor(() => ready));
            }

            /// <summary>
            /// These components are looked up by path through Runtime.GetComponent on every access;
            /// nothing is cached in the Rig.
            /// </summary>
            public Bravevia.Motion.Task.Task Task { get { return Rt.Get<Bravevia.Motion.Task.Task>("/Kernel0/Channel0/Task0"); } }
            public TaskReal Real { get { return Rt.Get<TaskReal>("/Kernel0/Channel0/TaskReal0"); } }
            public Channel Channel { get { return Rt.Channel0; } }
            /// <summary>
            /// Positions of the channel's first and second axis, which the programs here address as
            /// X and Y.
            /// </summary>
            public double X { get { return Channel.Axes[0].Position; } }
            public double Y { get { return Channel.Axes[1].Position; } }

            public bool Port(int address)
            {
                return Rt.Kernel.BitPortManager.GetBitValue(address);
            }

            /// <summary>Writes a program into the runtime's directory and loads it (TaskLoadFileCommand).</summary>
            public string Load(params string[] lines)
            {
                // Six hex digits of a new GUID give each program its own name. This lets several
                // loads in one test, such as the three in the history test, be told apart by
                // FullFileName.
                string file = Path.Combine(Rt.Directory, "program" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".nc");
                File.WriteAllLines(file, lines);
                // LoadFile reports failure by returning false, as MissingFileIsNotLoaded shows, so
                // a failed load stops the test here.
                Assert.True(Task.LoadFile(file));
                return file;
            }

            /// <summary>Waits until the motion has left and the channel and the task are idle again.</summary>
            public bool WaitEnd(AbstractMotion motion, int timeout = 5000)
            {
                // All four conditions must hold in one check: the motion neither entered nor still
                // leaving, the task idle and the channel Idle. Checking only IsEntered would not
                // wait for the leave to finish.
                return RuntimeFixture.WaitFor(() => !motion.IsEntered && !motion.IsLeaving && Task.IsIdle
                    && Channel.ChannelState == ChannelState.Idle, timeout);
            }

            public void Dispose()
            {
                // RuntimeFixture.Dispose calls Exit only while the runtime still has a current
                // kernel.
                Rt.Dispose();
            }
        }

        [Fact]
        public void LoadsAndUnloadsProgramFile()
        {
            using (Rig rig = new Rig())
            {
                string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.nc");
                string[] lines = File.ReadAllLines(sample);

                Assert.True(rig.Task.LoadFile(sample));

                ITaskFile file = rig.Task.CodeFileInformation;
                Assert.True(file.IsLoad);
                Assert.Equal(sample, file.FileName);
                // UiEndPostion equals the file's line count.
                Assert.Equal(lines.Length, file.UiEndPostion);
                // GetLines takes a start index and a count: (2, 3) returns the lines at zero-based
                // indexes 2, 3 and 4.
                Assert.Equal(lines.Skip(2).Take(3), file.GetLines(2, 3).Cast<string>());
                // Loading also sets the Task0_IsLoad parameter in the data manager, not only the
                // file object.
                Assert.Equal(true, rig.Rt.Runtime.DataManager.GetParameterValue("Task0_IsLoad"));

                rig.Task.UnloadFile();

                Assert.False(rig.Task.CodeFileInformation.IsLoad);
                Assert.Equal(0, rig.Task.CodeFileInformation.UiEndPostion);
            }
        }

        [Fact]
        public void RunsProgramUntilIdleAtProgrammedPositions()
        {
            using (Rig rig = new Rig())
            {
                Assert.True(rig.Task.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.nc")));

                Assert.True(rig.Real.Enter());

                // The sample program must end at X 2, Y 1 with a normal stop. Both outputs read
                // false afterwards, so the stop code has switched the gas off again.
                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(2, rig.X, 3);
                Assert.Equal(1, rig.Y, 3);
                Assert.Equal(PromptType.StopNormal, rig.Channel.PromptType);
                Assert.False(rig.Port(Laser));
                Assert.False(rig.Port(Gas));
            }
        }

        [Fact]
        public void SingleBlockStopsAtEachLine()
        {
            using (Rig rig = new Rig())
            {
                rig.Load("G00 X3", "G00 Y2");
                rig.Channel.IsSingleBlock = true;
                Assert.True(rig.Real.Enter());

                // Both the Pausing state and the PauseOnSbl prompt are required, so a pause for
                // another reason does not count as a single-block stop.
                Func<bool> stopped = () => rig.Channel.ChannelState == ChannelState.Pausing && rig.Channel.PromptType == PromptType.PauseOnSbl;
                Assert.True(RuntimeFixture.WaitFor(stopped));
                Assert.Equal(0, rig.X, 3);
                Assert.Equal(0, rig.Task.CurrentLine);

                rig.Channel.Continue();
                // Also requiring CurrentLine == 1 keeps the previous stop from satisfying the
                // condition before the channel has moved on.
                Assert.True(RuntimeFixture.WaitFor(() => rig.Task.CurrentLine == 1 && stopped()));
                Assert.Equal(3, rig.X, 3);
                Assert.Equal(0, rig.Y, 3);

                rig.Channel.Continue();
                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(2, rig.Y, 3);
            }
        }

        [Fact]
        public void FeedOverrideGovernsTheRun()
        {
            using (Rig rig = new Rig())
            {
                rig.Load("G00 X4");
                // An override of 0 holds the entered run: after 100 ms X must still be exactly 0,
                // with no tolerance. Setting 100 lets the G00 finish at X 4.
                rig.Channel.UserFrp100 = 0;
                Assert.True(rig.Real.Enter());
                System.Threading.Thread.Sleep(100);
                Assert.Equal(0, rig.X);

                rig.Channel.UserFrp100 = 100;

                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(4, rig.X, 3);
            }
        }

        [Fact]
        public void EmptyRunLeavesOutDwellsAndFilteredPorts()
        {
            using (Rig rig = new Rig())
            {
                // The program sets the laser port with M64, dwells with G04 and then moves X to
                // 10.
                rig.Load("M64 P257", "G04 P5000", "G01 X10 F1200");
                TaskEmptyRunning emptyRun = rig.Rt.Get<TaskEmptyRunning>("/Kernel0/Channel0/TaskEmptyRunning0");

                Assert.True(emptyRun.Enter());

                // X has to pass 1 within 2000 ms. Meanwhile the laser stays off and the gas,
                // switched by the start code, stays on, so only the laser output is held back.
                Assert.True(RuntimeFixture.WaitFor(() => rig.X > 1, 2000));
                Assert.False(rig.Port(Laser));
                Assert.True(rig.Port(Gas));
                Assert.True(rig.WaitEnd(emptyRun));
                Assert.Equal(10, rig.X, 3);
            }
        }

        [Fact]
        public void RepeatedRunsAreCountedAndRecorded()
        {
            using (Rig rig = new Rig())
            {
                SimpleTaskManager manager = rig.Rt.Get<SimpleTaskManager>("/Kernel0/Channel0/SimpleTaskManager0");
                TaskHistroyStatisticManager history = rig.Rt.Get<TaskHistroyStatisticManager>("/Kernel0/Channel0/SimpleTaskManager0/TaskHistroy0");
                TaskRecentStatisticManager recent = rig.Rt.Get<TaskRecentStatisticManager>("/Kernel0/Channel0/SimpleTaskManager0/TaskRecent0");
                // G91 makes X1 a relative move, so two runs of the same file add up to X 2.
                string file = rig.Load("G91 G00 X1");
                // Internal is set to 0.001 and Count to 2; the manager counts Count down to 0
                // while CurrentWorkcount and the task's WorkCount rise to 2.
                manager.Internal = 0.001;
                manager.Count = 2;

                Assert.True(rig.Real.Enter());

                // The wait needs two history records and both the manager and the task motion
                // left; only then are the counters checked.
                Assert.True(RuntimeFixture.WaitFor(() => history.Records.Count == 2 && !manager.IsSimpleTMEntered && !rig.Real.IsEntered));
                Assert.Equal(2, rig.X, 3);
                Assert.Equal(2, rig.Task.WorkCount);
                Assert.Equal(2, manager.CurrentWorkcount);
                Assert.Equal(0, manager.Count);
                // Each run adds its own history record (normal end, real run, this file), while
                // the recent list holds one record for the file, and the history is written under
                // User in the working directory.
                Assert.All(history.Records, d => Assert.True(d.Normal && d.IsReal && d.FullFileName == file));
                Assert.Single(recent.Records);
                Assert.True(File.Exists(Path.Combine(rig.Rt.Directory, "User", "TaskMotionStatisticHistroy.histroy")));
            }
        }

        [Fact]
        public void AFullHistoryDropsItsOldestRecord()
        {
            using (Rig rig = new Rig())
            {
                TaskHistroyStatisticManager history = rig.Rt.Get<TaskHistroyStatisticManager>("/Kernel0/Channel0/SimpleTaskManager0/TaskHistroy0");
                // With RecordCount 2 the third run pushes out the first. After run i the count is
                // min(i + 1, 2), giving 1, 2, 2, and the last record is the file just run.
                history.RecordCount = 2;
                string[] files = new string[3];
                for (int i = 0; i < files.Length; i++)
                {
                    files[i] = rig.Load("G91 G00 X1");
                    Assert.True(rig.Real.Enter());
                    Assert.True(rig.WaitEnd(rig.Real));
                    Assert.True(RuntimeFixture.WaitFor(() => history.Records.Count == Math.Min(i + 1, 2) && history.Records.Last().FullFileName == files[i]));
                }
                Assert.Equal(new[] { files[1], files[2] }, history.Records.Select(d => d.FullFileName));
            }
        }

        [Fact]
        public void ProgramErrorIsNoNormalEndAndNoPiece()
        {
            using (Rig rig = new Rig())
            {
                TaskHistroyStatisticManager history = rig.Rt.Get<TaskHistroyStatisticManager>("/Kernel0/Channel0/SimpleTaskManager0/TaskHistroy0");
                // The G33 line ends the run with a feed stop. The first line's X 1 is reached and
                // the third line's X 3 never is, no piece is counted, and the one history record
                // is not marked normal.
                rig.Load("G00 X1", "G33 X2", "G00 X3");

                Assert.True(rig.Real.Enter());

                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(1, rig.X, 3);
                Assert.Equal(PromptType.StopFeedStop, rig.Channel.PromptType);
                Assert.Equal(0, rig.Task.WorkCount);
                Assert.True(RuntimeFixture.WaitFor(() => history.Records.Count == 1));
                Assert.False(history.Records[0].Normal);
            }
        }

        [Fact]
        public void WorkCoordinateOfAProgramIsTheNextRunsOrigin()
        {
            using (Rig rig = new Rig())
            {
                GWorkcoor workcoor = rig.Rt.Get<GWorkcoor>("/Kernel0/Channel0/GWorkcoor0");
                // The G56 offset is 10 on X and 20 on Y. G56 X1 puts X at 10 + 1 = 11 while Y
                // stays 0, as the program does not move it.
                workcoor.SetWorkcoorOffset(new double[] { 10, 20 }, WorkcoorType.G56);
                rig.Load("G56 X1");

                Assert.True(rig.Real.Enter());

                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(11, rig.X, 3);
                Assert.Equal(0, rig.Y, 3);
                Assert.Equal(WorkcoorType.G56, workcoor.WorkcoorType);

                // The channel keeps G56 after the first run, so X2 Y1 lands at 10 + 2 = 12 and 20
                // + 1 = 21.
                rig.Load("G00 X2 Y1");
                Assert.True(rig.Real.Enter());
                Assert.True(rig.WaitEnd(rig.Real));
                Assert.Equal(12, rig.X, 3);
                Assert.Equal(21, rig.Y, 3);
            }
        }

        [Fact]
        public void NcMessagesReachTheLog()
        {
            using (Rig rig = new Rig())
            {
                List<string> log = new List<string>();
                // The log event may fire off the test thread, so the list is locked both when
                // adding and when reading.
                EventHandler<LogItemEventArgs> collect = (s, e) => { lock (log) log.Add(e.LogItem.Text); };
                Log.AddNewLogEvent += collect;
                try
                {
                    // #PARTS=3 is formatted with F0 into the message "Parts 3"; G65 calls a
                    // program named NONE, and any log line naming NONE passes the check.
                    rig.Load("#PARTS=3", "(MSG,Parts {#PARTS:F0})", "G65 P\"NONE\" L1");

                    Assert.True(rig.Real.Enter());

                    Assert.True(rig.WaitEnd(rig.Real));
                    Assert.True(RuntimeFixture.WaitFor(() => { lock (log) return log.Contains("Parts 3") && log.Any(d => d.Contains("NONE")); }));
                }
                finally
                {
                    // AddNewLogEvent is a static event; removing the handler in finally keeps it
                    // from outliving this test's runtime.
                    Log.AddNewLogEvent -= collect;
                }
            }
        }

        [Fact]
        public void FullFifoIsWrittenAgainOnceThereIsRoom()
        {
            using (Rig rig = new Rig())
            {
                rig.Load("G01 X1000 F6000");
                ChannelFifo fifo = rig.Channel.GetDownChannelFifo(ShareDownFifoType.Normal);
                // With the override at 0 the long G01 move does not advance, so the task keeps
                // writing into the down FIFO until it is full.
                rig.Channel.UserFrp100 = 0;
                Assert.True(rig.Real.Enter());
                int full = 0;
                // The FIFO counts as full once it holds over 60000 entries and has not grown
                // during 20 ms; full keeps that count for the later check.
                Assert.True(RuntimeFixture.WaitFor(() =>
                {
                    int count = fifo.GetCount();
                    System.Threading.Thread.Sleep(20);
                    full = fifo.GetCount();
                    return full > 60000 && full == count;
                }));
                Assert.False(rig.Task.IsIdle);

                rig.Channel.UserFrp100 = 100;
                Assert.True(RuntimeFixture.WaitFor(() => rig.X > 20));

                // X has moved past 20, yet the count is still above full minus 800, so the task
                // has written into the FIFO again as it drained.
                Assert.True(fifo.GetCount() > full - 800);
                // The run is not waited out: the channel is paused, and the current motion is left
                // while paused, after which WaitEnd sees the task motion gone.
                rig.Channel.Pause();
                Assert.True(RuntimeFixture.WaitFor(() => rig.Channel.ChannelState == ChannelState.Pausing));
                rig.Channel.CurrentMotion.BeginLeave(false, null, null);
                Assert.True(rig.WaitEnd(rig.Real));
            }
        }

        [Fact]
        public void MissingFileIsNotLoaded()
        {
            using (Rig rig = new Rig())
            {
                rig.Load("G00 X1");

                // A failed load of a missing file also drops the program loaded just before: the
                // file information then reads unloaded with 0 lines.
                Assert.False(rig.Task.LoadFile(Path.Combine(rig.Rt.Directory, "missing.nc")));

                Assert.False(rig.Task.CodeFileInformation.IsLoad);
                Assert.Equal(0, rig.Task.CodeFileInformation.UiEndPostion);
            }
        }
    }
}
