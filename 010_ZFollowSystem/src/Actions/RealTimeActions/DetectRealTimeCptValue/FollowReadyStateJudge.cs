/*
 * Classifies a capacitance reading as ready, above the upper limit or below the lower limit of a
 * band around the follow height, and reports whether readings are rising or falling. The band
 * edges are capacitance values looked up from the sample data for follow height plus and minus the
 * allowance. They are recomputed when the allowance changes and when the device raises its
 * follow-height change event. Direction judging keeps the previous reading, and after Reset the
 * next direction call returns Unkown and takes that reading as the new baseline.
 */
using ZFollowSystem.Actions.SampleActions;
using ZFollowSystem.DeviceConnect;

namespace ZFollowSystem.Actions.RealTimeActions.DetectRealTimeCptValue
{
    public class FollowReadyStateJudge
    {
        private readonly SampleDataManager _sampleDataManager;
        private readonly DeviceControl _deviceControl;
        private int _lastCptValue;
        private int _directionSingalCount;

        /// <summary>高度正上方的电容值，如果电容值比这个大，就高度超限</summary>
        private int _upperMaxCpt;

        /// <summary>高度正下方的电容值，如果电容值比这个小，就高度低限</summary>
        private int _lowerMaxCpt;

        // 允许的正负偏离高度，单位毫米
        private double _distanceAllowance;
        public double DistanceAllowance
        {
            get { return _distanceAllowance; }
            set
            {
                // Setting the same value skips the recalculation; any new value refreshes both
                // band edges from the current follow height.
                if (_distanceAllowance == value)
                {
                    return;
                }

                _distanceAllowance = value;

                CalculateUpperAndLowerMaxCpt();
            }
        }

        public FollowReadyStateJudge(SampleDataManager sampleDataManager, DeviceControl deviceControl)
        {
            _sampleDataManager = sampleDataManager;
            _deviceControl = deviceControl;

            _deviceControl.OtherPrmtMgr.BeginFollowHeightChang +=OnBeginFollowHeightChang;
        }

        protected void OnBeginFollowHeightChang(double value)
        {           
            // Uses the height passed by the event rather than reading FollowHeight, so the band
            // moves to the new height at once.
            _upperMaxCpt = _sampleDataManager.GetCptValue(value + DistanceAllowance);
            _lowerMaxCpt = _sampleDataManager.GetCptValue(value - DistanceAllowance);
        }

        public void CalculateUpperAndLowerMaxCpt()
        {           
            var heightFollow = _deviceControl.OtherPrmtMgr.FollowHeight;
            _upperMaxCpt = _sampleDataManager.GetCptValue(heightFollow + DistanceAllowance);
            _lowerMaxCpt = _sampleDataManager.GetCptValue(heightFollow - DistanceAllowance);
        }

        public virtual FollowReadyState JudgeState(int curCptValue)
        {
            // A reading at or above the largest sampled capacitance counts as over the upper limit
            // even when the band edge is higher.
            if (curCptValue >= _sampleDataManager.MaxCptValue ||
                _upperMaxCpt < curCptValue)
            {
                return FollowReadyState.OutUpperLimit;
            }

            if (_lowerMaxCpt > curCptValue)
            {
                return FollowReadyState.OutLowerLimit;
            }

            return FollowReadyState.Ready;
        }

        public virtual MotionDirection JudgeCptValueDirection(int curCptValue)
        {
            // 不需要调用过程过多，比如空运动过程，需要重置
            if (_directionSingalCount == 1000)
            {
                _directionSingalCount = 0;
                _lastCptValue = curCptValue;
                return MotionDirection.Unkown;
            }

            if (curCptValue > _lastCptValue)
            {
                _lastCptValue = curCptValue;
                _directionSingalCount = 3;
                return MotionDirection.Up;
            }

            // Equal readings also land here, so a previous 100 and a current 100 give Down.
            _lastCptValue = curCptValue;
            _directionSingalCount = -3;
            return MotionDirection.Down;
        }

        public virtual void Reset()
        {
            _directionSingalCount = 1000;
        }
    }
}
