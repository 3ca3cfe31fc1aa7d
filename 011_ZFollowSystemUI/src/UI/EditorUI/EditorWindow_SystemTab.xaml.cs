/*
 * Code-behind for the editor's system tab; it hides the port and test tab items unless the
 * application runs in test mode.
 */
using ZFollowSystem;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// EditorWindow_SystemTab.xaml 的交互逻辑
    /// </summary>
    public partial class EditorWindow_SystemTab
    {
        public EditorWindow_SystemTab()
        {
            InitializeComponent();

            if (!AppMode.IsTestMode)
            {
                // Hidden keeps the tab header's layout space, unlike Collapsed.
                PortTabItem.Visibility = System.Windows.Visibility.Hidden;
                TestTabItem.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
