using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// OsclscpContextMenu.xaml 的交互逻辑
    /// </summary>
    public partial class OsclscpContextMenu : ContextMenu
    {
        public OsclscpContextMenu()
        {
            InitializeComponent();
        }

        public ZfsIde.IdeControls.OscilloscopeCtrl.OsclscpParameters OsclscpPrmtrObject
        {
            get { return (ZfsIde.IdeControls.OscilloscopeCtrl.OsclscpParameters)GetValue(OsclscpPrmtrObjectProperty); }
            set { SetValue(OsclscpPrmtrObjectProperty, value); }
        }

        private static readonly DependencyProperty OsclscpPrmtrObjectProperty =
            DependencyProperty.Register("OsclscpPrmtrObject", typeof(ZfsIde.IdeControls.OscilloscopeCtrl.OsclscpParameters), typeof(OsclscpContextMenu));

        /// <summary>
        /// The oscilloscope that owns the menu sets OsclscpPrmtrObject to its parameters. Closing
        /// the menu pushes the edited oscilloscope settings back into their UI.
        /// </summary>
        private void CntMenu_Unloaded(object sender, RoutedEventArgs e)
        {
            OsclscpPrmtrObject.RefreshUi();
        }
        private void CntMenu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Stops the mouse-up from bubbling to parent elements, so a click inside the menu is
            // not also handled by the control that opened it.
            e.Handled = true;
        }
    }
}
