/*
 * Tests that drive a runtime on the shipped configuration through a RuntimeFixture: each test sets
 * parameters with MCDataManager, moves Channel0's axes with Step and checks coordinates, limits,
 * tools, compensation and feedback. Tests that need parameters or files present at startup first
 * run Prepare on a new directory, then write any data files, and only then open the runtime they
 * check. A runtime reopened on the same directory sees what the earlier one saved.
 */
using System;
using System.IO;
using Bravevia.MotionControl.Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Work coordinates, tools, axis error compensation, synchronous axis and feedback on the shipped
    /// configuration.
    /// </summary>
    public class CoordsTests
    {
        /// <summary>
        /// One pulse in mm as these tests count it: Step waits until an axis is within it of its
        /// target, and the synchronous-axis test allows a remainder of at most Pulse / 128.
        /// </summary>
        private const double Pulse = 1e-3;

        /// <summary>Runs a runtime in the directory to set parameters, and saves them on exit.</summary>
        private static void Prepare(string directory, Action<MCDataManager> set)
        {
            // Disposing the fixture is what saves the parameters, so they have to be set inside
            // this block.
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                set(rt.Runtime.DataManager);
            }
        }

        /// <summary>A step (incremental) move of one axis of Channel0, as the IDE's step command runs it.</summary>
        internal static void Step(RuntimeFixture rt, int axis, double distance)
        {
            IIncreaseMotion step = rt.Get<IncreaseMotion>("/Kernel0/Channel0/IncreaseMotion0");
            AbstractAxis moved = rt.Channel0.Axes[axis];
            // The target is taken from the position before the move, so the wait compares against
            // an absolute position rather than a distance.
            double target = moved.Position + distance;
            // Enter has to succeed before Distance and RunAxis are used, so a refused step fails
            // here and not in the wait.
            Assert.True(((IMotion)step).Enter());
            // Distance takes only the size and the direction carries the sign: a step of -2
            // becomes Distance 2 with Direction.Negative.
            step.Distance = Math.Abs(distance);
            step.RunAxis(distance > 0 ? Direction.Positive : Direction.Negative, axis);
            // Waiting for IsBusy to clear as well means the next step or assertion starts only
            // after this motion has finished.
            Assert.True(RuntimeFixture.WaitFor(() => Math.Abs(moved.Position - target) < Pulse && !((IMotion)step).IsBusy));
        }

        [Fact]
        public void WorkCoordinatesFollowSelectionAndOffsets()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                ICoor coor = rt.Get<ICoor>("/Kernel0/Channel0/GWorkcoor0");
                data.SetParameterValue("GWorkcoor0_G54OffsetX", 4.0);
                data.SetParameterValue("GWorkcoor0_G55OffsetX", 30.0);
                // From the starting machine position X 0, this leaves X at 10, which the following
                // expected values are worked from.
                Step(rt, 0, 10);

                coor.WorkcoorType = WorkcoorType.G55;
                // Machine X 10 minus the G55 offset 30 gives -20.
                Assert.Equal(-20, coor.MachCoorToWorkCoor(WorkcoorType.G55)[0], 6);
                Assert.Equal(-20, (double)data.GetParameterValue("GWorkcoor0_CurrentWorkcoorX"), 6);
                // Machine X 10 minus the G54 offset 4 gives 6.
                Assert.Equal(6, coor.MachCoorToWorkCoor(WorkcoorType.G54)[0], 6);
                // With G55 selected, work X 10 plus the offset 30 gives machine X 40.
                Assert.Equal(40, coor.WorkCoorToMachCoor(new[] { 10.0, 0 })[0], 6);
            }
        }

        [Fact]
        public void PublicOffsetShiftsEveryWorkCoordinate()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                ICoor coor = rt.Get<ICoor>("/Kernel0/Channel0/GWorkcoor0");
                WorkcoorManager workcoor = rt.Get<WorkcoorManager>("/Kernel0/Channel0/Workcoor0");
                // The position is set directly as a parameter, with no motion.
                data.SetParameterValue("AxisX_Position", 50.0);
                data.SetParameterValue("GWorkcoor0_G56OffsetX", 20.0);
                data.SetParameterValue("GWorkcoor0_PublicOffsetX", 5.0);
                data.SetParameterValue("PublicOffset0_OffsetX", 5.0);

                // G54 has no offset set here, so only the public offset counts: 50 - 5 = 45.
                Assert.Equal(45, coor.MachCoorToWorkCoor(WorkcoorType.G54)[0], 6);
                // Both offsets subtract: 50 - 20 - 5 = 25.
                Assert.Equal(25, coor.MachCoorToWorkCoor(WorkcoorType.G56)[0], 6);
                // With G54 current, work X 0 maps back through the public offset alone to machine
                // X 5.
                Assert.Equal(5, coor.WorkCoorToMachCoor(new[] { 0.0, 0 })[0], 6);
                Assert.Equal(45, workcoor.GetWorkcoor(0), 6);
                Assert.Equal(5, workcoor.WorkcoorToMachcoor(0, 0), 6);
            }
        }

        [Fact]
        public void LimitOfAWorkCoordinateIsKeptAndLoadsInAnyOrder()
        {
            string directory = RuntimeFixture.NewDirectory();
            Prepare(directory, data =>
            {
                data.SetParameterValue("GWorkcoor0_IsCheckedLimitY", true);
                data.SetParameterValue("GWorkcoor0_UpperLimitY", 3000.0);
                data.SetParameterValue("GWorkcoor0_LowerLimitY", 2000.0);
                // A lower limit of 3500 above the upper limit of 3000 is refused, and the earlier
                // 2000 stays.
                Assert.ThrowsAny<Exception>(() => data.SetParameterValue("GWorkcoor0_LowerLimitY", 3500.0));
            });
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                IWorkcoorLimit limit = rt.Get<IWorkcoorLimit>("/Kernel0/Channel0/GWorkcoor0");
                // Axis index 1 is Y. These values come from the saved parameters after a restart,
                // so loading them must not trip the lower-below-upper rule whichever limit is read
                // first.
                Assert.True(limit.GetIsCheckedLimit(1));
                Assert.Equal(2000, limit.GetLowerLimit(1));
                Assert.Equal(3000, limit.GetUpperLimit(1));
            }
        }

        [Fact]
        public void ToolOffsetMovesTheWorkOriginAndTheBoardCountsToolChanges()
        {
            using (RuntimeFixture rt = new RuntimeFixture())
            {
                MCDataManager data = rt.Runtime.DataManager;
                ICoor coor = rt.Get<ICoor>("/Kernel0/Channel0/GWorkcoor0");
                WorkcoorManager workcoor = rt.Get<WorkcoorManager>("/Kernel0/Channel0/Workcoor0");
                data.SetParameterValue("AxisX_Position", 50.0);
                data.SetParameterValue("Tool2_Offset0", 2.0);
                data.SetParameterValue("ToolManager0_Index", 1);
                // With ToolManager0_Index 1, Tool2's offset of 2 applies: 50 - 2 = 48.
                Assert.Equal(48, coor.MachCoorToWorkCoor(WorkcoorType.G54)[0], 6);
                Assert.Equal(48, workcoor.GetWorkcoor(0), 6);

                // The turret turns forward: each count pulse is the next tool; the origin is tool 1.
                ObdalorToolLibrary library = rt.Get<ObdalorToolLibrary>("/Kernel0/Channel0/ToolLibrary0");
                Assert.Equal(1, library.CurrentToolNo);
                library.CW.Value = true;
                Assert.True(RuntimeFixture.WaitFor(() => library.CW.Value));
                // IsTested switches the count input to TestValue, so the test can produce the
                // pulses itself.
                library.Count.IsTested = true;
                for (int tool = 2; tool <= 3; tool++)
                {
                    library.Count.TestValue = true;
                    Assert.True(RuntimeFixture.WaitFor(() => library.CurrentToolNo == tool));
                    // Dropping the input and waiting for it to read false makes each pass a
                    // separate rising edge, so tools 2 and 3 each come from one pulse.
                    library.Count.TestValue = false;
                    Assert.True(RuntimeFixture.WaitFor(() => !library.Count.Value));
                }
                library.Origin.IsTested = true;
                library.Origin.TestValue = true;
                Assert.True(RuntimeFixture.WaitFor(() => library.CurrentToolNo == 1));
            }
        }

        [Fact]
        public void CompensatedAxisSendsCompensatedPulsesAndReadsBackTheNominalPosition()
        {
            string directory = RuntimeFixture.NewDirectory();
            Prepare(directory, data =>
            {
                data.SetParameterValue("AxisErrorCompensation0_Mode", (int)AxisErrorCompensationMode.AxisError);
                // With a dividing ratio of 1, the feedback position can be compared directly with
                // millimetres moved.
                data.SetParameterValue("AxisFeedbackX_FrequencyDividingRatio", 1.0);
            });
            // The table is written after Prepare and before the runtime opens, so the runtime
            // loads it at startup.
            File.WriteAllText(Path.Combine(directory, "data", "axeserr.dat"), "# axis nominal positive negative\nX 0 0 0\nX 100 100.05 100.02\n");
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                AxisFeedback encoder = rt.Get<AxisFeedback>("/Kernel0/AxisFeedbackX");
                Step(rt, 0, 10);
                // The axis reports the nominal 10 mm while the encoder sees the compensated
                // pulses.
                Assert.Equal(10, rt.Channel0.Axes[0].Position, 5);
                // 10 physical millimetres need 10 * 100 / 100.05 nominal: 9995 pulses.
                Assert.Equal(9.995, encoder.Position, 9);
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("X 0 0 0\nX 100 100.05 100.02\nX 50 100.1 50.01\n")]
        public void MissingOrBadCompensationFileLeavesCompensationOff(string table)
        {
            string directory = RuntimeFixture.NewDirectory();
            Prepare(directory, data =>
            {
                data.SetParameterValue("AxisErrorCompensation0_Mode", (int)AxisErrorCompensationMode.AxisError);
                data.SetParameterValue("AxisFeedbackX_FrequencyDividingRatio", 1.0);
            });
            if (table != null)
            {
                File.WriteAllText(Path.Combine(directory, "data", "axeserr.dat"), table);
            }
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                Step(rt, 0, 10);
                // Uncompensated, the encoder counts the full 10 mm.
                Assert.Equal(10, rt.Get<AxisFeedback>("/Kernel0/AxisFeedbackX").Position, 9);
            }
        }

        [Fact]
        public void SynchronousAxisFollowsItsRealAxisAndFeedbackCountsTheAxis()
        {
            string directory = RuntimeFixture.NewDirectory();
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                Step(rt, 1, 5);
                // The ratio is set after the move and saved on exit. The reopened runtime's
                // encoder still reads 5, so the count survives the restart.
                rt.Runtime.DataManager.SetParameterValue("AxisFeedbackY_FrequencyDividingRatio", 1.0);
            }
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                AbstractAxis y = rt.Channel0.Axes[1];
                AxisFeedback encoder = rt.Get<AxisFeedback>("/Kernel0/AxisFeedbackY");
                Assert.Equal(5, encoder.Position, 3);

                // The follower writes each frame of Y to the synchronous axis and reads it back with Y;
                // the synchronous axis carries what is below 1/128 pulse of a frame into the next.
                SynAxis follower = rt.Get<SynAxis>("/Kernel0/Channel0/SynAxis0");
                double followed = 0;
                // Each frame's nominal displacement of Y goes to the follower as it is written,
                // and is read back as Y reads its own frame.
                y.WritingFifo += (sender, e) => follower.Write(e.NominalDisplacement);
                y.ReadingFifo += (sender, e) => followed += follower.Read();
                Step(rt, 1, -2);
                // After a -2 mm step the sum followed lies between -2 and -2 + Pulse / 128, the
                // most the follower may still hold back.
                Assert.InRange(followed + 2, 0, Pulse / 128);
                // 5 - 2 leaves the encoder at 3.
                Assert.Equal(3, encoder.Position, 3);
            }
        }
    }
}
