/*
 * Drives IDE commands by name the way a window button would, and checks what each one does to a
 * running kernel. Each fact builds its own RuntimeFixture and looks commands up through
 * MCCommands. Motion is observed by polling channel state and axis positions with
 * RuntimeFixture.WaitFor, because the kernel moves axes on its own timer and not inside the
 * command call. Commands that need a quiet kernel wait first for one pass of that timer. The last
 * facts call the parameter view, port diagnosis, culture switch and expression calculator
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Bravevia.Utility.ExpressionAnalyzer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The IDE's (006) commands that name no WPF type, taken by name from the shipped configuration
    /// (IDE.addin) as the windows take them, and the IDE's parameter, port, file and expression helpers.
    /// </summary>
    public class IdeTests
    {
        /// <summary>
        /// Looks a command up by its configured name. A lookup that comes back as DefaultCommand
        /// fails the assertion, so a misspelt name stops the test instead of quietly running a
        /// command that does nothing.
        /// </summary>
        private static ICommand Command(string name)
        {
            ICommand command = MCCommands.GetCommand(name);
            Assert.IsNotType<DefaultCommand>(command);
            return command;
        }

        /// <summary>Runs a command as a button does: Execute only when CanExecute allows it.</summary>
        private static void Run(string name, object parameter = null)
        {
            // MCCommands.ExecuteCommand returns false when CanExecute refuses. The assertion
            // therefore reports a refused command by its name and does not let it count as a run
            // that had no effect.
            Assert.True(MCCommands.ExecuteCommand(Command(name), parameter), name + " cannot execute");
        }

        /// <summary>
        /// Posting a callback to the kernel's multimedia timer and waiting for it shows that the
        /// timer is already ticking. Commands that start motion rely on that.
        /// </summary>
        private static void WaitReady(RuntimeFixture rt)
        {
            bool ready = false;
            rt.Kernel.MultimediaTimer.Post(o => ready = true, null);
            Assert.True(RuntimeFixture.WaitFor(() => ready));
        }

        [Fact]
        public void ManualMotionCommandsJogAndStep()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AbstractAxis x = rt.Kernel.Axes[0];
                // Only a motion configured as manual is accepted: a hand-wheel motion and an
                // unknown name are both refused before any choice is made.
                Assert.False(Command("SelectManualMotion").CanExecute("HandWheelMotion0"));
                Assert.False(Command("SelectManualMotion").CanExecute("NoSuchMotion"));
                Run("SelectManualMotion", "JogMotion0");
                // Once JogMotion0 is selected, Jog still needs "axis,direction". A bare "0" has no
                // direction and is refused.
                Assert.False(Command("Jog").CanExecute("0"));

                // "0,1" jogs axis 0 in the positive direction. The channel stays Running until
                // "0,0" stops the jog and the channel falls back to Idle.
                Run("Jog", "0,1");
                Assert.True(RuntimeFixture.WaitFor(() => x.Position > 1));
                Assert.Equal(ChannelState.Running, rt.Channel0.ChannelState);
                Run("Jog", "0,0");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle));

                IncreaseMotion increase = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
                double start = x.Position;
                Run("SelectManualMotion", "IncreaseMotion0");
                // "0,-1" steps axis 0 backwards by the increase motion's Distance. If Distance
                // were 1 and X started at 3.2, X would settle at 2.2, within the 1e-3 tolerance
                // checked below.
                Run("Increase", "0,-1");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && Math.Abs(x.Position - (start - increase.Distance)) < 1e-3));
                rt.Application.Flush();
            }
        }

        [Fact]
        public void ProgramRunsPausesStopsAndResumesThroughTheTaskCommands()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitReady(rt);
                AbstractTask task = rt.Get<AbstractTask>("/Kernel0/Channel0/Task0");
                // With no file loaded, starting the task is refused.
                Assert.False(Command("TaskStartOrContine").CanExecute(null));
                string file = Path.Combine(rt.Directory, "ide.nc");
                // The program moves Y by +1 relative (G91), then X to absolute 10 at F600, then
                // rapids X back to 0.
                File.WriteAllLines(file, new[] { "G91 G00 Y1", "G90 G01 X10 F600", "G00 X0" });
                Assert.True(task.LoadFile(file));
                double x() { return rt.Channel0.Axes[0].Position; }
                // A program starts only on a channel with its reference point.
                Assert.False(Command("TaskStartOrContine").CanExecute(null));
                Run("DirectSet");

                Assert.False(Command("TaskPause").CanExecute(null));
                Run("TaskStartOrContine");
                Assert.True(RuntimeFixture.WaitFor(() => x() > 1));
                Run("TaskPause");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Pausing));
                // The two reads, 50 ms apart, must match exactly. That proves the axis really
                // stands still while the channel is Pausing, instead of creeping on.
                double paused = x();
                System.Threading.Thread.Sleep(50);
                Assert.Equal(paused, x());
                Run("TaskStartOrContine");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Running && x() > 3));
                Run("TaskPause");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Pausing));

                // The program is stopped from a pause: the channel and the task both return to
                // idle, and the task stays on the line it had reached.
                Run("SystemStop");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && task.IsIdle));
                double stopped = x();
                Assert.True(stopped > 3 && stopped < 10);
                // CodePosition counts lines from 0, so 1 is the G01 X10 line that was cut short
                // somewhere between X 3 and X 10.
                Assert.Equal(1, task.CodePosition);
                // Resuming runs from the stored line. The relative G91 Y1 line is not run again,
                // so Y ends at 1, not 2, while X finishes the G01 and then returns to 0. The
                // longer 10000 timeout covers the rest of the program.
                Run("TaskResume");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && task.IsIdle
                    && Math.Abs(x()) < 1e-3, 10000));
                Assert.Equal(1, rt.Channel0.Axes[1].Position, 3);

                // After unloading, the task holds no file, and single-stepping is refused because
                // nothing is left to step through.
                Run("TaskUnLoadFileCommand");
                Assert.False(task.CodeFileInformation.IsLoad);
                Assert.False(Command("TaskSingleStep").CanExecute(null));
                rt.Application.Flush();
            }
        }

        [Fact]
        public void StoredCodeAndSimulationRunByName()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitReady(rt);
                // X is first stepped away from 0 so that the stored code named "Origin" has a
                // visible move to make back to X 0.
                Run("SelectManualMotion", "IncreaseMotion0");
                Run("Increase", "0,1");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && rt.Channel0.Axes[0].Position > 0));
                Run("RunCode", "Origin");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && Math.Abs(rt.Channel0.Axes[0].Position) < 1e-3));

                AbstractTask task = rt.Get<AbstractTask>("/Kernel0/Channel0/Task0");
                string file = Path.Combine(rt.Directory, "simulation.nc");
                File.WriteAllLines(file, new[] { "G01 X10 F600" });
                Assert.True(task.LoadFile(file));
                TaskSimulation simulation = rt.Get<TaskSimulation>("/Kernel0/Channel0/TaskSimulation0");
                Run("StartSimulation");
                // The simulation locks the channel while it runs, and puts the axes back when it stops.
                Assert.True(RuntimeFixture.WaitFor(() => simulation.IsEntered && rt.Channel0.ChannelState == ChannelState.Lock && rt.Channel0.Axes[0].Position > 1));
                Run("StopSimulation");
                Assert.True(RuntimeFixture.WaitFor(() => !simulation.IsEntered && rt.Channel0.ChannelState == ChannelState.Idle && Math.Abs(rt.Channel0.Axes[0].Position) < 1e-3));
                rt.Application.Flush();
            }
        }

        [Fact]
        public void ParameterRevertIsRefusedWithoutBackup()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                rt.Channel0.MaxUserFrp100 = 120;
                // A blank path is refused by CanExecute. The next call shows that a well-formed
                // path to a file that does not exist is accepted, yet changes nothing.
                Assert.False(Command("ParameterRevert").CanExecute(" "));
                // A backup that does not exist: the parameters stay, and the program is not restarted.
                Run("ParameterRevert", Path.Combine(rt.Directory, "User", "missing.bak"));
                Assert.Equal(120, rt.Channel0.MaxUserFrp100);
            }
        }

        [Fact]
        public void WorkcoorAndBitPortCommandsByName()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitReady(rt);
                GWorkcoor coor = rt.Get<GWorkcoor>("/Kernel0/Channel0/GWorkcoor0");
                rt.Runtime.DataManager.SetParameterValue("GWorkcoor0_G55OffsetX", 12.5);
                // The parameter "0,GWorkcoor0_G55OffsetX" pairs work-coordinate index 0 with a
                // parameter name. The offset of index 0 takes that parameter's value, 12.5.
                Run("SetWorkcoorOffset", "0,GWorkcoor0_G55OffsetX");
                Assert.Equal(12.5, coor.GetWorkcoorOffset(0));

                IBitPort laser = (IBitPort)rt.Kernel.BitPortManager.GetBitPort("OBP.Laser");
                // A port name the BitPortManager does not know is refused before anything is
                // tested.
                Assert.False(Command("TestOnBitPortCommand").CanExecute("OBP.NoSuchPort"));
                Run("TestOnBitPortCommand", "OBP.Laser");
                Assert.True(laser.IsTested && laser.TestValue);
                Run("TestOffBitPortCommand", "OBP.Laser");
                Assert.True(laser.IsTested && !laser.TestValue);
                // Cancelling the test clears IsTested, so the port goes back to its real value.
                Run("TestCanceBitPortCommand", "OBP.Laser");
                Assert.False(laser.IsTested);
                Run("TestOnBitPortCommand", "OBP.Laser");
                // Ports picked in a list, as the port page passes them.
                Run("CancelTestCommand", new[] { new PortModel(laser) });
                Assert.False(laser.IsTested);
                bool polarity = laser.Polarity;
                // ModifyPolarityCommand takes the page's list of PortModel, while
                // ModifyPolarityBitPortCommand takes a port name. Each one flips the polarity, so
                // two calls bring it back to where it started.
                Run("ModifyPolarityCommand", new[] { new PortModel(laser) });
                Assert.Equal(!polarity, laser.Polarity);
                Run("ModifyPolarityBitPortCommand", "OBP.Laser");
                Assert.Equal(polarity, laser.Polarity);
                // SetBitPort is refused for OBP.Laser, an output port. The input simulation
                // further on uses it on an IBP port.
                Assert.False(Command("SetBitPort").CanExecute("OBP.Laser"));
            }
        }

        [Fact]
        public void ParameterViewWritesThroughTheUiAndRollsBackWhatFailsVerification()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // An unknown parameter name gives no view at all (null), not a view that throws on
                // use.
                Assert.Null(ParameterNodeView.Create("Channel0_NoSuchParameter"));
                ParameterNodeView view = ParameterNodeView.Create("Channel0_MaxUserFrp100", 2, false);
                view.Value = 130;
                Assert.Equal(130, rt.Channel0.MaxUserFrp100);
                // The programmed feed rate is shown and written per minute.
                ParameterNodeView feed = ParameterNodeView.Create("Channel0_ProgFeedRote");
                feed.Value = 600.0;
                // Reading the value back and writing it again must leave 600. This shows that the
                // getter and the setter use the same per-minute scaling, so a round trip through
                // the view loses nothing.
                feed.Value = feed.Value;
                Assert.Equal(600.0, rt.Channel0.ProgFeedRote, 9);

                // A category check of the parameters that fails: the value is put back and the check's message thrown.
                rt.Runtime.DataManager.Parameter.Create("IdeTestsCheck", () => rt.Channel0.MaxUserFrp100 <= 150, "倍率不能大于 150");
                // The check registered above allows at most 150. Writing 160 throws the check's
                // own message, and the view restores the 130 that was there before.
                Exception ex = Assert.Throws<Exception>(() => view.Value = 160);
                Assert.Equal("倍率不能大于 150", ex.Message);
                Assert.Equal(130, rt.Channel0.MaxUserFrp100);
            }
        }

        [Fact]
        public void PortDiagnosisSamplesAChangedPortIntoItsBuffer()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                PortDiagnosis diagnosis = new PortDiagnosis();
                // The first monitored slot is pointed at OBP.Laser. The port is set before
                // diagnosis starts so that every sample taken is true.
                MonitoredBitPortItem item = diagnosis.MonitoredBitPorts[0];
                item.Name = "OBP.Laser";
                rt.Kernel.BitPortManager.SetBitValue(257, true);
                Assert.True(RuntimeFixture.WaitFor(() => rt.Kernel.BitPortManager.GetBitValue(257)));
                diagnosis.Start();
                Assert.True(RuntimeFixture.WaitFor(() => item.PortInfo.Buffer.Count >= 3));
                diagnosis.Stop();
                // What the page's timer does at each tick: the analyzer's samples move into the item's buffer.
                item.Sample();
                // Sample moves everything from the PortInfo buffer into the item's buffer. It
                // leaves the PortInfo buffer empty and holds at least the three true samples
                // waited for above.
                Assert.True(item.Buffer.Count >= 3 && item.Buffer.All(d => d));
                Assert.True(item.PortInfo.Buffer.IsEmpty);
            }
        }

        [Fact]
        public void CultureSwitchesAmongTheCulturesOfTheStart()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                try
                {
                    Assert.Equal("zh-CN", LocalizedCulture.ActivateCultureName);
                    Run("Culture", "en-US");
                    Assert.Equal("en-US", LocalizedCulture.ActivateCultureName);
                    // fr-FR was not among the cultures at start, so the switch is ignored and
                    // en-US stays active.
                    Run("Culture", "fr-FR");
                    Assert.Equal("en-US", LocalizedCulture.ActivateCultureName);
                }
                finally
                {
                    // The active culture is static. Restoring zh-CN keeps later tests, which
                    // expect it, from seeing en-US even when an assertion above fails.
                    LocalizedCulture.ActivateCultureName = "zh-CN";
                }
            }
        }

        [Fact]
        public void ParameterLoadPutsBackTheSavedValues()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                rt.Channel0.MaxUserFrp100 = 120;
                Run("ParameterSave");
                rt.Channel0.MaxUserFrp100 = 150;
                // ParameterLoad reads back what ParameterSave wrote, so the 150 set in between is
                // replaced by the saved 120.
                Run("ParameterLoad");
                Assert.Equal(120, rt.Channel0.MaxUserFrp100);
            }
        }

        [Fact]
        public void DynamicDataIsSavedAndLoadedByName()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                // The autosave's first run, due at the start, is done before (the next comes seconds later).
                Assert.True(RuntimeFixture.WaitFor(() => File.Exists(Path.Combine(rt.Directory, "User", "dynamic.bin"))));
                // This runs only after the autosave's file exists, so that a late autosave cannot
                // overwrite the file the explicit save below writes.
                rt.Application.Flush();
                IncreaseMotion increase = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
                increase.Distance = 2;
                Run("DynamicParameterSave");
                increase.Distance = 3;
                Run("DynamicParameterLoad");
                Assert.Equal(2, increase.Distance);
            }
        }

        [Fact]
        public void JiggleMovesAnAxisWhileTheChannelRuns()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                AbstractAxis y = rt.Kernel.Axes[1];
                // A jiggle is refused while the channel is idle. It is accepted only once the jog
                // below has the channel Running.
                Assert.False(Command("Jiggle").CanExecute("1/1_0.5"));
                Run("SelectManualMotion", "JogMotion0");
                Run("Jog", "0,1");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Running));
                // In "1/1_0.5", the first number picks the axis (1 is Y here, 0 is X further on),
                // and the number after the underscore is the distance. Y moves from 0 to 0.5.
                Run("Jiggle", "1/1_0.5");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(y.Position - 0.5) < 1e-3));

                // The distance keeps its dot where the culture writes decimals with a comma.
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    // Under de-DE, "0.5" would parse as 5 or fail if it were read with the thread
                    // culture. Y ending at exactly 1 (0.5 + 0.5) shows that the distance is parsed
                    // independently of culture.
                    Run("Jiggle", "1/1_0.5");
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(y.Position - 1) < 1e-3));

                // A stop brakes a jiggle that moves.
                JiggleMotion jiggle = rt.Get<JiggleMotion>("/Kernel0/Channel0/JiggleMotion0");
                Run("Jiggle", "1/1_50");
                Assert.True(RuntimeFixture.WaitFor(() => y.Position > 1.1));
                // RunAxis with Direction.Undefined stops the 50-unit jiggle early. Y stays under
                // 2, far short of the 51 it was heading for.
                jiggle.RunAxis(Direction.Undefined, 1);
                Assert.True(RuntimeFixture.WaitFor(() => !jiggle.IsBusy));
                Assert.True(y.Position < 2);

                // The channel stops under a moving jiggle; the next jiggle, of another axis, reads its own settings.
                Run("Jiggle", "1/1_50");
                // Stopping the jog while a jiggle is still moving must also end the jiggle, so
                // that IsBusy clears together with the channel going Idle.
                Run("Jog", "0,0");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle && !jiggle.IsBusy));
                Run("SelectManualMotion", "JogMotion0");
                Run("Jog", "1,1");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Running));
                AbstractAxis x = rt.Kernel.Axes[0];
                double start = x.Position;
                // The first jiggle after switching to axis 0 moves X by its own 0.5. It does not
                // reuse Y's earlier 50-unit distance.
                Run("Jiggle", "0/1_0.5");
                Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(x.Position - start - 0.5) < 1e-3));
                Run("Jog", "1,0");
                Assert.True(RuntimeFixture.WaitFor(() => rt.Channel0.ChannelState == ChannelState.Idle));
                rt.Application.Flush();
            }
        }

        [Fact]
        public void SetAndResetBitPortSimulateAnInput()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                WaitReady(rt);
                AbstractBitPortManager ports = rt.Kernel.BitPortManager;
                Run("SetBitPort", "IBP.Door");
                // The simulated input becomes visible through the manager's by-index read on a
                // later timer pass, so the test polls instead of checking at once.
                Assert.True(RuntimeFixture.WaitFor(() => ports.GetBitValue(9)));
                Run("ResetBitPort", "IBP.Door");
                Assert.True(RuntimeFixture.WaitFor(() => !ports.GetBitValue(9)));
            }
        }

        [Fact]
        public void CalculatorTakesOperandsFromParameters()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                rt.Channel0.MaxUserFrp100 = 150;
                // "F*2" with F the parameter, and an unknown name, which counts 0. The tree is built here, as
                // IdeGrammerAnalyzer would build it: its operand list is a WPF collection, which Mono can't load.
                GrammerAnalyzer lexer = new GrammerAnalyzer("1*2");
                // Only the tokens are needed. TokenList[1] is the '*' operator and TokenList[2]
                // the literal 2, and the tree is put together by hand from them.
                lexer.Analyze();
                IdeParameterOperand f = new IdeParameterOperand { Name = "F", ParameterPath = "Channel0_MaxUserFrp100" };
                // The left leaf is a substitute that reads Channel0_MaxUserFrp100 (150), so the
                // tree evaluates to 150 * 2 = 300.
                SyntaxTreeNode tree = new SyntaxTreeNode(lexer.TokenList[1], new SyntaxTreeNode(new IdeSubstitute(f), null, null),
                    new SyntaxTreeNode(lexer.TokenList[2], null, null));
                Assert.Equal(300, new IdeCalculator(tree).Calc());
                // A substitute with no operand reads as 0, so 0 * 2 gives 0 instead of throwing.
                tree = new SyntaxTreeNode(lexer.TokenList[1], new SyntaxTreeNode(new IdeSubstitute(null), null, null),
                    new SyntaxTreeNode(lexer.TokenList[2], null, null));
                Assert.Equal(0, new IdeCalculator(tree).Calc());
            }
        }
    }
}
