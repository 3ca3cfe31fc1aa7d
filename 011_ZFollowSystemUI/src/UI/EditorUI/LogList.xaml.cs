/*
 * Code-behind for a log list window. The close button's click handler closes the window, and
 * pressing the left mouse button on a border starts a drag of the window through DragMove.
 */
namespace ZFollowSystemUI.UI.EditorUI
{
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// LogList.xaml 的交互逻辑
    /// </summary>
    public partial class LogList : Window
    {
        public LogList()
        {
            this.InitializeComponent();
        }

        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
