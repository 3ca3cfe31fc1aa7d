/*
 * Code-behind for a top panel that serves as the window's own title bar. On load it finds the
 * enclosing Window; the close button, left-button drag and about-window command then act on it.
 * The settings button opens a popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using Bravevia.Motion.IDE;
namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// Interaction logic for EditorWindow_TopPanel.xaml
    /// </summary>
    public partial class EditorWindow_TopPanel : UserControl
    {
        public static RoutedUICommand ShowAboutWindowCommand = new RoutedUICommand("ShowAboutWindow", "ShowAboutWindow", typeof(EditorWindow_TopPanel));
        Window _mainWindow;
        public EditorWindow_TopPanel()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // _mainWindow stays null until Loaded runs, and also if no Window ancestor is found;
            // the close, drag and about handlers all rely on it.
            _mainWindow = GetMainWindow();
        }
        private Window GetMainWindow()
        {
            // Walks up the visual tree one parent at a time and stops at the first Window, or
            // returns null at the root.
            DependencyObject parent = this;
            while (true)
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent is Window || parent == null) return parent as Window;
            }
        }
        private void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            _mainWindow.Close();
        }
        private void ButtonSetClick(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = true;
        }
        private void UserControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button anywhere on the panel starts moving the window.
            _mainWindow.DragMove();
        }
        private void ShowAboutWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The about window is owned by the main window and receives textBlock1's text.
            AboutHelp.Show(_mainWindow, textBlock1.Text);
        }
    }
}
