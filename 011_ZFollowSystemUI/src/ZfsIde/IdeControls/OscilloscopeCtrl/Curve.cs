/*
 * Holds one plotted curve: its points and its brush. Any change to Points calls the
 * CollectionChanged action, if one is set, without passing details of the change.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class Curve
    {
        public readonly ObservableCollection<Point> Points;

        public Curve()
        {
            Points = new ObservableCollection<Point>();
            Points.CollectionChanged += (o, e) =>
            {
                if (CollectionChanged != null)
                {
                    CollectionChanged();
                }
            };
        }

        /// <summary>
        /// Copies the points into a new collection and shares the same brush reference. The
        /// CollectionChanged action is not copied, so the adds made here notify nobody.
        /// </summary>
        public Curve(Curve c)
        {
            Points = new ObservableCollection<Point>();
            Points.CollectionChanged += (o, e) =>
            {
                if (CollectionChanged != null)
                {
                    CollectionChanged();
                }
            };

            for (int i = 0; i < c.Points.Count; i++)
            {
                var p = c.Points[i];
                Points.Add(new Point(p.X, p.Y));
            }
            CurveBrush = c.CurveBrush;
        }


        public Brush CurveBrush { get; set; }
        public Action CollectionChanged { get; set; }
    }
}
