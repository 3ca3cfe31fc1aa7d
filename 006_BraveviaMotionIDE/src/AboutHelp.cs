/*
 * Shows an about dialog: the static Show creates an instance, passes the owner window and caption
 * to Initialize, and then shows it. The template comes from the default style keyed to this type.
 * Once that template is applied, one handler on the control receives every bubbled button click,
 * and a click on PART_ok closes the container with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_ok", Type = typeof(System.Windows.Controls.Button))]
    public class AboutHelp : DialogControlBase
    {
        #region Dependecy property

        /// <summary>
        /// Backs OkButtonContent; its default is a localized resource string, so the OK button has
        /// text even when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty OkButtonContentProperty;
        #endregion

        #region Method

        public static void Show(Window owner, string caption)
        {
            AboutHelp inputView = new AboutHelp();
            inputView.Initialize(owner, caption);
            inputView.Show();
        }

        #endregion

        #region Constructor

        static AboutHelp()
        {
            OkButtonContentProperty = DependencyProperty.Register("OkButtonContent", typeof(Object), typeof(AboutHelp), new UIPropertyMetadata(Properties.Resources.PropMetadataHelp_OK));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AboutHelp),
                                                          new FrameworkPropertyMetadata(typeof(AboutHelp)));
        }
        #endregion

        #region override

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The handler sits on the control, not on PART_ok, so it catches clicks from any
            // button in the template; OnButtonClick then picks one by name.
            this.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        protected virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;
            if (button == null) return;
            switch (button.Name)
            {
                case "PART_ok":
                    Container.DialogResult = true;
                    Container.Close();
                    break;
            }
        }
        #endregion

        #region Public properties

        public Object OkButtonContent
        {
            get { return GetValue(OkButtonContentProperty); }
            set { SetValue(OkButtonContentProperty, value); }
        }
        #endregion
    }
}
