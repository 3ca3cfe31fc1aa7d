using System.Windows;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// 随动设置对话框：参数面板 ParaPanel 列出 ZFollowSystem.Parameter.AddIn 参数表中的参数
    /// </summary>
    public partial class FollowSetting : Window
    {
        public FollowSetting()
        {
            InitializeComponent();
        }
    }
}
