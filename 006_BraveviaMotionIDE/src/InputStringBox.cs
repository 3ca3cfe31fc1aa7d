/*
 * A modal text dialog built on InputBoxAbstract<string>; Show opens it with a starting text, a
 * condition and its failure message, and returns the dialog result with the final text.
 */
using Bravevia.Motion.IDE.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_input", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(System.Windows.Controls.Primitives.Thumb))]
    [TemplatePart(Name = "PART_ok", Type = typeof(Button))]
    [TemplatePart(Name = "PART_copy", Type = typeof(Button))]
    [TemplatePart(Name = "PART_cancel", Type = typeof(Button))]
    [TemplatePart(Name = "PART_paste", Type = typeof(Button))]
    [TemplatePart(Name = "PART_text", Type = typeof(TextBlock))]
    public class InputStringBox : InputBoxAbstract<string>
    {
        /// <summary>
        /// Static, so it is shared by all instances and holds the text box of the dialog loaded
        /// most recently.
        /// </summary>
        private static TextBox inputTextBox;
        static InputStringBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputStringBox), new FrameworkPropertyMetadata(typeof(InputStringBox)));
        }
        public InputStringBox()
        {
            this.Loaded += (s, e) =>
            {
                // On load the input gets focus with its text selected, so typing replaces the
                // starting value.
                inputTextBox = this.GetTemplateChild("PART_input") as TextBox;
                inputTextBox.Focus();
                inputTextBox.SelectAll();
            };
        }
        public static bool? Show(System.Windows.Window owner, string messageText,
            string caption, string current, out string result, Func<string, bool> condtion, string notCondtionMessage)
        {
            try
            {
                InputStringBox messageBox = new InputStringBox();
                messageBox.InitializeMessageBox(owner, messageText, caption);
                messageBox.Current = current;
                messageBox.ValidateCodition = condtion;
                messageBox.ConditionText = notCondtionMessage;
                var r = messageBox.Show();
                result = messageBox.Current;
                return r;
            }
            catch (Exception ex)
            {
                // Any exception gives back the starting text and a false result.
                result = current;
                return false;
            }
        }
    }
}
