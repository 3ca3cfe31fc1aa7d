/*
 * Draws every curve in CurveList as a polyline on the oscilloscope plot. Each data value maps to
 * pixels at 4 / scale unit per axis, offset by the minimum values, with Y flipped so larger values
 * sit higher. The four dependency properties have no change callbacks and CurveList is a plain
 * list, so neither edits to them nor new points redraw the control by themselves. StrikeRender is
 * the call that requests a redraw. Points left of HorizontalMinValue are skipped, and segments
 * shorter than one pixel are merged into longer ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class CarveCtrl: Control
    {
        /// <summary>
        /// Read on every render; callers own its contents, and changes to it are not observed.
        /// </summary>
        public readonly List<Curve> CurveList = new List<Curve>();

        static readonly DependencyProperty HorizontalMinValueProperty =
            DependencyProperty.Register("HorizontalMinValue", typeof(double), typeof(CarveCtrl),
            new PropertyMetadata(0.0));

        /// <summary>
        /// This large default unit squeezes every point into a few pixels near the origin until a
        /// real unit is set.
        /// </summary>
        static readonly DependencyProperty HorizontalScaleUnitValueProperty =
            DependencyProperty.Register("HorizontalScaleUnitValue", typeof(double), typeof(CarveCtrl),
            new PropertyMetadata(9999999.0));

        static readonly DependencyProperty VerticalMinValueProperty =
            DependencyProperty.Register("VerticalMinValue", typeof(double), typeof(CarveCtrl),
            new PropertyMetadata(0.0));

        static readonly DependencyProperty VerticalScaleUnitValueProperty =
            DependencyProperty.Register("VerticalScaleUnitValue", typeof(double), typeof(CarveCtrl),
            new PropertyMetadata(9999999.0));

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

        /// <summary>
        /// Dispatcher.Invoke runs InvalidateVisual synchronously on the UI thread, so it can be
        /// called from worker threads. With no running Application the call does nothing.
        /// </summary>
        public void StrikeRender()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            // A null Background is replaced by Transparent before the fill, so the fill always has
            // a brush; this writes the Background property itself.
            if (Background == null)
            {
                Background = Brushes.Transparent;
            }
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
            var curveList = CurveList;
            foreach (var curve in curveList)
            {
                var pen = new Pen(curve.CurveBrush, 1);
                var height = RenderSize.Height;
                bool whetherBegin = true;
                Point p1 = new Point(), p2 = new Point();
                var points = curve.Points;

                // Pixels per data unit: one scale unit spans 4 pixels, matching ScaleCtrl's tick
                // spacing. Example: unit 0.5 gives ratio 8, so X = min + 2 lands at x = 16. With
                // height 200, VerticalMinValue -1 and Y = 4, y = 200 - 5 · 8 = 160.
                var horizontalRatio = 4 / HorizontalScaleUnitValue;
                var verticalRatio = 4 / VerticalScaleUnitValue;

                for (var i = 0; i < points.Count; i++)
                {
                    var curPoint = points[i];
                    // Only the left edge is tested in data terms; no test is made for the right,
                    // top or bottom edges.
                    if (curPoint.X < HorizontalMinValue)
                    {
                        continue;
                    }
                    // The first kept point only seeds p1; drawing starts with the second.
                    if (whetherBegin)
                    {
                        whetherBegin = false;
                        p1.X = (curPoint.X - HorizontalMinValue) * horizontalRatio;
                        p1.Y = height - (curPoint.Y - VerticalMinValue) * verticalRatio;
                    }
                    else
                    {
                        p2.X = (curPoint.X - HorizontalMinValue) * horizontalRatio;
                        p2.Y = height - (curPoint.Y - VerticalMinValue) * verticalRatio;
                        var pointsDespation = (p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y);
                        // A segment is drawn only once the next point is at least one pixel away.
                        // Otherwise p1 stays put and the following point is measured from the last
                        // drawn one, so runs of sub-pixel points collapse into one longer segment.
                        // A final run shorter than a pixel is not drawn.
                        if (Math.Pow(pointsDespation, 0.5) >= 1)
                        {
                            drawingContext.DrawLine(pen, p1, p2);
                            p1.X = p2.X;
                            p1.Y = p2.Y;
                        }
                    }
                }
            }
        }
    }
}
