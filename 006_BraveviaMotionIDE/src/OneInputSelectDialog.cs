/*
 * Asks the user for one integer inside an inclusive range. The static Show sets From, To and the
 * starting values from a tuple and hands an optional extra condition and its failure text to the
 * base class. It then shows the dialog and reads Current back as the result. On confirmation,
 * OnValidate parses PART_INPUT_FROM and checks the range. It then stores the number in Current for
 * the base validation and restores the old value if that check fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_ok", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(System.Windows.Controls.Primitives.Thumb))]
    [TemplatePart(Name = "PART_cancel", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "PART_INPUT_FROM", Type = typeof(System.Windows.Controls.TextBox))]
    public class OneInputSelectDialog : InputBoxAbstract<int>
    {
        /// <summary>
        /// From and To are the inclusive bounds that OnValidate checks; both default to 0, so a
        /// dialog built without Show rejects any number but 0 at the range check.
        /// </summary>
        public static readonly DependencyProperty FromProperty;

        public static readonly DependencyProperty ToProperty;

        public static readonly DependencyProperty CurrentInputProperty;

        static OneInputSelectDialog()
        {
            FromProperty = DependencyProperty.Register("From", typeof(int), typeof(OneInputSelectDialog),
                new PropertyMetadata(0)
                );
            ToProperty = DependencyProperty.Register("To", typeof(int), typeof(OneInputSelectDialog),
                new PropertyMetadata(0)
                );

            CurrentInputProperty = DependencyProperty.Register("CurrentInput", typeof(int), typeof(OneInputSelectDialog),
                new PropertyMetadata(0)
                );
            
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(OneInputSelectDialog),
                new FrameworkPropertyMetadata(typeof(OneInputSelectDialog)));
        }

        public OneInputSelectDialog()
        {

        }

        public int From
        {
            get { return (int)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public int To
        {
            get { return (int)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public int CurrentInput
        {
            get { return (int)GetValue(CurrentInputProperty); }
            set { SetValue(CurrentInputProperty, value); }
        }


        public override int Current
        {
            get
            {
                return base.Current;
            }
            set
            {
                base.Current = value;
            }
        }
        
        protected override bool OnValidate()
        {
            try
            {
                TextBox inputBox = GetTemplateChild("PART_INPUT_FROM") as TextBox;
                int current = this.Current;
                // Text that is not a number, or does not fit in an int, makes int.Parse throw; the
                // catch below shows its message and returns false.
                int input=int.Parse(inputBox.Text);
                Tuple<int,int> range=Tuple.Create(From,To);
                // Both ends are allowed: with From 1 and To 5, entering 5 passes, while 0 or 6
                // shows the range message filled with 1 and 5.
                if (input < range.Item1 || input>range.Item2)
                {
                    MCMessageBox.Show(string.Format(Properties.Resources.Log_OneInputSelectedRowNoRangedError,range.Item1,range.Item2));
                    return false;
                }
                // The candidate goes into Current before the base check, and the value saved at
                // the top is put back if that check fails, so a rejected entry does not remain as
                // the result.
                this.Current = input;
                bool result= base.OnValidate();
                if (!result)
                {
                    this.Current = current;
                    MCMessageBox.Show(ConditionText);
                }
                return result;
            }
            catch (Exception ex)
            {
                MCMessageBox.Show(ex.Message);
                return false;
            }
        }

        public static bool? Show(Window owner, string messageText, string caption, Tuple<int, int> defaultRange, out int result,
            Func<int, bool> condtion = null,
            String notCondtionMessage = "")
        {
            try
            {
                OneInputSelectDialog dialog = new OneInputSelectDialog();
                dialog.InitializeMessageBox(owner, messageText, caption);
                dialog.CurrentInput = defaultRange.Item1;
                // Current starts at the lower bound, so result reports From unless a valid entry
                // has changed Current.
                dialog.Current = defaultRange.Item1;
                dialog.From = defaultRange.Item1;
                dialog.To = defaultRange.Item2;
                dialog.ValidateCodition = condtion;
                dialog.ConditionText = notCondtionMessage;
                bool? dialogResult = dialog.Show();
                result = dialog.Current;
                return dialogResult;
            }
            catch (Exception)
            {
                // If building or showing the dialog fails, the caller gets the lower bound and
                // false.
                result = defaultRange.Item1;
                return false;
            }
        }
    }
}
