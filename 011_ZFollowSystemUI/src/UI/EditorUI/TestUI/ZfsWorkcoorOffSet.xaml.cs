/*
 * Code-behind of the ZfsWorkcoorOffSet control, which only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    /// <summary>
    /// ZfsWorkcoorOffSet.xaml 的交互逻辑
    /// </summary>
    public partial class ZfsWorkcoorOffSet : UserControl
    {
        public ZfsWorkcoorOffSet()
        {
            InitializeComponent();
        }
    }
}
