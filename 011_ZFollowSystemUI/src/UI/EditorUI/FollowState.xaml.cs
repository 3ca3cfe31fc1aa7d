/*
 * Code-behind with no logic of its own: the constructor only builds the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Markup;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// FollowState.xaml 的交互逻辑
    /// </summary>
    public partial class FollowState : System.Windows.Controls.UserControl
    {
        public FollowState()
        {
            InitializeComponent();
        }
    }
}
