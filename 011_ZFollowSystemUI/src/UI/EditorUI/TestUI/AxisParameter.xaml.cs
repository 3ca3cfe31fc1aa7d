/*
 * Keyboard handling for a parameter DataGrid. Arrow keys keep their default navigation, and every
 * other key is swallowed: Return starts an edit, and F1 to F3 check and focus the matching button.
 * Afterwards focus moves to the value cell of the selected row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZFollowSystemUI.UI.EditorUI.TestUI
{
	/// <summary>
	/// Interaction logic for AxisParameter.xaml
	/// </summary>
	public partial class AxisParameter : UserControl
	{
		public AxisParameter()
		{
			this.InitializeComponent();
		}

		private void DataGridPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Only non-arrow keys are marked handled, so arrows still reach the grid's built-in
			// row navigation.
			if (e.Key != Key.Up
				&& e.Key != Key.Down
				&& e.Key != Key.Left
				&& e.Key != Key.Right)
			{
				//不是方向键
				e.Handled = true;

				//回车编辑选中单元格
				if (e.Key == Key.Return)
				{
					dataGrid.BeginEdit();
				}
				if (e.Key == Key.F1)
				{
					buttonF1.IsChecked = true;
					buttonF1.Focus();
				}
				if (e.Key == Key.F2)
				{
					buttonF2.IsChecked = true;
					buttonF2.Focus();
				}
				if (e.Key == Key.F3)
				{
					buttonF3.IsChecked = true;
					buttonF3.Focus();
				}
			}

			// This runs for every key; it returns early if no row is selected or if the value
			// cell's content is not generated yet.
			DataGridCell valueCell = null;
			if (dataGrid.SelectedItem == null)
			{
				return;
			}
			FrameworkElement cellContent = valueColumn.GetCellContent(dataGrid.SelectedItem);
			if (cellContent != null) valueCell = cellContent.Parent as DataGridCell;
			if (valueCell != null)
			{
				valueCell.Focus();
			}
		}
	}
}
