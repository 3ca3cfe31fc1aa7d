/*
 * A point expressed as offsets from an origin, which ToPoint turns into drawing coordinates.
 * Normally X and Y are added to the origin. In reverse mode X moves up and Y moves left, so
 * ScaleCtrl can draw a vertical axis with the same offsets it uses for a horizontal one.
 */
using System.Windows;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class ExtendPoint
    {
        private readonly bool _isReverse;
        private readonly Point _originalPoint;

        public ExtendPoint(ExtendPoint point)
        {
            _isReverse = point._isReverse;
            _originalPoint = point._originalPoint;
            X = point.X;
            Y = point.Y;
        }

        public ExtendPoint(double x, double y, bool isReverse = false, Point originalPoint = new Point())
        {
            _isReverse = isReverse;
            _originalPoint = originalPoint;
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// Reverse example: origin (30, 200) with X = 8 and Y = -4 gives (30 + 4, 200 - 8) = (34,
        /// 192).
        /// </summary>
        public Point ToPoint()
        {
            var newPointX = _originalPoint.X + X;
            var newPointY = _originalPoint.Y + Y;
            if (_isReverse)
            {
                newPointX = _originalPoint.X - Y;
                newPointY = _originalPoint.Y - X;
                return new Point(newPointX, newPointY); 
            }
            return new Point(newPointX, newPointY);
        }
    }
}
