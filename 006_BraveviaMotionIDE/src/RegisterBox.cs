/*
 * Dialog for typing a registration code. The static Show creates it with an owner and a caption.
 * After the template is applied, one handler on the control receives every button click inside it.
 * OK trims the text of PART_input and passes it to Register on the current kernel's device; it
 * closes with a true result and a success message only when that call does not throw. Cancel
 * closes with a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_ok", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "PART_input", Type = typeof(System.Windows.Controls.TextBox))]
    [TemplatePart(Name = "PART_cancel", Type = typeof(System.Windows.Controls.Button))]
    public class RegisterBox : DialogControlBase
    {

        /// <summary>
        /// Both button contents default to localized resource strings set in the static
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty OkButtonContentProperty;


        public static readonly DependencyProperty CancelButtonContentProperty;


        static RegisterBox()
        {

            OkButtonContentProperty = DependencyProperty.Register("OkButtonContent", typeof(Object), typeof(RegisterBox), new UIPropertyMetadata(Properties.Resources.PropMetadataHelp_OK));
            CancelButtonContentProperty = DependencyProperty.Register("CancelButtonContent", typeof(Object), typeof(RegisterBox), new UIPropertyMetadata(Properties.Resources.PropMetadataRegister_Cancel));


            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RegisterBox),
                                                          new FrameworkPropertyMetadata(typeof(RegisterBox)));


        }

        public static void Show(Window owner, string caption)
        {

            RegisterBox registeBox = new RegisterBox();
            registeBox.Initialize(owner, caption);
            registeBox.Show();
        }



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        protected virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            // Clicks whose original source is not a Button are ignored, and so are buttons other
            // than PART_ok and PART_cancel.
            if (button == null) return;
            switch (button.Name)
            {
                case "PART_ok":
                    TextBox inputBox = GetTemplateChild("PART_input") as TextBox;
                    // If the template has no PART_input text box, OK does nothing and the dialog
                    // stays open.
                    if (inputBox != null)
                    {
                        try
                        {
                            MCRuntime.Instance.CurrentKernel.Device.Register(inputBox.Text.Trim());
                            Container.DialogResult = true;
                            Container.Close();
                            // The dialog is closed before the success message, so the message
                            // appears after the dialog is gone.
                            MCMessageBox.Show(Properties.Resources.Message_RegisterSuccess);
                        }
                        catch (Exception ex)
                        {
                            // A failed Register leaves the dialog open with its text, so the user
                            // can correct the code and press OK again.
                            MessageBox.Show(ex.Message);
                        }

                    }
                    break;
                case "PART_cancel":
                    Container.DialogResult = false;
                    Container.Close();
                    break;
            }
        }

        public Object OkButtonContent
        {
            get { return GetValue(OkButtonContentProperty); }
            set { SetValue(OkButtonContentProperty, value); }
        }

        public Object CancelButtonContent
        {
            get { return GetValue(CancelButtonContentProperty); }
            set { SetValue(CancelButtonContentProperty, value); }
        }
    }
}
