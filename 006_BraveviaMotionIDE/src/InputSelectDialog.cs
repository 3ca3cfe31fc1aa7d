/*
 * A modal dialog that asks for a From–To range lying inside the range it was opened with, kept as
 * a Tuple in Current. From and To mirror Current's items: setting Current sets both, and setting
 * From also rewrites Current's first item. OnValidate parses both text boxes and checks the range
 * against the starting bounds and then any caller condition. It restores the previous range
 * whenever a check fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(System.Windows.Controls.Primitives.Thumb))]
    [TemplatePart(Name = "PART_DEFAULT_FROM", Type = typeof(Button))]
    [TemplatePart(Name = "PART_DEFAULT_TO", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ok", Type = typeof(Button))]
    [TemplatePart(Name = "PART_cancel", Type = typeof(Button))]
    [TemplatePart(Name = "PART_INPUT_TO", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_INPUT_FROM", Type = typeof(TextBox))]
    public class InputSelectDialog : InputBoxAbstract<Tuple<int, int>>
    {
        static InputSelectDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputSelectDialog), new FrameworkPropertyMetadata(typeof(InputSelectDialog)));        
        }
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
           typeof(int),
           typeof(InputSelectDialog), new PropertyMetadata(0));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
          typeof(int),
          typeof(InputSelectDialog), new PropertyMetadata(0));
        public InputSelectDialog()
        {
        }
        public int From
        {
            get { return (int)GetValue(FromProperty); }
            set { SetValue(FromProperty, value);
            // Writes CurrentProperty directly rather than through the Current setter, which would
            // assign From again.
            SetValue(InputBoxAbstract<Tuple<int, int>>.CurrentProperty, Tuple.Create<int, int>(value, Current.Item2));
            }
        }
        public int To
        {
            get { return (int)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
        public override Tuple<int, int> Current
        {
            get
            {
                return base.Current;
            }
            set
            {
                // The base value is set first, so the From setter, which reads Current.Item2,
                // rebuilds the tuple from the new value.
                base.Current = value;
                From = value.Item1;
                To = value.Item2;
            }
        }
        protected override bool OnValidate()
        {
            // The range in effect before validation is saved; it is also used as the allowed
            // bounds.
            Tuple<int, int> backRange = Current;
            try
            {
                var PART_INPUT_FROM = this.GetTemplateChild("PART_INPUT_FROM") as TextBox;
                var PART_INPUT_TO = this.GetTemplateChild("PART_INPUT_TO") as TextBox;
                // Assigning From already rewrites Current's first item, so every failure path
                // below writes the saved range back. Empty or non-numeric input throws here and
                // lands in the catch.
                From = int.Parse(PART_INPUT_FROM.Text);
                To = int.Parse(PART_INPUT_TO.Text);
                Tuple<int, int> range =Tuple.Create<int, int>(From, To);
                var current = backRange;
                // Rejected when From exceeds To or leaves the bounds of Current. With
                // Current (1, 100), 10–5, 5–120 and 0–5 are refused.
                if (range.Item1 > range.Item2 || range.Item2 > current.Item2 || range.Item1 < current.Item1)
                {
                    SetValue(InputBoxAbstract<Tuple<int, int>>.CurrentProperty, backRange);
                    MCMessageBox.Show(string.Format(IDE.Properties.Resources.Log_OneInputSelectedRowNoRangedError, range.Item1, range.Item2));
                    return false;
                }
                else
                {
                    // The base check runs with Current already holding the new range; if it fails,
                    // the saved range is restored and ConditionText is shown.
                    Current = range;
                    if (!base.OnValidate())
                    {
                        Current = backRange;
                        MCMessageBox.Show(this.ConditionText);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                SetValue(InputBoxAbstract<Tuple<int, int>>.CurrentProperty, backRange);
                MCMessageBox.Show(ex.Message);
                return false;
            }
        }
        protected override void OnButtonClick(object sender, RoutedEventArgs e)
        {
            var control = e.OriginalSource as Button;
            if (control == null)
                return;
            // The default buttons reset one field to Current's matching item. Any click whose
            // source is a Button then goes to the base handler.
            switch (control.Name)
            {
                case "PART_DEFAULT_FROM":
                    From = Current.Item1;
                    break;
                case "PART_DEFAULT_TO":
                    To = Current.Item2;
                    break;
            }
            base.OnButtonClick(sender, e);
        }
        /// <summary>
        /// The condition and its message are handed to the base validation; on an exception the
        /// default range comes back with a false result.
        /// </summary>
        public static bool? Show(System.Windows.Window owner, string messageText,
          string caption, Tuple<int, int> defaultRange, out Tuple<int, int> resultRange, Func<Tuple<int, int>, bool> condtion = null,  string notCondtionMessage="")
        {
            try
            {
                InputSelectDialog messageBox = new InputSelectDialog();
                messageBox.InitializeMessageBox(owner, messageText, caption);
                messageBox.Current = defaultRange;
                messageBox.ValidateCodition = condtion;
                messageBox.ConditionText = notCondtionMessage;
                var r = messageBox.Show();
                resultRange = messageBox.Current;
                return r;
            }
            catch (Exception ex)
            {
                resultRange = defaultRange;
                return false;
            }
        }
    }
}
