/*
 * A modal yes/no dialog built on InputBoxAbstract<bool>; Show opens it with a starting value and
 * returns the dialog result, with the final value passed out through result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_ok", Type = typeof(Button))]
    [TemplatePart(Name = "PART_RadioButton", Type = typeof(RadioButton))]
    [TemplatePart(Name = "PART_copy", Type = typeof(Button))]
    [TemplatePart(Name = "PART_cancel", Type = typeof(Button))]
    [TemplatePart(Name = "PART_paste", Type = typeof(Button))]
    [TemplatePart(Name = "PART_text", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(System.Windows.Controls.Primitives.Thumb))]
    public class InputBoolenBox : InputBoxAbstract<bool>
    {
        static InputBoolenBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputBoolenBox), new System.Windows.FrameworkPropertyMetadata(typeof(InputBoolenBox)));
        }
        public InputBoolenBox()
        {
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var root = this.GetTemplateChild("PART_RadioButton") as RadioButton;
            if(root!=null)
            {
                // The radio button is checked when Current is false, so its checked state is the
                // inverse of the value.
                root.IsChecked = !Current;
            }
        }
        public static bool? Show(System.Windows.Window owner, string messageText,
    string caption, bool current, out bool result)
        {
            // Any exception while building or showing the dialog gives back the starting value and
            // a false result.
            try
            {
                InputBoolenBox messageBox = new InputBoolenBox();
                messageBox.InitializeMessageBox(owner, messageText, caption);
                messageBox.Current = current;
                var r = messageBox.Show();
                result = messageBox.Current;
                return r;
            }
            catch (Exception ex)
            {
                result = current;
                return false;
            }
        }
    }
}
