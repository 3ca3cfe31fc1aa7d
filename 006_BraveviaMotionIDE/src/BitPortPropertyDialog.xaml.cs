/*
 * Edits one bit port's polarity. The constructor puts the port name in the group header and the
 * current polarity in a check box, and Show opens it modally over an owner. OK writes the box back
 * to the port, so cancelling leaves the port unchanged.
 */
using System.Windows;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 修改端口属性：极性（端口的参数，调用者保存）；确定时写回端口
    /// </summary>
    public partial class BitPortPropertyDialog : Window
    {
        private readonly IBitPort bitPort;

        public BitPortPropertyDialog(IBitPort bitPort)
        {
            InitializeComponent();
            this.bitPort = bitPort;
            this.groupBox1.Header = bitPort.Name;
            this.Polarity.IsChecked = bitPort.Polarity;
        }

        public static bool? Show(Window owner, string caption, IBitPort bitPort)
        {
            BitPortPropertyDialog dialog = new BitPortPropertyDialog(bitPort);
            dialog.Owner = owner;
            dialog.Title = caption;
            return dialog.ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state counts as false.
            this.bitPort.Polarity = this.Polarity.IsChecked == true;
            this.DialogResult = true;
        }
    }
}
