/*
 * Base for templated controls shown as modal dialogs. Initialize stores the owner and caption and
 * builds a borderless, transparent Window whose content is the control. Show runs that window with
 * ShowDialog, and OnApplyTemplate hands it to the template's PART_DialogDecorator. Initialize must
 * run before Show or Close, since both use Container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bravevia.Motion.IDE
{
    [TemplatePart(Name = "PART_DialogDecorator", Type = typeof(DialogDecorator))]
    public abstract class DialogControlBase : Control
    {
        private Window _owner;
        private DialogDecorator dialogDecorator;

        /// <summary>
        /// Null until Initialize runs, and assigned only there.
        /// </summary>
        protected Window Container { get; private set; }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(DialogControlBase),
                new UIPropertyMetadata(String.Empty));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part is optional: a template without it, or with a part of another type, leaves
            // dialogDecorator null and the handover is skipped.
            this.dialogDecorator = this.GetTemplateChild("PART_DialogDecorator") as DialogDecorator;
            if (this.dialogDecorator != null)
            {
                this.dialogDecorator.Container = this.Container;
            }
        }

        protected bool? Show()
        {
            return Container.ShowDialog();
        }

        protected void Initialize(Window owner, string caption)
        {
            _owner = owner;
            this.Caption = caption;
            Container = CreateContainer();
        }

        /// <summary>
        /// Fallback owner when none was given: the first active window in
        /// Application.Current.Windows, or null when there is no Application or no active window.
        /// </summary>
        private static Window ResolveOwnerWindow()
        {
            Window ownerWindow = null;
            if (Application.Current != null)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.IsActive)
                    {
                        ownerWindow = window;
                        break;
                    }
                }
            }
             
                
                return ownerWindow;
       
        }

        private Window CreateContainer()
        {
            Window window = new Window();
            //窗体透明
            window.AllowsTransparency = true;
            //背景
            window.Background = Brushes.Transparent;
            //子窗体
            window.Content = this;
            //父级窗体
            window.Owner = _owner ?? ResolveOwnerWindow();
            // With an owner the dialog is centred on it; otherwise it is centred on the screen.
            if (window.Owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }     
            //不在任务栏显示
            window.ShowInTaskbar = false;
            //窗体大小
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode =  ResizeMode.NoResize;
            // WPF requires WindowStyle.None when AllowsTransparency is true and throws otherwise.
            window.WindowStyle = WindowStyle.None;

            return window;
        }

        protected void Close()
        { 
           this.Container.Close();
        }
    }
}
