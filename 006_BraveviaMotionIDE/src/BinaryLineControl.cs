/*
 * Draws a time ruler whose ticks are counted leftward from the right edge, plus two movable
 * vertical marker lines and the time span between them. Left and right mouse clicks place the left
 * and right markers. Shift switches which marker the Home, End, PageUp and PageDown keys move, and
 * a mouse wheel turn sends the right marker back to the right edge on the next render. Every
 * dependency property is registered with AffectsRender, so changing any colour, scale or unit
 * redraws the control through OnRender. OnRender also records the current width for the key
 * handlers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;
using System.ComponentModel;

namespace Bravevia.Motion.IDE
{
    public class BinaryLineControl : FrameworkElement
    {

        #region "RulerColor"

        /// <summary>
        /// RulerColorProperty  
        /// </summary>
        public static readonly DependencyProperty RulerColorProperty = DependencyProperty.Register("RulerColor", typeof(Brush), typeof(BinaryLineControl), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// RulerColorMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush RulerColor
        {
            get
            {
                // Brush for the ruler baseline at y = 20, its ticks and the tick labels; red
                // unless set.
                return (Brush)GetValue(RulerColorProperty);
            }
            set
            {
                SetValue(RulerColorProperty, value);
            }
        }
        #endregion

        #region "TimeLineColor"

        /// <summary>
        /// TimeLineColorProperty  
        /// </summary>
        public static readonly DependencyProperty TimeLineColorProperty = DependencyProperty.Register("TimeLineColor", typeof(Brush), typeof(BinaryLineControl), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// TimeLineColorMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush TimeLineColor
        {
            get
            {
                // Brush for the dashed span line at y = 45 between the two markers and for the
                // span text centred on it.
                return (Brush)GetValue(TimeLineColorProperty);
            }
            set
            {
                SetValue(TimeLineColorProperty, value);
            }
        }
        #endregion

        #region "LeftLineColor"

        /// <summary>
        /// LeftLineColorProperty  
        /// </summary>
        public static readonly DependencyProperty LeftLineColorProperty = DependencyProperty.Register("LeftLineColor", typeof(Brush), typeof(BinaryLineControl), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// LeftLineColorMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush LeftLineColor
        {
            get
            {
                // Brush of the left marker, the one moved by a left click; red unless set.
                return (Brush)GetValue(LeftLineColorProperty);
            }
            set
            {
                SetValue(LeftLineColorProperty, value);
            }
        }
        #endregion

        #region "RightLineColor"

        /// <summary>
        /// RightLineColorProperty  
        /// </summary>
        public static readonly DependencyProperty RightLineColorProperty = DependencyProperty.Register("RightLineColor", typeof(Brush), typeof(BinaryLineControl), new FrameworkPropertyMetadata(Brushes.Green, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// RightLineColorMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush RightLineColor
        {
            get
            {
                // Brush of the right marker, the one moved by a right click; green unless set.
                return (Brush)GetValue(RightLineColorProperty);
            }
            set
            {
                SetValue(RightLineColorProperty, value);
            }
        }
        #endregion

        #region "GridColor"

        /// <summary>
        /// GridColorProperty  
        /// </summary>
        public static readonly DependencyProperty GridColorProperty = DependencyProperty.Register("GridColor", typeof(Brush), typeof(BinaryLineControl), new FrameworkPropertyMetadata(Brushes.Red,FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// GridColorMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public Brush GridColor
        {
            get
            {
                // Brush of the dashed grid lines, which OnRender draws only while IsGridShow is
                // true.
                return (Brush)GetValue(GridColorProperty);
            }
            set
            {
                SetValue(GridColorProperty, value);
            }
        }
        #endregion


        #region "IsGridShow"

        /// <summary>
        /// IsGridShowProperty  
        /// </summary>
        public static readonly DependencyProperty IsGridShowProperty = DependencyProperty.Register("IsGridShow", typeof(bool),
            typeof(BinaryLineControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// IsGridShowMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public bool IsGridShow
        {
            get
            {
                // When true, OnRender adds a dashed full-height line at every tick position; false
                // by default.
                return (bool)GetValue(IsGridShowProperty);
            }
            set
            {
                SetValue(IsGridShowProperty, value);
            }
        }
        #endregion

        #region "MaxTime"

        /// <summary>
        /// MaxTimeProperty
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(int), typeof(BinaryLineControl),
            new FrameworkPropertyMetadata(1,FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// MaxTimeMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public int MaxTime
        {
            get
            {
                // Number of tick intervals that span the full width; the ruler draws MaxTime + 1
                // ticks and OnRender divides the width by it, so with a width of 500 and MaxTime
                // 100 each interval is 5 pixels. Defaults to 1.
                return (int)GetValue(MaxTimeProperty);
            }
            set
            {
                SetValue(MaxTimeProperty, value);
            }
        }
        #endregion

        #region "UnitTime"

        /// <summary>
        /// UnitTimeProperty
        /// </summary>
        public static readonly DependencyProperty UnitTimeProperty = DependencyProperty.Register("UnitTime", typeof(double), typeof(BinaryLineControl),
            new FrameworkPropertyMetadata(0.002,FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// UnitTimeMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public double UnitTime
        {
            get
            {
                // Time one tick interval stands for; ruler labels are tick index times this value,
                // and the span text converts pixels to intervals and then multiplies by it.
                // Defaults to 0.002.
                return (double)GetValue(UnitTimeProperty);
            }
            set
            {
                SetValue(UnitTimeProperty, value);
            }
        }
        #endregion

        #region "UnitName"

        /// <summary>
        /// UnitNameProperty
        /// </summary>
        public static readonly DependencyProperty UnitNameProperty = DependencyProperty.Register("UnitName", typeof(string), typeof(BinaryLineControl),
            new FrameworkPropertyMetadata("s", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// UnitNameMeter
        /// </summary>
        [Bindable(true), Category("Appearance")]
        public string UnitName
        {
            get
            {
                // Suffix appended to each ruler label and to the span text; defaults to "s".
                return (string)GetValue(UnitNameProperty);
            }
            set
            {
                SetValue(UnitNameProperty, value);
            }
        }
        #endregion

        #region Methods

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A left click moves the left marker to the click's x position; positions with a
            // negative coordinate are ignored.
            SetLeftLinePosition(e.GetPosition(this));
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // A right click moves the right marker the same way.
            SetRightLinePosition(e.GetPosition(this));
            base.OnMouseRightButtonDown(e);
        }

        /// <summary>
        /// When true, the next OnRender snaps the right marker to the full width and clears the
        /// flag; it starts true, so the right marker begins at the right edge.
        /// </summary>
        private bool isResetRightX = true;

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Turning the wheel sends the right marker back to the right edge on the next render.
            isResetRightX = true;
            base.OnMouseWheel(e);
            InvalidateVisual();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Forwards every key to OnKeyDown before the base handling; the event is not marked
            // handled.
            OnKeyDown(e.Key);
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Upper limit for End and PageDown; it is updated from the rendered width on each render.
        /// </summary>
        private double actualWidth = 1;
        /// <summary>
        /// Which marker the keyboard moves: true for the left marker, toggled by either Shift key.
        /// </summary>
        private bool isLeftLine = true;
        /// <summary>
        /// Moves the selected marker: Home to x = 0, End to actualWidth, PageUp 10 pixels left and
        /// PageDown 10 pixels right, clamped to the range 0 to actualWidth. For example, a marker
        /// at 5 goes to 0 on PageUp, and one at 495 with a width of 500 goes to 500 on PageDown.
        /// Other keys change nothing but still request a redraw.
        /// </summary>
        public void OnKeyDown(Key key)
        {
            switch (key)
            {
                case Key.LeftShift:
                case Key.RightShift:
                    isLeftLine = !isLeftLine;
                    break;
                case Key.Home:
                    if (isLeftLine)
                    {
                        leftX = 0;
                    }
                    else
                    {
                        rightX = 0;
                    }
                    break;
                case Key.End:
                    if (isLeftLine)
                    {
                        leftX = actualWidth;
                    }
                    else
                    {
                        rightX = actualWidth;
                    }
                    break;
                case Key.PageUp:
                    if (isLeftLine)
                    {
                        leftX = leftX - 10 < 0 ? 0 : leftX - 10;
                    }
                    else
                    {
                        rightX = rightX - 10 < 0 ? 0 : rightX - 10;
                    }
                    break;
                case Key.PageDown:
                    if (isLeftLine)
                    {
                        leftX = leftX + 10 > actualWidth ? actualWidth : leftX + 10;
                    }
                    else
                    {
                        rightX = rightX + 10 > actualWidth ? actualWidth : rightX + 10;
                    }
                    break;
                default:
                    break;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// SetLeftLinePosition
        /// </summary>
        /// <param name="point"></param>
        public void SetLeftLinePosition(Point point)
        {
            // Points with a negative coordinate are dropped without a redraw; larger x values are
            // stored unclamped.
            if (point.X < 0 || point.Y < 0)
            {
                return;
            }
            leftX = point.X;
            InvalidateVisual();
        }

        /// <summary>
        /// SetRightLinePosition
        /// </summary>
        /// <param name="point"></param>
        public void SetRightLinePosition(Point point)
        {
            if (point.X < 0 || point.Y < 0)
            {
                return;
            }
            rightX = point.X;
            InvalidateVisual();
        }

        /// <summary>
        /// Marker x positions in pixels from the left edge; both start at 0, and rightX is moved to
        /// the width on the first render.
        /// </summary>
        double leftX;
        double rightX;
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Filling the whole render area with a transparent brush makes every point of the
            // control hit-testable, so clicks on empty areas still reach the mouse handlers.
            Brush border = new SolidColorBrush(Colors.Transparent);
            drawingContext.DrawRectangle(border, null, new Rect(this.RenderSize));

            double width = this.RenderSize.Width;
            double height = this.RenderSize.Height;
            actualWidth = width;
            if (isResetRightX)
            {
                rightX = width;
                isResetRightX = false;
            }

            // Ruler
            Pen penRuler = new Pen(RulerColor, 1);
            drawingContext.DrawLine(penRuler, new Point(0, 20), new Point(width, 20));
            // Pixel width of one tick interval; the span calculation below divides by it too.
            double len = width / MaxTime;
            Boolean needText = true;
            for (int i = 0; i <= MaxTime; i++)
            {
                // Ticks are counted from the right edge leftward: i = 0 is at x = width and i =
                // MaxTime at x = 0.
                double x = width - i * len;
                // Every tenth tick is long (from y = 10), every fifth medium (from y = 12), the
                // rest short (from y = 15); all end on the baseline at y = 20.
                if (i % 10 == 0)
                {
                    drawingContext.DrawLine(penRuler, new Point(x, 10), new Point(x, 20));
                    String txt = (i * UnitTime) + UnitName;
                    // needText alternates on each tenth tick, so labels appear only at ticks 0,
                    // 20, 40 and so on, leaving room between them.
                    if (needText)
                    {
                        // The label is shifted left by 3.5 pixels per character to centre it
                        // roughly on the tick; its number comes from string concatenation, so it
                        // is formatted with the current culture.
                        drawingContext.DrawText(new FormattedText(txt, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Verdana"), 11, RulerColor)
                    , new Point(width - i * len - txt.Length * 3.5, 0));

                        needText = false;

                    }
                    else
                    {
                        needText = true;
                    }
                }
                else if (i % 5 == 0)
                {
                    drawingContext.DrawLine(penRuler, new Point(x, 12), new Point(x, 20));
                }
                else
                {
                    drawingContext.DrawLine(penRuler, new Point(x, 15), new Point(x, 20));
                }
                if (IsGridShow)
                {
                    Pen penGrid = new Pen(GridColor, 0.6);
                    penGrid.DashStyle = DashStyles.Dash;
                    drawingContext.DrawLine(penGrid, new Point(x, 0d), new Point(x, this.RenderSize.Height));
                }
            }
            // Left Line
            drawingContext.DrawLine(new Pen(LeftLineColor, 1), new Point(leftX, 0), new Point(leftX, height));

            // Right Line
            drawingContext.DrawLine(new Pen(RightLineColor, 1), new Point(rightX, 0), new Point(rightX, height));

            Pen penTime = new Pen(TimeLineColor, 0.6);
            penTime.DashStyle = DashStyles.Dash;
            // The dashed span line at y = 45 always runs from the smaller to the larger marker x,
            // whichever marker is on the left.
            drawingContext.DrawLine(penTime, new Point(leftX < rightX ? leftX : rightX, 45), new Point(leftX < rightX ? rightX : leftX, 45));

            // Span = pixel distance / len * UnitTime, formatted with the invariant culture:
            // markers at 100 and 300 with len 5 and UnitTime 0.002 give 200 / 5 = 40 intervals, so
            // 40 * 0.002, about 0.08 s.
            string spanText = ((Math.Abs(leftX - rightX) * UnitTime / len)).ToString(CultureInfo.InvariantCulture) + UnitName;

            // The span text is centred on the midpoint between the markers using the same
            // 3.5-pixels-per-character estimate as the ruler labels.
            drawingContext.DrawText(new FormattedText(spanText, CultureInfo.CurrentCulture,
                                FlowDirection.LeftToRight, new Typeface("Verdana"), 11, TimeLineColor)
                                , new Point((leftX < rightX ? leftX : rightX) + Math.Abs(leftX - rightX) / 2 - spanText.Length * 3.5, 45));

            base.OnRender(drawingContext);
        }

        #endregion
    }
}
