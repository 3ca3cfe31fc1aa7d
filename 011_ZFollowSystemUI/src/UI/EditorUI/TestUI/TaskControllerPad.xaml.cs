/*
 * A test pad whose button saves the recorded data into a DebugLog folder under the sample data
 * directory.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZFollowSystem;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
    /// <summary>
    /// TaskControllerPad.xaml 的交互逻辑
    /// </summary>
    public partial class TaskControllerPad : UserControl
    {
        public TaskControllerPad()
        {
            this.InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // This is plain string concatenation, so SampleDataDir must end with a separator for
            // DebugLog to become a subfolder.
            string dir = ZfsComponents.ZFollowComponent.DirDef.SampleDataDir + @"DebugLog\";
            // The folder is created before the save so the target exists.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            RecordData.Save(dir);
        }
    }
}
