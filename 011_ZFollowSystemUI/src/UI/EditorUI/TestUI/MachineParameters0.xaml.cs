/*
 * Checks buttonF1 the first time the StackPanel loads; later loads keep whatever toggle the user
 * chose.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    /// <summary>
    /// Interaction logic for MachineParameters0.xaml
    /// </summary>
    public partial class MachineParameters0 : UserControl
    {
     
        public MachineParameters0()
        {
            InitializeComponent();
        }

        private void StackPanelLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the panel re-enters the visual tree; the flag stops a
            // later load from overriding the user's selection.
            if (_isFirst)
            {
                buttonF1.IsChecked = true;
                _isFirst = false;
            }
        }
        private bool _isFirst = true;
    }
}
