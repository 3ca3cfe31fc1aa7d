/*
 * Code-behind for a control that swaps two coordinate panels: each button hides its own panel and
 * shows the other, so after any click just one of PositionCoor and WorkCoor is visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Markup;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// Coor.xaml 的交互逻辑
    /// </summary>
    public partial class Coor : System.Windows.Controls.UserControl
    {
        public Coor()
        {
            InitializeComponent();
        }

        private void Position_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the hidden panel's layout space, so the shown
            // panel does not shift.
            PositionCoor.Visibility = Visibility.Hidden;
            WorkCoor.Visibility = Visibility.Visible;
        }

        private void Work_Click(object sender, RoutedEventArgs e)
        {
            PositionCoor.Visibility = Visibility.Visible;
            WorkCoor.Visibility = Visibility.Hidden;
        }
    }
}
