/*
 * Draws a ruler for one oscilloscope axis: a line with an arrowhead, the unit name near the arrow,
 * and ticks every UnitScaleRenderLen pixels. Each labelled tick shows MinValue plus the tick index
 * times ScaleUnitValue. The control picks its orientation from its size. Wider than tall gives a
 * horizontal ruler from the top-left corner; otherwise it draws a vertical ruler from the
 * bottom-right corner, using ExtendPoint's reverse mode so the same offsets run up the axis. In
 * the vertical case it then sets its own Width to fit the widest text, and any property change
 * triggers a redraw.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class ScaleCtrl : Control
    {
        static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(ScaleCtrl),
                                        new PropertyMetadata(0.0, PropertyChanged));

        static readonly DependencyProperty ScaleUnitValueProperty =
            DependencyProperty.Register("ScaleUnitValue", typeof(double), typeof(ScaleCtrl),
                                        new PropertyMetadata(9999999.0, PropertyChanged));

        static readonly DependencyProperty ScaleUnitNameProperty =
            DependencyProperty.Register("ScaleUnitName", typeof(string), typeof(ScaleCtrl),
                                        new PropertyMetadata("HZ", PropertyChanged));

        /// <summary>
        /// Pixel distance between ticks; CarveCtrl and OsclscpOperateCtrl use the same 4 pixels per
        /// scale unit.
        /// </summary>
        public const int UnitScaleRenderLen = 4;

        readonly Pen _pen = new Pen(Brushes.Black, 1);
        readonly Typeface _typeface = new Typeface("新宋体");
        readonly double _fontSize = 11;

        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public double ScaleUnitValue
        {
            get
            {
                return (double)GetValue(ScaleUnitValueProperty);
            }
            set
            {
                SetValue(ScaleUnitValueProperty, value);
            }
        }

        public string ScaleUnitName
        {
            get
            {
                return (string)GetValue(ScaleUnitNameProperty);
            }
            set
            {
                SetValue(ScaleUnitNameProperty, value);
            }
        }

        static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scale = d as ScaleCtrl;
            if (scale != null)
            {
                scale.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            double rightExtendLen = 0;
            // The axis line stops UnitScaleRenderLen short of the control's long side.
            var length = RenderSize.Width - UnitScaleRenderLen;
            var beginPoint = new Point(0, 0);

            // Equal width and height count as vertical.
            var screenMaxHeight = RenderSize.Height >= RenderSize.Width;
            if (screenMaxHeight)
            {
                length = RenderSize.Height - UnitScaleRenderLen;
                beginPoint = new Point(RenderSize.Width, RenderSize.Height);
            }

            var curPoint = new ExtendPoint(0, 0, screenMaxHeight, beginPoint);
            var curPointX2 = new ExtendPoint(length, 0, screenMaxHeight, beginPoint);
            drawingContext.DrawLine(_pen, curPoint.ToPoint(), curPointX2.ToPoint());

            //绘制单位放大倍数箭头右
            var controlPoint = new ExtendPoint(curPointX2);
            // The arrowhead is two strokes from the tip, each going 4 pixels back along the axis
            // and 4 pixels to one side.
            controlPoint.X -= 4;
            controlPoint.Y -= 4;
            drawingContext.DrawLine(_pen, curPointX2.ToPoint(), controlPoint.ToPoint());
            controlPoint.Y += 8;
            drawingContext.DrawLine(_pen, curPointX2.ToPoint(), controlPoint.ToPoint());

            //绘制单位放大倍数名称
            var textBlock = new FormattedText(ScaleUnitName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface, _fontSize, _pen.Brush);
            // Vertical: the name is offset beside the arrow, and its width plus 5 seeds the width
            // the control will claim. Horizontal: the name's right edge ends at the axis end, 8
            // pixels below the line.
            if (screenMaxHeight)
            {
                controlPoint.X += textBlock.Width / 2 + 1;
                controlPoint.Y += textBlock.Width;
                rightExtendLen = textBlock.Width + 5;
            }
            else
            {
                controlPoint.Y += UnitScaleRenderLen;
                controlPoint.X -= textBlock.Width - 4;
            }
            drawingContext.DrawText(textBlock, controlPoint.ToPoint());

            //绘制单位数量刻度
            var curPointClone = new ExtendPoint(curPoint);
            var lastPoint = new ExtendPoint(curPoint);
            // Along-axis position that the next label must pass; -100 lets the first label
            // through. Each drawn label pushes this position past its own width plus 2.5, so
            // crowded labels are skipped instead of overlapping.
            var lastUnitValuePosX = -100;
            // Example: a long side of 404 pixels gives length 400 and ticks i = 0..98 (98 · 4 =
            // 392 < 396), with labels at i = 0, 10, ..., 90.
            for (var i = 0; i * UnitScaleRenderLen < length - UnitScaleRenderLen; i++)
            {
                curPointClone.X = lastPoint.X;
                // Ticks are 4 pixels long, 8 on every fifth tick and 12 on every tenth. Negative Y
                // points them up on a horizontal ruler and right on a vertical one.
                curPointClone.Y = lastPoint.Y - UnitScaleRenderLen;
                if (i % 5 == 0)
                {
                    curPointClone.Y -= UnitScaleRenderLen;
                }
                if (i % 10 == 0)
                {
                    curPointClone.Y -= UnitScaleRenderLen;
                    // Rounding to six decimals hides floating error, such as 0.30000000000000004
                    // from 3 × 0.1.
                    var showValue = Math.Round(MinValue + i * ScaleUnitValue, 6);
                    var showValueText = new FormattedText(showValue.ToString(), CultureInfo.CurrentCulture, 
                                                          FlowDirection.LeftToRight, _typeface, _fontSize, _pen.Brush);
                    if (curPointClone.X > lastUnitValuePosX)
                    {
                        var tempPoint = lastPoint.ToPoint();
                        tempPoint.X -= showValueText.Width / 2;
                        // Vertical labels sit left of the axis line, centred on their tick, and
                        // the widest one raises rightExtendLen. Horizontal labels centre below
                        // their tick, except the first, which is nudged right and down.
                        if (screenMaxHeight)
                        {
                            var maxwidth = (int)(showValueText.Width + 2);
                            if (maxwidth > rightExtendLen)
                            {
                                rightExtendLen = maxwidth;
                            }
                            tempPoint.X -= showValueText.Width / 2;
                            tempPoint.Y -= showValueText.Height / 2;
                        }
                        else if (i == 0)
                        {
                            tempPoint.X += showValueText.Width / 4;
                            tempPoint.Y += showValueText.Height / 4;
                        }
                        drawingContext.DrawText(showValueText, tempPoint);
                        lastUnitValuePosX = (int)(curPointClone.X + showValueText.Width + 2.5);
                    }
                }
                var p0 = lastPoint.ToPoint();
                var p1 = curPointClone.ToPoint();
                drawingContext.DrawLine(_pen, p1, p0);
                lastPoint.X += UnitScaleRenderLen;
            }
            if (screenMaxHeight)
            {
                // Setting Width during render invalidates measure, so layout resizes the control
                // to fit its labels.
                Width = rightExtendLen;
            }


            base.OnRender(drawingContext);
        }
    }
}
