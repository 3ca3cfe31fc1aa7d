/*
 * Lets the user choose the jog speed on the manual pad. The combo box selection sets the turbo
 * flag of both jog motions together, so the two axes keep the same setting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bravevia.MotionControl.Core;
using ZFollowSystem;

namespace ZFollowSystemUI.UI.EditorUI
{
	/// <summary>
	/// CircleManualPad.xaml 的交互逻辑
	/// </summary>
    public partial class CircleManualPad : UserControl
	{
		public CircleManualPad()
		{
			this.InitializeComponent();
		}

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In design mode the handler returns before it touches MCRuntime.
            if (AppMode.IsInDesignMode)
            {
                return;
            }
            // Any selection other than BigSpeed turns turbo off for both motions.
            if (BigSpeed.IsSelected)
            {
                MCRuntime.Instance.DataManager.SetParameterValue(@"JogMotion0_IsTurboOn", true);
                MCRuntime.Instance.DataManager.SetParameterValue(@"JogMotion1_IsTurboOn", true);
            }
            else
            {
                MCRuntime.Instance.DataManager.SetParameterValue(@"JogMotion0_IsTurboOn", false);
                MCRuntime.Instance.DataManager.SetParameterValue(@"JogMotion1_IsTurboOn", false);
            }
        }
	}
}
