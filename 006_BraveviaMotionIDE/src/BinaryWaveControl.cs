/*
 * Draws a boolean sample buffer as a square wave. True samples are drawn as a line along the top
 * edge and false samples along the bottom, with a vertical edge wherever consecutive samples
 * differ. The newest sample (last in Buffer) sits at the right edge, and older samples run
 * leftward, each taking a slot of width/CountOfRenderedData. Brush and count changes re-render
 * through AffectsRender metadata. Edits inside the bound collection re-render through a
 * CollectionChanged subscription that follows whichever collection is assigned.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// BinaryWaveControl
    /// </summary>
    public class BinaryWaveControl : ContentControl
    {
        public static readonly DependencyProperty BackgroundProperty;
        public static readonly DependencyProperty LowerLineBrushProperty;
        public static readonly DependencyProperty UpperLineBrushProperty;
        public static readonly DependencyProperty VerticalLineBrushProperty;
        public static readonly DependencyProperty BufferProperty;

        public static readonly DependencyProperty CountOfRenderedDataProperty;

        static BinaryWaveControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(typeof(BinaryWaveControl)));
            BackgroundProperty = Panel.BackgroundProperty.AddOwner(typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(Panel.BackgroundProperty.DefaultMetadata.DefaultValue, FrameworkPropertyMetadataOptions.None));
            LowerLineBrushProperty = DependencyProperty.Register("LowerLineBrush", typeof(Brush), typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(SystemColors.ControlBrush, FrameworkPropertyMetadataOptions.AffectsRender));
            UpperLineBrushProperty = DependencyProperty.Register("UpperLineBrush", typeof(Brush), typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(SystemColors.ControlBrush, FrameworkPropertyMetadataOptions.AffectsRender));
            VerticalLineBrushProperty = DependencyProperty.Register("VerticalLineBrush", typeof(Brush), typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(SystemColors.ControlBrush, FrameworkPropertyMetadataOptions.AffectsRender));
            // The callback wires up the collection's own change events. AffectsRender alone reacts
            // only when a different collection object is assigned, not when items are added to the
            // same one.
            BufferProperty = DependencyProperty.Register("Buffer", typeof(ObservableCollection<bool>), typeof(BinaryWaveControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));

            // The default of 1 gives a single sample slot spanning the whole width. The value is
            // the number of slots across the control, not a limit on the size of Buffer.
            CountOfRenderedDataProperty = DependencyProperty.Register("CountOfRenderedData", typeof(int), typeof(BinaryWaveControl),
         new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsRender));
        }
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous collection stops it from invalidating this control and
            // releases the reference its event holds to this control.
            if (e.OldValue != null)
            {
                BinaryWaveControl control = (BinaryWaveControl)d;
                INotifyCollectionChanged collection = (INotifyCollectionChanged)e.OldValue;
                collection.CollectionChanged -= control.OnBufferCollectionChanged;
            }
            if (e.NewValue != null)
            {
                BinaryWaveControl control = (BinaryWaveControl)d;
                INotifyCollectionChanged collection = (INotifyCollectionChanged)e.NewValue;
                collection.CollectionChanged += control.OnBufferCollectionChanged;
            }
        }
        protected void OnBufferCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace or reset just schedules a full redraw, and OnRender rereads
            // the buffer from its end.
            InvalidateVisual();
        }
        [Bindable(true), Category("Appearance")]
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public Brush LowerLineBrush
        {
            get { return (Brush)GetValue(LowerLineBrushProperty); }
            set { SetValue(LowerLineBrushProperty, value); }
        }
        [Bindable(true), Category("Appearance")]
        public Brush UpperLineBrush
        {
            get { return (Brush)GetValue(UpperLineBrushProperty); }
            set { SetValue(UpperLineBrushProperty, value); }
        }
        [Bindable(true), Category("Appearance")]
        public Brush VerticalLineBrush
        {
            get { return (Brush)GetValue(VerticalLineBrushProperty); }
            set { SetValue(VerticalLineBrushProperty, value); }
        }
        public ObservableCollection<bool> Buffer
        {
            get { return (ObservableCollection<bool>)GetValue(BufferProperty); }
            set { SetValue(BufferProperty, value); }
        }

        public int CountOfRenderedData
        {
            get { return (int)GetValue(CountOfRenderedDataProperty); }
            set { SetValue(CountOfRenderedDataProperty, value); }
        }
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // The background is painted before the empty check, so an empty or null buffer still
            // fills the area.
            drawingContext.DrawRectangle(Background, null, new Rect(0, 0, RenderSize.Width, RenderSize.Height));
            if (Buffer == null || Buffer.Count == 0)
            {
                return;
            }
            int length = Buffer.Count;
            double wid = RenderSize.Width;
            double height = RenderSize.Height;
            // This is the width per sample. If CountOfRenderedData is 0, double division gives
            // infinity, the first loop check breaks, and only the background is drawn.
            double step = wid / CountOfRenderedData;
            Point p1 = new Point(wid, height);
            Point p2 = new Point(wid, height);
            Pen p = new Pen(VerticalLineBrush, 1);
            Pen upper = new Pen(UpperLineBrush, 1);
            Pen lower = new Pen(LowerLineBrush, 1);
            // This starts false, so a true newest sample draws a vertical edge at the right
            // border.
            bool preIsOne = false;
            // Walks the samples from newest to oldest; p1 is the right end of the current segment
            // and p2 its left end. Example: width 100, count 4 (step 25), Buffer [T,F,F,T,F]. At
            // i=1, Buffer[4] is drawn low from 100 to 75. At i=2, an edge is drawn at 75 and
            // Buffer[3] high to 50. At i=3, an edge is drawn at 50 and low to 25. At i=4, low to
            // 0. At i=5 the loop breaks since 125 > 100, so Buffer[0] is not drawn.
            for (int i = 1; i <= length; i++)
            {
                if (i * step > wid)
                {
                    break;
                }
                p2.X = wid - i * step;
                if (Buffer[length - i])
                {
                    if (!preIsOne)
                    {
                        // A vertical edge is drawn at the segment's right end only when the level
                        // flips from low to high.
                        drawingContext.DrawLine(p, new Point(p1.X, 0), new Point(p1.X, height));
                    }
                    preIsOne = true;
                    p2.Y = 0;
                    p1.Y = 0;
                    drawingContext.DrawLine(upper, p1, p2);
                }
                else
                {
                    if (preIsOne)
                    {
                        // This is the matching edge for a flip from high to low.
                        drawingContext.DrawLine(p, new Point(p1.X, 0), new Point(p1.X, height));
                    }
                    preIsOne = false;
                    p2.Y = height;
                    p1.Y = height;
                    drawingContext.DrawLine(lower, p1, p2);
                }
                // Carries the left end forward as the next segment's right end.
                p1.X = wid - i * step;
            }
            base.OnRender(drawingContext);
        }
    }
}
