/*
 * Code-behind of InfoTaskBar, which does nothing beyond loading the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// InfoTaskBar.xaml 的交互逻辑
    /// </summary>
    public partial class InfoTaskBar : UserControl
    {
        public InfoTaskBar()
        {
            InitializeComponent();
        }
    }
}
