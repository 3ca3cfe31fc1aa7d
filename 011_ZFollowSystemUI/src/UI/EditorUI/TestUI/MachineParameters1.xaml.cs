/*
 * Code-behind for a test parameter page that checks buttonF1 only on the first Loaded event of its
 * stack panel.
 */
using System.Windows;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    public partial class MachineParameters1
    {
        public MachineParameters1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire again when the panel re-enters the visual tree, so this flag keeps later
        /// loads from overriding the user's choice.
        /// </summary>
        private bool _isFirst = true;
        private void StackPanelLoaded(object sender, RoutedEventArgs e)
        {
            if (_isFirst)
            {
                buttonF1.IsChecked = true;
                _isFirst = false;
            }
        }
    }
}
