/*
 * Starts the runtime on the shipped laser-cutting configuration, or on its Tube variant, and
 * checks the NcEditor components from outside. Most facts run a short NC program or a named
 * IMCCommand, then poll axes, ports and parameters until the kernel's timer has acted. Several
 * shared helpers build on each other: WaitKernelReady, RunSample, RunProgram, StartProgram and
 * StepAndLeave all load files through Task0, enter TaskReal0 and wait on channel state. Module1's
 * track, statistic and edging queues are static and outlive a fixture, so each fact that reads
 * them drains them first. Native calls into libnceditor.so read back what the host editor and
 * height controller received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Bravevia.MotionControl.Core;
using NcEditor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The laser-cutting add-ins (003) of the shipped configuration (config/NcEditor.addin): the NC task with
    /// its post-processing stages, the laser links on the simulated laser (stubs/nceditor), the main-port
    /// time, the track, and the tube set-up on a rotary axis A added by a test add-in.
    /// </summary>
    public unsafe class NcEditorTests
    {
        /// <summary>
        /// The sample program is read from the test output's data folder. Every run of it is
        /// expected to end at X 2, Y 1.
        /// </summary>
        private static string Sample { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.nc"); } }

        /// <summary>Waits until the kernel's timer has run a whole tick, its Elapsed handlers included.</summary>
        private static void WaitKernelReady(RuntimeFixture rt)
        {
            bool ready = false;
            // The flag is set by a callback that the first callback posts. A single Post could run
            // in the middle of a tick, while the nested one waits for a later pass of the timer.
            rt.Kernel.MultimediaTimer.Post(o => rt.Kernel.MultimediaTimer.Post(p => ready = true, null), null);
            Assert.True(RuntimeFixture.WaitFor(() => ready));
        }

        private static CommandType TypeOf(byte[] command)
        {
            // Every command begins with a CommandHeader. Pinning the array and reading its
            // CommandType field classifies the copied bytes without parsing the rest of the
            // command.
            fixed (byte* header = command) return ((CommandHeader*)header)->CommandType;
        }

        /// <summary>Runs sample.nc as TaskReal0 and returns every command the task hands to the channel.</summary>
        private static List<byte[]> RunSample(RuntimeFixture rt)
        {
            WaitKernelReady(rt);
            Bravevia.Motion.Task.Task task = rt.Get<Bravevia.Motion.Task.Task>("/Kernel0/Channel0/Task0");
            TaskReal real = rt.Get<TaskReal>("/Kernel0/Channel0/TaskReal0");
            List<byte[]> commands = new List<byte[]>();
            real.ParserCommand += (s, e) =>
            {
                // The header's Size field gives the full length of the unmanaged command. The
                // bytes are copied out because the pointer is only valid during the event.
                byte[] command = new byte[((CommandHeader*)e.Command)->Size];
                Marshal.Copy(e.Command, command, 0, command.Length);
                commands.Add(command);
                // Setting IsProcessed still lets the run go on to completion: the final positions
                // asserted below are still reached.
                e.IsProcessed = true;
            };
            Assert.True(task.LoadFile(Sample));
            Assert.True(real.Enter());
            // The wait covers the task, TaskReal's enter and leave, and the channel. Returning
            // earlier could miss the commands of the last lines.
            Assert.True(RuntimeFixture.WaitFor(() => !real.IsEntered && !real.IsLeaving && task.IsIdle
                && rt.Channel0.ChannelState == ChannelState.Idle));
            Assert.Equal(2, rt.Channel0.Axes[0].Position, 3);
            Assert.Equal(1, rt.Channel0.Axes[1].Position, 3);
            return commands;
        }

        [Fact]
        public void SampleThroughThePostprocessingStagesGivesThePlainTasksFramesAndPorts()
        {
            // The Singleline, lazy match replaces the whole CTaskWithPostprocessings element, from
            // its opening tag to the first closing </Task>, with a self-closing plain Task element
            // carrying the same component and owner names.
            string plainTask = Regex.Replace(File.ReadAllText(Path.Combine(RuntimeFixture.ShippedConfig, "Task.addin")),
                "<Task Class=\"NcEditor.CTaskWithPostprocessings, NcEditor\"(.*?)</Task>",
                "<Task Class=\"Bravevia.Motion.Task.Task, Bravevia.Motion.Task\" ComponentName=\"Task0\" OwnerName=\"Channel0\" />",
                RegexOptions.Singleline);
            List<byte[]> plain, off;
            using (RuntimeFixture rt = new RuntimeFixture(new Dictionary<string, string> { { "Task.addin", plainTask } }))
            {
                Assert.IsType<Bravevia.Motion.Task.Task>(rt.Get<object>("/Kernel0/Channel0/Task0"));
                plain = RunSample(rt);
            }
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Assert.IsType<CTaskWithPostprocessings>(rt.Get<object>("/Kernel0/Channel0/Task0"));
                off = RunSample(rt);
            }

            Assert.Contains(plain, c => TypeOf(c) == CommandType.Port);
            // The shipped post-processing task must hand the channel exactly the same bytes as the
            // plain task, in the same order. The sample also has to produce at least one Port
            // command, so the comparison covers port output too.
            Assert.Equal(plain, off);
        }

        [Fact]
        public void LaserValuesRoundTripAndTheCommunicationTypeTakesEffectAtTheNextStart()
        {
            // Both fixtures share one directory, so the second start reads the settings the first
            // one saved.
            string directory = RuntimeFixture.NewDirectory();
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                MCDataManager data = rt.Runtime.DataManager;
                // CommunicationType 1 and NewLaserType 3 are written now, but the running
                // component still reports its old IsEthernet false and LaserType 0.
                data.SetParameterValue("RS232LaserComponent1_CommunicationType", 1);
                data.SetParameterValue("RS232LaserComponent1_NewLaserType", 3);
                Assert.Equal(false, data.GetParameterValue("RS232LaserComponent1_IsEthernet"));
                Assert.Equal(0, data.GetParameterValue("RS232LaserComponent1_LaserType"));
            }
            // On the next start over the same directory, CommunicationType 1 has become IsEthernet
            // true and the laser type is 3.
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                MCDataManager data = rt.Runtime.DataManager;
                Assert.Equal(true, data.GetParameterValue("RS232LaserComponent1_IsEthernet"));
                Assert.Equal(3, data.GetParameterValue("RS232LaserComponent1_LaserType"));
            }
        }

        [Fact]
        public void MainPortTimeGrowsOnlyWhileTheLaserIsOn()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                MCDataManager data = rt.Runtime.DataManager;
                BitPortManager ports = rt.Get<BitPortManager>("/Kernel0/BitPortManager0");
                Thread.Sleep(50);
                // After one timer tick plus 50 ms with the laser off, the counter is still exactly
                // 0.
                Assert.Equal(0L, data.GetParameterValue("MainPortTime0_MainPortTime"));

                ports.SetBitValue(257, true);
                Assert.True(RuntimeFixture.WaitFor(() => ports.GetBitValue(257)));
                // The port stays on for 300 ms. The range 250 to 1000 checked below allows for
                // timer granularity and polling delay around those 300 ms.
                Thread.Sleep(300);
                ports.SetBitValue(257, false);
                Assert.True(RuntimeFixture.WaitFor(() => !ports.GetBitValue(257)));
                Thread.Sleep(50);

                long time = (long)data.GetParameterValue("MainPortTime0_MainPortTime");
                Assert.InRange(time, 250, 1000);
                // Both parameters and CMPComponent.GetTime return the same total. The extra 100 ms
                // with the port off must not add anything.
                Assert.Equal(time, (long)data.GetParameterValue("MainPortTime0_MainPortTime2"));
                Thread.Sleep(100);
                Assert.Equal(time, (long)data.GetParameterValue("MainPortTime0_MainPortTime"));
                Assert.Equal(time, CMPComponent.GetTime());
            }
        }

        [Fact]
        public void TrackNodesFollowTheFramesOfARun()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Machining.TrackNode node;
                // TrackNodes is a static queue. Draining it first keeps nodes from earlier
                // fixtures out of the count.
                while (Module1.TrackNodes.TryDequeue(out node)) { }
                List<byte[]> commands = RunSample(rt);

                List<Machining.TrackNode> nodes = new List<Machining.TrackNode>(Module1.TrackNodes);
                // One track node is expected for each Down command the task emitted, so the track
                // follows the cutting frames one for one.
                Assert.Equal(commands.FindAll(c => TypeOf(c) == CommandType.Down).Count, nodes.Count);
                // The positions the board reports are whole pulses.
                Assert.Contains(nodes, n => Math.Abs(n.m_nX - 10) < 1e-3 && Math.Abs(n.m_nY - 5) < 1e-3);
                // The last node is the end of the sample, X 2, Y 1.
                Assert.Equal(2, nodes[nodes.Count - 1].m_nX, 3);
                Assert.Equal(1, nodes[nodes.Count - 1].m_nY, 3);
            }
        }

        /// <summary>The tube machine of the shipped configuration config/Tube, started as the runtime starts a chosen one.</summary>
        private static RuntimeFixture Tube()
        {
            // A fresh directory keeps parameters saved by other tests out of the Tube start. The
            // third argument names the configuration to start.
            return new RuntimeFixture(RuntimeFixture.NewDirectory(), null, "Tube");
        }

        [Fact]
        public void TubeSetUpConvertsRotarySpeeds()
        {
            using (RuntimeFixture rt = Tube())
            {
                MCDataManager data = rt.Runtime.DataManager;
                MockRotaryAxis a = rt.Get<MockRotaryAxis>("/Kernel0/AxisA");
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                Assert.Same(a, rt.Channel0.Axes[2]);

                // Rotary speeds are shown in rev/min: one turn a minute is 360 degrees in 60 s.
                data.SetParameterValue("TubeComponent0_JogVelocity", 2.0);
                // Two turns a minute is 720 degrees in 60 s. The jog velocity is the arc length of
                // 720 degrees divided by 60, so it is per second.
                Assert.Equal(a.AngleToArc(720) / 60, jog.Velocity, 9);
            }
        }

        [Fact]
        public void RunningStateWordIsSetWhileSampleRunsAndClearedAfter()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                uint during = 0;
                // The state word is ORed into during at every parser command, so bit 0 ends up set
                // if it was set at any command of the run.
                rt.Get<TaskReal>("/Kernel0/Channel0/TaskReal0").ParserCommand += (s, e) => during |= (uint)data.GetParameterValue("RunningStateComponent0_RunningState");
                RunSample(rt);
                Assert.Equal(1u, during & 1u);
                Assert.Equal(0u, (uint)data.GetParameterValue("RunningStateComponent0_RunningState") & 1u);
            }
        }

        [Fact]
        public void StatisticTotalsGrowAndTheRunIsStored()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                Machining.StatisticItem item;
                // The statistic items are drained first, so that exactly one item, the one for
                // this run, is left to read afterwards.
                while (Module1.GetStatisticItems(&item)) { }
                double gxx = (double)data.GetParameterValue("Statistic0_TotalGxxLength");
                RunSample(rt);

                // The rectangle is cut (30 mm), the move to X2 Y1 is rapid.
                Assert.Equal(gxx + 30, (double)data.GetParameterValue("Statistic0_TotalGxxLength"), 2);
                // One item was stored, and the second read finds the queue empty.
                Assert.True(Module1.GetStatisticItems(&item));
                Assert.False(Module1.GetStatisticItems(&item));
                Assert.Equal(30, item.m_nGxxLength, 2);
                // The rapid length is the straight move from X 0, Y 0 to X 2, Y 1: sqrt(2*2 + 1*1)
                // = sqrt(5).
                Assert.Equal(Math.Sqrt(5), item.m_nG00Length, 2);
                Assert.Equal(1, item.m_nCamCount);
                Assert.Equal(100, item.m_iDelayTime);
                Assert.Equal(4, item.m_nFlags & 4);
            }
        }

        [Fact]
        public void AnalogValuesFollowTheProgramsSpindleWords()
        {
            using (RuntimeFixture rt = Tube())
            {
                MCDataManager data = rt.Runtime.DataManager;
                CSpindleComponent spindle = rt.Get<CSpindleComponent>("/Kernel0/Spindle0");
                Func<string, uint> port = name => rt.Get<AnalogPort>("/Kernel0/" + name).Value;
                // The first tick of a process sets SVC20's percent from its values, and so does the channel's
                // return to idle, which also gives the spindle back its speed: the percent is set after that tick,
                // and the program dwells while the values are read. The tick that sees the channel start running
                // puts the PWM back to its defaults: the program's first words wait for it.
                WaitKernelReady(rt);
                // The PWM and SVC20 settings are written after the kernel is ready and before the
                // program runs, so that the first tick of the process reads them.
                data.SetParameterValue("PWM0_MaxFrequency", 10000);
                data.SetParameterValue("PWM0_DefaultFrequency", 5000);
                data.SetParameterValue("PWM0_AdjustPowerMode", 1);
                data.SetParameterValue("SVC20_Percent", 100);

                // The power (half of 12000) sets the spindle and, by frequency, the PWM: 2500 Hz, 500 Hz a step;
                // 5 of 10 bar on the 8-bit pressure output; 2.5 of 10 on the second analog output.
                RunProgram(rt, "G04 P200\nM03 S6000\nM03 S5000 P1\nM03 S2500 P2\nG04 P600000");
                // The PWM frequency port reads 5, which is 2500 Hz divided by 500 Hz a step.
                Assert.True(RuntimeFixture.WaitFor(() => spindle.ProgramRpm == 6000 && port("AnalogPwmFreq") == 5));
                // With an 8-bit output, 5 of 10 bar is 255 * 0.5 = 127.5, read as 127. For the
                // second analog output, 2.5 of 10 is 255 * 0.25 = 63.75, read as 63.
                Assert.True(RuntimeFixture.WaitFor(() => port("AnalogPressure") == 127 && port("AnalogSVC2") == 63));
            }
        }

        [Fact]
        public void HeightControllerCalibrationStateIsDecodedFromItsValue()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                rt.Runtime.DataManager.SetParameterValue("FTCAu3tech0_CaliMob", 0xAA66);
                // 005's calibration window reads the state from the value's high byte.
                Assert.Equal(1, Bravevia.Motion.IDE.Ui.GetValue(Bravevia.Motion.IDE.Ui.GetParameter("FTCAu3tech0_CaliMobState")));
                // A finished servo calibration (state 0) gives its result code in the low byte.
                rt.Runtime.DataManager.SetParameterValue("FTCAu3tech0_CaliServo", 0x0088);
                Assert.Equal(3, rt.Runtime.DataManager.GetParameterValue("FTCAu3tech0_CaliServoState"));
                Assert.Equal(2, rt.Runtime.DataManager.GetParameterValue("FTCAu3tech0_CaliServoResult"));
            }
        }

        [Fact]
        public void FeedbackCountsFollowTheAxesTheGantrySlaveAndTheRotaryBranch()
        {
            using (RuntimeFixture rt = Tube())
            {
                CFeedbackComponent feedback = rt.Get<CFeedbackComponent>("/Kernel0/Feedback0");
                AxisFeedback branch = rt.Get<AxisFeedback>("/Kernel0/AxisFeedbackB");
                // In the Tube configuration, the Y slot of Channel0 is a Y1PhysicalAxis and the
                // third slot is the main rotary axis.
                Assert.IsType<Y1PhysicalAxis>(rt.Channel0.Axes[1]);
                Assert.IsType<CMainRevAxisComponent>(rt.Channel0.Axes[2]);
                WaitKernelReady(rt);
                // Counts are read as differences from these starting values, so counts left from
                // the start do not matter.
                int x = feedback.GetCountInSWAxis0(), y1 = feedback.GetCountInSWAxis1(), y2 = feedback.GetCountInSWAxis3(), a = feedback.GetCountInSWAxis4(), b = branch.CountInSW;

                CoordsTests.Step(rt, 0, 10);
                CoordsTests.Step(rt, 1, 5);
                CoordsTests.Step(rt, 2, 2);
                // 10 units on X gives 10000 counts, 1000 counts a unit. Stepping Y by 5 moves both
                // Y1 (axis 1) and the gantry slave Y2 (axis 3) by 5000.
                Assert.True(RuntimeFixture.WaitFor(() => feedback.GetCountInSWAxis0() == x + 10000 && feedback.GetCountInSWAxis1() == y1 + 5000
                    && feedback.GetCountInSWAxis3() == y2 + 5000));
                // Feedback0 reads the counts each tick, the branch's encoder is read here.
                Assert.True(RuntimeFixture.WaitFor(() => feedback.GetCountInSWAxis4() != a && feedback.GetCountInSWAxis4() - a == branch.CountInSW - b));
            }
        }

        /// <summary>A command of config/NcEditor.addin, taken by name as the IDE and the PLC take it.</summary>
        private static IMCCommand Command(RuntimeFixture rt, string name)
        {
            // The indexer returns null for a name that is not configured. That is why NotNull is
            // the test of presence here and in
            // ConfigurationCommandStartsTheTubeMachineAtTheNextStart.
            IMCCommand command = rt.Runtime.DataManager.Commands[name];
            Assert.NotNull(command);
            return command;
        }

        /// <summary>Loads a program on Channel0 and, unless only loading, runs it (the start code switches the gas on).</summary>
        private static void RunProgram(RuntimeFixture rt, string code, bool run = true)
        {
            WaitKernelReady(rt);
            string file = Path.Combine(rt.Directory, "program.nc");
            File.WriteAllText(file, code);
            Assert.True(rt.Get<Bravevia.Motion.Task.Task>("/Kernel0/Channel0/Task0").LoadFile(file));
            // With run false the short-circuit skips Enter, so the program is only loaded. This
            // lets TaskSelectWithoutDlg run parts of it.
            Assert.True(!run || rt.Get<TaskReal>("/Kernel0/Channel0/TaskReal0").Enter());
        }

        /// <summary>Runs a program on Channel0 until X has passed 1.</summary>
        private static void StartProgram(RuntimeFixture rt, string code)
        {
            RunProgram(rt, code);
            // X passing 1 shows that the program is really moving and not just entered.
            Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.Axes[0].Position > 1));
        }

        [Fact]
        public void JogCommandsJogXAtTheSpeedParameterAndTheStepCommandStepsIt()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                AbstractAxis x = rt.Kernel.Axes[0];
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                IncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
                // JogXP must pick up ManuSpeedLow, 10, as its jog velocity. JogXS ends the jog.
                rt.Runtime.DataManager.SetParameterValue("ManuSpeedComponent1_ManuSpeedLow", 10.0);

                Assert.True(Command(rt, "JogXP").CanExecute(null));
                Command(rt, "JogXP").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => x.Position > 1));
                Assert.Equal(10.0, jog.Velocity);
                Assert.True(Command(rt, "JogXS").CanExecute(null));
                Command(rt, "JogXS").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle));

                double start = x.Position;
                // The step distance, 1.5, comes from the string argument and is not taken from the
                // motion's own Distance.
                Assert.True(Command(rt, "IncXP").CanExecute("1.5"));
                Command(rt, "IncXP").Execute("1.5");
                Assert.True(RuntimeFixture.WaitFor(() => !step.IsEntered && Math.Abs(x.Position - start - 1.5) < 1e-3));
            }
        }

        [Fact]
        public void CommandActionOpensTheGasForItsDelay()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                IMCBitPort gas = rt.Kernel.BitPortManager.GetBitPort("OBP.Gas");
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                Command(rt, "BlowGas").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => gas.Value));
                Assert.True(RuntimeFixture.WaitFor(() => !gas.Value));
                // The lower bound of 490 ms matches an opening of about half a second. The upper
                // bound of 3000 ms allows for polling.
                Assert.InRange(watch.ElapsedMilliseconds, 490, 3000);
            }
        }

        [Fact]
        public void ActionsComputeParenthesisedOperandsAndRepeatAG65BlockByAParenthesisedCount()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                data.SetParameterValue("ManuSpeedComponent1_ManuSpeedLow", 2.0);
                // Each parenthesised group is an operand or an operator. With the speed at 2,
                // "(#...)(+)(3)" stores 5.
                PunchStringParser.DoAction("#ManuSpeedComponent1_ManuSpeedLow=(#ManuSpeedComponent1_ManuSpeedLow)(+)(3)");
                Assert.Equal(5.0, data.GetParameterValue("ManuSpeedComponent1_ManuSpeedLow"));
                // The block in braces doubles the speed, and H=(2) runs it twice: 5 * 2 * 2 = 20.
                PunchStringParser.DoAction("G65{#ManuSpeedComponent1_ManuSpeedLow=(#ManuSpeedComponent1_ManuSpeedLow)(*)(2)}H=(2)");
                Assert.Equal(20.0, data.GetParameterValue("ManuSpeedComponent1_ManuSpeedLow"));
            }
        }

        [Fact]
        public void PauseCommandClosesTheGasOnceTheChannelIsPausing()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                StartProgram(rt, "G01 X10 F1200");
                IMCBitPort gas = rt.Kernel.BitPortManager.GetBitPort("OBP.Gas");
                ChannelState closedIn = ChannelState.Invalid;
                // The channel state is recorded at the moment the gas port falls. Only the first
                // closing matters, because the program keeps the gas on until the pause.
                rt.Kernel.BitPortManager.BitPortValueChanged += (s, e) => { if (e.Index == gas.Index && !e.NewValue) closedIn = rt.Channel0.ChannelState; };
                Assert.True(gas.Value);

                Assert.True(Command(rt, "TaskPausePostAction").CanExecute(null));
                Command(rt, "TaskPausePostAction").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => closedIn != ChannelState.Invalid));
                // The gas must close only after the channel has reached Pausing, not while it is
                // still running.
                Assert.Equal(ChannelState.Pausing, closedIn);
            }
        }

        [Fact]
        public void ContinueByTheExternalStartOpensTheGasBeforeTheChannelRunsAgain()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                StartProgram(rt, "G01 X10 F1200");
                IMCBitPort gas = rt.Kernel.BitPortManager.GetBitPort("OBP.Gas");
                rt.Channel0.Pause();
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Pausing));
                // The gas is closed by hand, so that the continue below has to open it again.
                gas.Value = false;
                Assert.True(RuntimeFixture.WaitFor(() => !gas.Value));
                bool? gasWhenRunning = null;
                rt.Channel0.StateChanged += (s, e) => { if (e.NewState == ChannelState.Running && gasWhenRunning == null) gasWhenRunning = gas.Value; };

                // SBP.MotionGxx is set so that TaskContinuePreAction's CanExecute allows it.
                rt.Kernel.BitPortManager.GetBitPort("SBP.MotionGxx").Value = true;
                Assert.True(Command(rt, "TaskContinuePreAction").CanExecute(null));
                Command(rt, "TaskContinuePreAction").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => gasWhenRunning != null));
                // The gas is sampled at the first change to Running. A true there means the gas
                // was opened before the channel moved again.
                Assert.True(gasWhenRunning.Value);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[0].Position - 10) < 1e-3));
            }
        }

        [Fact]
        public void SetJogTurboSetsAndSwitchesTheTurbo()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                IMCCommand turbo = Command(rt, "SetJogTurbo");
                // "On" is not accepted. "True" switches the turbo on and "Switch" toggles it.
                Assert.False(turbo.CanExecute("On"));
                turbo.Execute("True");
                Assert.True(jog.IsTurboOn);
                turbo.Execute("Switch");
                Assert.False(jog.IsTurboOn);
            }
        }

        /// <summary>The host editor's message target of the stand-in: the last message and a named command's strings.</summary>
        [DllImport("libnceditor.so")]
        private static extern int LastTargetMessage(out uint message, out UIntPtr wparam, out IntPtr name, out IntPtr code);

        [Fact]
        public void HostCommandsPostTheirIdAndTheirNamedCommandToTheEditor()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                uint message;
                UIntPtr wparam;
                IntPtr name, code;
                // NceCommand posts a message and a command identifier. The message and identifier
                // values are compared as given.
                Command(rt, "NceCommand").Execute(null);
                LastTargetMessage(out message, out wparam, out name, out code);
                Assert.Equal(0x0111u, message);
                Assert.Equal(32771u, (uint)wparam.ToUInt64());

                // The return value counts the messages received, so the named command has to raise
                // it by exactly one.
                int count = LastTargetMessage(out message, out wparam, out name, out code);
                Command(rt, "NceNamedCommand").Execute(null);
                // The named command carries two ANSI strings, the target "Editor" and the code
                // "Save". They are read from the native pointers.
                Assert.Equal(count + 1, LastTargetMessage(out message, out wparam, out name, out code));
                Assert.Equal(0x8411u, message);
                Assert.Equal("Editor", Marshal.PtrToStringAnsi(name));
                Assert.Equal("Save", Marshal.PtrToStringAnsi(code));
            }
        }

        [DllImport("libnceditor.so")]
        private static extern int Au3techGetLastKey(IntPtr au3tech);

        [Fact]
        public void Au3techKeyCodeReachesTheHeightController()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                IMCCommand key = Command(rt, "Au3techCommunicatBtnCommand");
                // The integer key code goes to the height controller unchanged. The native side
                // keeps it under the component's controller pointer.
                key.Execute(13);
                Assert.Equal(13, Au3techGetLastKey((IntPtr)CAu3techComponent.m_pAu3tech));
            }
        }

        [Fact]
        public void WorkcoorClearZeroSparesTheExcludedRotaryAndRectTubeClearZeroDoesNot()
        {
            using (RuntimeFixture rt = Tube())
            {
                GWorkcoor workcoor = rt.Get<GWorkcoor>("/Kernel0/Channel0/GWorkcoor0");
                // The work offsets of X, Y and A are set to 5, 6 and 7.
                for (int i = 0; i < 3; i++) workcoor.SetWorkcoorOffset(i, 5 + i);
                IMCCommand clear = Command(rt, "WorkcoorClearZero");
                Assert.True(clear.CanExecute(null));
                clear.Execute(null);
                Assert.Equal(0, workcoor.GetWorkcoor(0), 9);
                Assert.Equal(0, workcoor.GetWorkcoor(1), 9);
                // X and Y are cleared to 0. A keeps its offset of 7, so with the axis at 0 its
                // work coordinate reads -7.
                Assert.Equal(-7, workcoor.GetWorkcoor(2), 9);
                // RectTubeClearZero clears A as well, which brings its work coordinate to 0.
                Command(rt, "RectTubeClearZero").Execute(null);
                Assert.Equal(0, workcoor.GetWorkcoor(2), 9);
            }
        }

        [Fact]
        public void CutTubeWorkcoorFoldsTheTubesWorkcoor()
        {
            using (RuntimeFixture rt = Tube())
            {
                MockRotaryAxis a = rt.Get<MockRotaryAxis>("/Kernel0/AxisA");
                // The cut work coordinate of A is folded into [-30, 330] degrees.
                rt.Get<GWorkcoor>("/Kernel0/Channel0/GWorkcoor0").SetWorkcoor(2, a.AngleToArc(700));
                // The degree parameter reports the raw 700 degrees before folding.
                Assert.Equal(700, (double)rt.Runtime.DataManager.GetParameterValue("TubeComponent0_DegreeWorkcoor"), 6);
                IMCCommand cut = Command(rt, "CutTubeWorkcoor");
                Assert.True(cut.CanExecute(null));
                cut.Execute(null);
                // 700 - 720 = -20, the only turn-equivalent value that lies within [-30, 330].
                Assert.Equal(-20, (double)rt.Runtime.DataManager.GetParameterValue("TubeComponent0_DegreeWorkcoor"), 6);
            }
        }

        [Fact]
        public void ZUpCommandRaisesZ()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                AbstractAxis z = rt.Kernel.Channels[1].Axes[0];
                Assert.True(Command(rt, "ZUp").CanExecute(null));
                // ZUp works on Channel1's Z axis and raises it by 5 from 0.
                Command(rt, "ZUp").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(z.Position - 5) < 1e-3));
            }
        }

        [Fact]
        public void TubeSupportJogAndStepAreRefusedWhileATubeMessageIsShown()
        {
            using (RuntimeFixture rt = Tube())
            {
                WaitKernelReady(rt);
                IMCCommand jog = Command(rt, "TubeSupportJogYP"), step = Command(rt, "TubeSupportIncYP");
                Assert.True(jog.CanExecute(null));
                Assert.True(step.CanExecute("2"));
                step.Execute("2");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[1].Position - 2) < 1e-3 && rt.Channel0.ChannelState == ChannelState.Idle));
                // Raising this message port is enough to make both commands refuse, even though
                // nothing moved.
                rt.Kernel.BitPortManager.GetBitPort("SBP.TubeMsgShowThree").Value = true;
                Assert.False(jog.CanExecute(null));
                Assert.False(step.CanExecute("2"));
            }
        }

        [Fact]
        public void DegreeStepAndJogTurnTheRotaryAxisByDegrees()
        {
            using (RuntimeFixture rt = Tube())
            {
                WaitKernelReady(rt);
                MockRotaryAxis a = rt.Get<MockRotaryAxis>("/Kernel0/AxisA");
                // DegreeIncP takes degrees. A ends at the arc length of 90 degrees.
                Command(rt, "DegreeIncP").Execute("90");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(a.Position - a.AngleToArc(90)) < 1e-3 && rt.Channel0.ChannelState == ChannelState.Idle));
                IncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
                // Leaves the step motion, so that the degree jog below may enter.
                step.RunAxis(Direction.Undefined, 2);
                Assert.True(RuntimeFixture.WaitFor(() => !step.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle));

                Command(rt, "DegreeJogP").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => a.Position > a.AngleToArc(91)));
                // JogXS also stops this rotary jog. X stays at 0, which shows the jog moved only
                // A.
                Command(rt, "JogXS").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle));
                Assert.Equal(0, rt.Channel0.Axes[0].Position, 3);
            }
        }

        [Fact]
        public void ConfigurationCommandStartsTheTubeMachineAtTheNextStart()
        {
            string directory = RuntimeFixture.NewDirectory();
            Bravevia.Motion.IDE.ConfigManager configs = Bravevia.Motion.IDE.ConfigManager.GetInstance();
            try
            {
                using (RuntimeFixture rt = new RuntimeFixture(directory))
                {
                    Assert.Null(rt.Runtime.DataManager.Commands["AjustHorizon"]);
                    Assert.Equal(new[] { "Default", "Tube" }, configs.GetConfigList());
                    // Only configurations listed by GetConfigList can be chosen, and "Flat" is not
                    // among them.
                    Assert.False(configs.SetActivateConfig("Flat"));
                    // The choice is only stored. The running kernel gets no tube component until
                    // it starts again.
                    Command(rt, "Configuration").Execute("Tube");
                    Assert.Null(rt.Get<CTubeComponent>("/Kernel0/TubeComponent0"));
                }
                // A null configuration name makes the fixture start whatever is active, which is
                // now Tube.
                using (RuntimeFixture rt = new RuntimeFixture(directory, null, null))
                {
                    Assert.Equal("Tube", configs.GetActivateConfig());
                    Assert.IsType<Y1PhysicalAxis>(rt.Channel0.Axes[1]);
                    Assert.IsType<CMainRevAxisComponent>(rt.Channel0.Axes[2]);
                    Assert.NotNull(rt.Get<CTubeComponent>("/Kernel0/TubeComponent0"));
                    Assert.IsType<CSpindleComponent>(rt.Get<object>("/Kernel0/Spindle0"));
                    Assert.True(Command(rt, "AjustHorizon").CanExecute(null));
                    // The shipped files that the configuration does not hold stay.
                    Assert.NotNull(rt.Get<CRS232Component>("/Kernel0/RS232Component0"));
                }
            }
            finally
            {
                // The active configuration outlives the fixtures, so it is reset to Default even
                // when an assertion fails, to protect the other tests.
                Assert.True(configs.SetActivateConfig("Default"));
            }
        }

        [Fact]
        public void Rs232RelayCarriesBytesThroughTheCardsUart()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                CRS232Component rs232 = rt.Get<CRS232Component>("/Kernel0/RS232Component0");
                // Host side: the transmit ring takes bytes at its write index, the receive ring gives them back.
                int* tx = (int*)rs232.m_pTxFifoR3, rx = (int*)rs232.m_pRxFifoR3;
                // On both rings, int[1] is the size, int[2] the write index and int[3] the read
                // index. The bytes start at offset 16.
                byte[] sent = { 0x55, 0x01, 0xAA };
                foreach (byte b in sent)
                {
                    ((byte*)tx + 16)[tx[2]] = b;
                    // The write index wraps at the ring size.
                    tx[2] = (tx[2] + 1) % tx[1];
                }
                // The stand-in's serial line is looped back: what the card sends comes in again.
                Assert.True(RuntimeFixture.WaitFor(() => (rx[2] - rx[3] + rx[1]) % rx[1] == sent.Length));
                // Write and read indices are equal once the card has taken every byte from the
                // transmit ring.
                Assert.Equal(tx[2], tx[3]);
                // Bytes are compared from the receive read index onward, in the order they were
                // sent.
                for (int i = 0; i < sent.Length; i++) Assert.Equal(sent[i], ((byte*)rx + 16)[rx[3] + i]);
            }
        }

        [Fact]
        public void EdgingPointIsRecordedWhereTheEdgingPortOpens()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Machining.ESPoint point;
                // The edging queue is static and is drained first, so only this run's point is
                // left.
                while (Module1.EspPoints.TryDequeue(out point)) { }
                IMCBitPort edging = rt.Kernel.BitPortManager.GetBitPort("OBP.Edging");
                // M64 and M65 with the port's index open the edging port and close it again while
                // the machine stands at X 2, Y 1. G01 X3 follows.
                StartProgram(rt, string.Format("G90 G01 X2 Y1 F1200\nM64 P{0}\nM65 P{0}\nG01 X3\nM30\n", edging.Index));
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && Math.Abs(rt.Channel0.Axes[0].Position - 3) < 1e-3));

                // A single point was recorded, at X 2, Y 1 where the port opened, and none during
                // the move to X 3.
                Assert.True(Module1.EspPoints.TryDequeue(out point));
                Assert.Equal(2, point.m_nX, 3);
                Assert.Equal(1, point.m_nY, 3);
                Assert.False(Module1.EspPoints.TryDequeue(out point));
            }
        }

        [Fact]
        public void DoubleYWarningOnlyOnARealDifferenceAndOnlyWithAY2()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // Without a Y2, enabling is ignored and the flag reads false.
                Assert.Equal(false, rt.Runtime.DataManager.GetParameterValue("DbYErrorDetect0_Enable"));
                rt.Runtime.DataManager.SetParameterValue("DbYErrorDetect0_Enable", true);
                Assert.Equal(false, rt.Runtime.DataManager.GetParameterValue("DbYErrorDetect0_Enable"));
            }
            using (RuntimeFixture rt = Tube())
            {
                MCDataManager data = rt.Runtime.DataManager;
                WaitKernelReady(rt);
                // In Tube, setting SameDirection turns Enable on.
                data.SetParameterValue("DbYErrorDetect0_SameDirection", true);
                Assert.Equal(true, data.GetParameterValue("DbYErrorDetect0_Enable"));
                // Y2 follows Y: no difference, no warning after an idle check (every 2 s).
                CoordsTests.Step(rt, 1, 10);
                // The 2.5 s sleep lets at least one 2 s idle check run while Y2 still matches Y.
                Thread.Sleep(2500);
                Assert.Equal(0, data.GetParameterValue("DbYErrorDetect0_Warning"));
                // Y2 left behind: the idle check warns.
                data.SetParameterValue("AxisY_EnableY2", 0);
                // With Y2 disabled, the step moves Y alone, and the next idle check within 3 s
                // raises the warning to 1.
                CoordsTests.Step(rt, 1, 10);
                Assert.True(RuntimeFixture.WaitFor(() => (int)data.GetParameterValue("DbYErrorDetect0_Warning") == 1, 3000));
            }
        }

        /// <summary>Steps a Channel0 axis, then leaves the step motion so that the channel may run a code.</summary>
        private static void StepAndLeave(RuntimeFixture rt, int axis, double distance)
        {
            // Two step helpers are used: CoordsTests.Step moves the axis, and RunAxis with
            // Direction.Undefined makes the motion leave.
            IncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
            CoordsTests.Step(rt, axis, distance);
            step.RunAxis(Direction.Undefined, axis);
            Assert.True(RuntimeFixture.WaitFor(() => !step.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle));
        }

        [Fact]
        public void LaserJogRunsAtTheLowManualSpeedWhileTheLaserIsOn()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel0/JogMotion0");
                IMCBitPort laser = rt.Kernel.BitPortManager.GetBitPort("OBP.Laser");
                rt.Runtime.DataManager.SetParameterValue("ManuSpeedComponent1_ManuSpeedHigh", 15.0);
                rt.Runtime.DataManager.SetParameterValue("ManuSpeedComponent1_ManuSpeedLow", 5.0);

                Command(rt, "LaserJogYP").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.Axes[1].Position > 0.5));
                // With the laser off, LaserJogYP runs at ManuSpeedHigh, 15.
                Assert.Equal(15.0, jog.Velocity);
                Command(rt, "JogXS").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => !jog.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle));

                laser.Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => laser.Value));
                Command(rt, "LaserJogYP").Execute(null);
                // With the laser on, the velocity changes to ManuSpeedLow, 5, at once, before any
                // motion.
                Assert.Equal(5.0, jog.Velocity);
            }
        }

        [Fact]
        public void AValveNumberGivesItsReservedValueTheDefault()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // Valves 1 to 3 are the kernel's R2 reserved values ReservedSVCR20..22.
                MCDataManager data = rt.Runtime.DataManager;
                data.SetParameterValue("ReservedSVCR20_MaxValue", 5.0);
                data.SetParameterValue("ReservedSVCR20_Value", 5.0);
                data.SetParameterValue("ReservedSVCR20_DefaultReservedUI", 2.0);
                // With nitrogen on valve 2 and oxygen on valve 3, ReservedSVCR21 and
                // ReservedSVCR22 take the default of 2.0, while ReservedSVCR20 (valve 1) has 0.
                data.SetParameterValue("ReservedSVCR20_NitrogenProportioningValve", 2);
                data.SetParameterValue("ReservedSVCR20_OxygenProportioningValve", 3);
                Func<string, object> value = name => data.GetParameterValue(name + "_DefaultValue");
                Assert.Equal(new object[] { 0.0, 2.0, 2.0 }, new[] { value("ReservedSVCR20"), value("ReservedSVCR21"), value("ReservedSVCR22") });
                data.SetParameterValue("ReservedSVCR20_OxygenProportioningValve", 0);
                data.SetParameterValue("ReservedSVCR20_DefaultReservedUI", 1.0);
                // With oxygen set to 0 and the default to 1.0, only ReservedSVCR21 (nitrogen,
                // valve 2) keeps a default. ReservedSVCR22 returns to 0.
                Assert.Equal(new object[] { 0.0, 1.0, 0.0 }, new[] { value("ReservedSVCR20"), value("ReservedSVCR21"), value("ReservedSVCR22") });
            }
        }

        [Fact]
        public void ALockedInputReadsItsLockValue()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                // The shipped lock table holds input 0 at false.
                BitPortManager ports = rt.Get<BitPortManager>("/Kernel0/BitPortManager0");
                ((IInBitPort)ports.GetBitPort(0)).Value = true;
                // After 50 ms the manager still reads false, the locked value, for input 0.
                Thread.Sleep(50);
                Assert.False(ports.GetBitValue(0));
            }
        }

        [Fact]
        public void SegmentalPierceOnTheZAxisRunsItsSegmentsOneAfterAnother()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                Channel channel1 = rt.Kernel.Channels[1];
                int runs = 0;
                // Only transitions into Running from another state are counted, so each segment
                // counts once.
                channel1.StateChanged += (s, e) => { if (e.NewState == ChannelState.Running && e.OldState != ChannelState.Running) runs++; };
                rt.Get<IZMotion>("/Kernel0/Channel1/ZMotionImpOther1").DoSegPerAction(3, 600, 3);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(channel1.Axes[0].Position - 3) < 1e-3 && channel1.ChannelState == ChannelState.Idle));
                Thread.Sleep(100);
                // The extra 100 ms catches any fourth run that would start after Z reached 3.
                Assert.Equal(3, runs);
            }
        }

        [Fact]
        public void ZHomingJogsOnceRecedingIsReadyAndRestoresTheSpeedsAfter()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                IMCBitPort request = rt.Kernel.BitPortManager.GetBitPort("SBP.ZBackOrg"), receding = rt.Kernel.BitPortManager.GetBitPort("OBP.Receding");
                JogMotion jog = rt.Get<JogMotion>("/Kernel0/Channel1/JogMotion1");
                AbstractAxis z = rt.Kernel.Channels[1].Axes[0];
                // The jog speed is saved before homing starts, so it can be compared after the
                // request ends.
                double velocity = jog.Velocity;

                request.Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => receding.Value));
                Thread.Sleep(100);
                Assert.Equal(0, z.Position, 3);
                // The speed is halved while homing, to check that the end of the request restores
                // the saved value and not the current one.
                jog.Velocity = velocity / 2;
                ((IInBitPort)rt.Kernel.BitPortManager.GetBitPort("IBP.RecedingReady")).Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => z.Position > 0.1));

                request.Value = false;
                Assert.True(RuntimeFixture.WaitFor(() => !receding.Value && !jog.IsEntered));
                // Dropping the request closes OBP.Receding, ends the jog and restores the velocity
                // saved before homing.
                Assert.Equal(velocity, jog.Velocity);
            }
        }

        [Fact]
        public void FindMidRecordsTheProbedSidesAndTellsTheHost()
        {
            using (RuntimeFixture rt = Tube())
            {
                WaitKernelReady(rt);
                MCDataManager data = rt.Runtime.DataManager;
                // The tube is 4 wide and 2 high. Around X 10, Y 10, the probed sides lie at X 10 ±
                // 2 and Y 10 ± 1.
                data.SetParameterValue("TubeComponent0_TubeType", 0);
                data.SetParameterValue("TubeComponent0_ConfigWidth", 4.0);
                data.SetParameterValue("TubeComponent0_ConfigHeight", 2.0);
                StepAndLeave(rt, 0, 10);
                StepAndLeave(rt, 1, 10);
                Machining.ESPoint point;
                while (Module1.EspPoints.TryDequeue(out point)) { }
                uint message;
                UIntPtr wparam;
                IntPtr name, code;
                // The message count before FindMid. A higher count shows that the host was told.
                int count = LastTargetMessage(out message, out wparam, out name, out code);

                Command(rt, "FindMid").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => LastTargetMessage(out message, out wparam, out name, out code) > count));
                Assert.Equal(0x841Au, message);
                List<Machining.ESPoint> points = new List<Machining.ESPoint>(Module1.EspPoints);
                // The points come in order: the two X sides (8 and 12, both at Y 10), then the two
                // Y sides (9 and 11, both at X 10).
                Assert.Equal(new[] { 8.0, 12.0, 10.0, 10.0 }, points.ConvertAll(p => Math.Round(p.m_nX, 3)));
                Assert.Equal(new[] { 10.0, 10.0, 9.0, 11.0 }, points.ConvertAll(p => Math.Round(p.m_nY, 3)));
            }
        }

        [Fact]
        public void AjustHorizonTurnsTheRotaryAxisBackToItsWorkZero()
        {
            using (RuntimeFixture rt = Tube())
            {
                WaitKernelReady(rt);
                // A is turned by 3 so that AjustHorizon has a visible move back to work zero.
                StepAndLeave(rt, 2, 3);
                Assert.True(Command(rt, "AjustHorizon").CanExecute(null));
                Command(rt, "AjustHorizon").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[2].Position) < 1e-3));
            }
        }

        [Fact]
        public void LaserEmissionSetsTheLasersEmission()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                Assert.True(Command(rt, "LaserEmission").CanExecute(true));
                Command(rt, "LaserEmission").Execute(true);
                Assert.Equal(true, rt.Runtime.DataManager.GetParameterValue("RS232LaserComponent1_Emission"));
            }
        }

        [Fact]
        public void FocusIsReadyWhereTheTargetMeetsTheAxisPlusTheOffset()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // The focus axis is Z, at 0.
                IFocusControl focus = rt.Get<IFocusControl>("/Kernel0/FCImpAxis0");
                Assert.True(Command(rt, "SetFocusOffset").CanExecute("1.5"));
                Command(rt, "SetFocusOffset").Execute("1.5");
                // The focus axis is at 0 and the offset is 1.5, so a target of 2 is not ready and
                // a target of 1.5 is.
                Command(rt, "FocusCtrl").Execute("2");
                Assert.False(focus.IsFocusReady());
                Command(rt, "FocusCtrl").Execute("1.5");
                Assert.True(focus.IsFocusReady());
            }
        }

        [Fact]
        public void ParamIncZPStepsZByTheDistanceParameter()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                // ParamIncZP takes its step from IncreaseMotion1_Distance, so Z ends at 2.
                rt.Runtime.DataManager.SetParameterValue("IncreaseMotion1_Distance", 2.0);
                Assert.True(Command(rt, "ParamIncZP").CanExecute(null));
                Command(rt, "ParamIncZP").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Kernel.Channels[1].Axes[0].Position - 2) < 1e-3));
            }
        }

        [Fact]
        public void InterpIncXPStepsXThroughTheInterpreter()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                TaskMemoryCode code = rt.Get<TaskMemoryCode>("/Kernel0/Channel0/TaskCode0");
                bool entered = false;
                // The Entering event shows that the step went through the in-memory code task and
                // not straight to a motion.
                code.Entering += (s, e) => entered = true;
                Assert.True(Command(rt, "InterpIncXP").CanExecute("1.5"));
                Command(rt, "InterpIncXP").Execute("1.5");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[0].Position - 1.5) < 1e-3 && !code.IsEntered));
                Assert.True(entered);
            }
        }

        [Fact]
        public void ZToMachCoorMovesZToItsMachineCoordinate()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                AbstractAxis z = rt.Kernel.Channels[1].Axes[0];
                IMotion step = rt.Get<IMotion>("/Kernel0/Channel1/IncreaseMotion1");
                // ZUp first raises Z to 5, so that ZToMachCoor has a move back to machine 0.
                Command(rt, "ZUp").Execute(null);
                // The Z motion's step motion leaves after each move; a move given while it leaves is lost.
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(z.Position - 5) < 1e-3 && !step.IsEntered && !step.IsLeaving));
                Assert.True(Command(rt, "ZToMachCoor").CanExecute(null));
                Command(rt, "ZToMachCoor").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(z.Position) < 1e-3));
            }
        }

        [Fact]
        public void BackToSafeMachPosRaisesZByItsParameter()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                Assert.True(Command(rt, "BackToSafeMachPos").CanExecute("2.5"));
                Command(rt, "BackToSafeMachPos").Execute("2.5");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Kernel.Channels[1].Axes[0].Position - 2.5) < 1e-3));
            }
        }

        [Fact]
        public void SystemStopAllChannelClosesLaserAndGasAndStopsTheProgram()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // M64 P257 opens port 257 before the move. The program start switches the gas on.
                StartProgram(rt, "M64 P257\nG01 X10 F600");
                IMCBitPort laser = rt.Kernel.BitPortManager.GetBitPort("OBP.Laser"), gas = rt.Kernel.BitPortManager.GetBitPort("OBP.Gas");
                Assert.True(laser.Value && gas.Value);
                Assert.True(Command(rt, "SystemStopAllChannel").CanExecute(null));
                Command(rt, "SystemStopAllChannel").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && !laser.Value && !gas.Value));
                // X stopped short of 9, so the stop cut the move to X 10 short.
                Assert.True(rt.Channel0.Axes[0].Position < 9);
            }
        }

        [Fact]
        public void TaskSelectWithoutDlgRunsTheGivenLines()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                RunProgram(rt, "G00 X1\nG00 Y2\nG00 X3", false);
                // A selection runs on a channel that has its reference point.
                rt.Channel0.IsRefered = true;
                Assert.True(Command(rt, "TaskSelectWithoutDlg").CanExecute("1,1"));
                // "1,1" runs only the second line, G00 Y2, so Y reaches 2 and X stays at 0.
                Command(rt, "TaskSelectWithoutDlg").Execute("1,1");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[1].Position - 2) < 1e-3 && rt.Channel0.ChannelState == ChannelState.Idle));
                Assert.Equal(0, rt.Channel0.Axes[0].Position, 3);
            }
        }

        [Fact]
        public void Au3techCommandConnectConnectsTheHeightController()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // The height controller starts disconnected, and Au3techCommandConnect sets
                // IsConnected.
                Assert.Equal(false, rt.Runtime.DataManager.GetParameterValue("FTCAu3tech0_IsConnected"));
                Command(rt, "Au3techCommandConnect").Execute(null);
                Assert.Equal(true, rt.Runtime.DataManager.GetParameterValue("FTCAu3tech0_IsConnected"));
            }
        }

        [Fact]
        public void SystemStopGallelinStopsARunningProgramOnly()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                IMCCommand stop = Command(rt, "SystemStopGallelin");
                // With nothing running, the command is refused.
                Assert.False(stop.CanExecute(null));
                StartProgram(rt, "G01 X10 F600");
                Assert.True(stop.CanExecute(null));
                stop.Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle));
                Assert.True(rt.Channel0.Axes[0].Position < 9);
            }
        }

        [Fact]
        public void LuaPauseHoldsTheProgramAndStopsTheBranchChannelAndTheLuaContinueRunsOn()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                StartProgram(rt, "G01 X10 F600");
                IncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel1/IncreaseMotion1");
                AbstractAxis z = rt.Kernel.Channels[1].Axes[0];
                // A 50-unit Z step on Channel1 runs alongside the X program.
                Assert.True(step.Enter());
                step.Distance = 50;
                step.RunAxis(Direction.Positive, 0);
                Assert.True(RuntimeFixture.WaitFor(() => z.Position > 0.5));

                Command(rt, "TaskPauseInLua").Execute(null);
                // The Lua pause holds Channel0 in Pausing and stops the branch channel's step,
                // with Z short of 49.
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Pausing && !step.IsEntered));
                Assert.True(z.Position < 49);
                double paused = rt.Channel0.Axes[0].Position;
                Assert.True(paused < 9);

                // A channel needs its reference point for the Lua continue to accept.
                rt.Channel0.IsRefered = true;
                Assert.True(Command(rt, "TaskContinueInLua").CanExecute(null));
                Command(rt, "TaskContinueInLua").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[0].Position - 10) < 1e-3));
            }
        }

        [Fact]
        public void HighSpeedUnitSetsZsWorkZeroWhenReadyOpensDuringARun()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitKernelReady(rt);
                GWorkcoor workcoor = rt.Get<GWorkcoor>("/Kernel0/Channel1/GWorkcoor1");
                IInBitPort ready = (IInBitPort)rt.Kernel.BitPortManager.GetBitPort("IBP.HSReady");
                Command(rt, "ZUp").Execute(null);
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(workcoor.GetWorkcoor(0) - 5) < 1e-3 && rt.Kernel.Channels[1].ChannelState == ChannelState.Idle));
                // The HSReady input is forced through IsTested and TestValue. With the machine
                // idle it leaves Z's work zero at 5.
                ready.IsTested = true;
                ready.TestValue = true;
                WaitKernelReady(rt);
                Assert.Equal(5, workcoor.GetWorkcoor(0), 3);

                ready.TestValue = false;
                // The input is made false, then true again only during a run. That rising edge
                // sets Z's work zero to 0.
                StartProgram(rt, "G01 X10 F600");
                ready.TestValue = true;
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(workcoor.GetWorkcoor(0)) < 1e-3));
            }
        }

        [Fact]
        public void TubeTrackRecordsTheRotaryAxisAsTheThirdCoordinate()
        {
            using (RuntimeFixture rt = Tube())
            {
                Machining.TrackNode node;
                while (Module1.TrackNodes.TryDequeue(out node)) { }
                // On Tube, the program's Z word drives the rotary axis, the third slot of
                // Channel0.
                RunProgram(rt, "G01 X2 Z3 F600");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(rt.Channel0.Axes[2].Position - 3) < 1e-3 && rt.Channel0.ChannelState == ChannelState.Idle));

                List<Machining.TrackNode> nodes = new List<Machining.TrackNode>(Module1.TrackNodes);
                Assert.Equal(2, nodes[nodes.Count - 1].m_nX, 3);
                // The last node holds the end of the move: X 2 and the rotary axis's 3 as m_nZ.
                Assert.Equal(3, nodes[nodes.Count - 1].m_nZ, 3);
                // A node between 0.5 and 2.5 shows that the rotary coordinate was recorded during
                // the move, not only at its end.
                Assert.Contains(nodes, n => n.m_nZ > 0.5 && n.m_nZ < 2.5);
            }
        }
    }
}
