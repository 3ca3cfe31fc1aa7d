/*
 * Shows this text box as a canvas's only child, sized to the canvas.
 */
using System.Windows.Controls;

namespace ZFollowSystemUI.UI.EditorUI
{
    /// <summary>
    /// 编辑器窗口的文本框视图：铺满模板中的画布
    /// </summary>
    public class EditorWindow_TextBoxView : TextBox
    {
        public void ShowInCanvas(Canvas canvas)
        {
            canvas.Children.Clear();
            // Sizes are copied once; ActualWidth is zero before layout.
            Width = canvas.ActualWidth;
            Height = canvas.ActualHeight;
            canvas.Children.Add(this);
        }
    }
}
