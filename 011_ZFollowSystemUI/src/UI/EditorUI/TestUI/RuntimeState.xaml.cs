/*
 * Test panel whose button handlers each drive one part of the follow system directly: auto-set,
 * sample mode, output ports, Z motions, a G-code macro and the follow-height parameter. The work
 * goes through static ZfsComponents members, the MCRuntime singleton or named commands. The only
 * state the handlers keep between clicks is the Z-up toggle flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Markup;
using ZFollowSystem.Actions.ZAxeActions;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using System.Threading;
using ZFollowSystemUI.ZfsIde.IdeControls;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    /// <summary>
    /// RuntimeState.xaml 的交互逻辑
    /// </summary>
    public partial class RuntimeState : System.Windows.Controls.UserControl
    {
        
        /// <summary>
        /// Last value written to the ZUpMovePort bit; it starts false, so the first click drives
        /// the port high.
        /// </summary>
        private bool _isZUpOpen = false;

        public RuntimeState()
        {
            InitializeComponent();
        }
        void BtnClk_DataProcess(object sender, RoutedEventArgs e)
        {
            ZfsComponents.SampleDataManagerCmpt.TestDataProcess();
        }

        void BtnClk_SelfProcess(object sender, RoutedEventArgs e)
        {
            // The current IsInAutoSet state decides the action, so repeated clicks alternate
            // between starting and stopping.
            if (ZfsComponents.SensitivityLevelManagerCmpt.IsInAutoSet)
                ZfsComponents.SensitivityLevelManagerCmpt.StopAutoSet();
            else
                ZfsComponents.SensitivityLevelManagerCmpt.StartAutoSet();
        }
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            double height = 0;
            
            string value = tb.Text;
            // TextChanged fires on every keystroke, so text that is not yet a number, such as ""
            // or "-", shows the message and leaves the parameter unchanged.
            try
            {
                height = double.Parse(value);
            }
            catch (Exception)
            {
                MessageBox.Show(value + "不是数值");
                return;
            }
            // Only reached after a successful parse; the number is written under the parameter
            // name ZFollow0_FollowHeight.
            MCRuntime.Instance.DataManager.SetParameterValue("ZFollow0_FollowHeight", height);
        }

        private void BtnClk_ZUp(object sender, RoutedEventArgs e)
        {
            // The flag flips before the lookup, so if the port is missing nothing is written, yet
            // the next click writes the opposite value.
            _isZUpOpen = !_isZUpOpen;

            IMCBitPort bitPort = ZfsComponents.ZFollowComponent.RefBitPortManager.GetBitPort("ZUpMovePort");
            MCRuntime.Instance.CurrentKernel.GetComponent("BitPortManager0");
            if (bitPort != null)
            {
                bitPort.Value = _isZUpOpen;
            }
        }

        private void BntClk_IsInSample(object sender, RoutedEventArgs e)
        {
            // Toggles the flag and then shows the value read back, e.g. "IsInSample:True".
            ZfsComponents.SampleCmpt.IsInSample = !ZfsComponents.SampleCmpt.IsInSample;
            TestIsInSample.Content = "IsInSample:" + ZfsComponents.SampleCmpt.IsInSample;
        }

        private void BtnClk_GradualPunch(object sender, RoutedEventArgs e)
        {
            ZfsComponents.ZMotionCmpt.GradualPunch(10, 5000, ZMotionType.GradualPunch);
        }

        private void BtnClk_SegmentPunch(object sender, RoutedEventArgs e)
        {
            ZfsComponents.ZMotionCmpt.SegmentalPunch(10, 3, 5000, ZMotionType.SegmentalPunch);
        }

        private void BtnClk_FindFocus(object sender, RoutedEventArgs e)
        {
            // Runs the macro call G65 P"FindFocus" L1, one call of the FindFocus program, through
            // the RunGCode0 command.
            ZFollowSystemUI.Commands.ZfsCommands.RunGCode0.Execute(string.Format("G65 P\"{0}\" L1", "FindFocus"));
        }

        private void BtnClk_OpenFollowBitPort(object sender, RoutedEventArgs e)
        {
            // The port is found by component path on each click; if it is absent the handler does
            // nothing.
            AnalogPort portRead = MCRuntime.Instance.GetComponent<AnalogPort>("/Kernel0/FSAnlgPrt");
            if (portRead == null)
            {
                return;
            }
            // Toggles bit 0 and keeps the other bits: 6 (110) becomes 7 (111), and 7 becomes 6.
            if ((portRead.Value & 1) == 1)
            {
                portRead.Value = (portRead.Value >> 1) << 1;
            }
            else
            {
                portRead.Value |= ((portRead.Value >> 1) << 1) + 1;
            }
        }

        private void Button_TestGradualPunch(object sender, RoutedEventArgs e)
        {
            // Twenty calls in a row, with first argument 0 through 19 and the other arguments
            // fixed.
            for (int i = 0; i < 20; i++)
            {
                ZfsComponents.ZMotionCmpt.GradualPunch(i, 9000, ZMotionType.GradualPunch);
            }
        }



        private void Button_TestZUp(object sender, RoutedEventArgs e)
        {
            // The loop runs asynchronously through BeginInvoke, so the UI thread is not blocked;
            // it issues 50 starts and 50 stops alternately, sleeping 1–9 ms after each start and
            // 1–99 ms after each stop.
            Action action = new Action(() =>
            {
                Random rd = new Random();
                for (int i = 0; i < 100; i++)
                {
                    if (i % 2 == 0)
                    {
                        ZFollowSystemUI.Commands.ZfsCommands.StartZUpCmd.Execute(null);
                        Thread.Sleep(rd.Next(1, 10));
                    }
                    else
                    {
                        ZFollowSystemUI.Commands.ZfsCommands.StopZUpCmd.Execute(null);
                        Thread.Sleep(rd.Next(1, 100));
                    }
                }
            });
            action.BeginInvoke(null, null);
        }

        private void Button_OsclscpClick(object sender, RoutedEventArgs e)
        {
            double value = 0.00001;
            // TryParse sets value to 0 on failure; the handler then returns and prints nothing.
            bool parsed = double.TryParse(txtBoxValue.Text, out value);
            if (!parsed)
            {
                return;
            }
            // Prints the input and its mapped value on one console line, as "input  :output".
            Console.Write(value + "  :");
            value = ZfsIde.IdeControls.OscilloscopeCtrl.AutoFixScale.ScaleUnitProcess(value);
            Console.WriteLine(value);
        }
        /// <summary>
        /// 手动运动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            double valueDist = 0.00001;
            // If either box fails to parse, the handler returns without starting any motion.
            bool parsed = double.TryParse(dist.Text, out valueDist);
            if (!parsed)
            {
                return;
            }
            double valueTime = 0.00001;
            parsed = double.TryParse(time.Text, out valueTime);
            if (!parsed)
            {
                return;
            }
            ZfsComponents.ZMotionCmpt.MoveDistValue(valueDist, valueTime, ZMotionType.MoveDistValue);
        }
        private void BtnClck_TestSteady(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from TestSteady reaches the caller unchanged.
                ZfsComponents.SampleDataManagerCmpt.TestSteady();
            }
            catch (Exception)
            {

                throw;
            }
        }

        private void button4_ZDock(object sender, RoutedEventArgs e)
        {
            // The BackToMarkPoint command is looked up by name on each click and run with no
            // parameter.
            MCCommands.GetCommand("BackToMarkPoint").Execute(null);
        }
    }
}
