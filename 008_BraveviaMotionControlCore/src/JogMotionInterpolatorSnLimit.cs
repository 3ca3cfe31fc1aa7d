/*
 * Produces one jog speed per Next call for one axis and slows to zero before a soft limit. The
 * position estimate is read once from GetCurPostionEvent after each Reset, and every returned
 * speed is then added to it. When CanCheckLimitEvent allows, the distance to UpperLimit or
 * LowerLimit is compared with the braking distance, and from that point deceleration holds until
 * Reset.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 机床坐标系JOG
    /// </summary>
    class JogMotionInterpolatorSnLimit : JogMotionInterpolatorS
    {
        private double _curPosition;
        private readonly DecelerationDistance _decelerationDistance = new DecelerationDistance();
        private bool _isCurPositionInitialized;
        public double GetDistToLimit( Direction d )
        {
            // Gives the distance left in the travel direction. For example, UpperLimit 100 and
            // position 95 give 5 when moving positive. Any other direction gives 0.
            if ( d == Direction.Positive )
            {
                return UpperLimit - _curPosition;
            }
            if ( d == Direction.Negative )
            {
                return _curPosition - LowerLimit;
            }
            return 0;
        }
        public Func<double> GetCurPostionEvent;
        public Func<bool> CanCheckLimitEvent;
        public double UpperLimit;
        public double LowerLimit;
        private bool _isInDecState = false;
        public override void Reset()
        {
            base.Reset();
            _isCurPositionInitialized = false;
            _isInDecState = false;
        }
        public override double Next()
        {

            // The estimate is read only once per Reset. If the event is null, the estimate keeps
            // its previous value.
            if ( !_isCurPositionInitialized && GetCurPostionEvent != null )
            {
                _isCurPositionInitialized = true;
                _curPosition = GetCurPostionEvent();
            }
            //大于0方向移动中需要检查硬件限位
            if ( Direction == Direction.Negative || Direction == Direction.Positive )
            {
                // When limit checking is off, limit stays at double.MaxValue and neededDist stays
                // at 0, so no new deceleration starts.
                double limit = double.MaxValue;
                double neededDist = 0;
                if ( CanCheckLimitEvent != null && CanCheckLimitEvent() )
                {
                    //获取硬件限位距离
                    limit = GetDistToLimit( Direction );
                    //计算是否已经需要减速
                    _decelerationDistance.UpdateParameters( Delta, MaxAccAcc, Startup );
                    // d turns negative motion into positive magnitudes, so a Current of -2 is
                    // passed as 2.
                    int d = Direction == Direction.Negative ? -1 : 1;
                    neededDist = _decelerationDistance.GetDecelerationDistance( d * Current, d * currentDelta );
                }
                //离Soft Limit的距离小于等需要的减速距离开始减速
                if ( neededDist >= limit || _isInDecState )
                {
                    //这里如果判断不充分，会导致速度下降到0后又继续算
                    _isInDecState = true;
                    // _isInDecState latches. Without it, the falling speed would shrink neededDist
                    // below the limit and the target would switch back to full speed.
                    Current = UpdateSpeed( Current, 0 );
                }
                else
                {
                    Current = UpdateSpeed( Current, (int) Direction * Max );
                }
            }
            else
            {
                // With no jog direction, the speed ramps toward 0.
                Current = UpdateSpeed( Current, 0 );
            }
            // The returned value is used as distance per call, which is why it is added to the
            // position estimate.
            _curPosition += Current;
            return Current;
        }
    }
}
