/*
 * Polls a motion parameter every 100 ms while the dialog is open. Once the calibration state reads
 * 0, it turns the result code into a label, asks the user whether to save, sends one of two button
 * commands to match the answer, and closes. The timer raises its events off the UI thread, so all
 * UI work goes through the application dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

namespace param
{
    /// <summary>
    /// Interaction logic for CaliMobDlg.xaml
    /// </summary>
    public partial class CaliMobDlg : Window
    {
        Timer _timer;

        public CaliMobDlg()
        {
            InitializeComponent();

            _timer = new Timer(100);
            _timer.Elapsed += UpdateCaliState;
            _timer.Start();
            // Stops polling once the window closes by any path, so later ticks do not act on a
            // closed window.
            Closed += (s, e) => _timer.Stop();
        }

        /// <summary>
        /// Cleared before the prompt so that ticks still arriving while the message box is open
        /// skip the completion branch.
        /// </summary>
        bool _bEnter = true;
        void UpdateCaliState(object sender, ElapsedEventArgs e)
        {
            var caliState = Bravevia.Motion.IDE.Ui.GetParameter("FTCAu3tech0_CaliMobState") as Bravevia.Utility.ParameterNode<Int32>;
            // Any non-zero state means calibration is still running, and this tick does nothing.
            switch (caliState.Value)
            {
                case 0:
                    {
                        if (!_bEnter)
                            return;

                        var caliResult = Bravevia.Motion.IDE.Ui.GetParameter("FTCAu3tech0_CaliMobResult") as Bravevia.Utility.ParameterNode<Int32>;
                        string _strResutl;
                        // Result codes 1, 2 and 3 each pick a fixed label, and any other value
                        // falls back to a fourth.
                        if ((int)caliResult.Value == 1)
                        {
                            _strResutl = "优";
                        }
                        else if ((int)caliResult.Value == 2)
                        {
                            _strResutl = "良";
                        }
                        else if ((int)caliResult.Value == 3)
                        {
                            _strResutl = "差";
                        }
                        else
                        { 
                            _strResutl = "未知";
                        }
                        var ret = false;
                        _bEnter = false;
                        // Invoke blocks this timer thread until the user answers, so ret is set
                        // before it is read below.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            ret = System.Windows.MessageBox.Show(this, "标定结束，标定结果为： " + _strResutl + "\r" + "是否保存标定结果?", "NcEditor", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                        }));
                        if (ret)
                        {
                            Bravevia.Motion.IDE.Au3techCommands.Au3techCommunicatBtnCmd.Execute(13);
                        }
                        else
                        {
                            Bravevia.Motion.IDE.Au3techCommands.Au3techCommunicatBtnCmd.Execute(27);
                        }
                        _timer.Stop();
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            Close();
                        }));
                    }
                    break;
                default:
                    break;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
            Close();
        }
    }
}
