/*
 * Modal dialog for picking one of four sampling periods. The constructor checks the radio button
 * matching the current interval, and keys F1 to F4 check the buttons as shortcuts. OK maps the
 * checked button back to 20, 100, 1000 or 10000. SampleInterval keeps its starting value unless OK
 * is pressed with a button checked.
 */
using System.Windows;
using System.Windows.Input;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public partial class PortDiagnosisSetDialog : Window
    {
        /// <summary>
        /// 选中的采样周期（ms）
        /// </summary>
        public int SampleInterval { get; private set; }

        /// <summary>
        /// The owner is set to the active window here; Show replaces it when it is given a non-null
        /// owner.
        /// </summary>
        public PortDiagnosisSetDialog(int interval)
        {
            InitializeComponent();
            this.Owner = MCApplicationHelper.GetActiveWindow(Application.Current);
            this.SampleInterval = interval;

            // An interval other than the four presets leaves every button unchecked, so pressing
            // OK without choosing returns the original interval.
            switch (interval)
            {
                case 20:
                    this.F1.IsChecked = true;
                    break;
                case 100:
                    this.F2.IsChecked = true;
                    break;
                case 1000:
                    this.F3.IsChecked = true;
                    break;
                case 10000:
                    this.F4.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 选择采样周期（ms）：确定时返回选中的周期，取消时返回 interval
        /// </summary>
        public static int Show(Window owner, string caption, int interval)
        {
            PortDiagnosisSetDialog dialog = new PortDiagnosisSetDialog(interval);
            if (owner != null)
            {
                dialog.Owner = owner;
            }
            dialog.Title = caption;
            dialog.ShowDialog();
            return dialog.SampleInterval;
        }

        /// <summary>
        /// Key presses only move the selection; they do not confirm the dialog.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            switch (e.Key)
            {
                case Key.F1:
                    this.F1.IsChecked = true;
                    break;
                case Key.F2:
                    this.F2.IsChecked = true;
                    break;
                case Key.F3:
                    this.F3.IsChecked = true;
                    break;
                case Key.F4:
                    this.F4.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Buttons are tested from F1 to F4, and the first checked one wins.
            if (this.F1.IsChecked.Value)
            {
                this.SampleInterval = 20;
            }
            else if (this.F2.IsChecked.Value)
            {
                this.SampleInterval = 100;
            }
            else if (this.F3.IsChecked.Value)
            {
                this.SampleInterval = 1000;
            }
            else if (this.F4.IsChecked.Value)
            {
                this.SampleInterval = 10000;
            }

            // Setting DialogResult closes the dialog. Show ignores the result and reads
            // SampleInterval instead.
            this.DialogResult = true;
        }
     }


}
