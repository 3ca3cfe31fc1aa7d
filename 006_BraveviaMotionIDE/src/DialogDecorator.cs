/*
 * Provides a templated dialog frame: a header/content control whose template may supply a Thumb
 * for dragging and a Button for closing, both acting on the Window held in Container.
 * OnApplyTemplate looks the two parts up by name and attaches handlers. A drag shifts the window's
 * Left and Top by the thumb's reported change. A click sets DialogResult to false and closes the
 * window. The remaining dependency properties only store appearance values (caption, brushes,
 * opacity, close button style) for the template to use; this class itself never reads them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 自定义对话框控件。 
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_DragWidget", Type = typeof(Thumb))]
    public class DialogDecorator : HeaderedContentControl
    {
        /// <summary>
        /// 实例化装饰器的新实例。
        /// </summary>
        public DialogDecorator()
        {
        }

        /// <summary>
        /// 获取设置拖动块的标题栏。
        /// </summary>
        protected Thumb DragWidget { get; private set; }

        /// <summary>
        /// 获取或设置窗口的标题前景色。 
        /// </summary>
        public Brush CaptionForeground
        {
            get { return (Brush)GetValue(CaptionForegroundProperty); }
            set { SetValue(CaptionForegroundProperty, value); }
        }

        /// <summary>
        /// 获取或设置窗体的控制按钮的样式。 
        /// </summary>
        public Style CloseButtonStyle
        {
            get { return (Style)GetValue(CloseButtonStyleProperty); }
            set { SetValue(CloseButtonStyleProperty, value); }
        }

        /// <summary>
        /// 获取或设置窗体的背景色。 
        /// </summary>
        public Brush WindowBackground
        {
            get { return (Brush)GetValue(WindowBackgroundProperty); }
            set { SetValue(WindowBackgroundProperty, value); }
        }

        /// <summary>
        /// 获取或设置窗体的边框颜色。 
        /// </summary>
        public Brush WindowBorderBrush
        {
            get { return (Brush)GetValue(WindowBorderBrushProperty); }
            set { SetValue(WindowBorderBrushProperty, value); }
        }

        /// <summary>
        /// 获取或设置窗体的透明度。 
        /// </summary>
        public double WindowOpacity
        {
            // Defaults to 1.0, fully opaque; the class does not clamp the value.
            get { return (double)GetValue(WindowOpacityProperty); }
            set { SetValue(WindowOpacityProperty, value); }
        }

        /// <summary>
        /// 获取或设置窗体的标题。 
        /// </summary>
        public string Caption
        {
            // Defaults to an empty string rather than null.
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Determines the state of control resource and sets event handlers for controls.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are optional. If a template lacks one, or supplies it with the wrong
            // type, the as-cast gives null and that behaviour is simply left out.
            DragWidget = GetTemplateChild("PART_DragWidget") as Thumb;
            if (DragWidget != null)
            {
                // The handler is attached to whatever Thumb the current template supplies, so a
                // newly applied template gets its own subscription.
                DragWidget.DragDelta += (o, e) => { ProcessMove(e); };
            }
            Button ctrl = GetTemplateChild("PART_CloseButton") as Button;
            if (ctrl != null)
            {
                ctrl.Click += (o, e) =>
                {
                    // WPF allows DialogResult to be set only on a window shown with ShowDialog, so
                    // Container is expected to be a modal dialog. The false value becomes the
                    // return of that ShowDialog call.
                    Container.DialogResult = false;
                    Container.Close();
                };
            }

        }

        private void ProcessMove(DragDeltaEventArgs e)
        {
            // Container must be assigned before the user drags; if it is null, this line throws a
            // NullReferenceException.
            Container.Left += e.HorizontalChange;
            Container.Top += e.VerticalChange;
        }

        #region 依赖属性

        /// <summary>
        /// 命令按钮的父容器。
        /// </summary>
        public Window Container
        {
            // This is a plain CLR property despite the surrounding region name. It cannot be a
            // binding target in XAML and raises no change notification.
            get;
            set;
        }

        /// <summary>
        /// 用于标识 <see cref="CaptionForeground"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty CaptionForegroundProperty =
            DependencyProperty.Register(
                "CaptionForeground",
                typeof(Brush),
                typeof(DialogDecorator),
                new UIPropertyMetadata(null));

        /// <summary>
        /// 用于标识 <see cref="CloseButtonStyle"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty =
            DependencyProperty.Register(
                "CloseButtonStyle",
                typeof(Style),
                typeof(DialogDecorator),
                 new PropertyMetadata(null));

        /// <summary>
        /// 用于标识 <see cref="WindowBackground"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty WindowBackgroundProperty =
            DependencyProperty.Register(
                "WindowBackground",
                typeof(Brush),
                typeof(DialogDecorator),
                 new PropertyMetadata(null));

        /// <summary>
        /// 用于标识 <see cref="WindowBorderBrush"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty WindowBorderBrushProperty =
            DependencyProperty.Register(
                "WindowBorderBrush",
                typeof(Brush),
                typeof(DialogDecorator),
                 new PropertyMetadata(null));

        /// <summary>
        /// 用于标识 <see cref="WindowOpacity"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty WindowOpacityProperty =
            DependencyProperty.Register(
                "WindowOpacity",
                typeof(double),
                typeof(DialogDecorator),
                 new PropertyMetadata(1.0));

        /// <summary>
        /// 用于标识 <see cref="Caption"/> 依赖项属性。
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(
                "Caption",
                typeof(string),
                typeof(DialogDecorator),
                new UIPropertyMetadata(string.Empty));

        static DialogDecorator()
        {
            // Points the default style lookup at this type, so the theme style keyed by
            // DialogDecorator supplies the template from which the named parts are looked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogDecorator),
                new FrameworkPropertyMetadata(typeof(DialogDecorator)));

        }
        #endregion
    }
}
