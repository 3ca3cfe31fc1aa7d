/*
 * Base for templated input dialogs whose value type is T. The template supplies OK, cancel, copy
 * and paste buttons and a text box. The class routes their clicks and the F1–F4, Enter and Escape
 * keys to closing, clipboard or validation actions. OK, by button or key, runs OnValidate first,
 * which converts the typed text and checks it against the optional ValidateCodition delegate,
 * showing ConditionText and keeping the dialog open on failure. Dialog results and closing go
 * through Container, and derived classes set the message text through InitializeMessageBox.
 */
using Bravevia.Motion.IDE;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Bravevia.Motion.IDE.Properties;
namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_cancel", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ok", Type = typeof(Button))]
    [TemplatePart(Name = "PART_copy", Type = typeof(Button))]
    [TemplatePart(Name = "PART_paste", Type = typeof(Button))]
    [TemplatePart(Name = "PART_input", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_text", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    public abstract class InputBoxAbstract<T> : DialogControlBase
    {
        #region Dependency
        /// <summary>
        /// The owner type is the generic InputBoxAbstract&lt;T&gt;, so each closed type such as
        /// InputBoxAbstract&lt;int&gt; has its own static fields and registers its own set of these
        /// properties. Button captions default to localized resource strings.
        /// </summary>
        public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register(
                            "CancelButtonContent", typeof(object), typeof(InputBoxAbstract<T>)
                            , new UIPropertyMetadata(Properties.Resources.PropMetadata_Cancel1));


        public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register(
                            "OkButtonContent", typeof(object), typeof(InputBoxAbstract<T>)
                            , new UIPropertyMetadata(Properties.Resources.PropMetadata_OK1));

        public static readonly DependencyProperty CopyButtonContentProperty = DependencyProperty.Register(
                            "CopyButtonContent", typeof(object), typeof(InputBoxAbstract<T>)
                            , new UIPropertyMetadata(Properties.Resources.PropMetadata_Copy));

        public static readonly DependencyProperty PasteButtonContentProperty = DependencyProperty.Register(
                            "PasteButtonContent", typeof(object), typeof(InputBoxAbstract<T>)
                            , new UIPropertyMetadata(Properties.Resources.PropMetadata_Paste));


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                            "Text", typeof(string), typeof(InputBoxAbstract<T>)
                            , new UIPropertyMetadata(Properties.Resources.PropMetadata_Input));

        public static readonly DependencyProperty CurrentProperty = DependencyProperty.Register(
                                            "Current", typeof(T), typeof(InputBoxAbstract<T>));


        public static readonly DependencyProperty ConditionTextProperty = DependencyProperty.Register(
                                            "ConditionText", typeof(string), typeof(InputBoxAbstract<T>), new UIPropertyMetadata(null));
        #endregion Dependency

        /// <summary>
        /// Gets or sets the tip text block.
        /// </summary>
        /// <value>The tip text block.</value>
        protected TextBlock TipTextBlock { get; private set; }

        /// <summary>
        /// CancelButtonContentDependency
        /// </summary>
        public object CancelButtonContent
        {
            get
            {
                return GetValue(CancelButtonContentProperty);
            }
            set
            {
                SetValue(CancelButtonContentProperty, value);
            }
        }

        /// <summary>
        /// OkButtonContentDependency
        /// </summary>
        public object OkButtonContent
        {
            get
            {
                return GetValue(OkButtonContentProperty);
            }
            set
            {
                SetValue(OkButtonContentProperty, value);
            }
        }

        public object CopyButtonContent
        {
            get
            {
                return GetValue(CopyButtonContentProperty);
            }
            set
            {
                SetValue(CopyButtonContentProperty, value);
            }
        }

        public object PasteButtonContent
        {
            get
            {
                return GetValue(PasteButtonContentProperty);
            }
            set
            {
                SetValue(PasteButtonContentProperty, value);
            }
        }

        /// <summary>
        /// TextDependency
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }


        /// <summary>
        /// Can be overridden in derived dialogs; OnValidate checks it directly when the template
        /// has no PART_input, and otherwise uses its runtime type as the conversion target.
        /// </summary>
        public virtual T Current
        {
            get
            {
                return (T)GetValue(CurrentProperty);
            }
            set
            {
                SetValue(CurrentProperty, value);
            }
        }

        /// <summary>
        /// Message shown by MCMessageBox when ValidateCodition rejects a value; null unless set.
        /// </summary>
        public string ConditionText
        {
            get
            {
                return (string)GetValue(ConditionTextProperty);
            }
            set
            {
                SetValue(ConditionTextProperty, value);
            }
        }

        /// <summary>
        /// Optional check applied on OK; when null, every value is accepted and OnValidate returns
        /// true.
        /// </summary>
        public Func<T, bool> ValidateCodition;

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Focus starts on the OK button when the template has one.
            Button okButton = GetTemplateChild("PART_ok") as Button;
            if (okButton != null)
            {
                okButton.Focus();
            }
            // One handler on the control receives the bubbling Click of every template button;
            // OnButtonClick tells them apart by name.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// Initializes the specified required dependency properties.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        protected void InitializeMessageBox(Window owner,
            string text, string caption)
        {
            // Text is set before Initialize, which receives the owner and caption.
            Text = text;
            Initialize(owner, caption);
        }

        /// <summary>
        /// Called when [button click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Only clicks whose original source is a Button are handled; the Name decides the
            // action, and unnamed or other buttons fall to the default case.
            Button button = e.OriginalSource as Button;
            if (button == null)
            {
                return;
            }
            switch (button.Name)
            {
                case "PART_ok":
                    ClickOk();
                    break;
                case "PART_cancel":
                    // Cancel closes with DialogResult false without validating.
                    Container.DialogResult = false;
                    Container.Close();
                    break;
                case "PART_copy":
                    {
                        // Copy and paste act on the template's PART_input text box and are skipped
                        // if the template lacks one; paste then returns focus to it.
                        TextBox input = GetTemplateChild("PART_input") as TextBox;
                        if (input != null)
                        {
                            input.Copy();
                        }
                    }
                    break;
                case "PART_paste":
                    {
                        TextBox input = GetTemplateChild("PART_input") as TextBox;
                        if (input != null)
                        {
                            input.Paste();
                            input.Focus();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shared by the OK button and the F1 and Enter keys.
        /// </summary>
        private void ClickOk()
        {
            // A failed validation keeps the dialog open; only valid input sets DialogResult true
            // and closes.
            if (!OnValidate())
                return;
            Container.DialogResult = true;
            Container.Close();
        }

        /// <summary>
        /// With an input box, its text is converted to the runtime type of Current (or to T when
        /// Current is null), and the text must be convertible or the conversion throws. Without an input box,
        /// Current itself is checked.
        /// </summary>
        protected virtual bool OnValidate()
        {
            if (ValidateCodition != null)
            {
                TextBox input = GetTemplateChild("PART_input") as TextBox;
                if (input != null)
                {
                    // Conversion target is Current's runtime type when set, otherwise T with any
                    // Nullable wrapper removed; for T = int? and Current null, the text "12"
                    // becomes the int 12 before the cast to T.
                    object value = Convert.ChangeType(input.Text, Current != null ? Current.GetType() : (Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)));
                    // A non-null value that fails the check shows ConditionText and returns false;
                    // anything else counts as valid.
                    if (value != null && !ValidateCodition((T)value))
                    {
                        MCMessageBox.Show(this.ConditionText);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // Without an input box, the Current value is checked as is.
                    if (!ValidateCodition(this.Current))
                    {
                        MCMessageBox.Show(this.ConditionText);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.UIElement.PreviewKeyDown"/> attached 
        /// event that reports key presses.
        /// </summary>
        /// <param name="e">Event-specific information that describes the conditions under which the 
        /// <see cref="E:PreviewKeyDown"/> event was raised.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // F1 and Enter act like OK, including validation, and mark the key handled.
            if (Key.F1 == e.Key || Key.Return == e.Key)
            {
                SetButtonFocus("PART_ok");
                ClickOk();
                e.Handled = true;
            }
            else if (Key.F2 == e.Key || Key.Escape == e.Key)
            {
                // F2 and Escape focus the cancel button and set DialogResult false without calling
                // Close.
                SetButtonFocus("PART_cancel");
                Container.DialogResult = false;
                e.Handled = true;
            }
            else if (Key.F3 == e.Key)
            {
                // F3 and F4 copy and paste in the input box without marking the key handled, so
                // the event keeps travelling.
                TextBox input = GetTemplateChild("PART_input") as TextBox;
                if (input != null)
                {
                    input.Copy();
                }
            }
            else if (Key.F4 == e.Key)
            {
                TextBox input = GetTemplateChild("PART_input") as TextBox;
                if (input != null)
                {
                    input.Paste();
                }
            }

            // The base handler runs for every key, handled or not.
            base.OnPreviewKeyDown(e);
        }


        /// <summary>
        /// 设置焦点
        /// </summary>
        /// <param name="buttonName">The button name.</param>
        protected void SetButtonFocus(string buttonName)
        {
            // A missing or non-Button template part is ignored.
            Button okButton = GetTemplateChild(buttonName) as Button;
            if (okButton != null)
            {
                okButton.Focus();
            }
        }
    }
}
