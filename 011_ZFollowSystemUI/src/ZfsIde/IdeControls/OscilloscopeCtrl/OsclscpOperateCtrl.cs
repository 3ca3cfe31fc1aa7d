/*
 * Overlay control drawn above the oscilloscope plot. While the left button is held, it draws
 * crosshair lines from the pressed point to the left and bottom edges. It prints that point's data
 * coordinates, converting pixels back to values with the same 4-pixels-per-unit scale that
 * CarveCtrl uses. It shows an Auto label when AutoFixScale is true and a pause icon when
 * WhetherUpdate is false, and a left double-click toggles WhetherUpdate. Every dependency property
 * change redraws the overlay.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class OsclscpOperateCtrl: Control
    {
        static readonly DependencyProperty HorizontalMinValueProperty =
            DependencyProperty.Register("HorizontalMinValue", typeof(double), typeof(OsclscpOperateCtrl),
                                        new PropertyMetadata(0.0, PropertyChanged));

        static readonly DependencyProperty HorizontalScaleUnitValueProperty =
            DependencyProperty.Register("HorizontalScaleUnitValue", typeof(double), typeof(OsclscpOperateCtrl),
                                        new PropertyMetadata(9999999.0, PropertyChanged));

        static readonly DependencyProperty VerticalMinValueProperty =
            DependencyProperty.Register("VerticalMinValue", typeof(double), typeof(OsclscpOperateCtrl),
                                        new PropertyMetadata(0.0, PropertyChanged));

        static readonly DependencyProperty VerticalScaleUnitValueProperty =
            DependencyProperty.Register("VerticalScaleUnitValue", typeof(double), typeof(OsclscpOperateCtrl),
                                        new PropertyMetadata(9999999.0, PropertyChanged));

        static readonly DependencyProperty AutoFixScaleProperty =
            DependencyProperty.Register("AutoFixScale", typeof(bool), typeof(OsclscpOperateCtrl),
                                        new PropertyMetadata(false, PropertyChanged));

        readonly Brush _brush = Brushes.Black;
        readonly Typeface _typeface = new Typeface("新宋体");
        readonly double _fontSize = 11;

        /// <summary>
        /// The value (-1, -1) marks that no press is active; OnRender tests only its X against -1.
        /// </summary>
        Point _lBtnPressedPoint = new Point(-1, -1);

        /// <summary>
        /// Plain public field with no change notification. OnMouseDoubleClick redraws after
        /// toggling it, but a write from elsewhere does not redraw the pause icon by itself.
        /// </summary>
        public bool WhetherUpdate = true;

        public double HorizontalMinValue
        {
            get
            {
                return (double)GetValue(HorizontalMinValueProperty);
            }
            set
            {
                SetValue(HorizontalMinValueProperty, value);
            }
        }

        public double HorizontalScaleUnitValue
        {
            get
            {
                return (double)GetValue(HorizontalScaleUnitValueProperty);
            }
            set
            {
                SetValue(HorizontalScaleUnitValueProperty, value);
            }
        }

        public double VerticalMinValue
        {
            get
            {
                return (double)GetValue(VerticalMinValueProperty);
            }
            set
            {
                SetValue(VerticalMinValueProperty, value);
            }
        }

        public double VerticalScaleUnitValue
        {
            get
            {
                return (double)GetValue(VerticalScaleUnitValueProperty);
            }
            set
            {
                SetValue(VerticalScaleUnitValueProperty, value);
            }
        }

        public bool AutoFixScale
        {
            get
            {
                return (bool)GetValue(AutoFixScaleProperty);
            }
            set
            {
                SetValue(AutoFixScaleProperty, value);
            }
        }

        /// <summary>
        /// Shared callback for every property on this control; it only requests a redraw.
        /// </summary>
        static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var osclscpControl = d as OsclscpOperateCtrl;
            if (osclscpControl != null)
            {
                osclscpControl.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Background == null)
            {
                Background = Brushes.Transparent;
            }
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));

            // Any X other than -1 means the left button is down.
            if (Math.Abs(_lBtnPressedPoint.X + 1) > 1e-8)
            {
                var size = RenderSize;
                drawingContext.DrawLine(new Pen(_brush, 1), new Point(0, _lBtnPressedPoint.Y), _lBtnPressedPoint);
                drawingContext.DrawLine(new Pen(_brush, 1), new Point(_lBtnPressedPoint.X, size.Height), _lBtnPressedPoint);
                // Inverse of CarveCtrl's mapping. Example: a press at x = 40 with unit 0.5 and min
                // 0 gives 40 / 4 = 10 ticks, so the value is 5.0. Y is measured up from the bottom
                // edge in the same way.
                var cx = _lBtnPressedPoint.X / 4;
                var cy = (size.Height - _lBtnPressedPoint.Y) / 4;
                var valueCx = cx * HorizontalScaleUnitValue + HorizontalMinValue;
                var valueCy = cy * VerticalScaleUnitValue + VerticalMinValue;
                // The readout shows three decimals in the current culture, with its top-left
                // corner at the pressed point.
                drawingContext.DrawText(new FormattedText(string.Format("({0:F3},{1:F3})", valueCx, valueCy), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _fontSize, _brush), _lBtnPressedPoint);
            }

            // Status items are laid out left to right from (5, 5). x advances past each one, so
            // the pause icon follows the Auto label when both show.
            double x = 5, y = 5;
            if (AutoFixScale)
            {
                Brush brush = Brushes.Blue;
                FormattedText aText = new FormattedText("Auto", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _fontSize, brush);
                drawingContext.DrawText(aText, new Point(x, y));
                x += aText.Width;
            }


            // The pause icon is two 4x10 bars with a 2-pixel gap between them.
            if (!WhetherUpdate) //暂停绘图
            {
                var brush = Brushes.Blue;
                drawingContext.DrawRectangle(brush, null, new Rect(x, y, 4, 10));
                x += 6;
                drawingContext.DrawRectangle(brush, null, new Rect(x, 5, 4, 10));
            }
        }

        /// <summary>
        /// Only a left double-click toggles pausing, and the base handler is called only in that
        /// case.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                WhetherUpdate = !WhetherUpdate;
                InvalidateVisual();
                base.OnMouseDoubleClick(e);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The position is relative to this control, the same frame that OnRender draws in.
            _lBtnPressedPoint = e.GetPosition(this);
            InvalidateVisual();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Restoring the sentinel hides the crosshair and readout on the next render.
            _lBtnPressedPoint = new Point(-1, -1);
            InvalidateVisual();
            base.OnMouseLeftButtonUp(e);
        }
    }
}
