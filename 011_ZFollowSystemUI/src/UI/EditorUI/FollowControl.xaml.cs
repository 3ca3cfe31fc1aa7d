/*
 * Editor control whose constructor always collapses FollowAdjust and, when the ZFollow0_Version
 * parameter equals 1, also collapses SerZeroCom; the parameter value is cast directly to int.
 */
using System.Windows;
using System.Windows.Controls;
using ZFollowSystemUI.Commands;
using ZFollowSystem;
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.UI.EditorUI
{
    public partial class FollowControl : UserControl
    {
        public FollowControl()
        {
            InitializeComponent();
            FollowAdjust.Visibility = System.Windows.Visibility.Collapsed;
            var versionno = (int)Bravevia.MotionControl.Core.MCRuntime.Instance.DataManager.GetParameterValue("ZFollow0_Version");
            if (versionno == 1)
            {
                FollowAdjust.Visibility = System.Windows.Visibility.Collapsed;

                SerZeroCom.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
