using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using Xunit;
using ZFollowSystemUI.MathMethods;
using ZFollowSystemUI.ZfsIde;
using ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl;

namespace Tests
{
    /// <summary>
    /// The rules of 011 (the Z-follow UI) in methods that name no WPF type and need no ZFollow0 (which cannot
    /// be built under Mono); its windows and the commands that rest on ZFollow0 are followed through the code.
    /// </summary>
    public class ZFollowUITests
    {
        [Fact]
        public void OscilloscopeScaleUnitRoundsUpToOneTwoOrFiveTimesAPowerOfTen()
        {
            Assert.Equal(2, AutoFixScale.ScaleUnitProcess(1.5), 9);
            Assert.Equal(50, AutoFixScale.ScaleUnitProcess(23), 9);
            Assert.Equal(10, AutoFixScale.ScaleUnitProcess(7), 9);
            Assert.Equal(0.05, AutoFixScale.ScaleUnitProcess(0.037), 9);
            Assert.Equal(0.2, AutoFixScale.ScaleUnitProcess(0.11), 9);
            // Powers of ten stay, zero gives zero.
            Assert.Equal(100, AutoFixScale.ScaleUnitProcess(100), 9);
            Assert.Equal(0.01, AutoFixScale.ScaleUnitProcess(0.01), 9);
            Assert.Equal(0, AutoFixScale.ScaleUnitProcess(0));
        }

        [Fact]
        public void DigitLengthCountsTheSignTheIntegerDigitsThePointAndTheDecimals()
        {
            Assert.Equal(1, CstmMath.GetDigitLength(5));
            Assert.Equal(4, CstmMath.GetDigitLength(1000L));
            Assert.Equal(5, CstmMath.GetDigitLength(-12.5));
            Assert.Equal(4, CstmMath.GetDigitLength(0.25m));
        }

        [Fact]
        public void ParameterPanelRowsComeFromTheZFollowParameterTable()
        {
            // The panel takes the PMDataSource entry of the file named ZFollowSystem.Parameter.AddIn, not the
            // IDE's table; a Row without text is a header titled by its first attribute.
            string addIn = "<AddIn><Path Name=\"/NcStudio/Runtime/IDE/PMDataSource\">"
                + "<ZfsParameters Class=\"Bravevia.Motion.IDE.ParameterTableCollection, Bravevia.Motion.IDE\" ComponentName=\"ZfsParameters\"><Table>"
                + "<Row Header=\"主轴\" IsCategory=\"True\" /><Row><Item>Spindle0_MaxRpm</Item></Row><Row><Item>Spindle0_MaxSrp</Item></Row>"
                + "<Row Header=\"延时\" IsCategory=\"True\" /><Row><Item>Spindle0_StartAndStopDelay</Item></Row>"
                + "</Table></ZfsParameters></Path></AddIn>";
            using (RuntimeFixture rt = new RuntimeFixture(new Dictionary<string, string> { { "ZFollowSystem.Parameter.AddIn.addin", addIn } }))
            {
                List<ParaItem> items = ParameterList.GetPataItems();

                Assert.Equal(new[] { "主轴", null, null, "延时", null }, items.Select(d => d.HeaderText));
                Assert.Equal(new[] { null, "Spindle0_MaxRpm", "Spindle0_MaxSrp", null, "Spindle0_StartAndStopDelay" },
                    items.Select(d => d.ParameterPath));
                // UIItems groups the rows under the headers it sees as Label.
                Assert.Equal(new[] { true, false, false, true, false }, items.Select(d => d.ItemType == ItemType.Label));
                Assert.Equal(ParameterLevel.Manager, items[1].ParaLevel);
                Assert.Equal(ParameterLevel.Manufacturer, items[2].ParaLevel);
            }
        }
    }
}
