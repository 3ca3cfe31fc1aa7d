/*
 * Generates a signed step per cycle that moves a remaining distance to zero along a ramp. Each
 * call to Next speeds up by AccVelocity, holds, or brakes so the remainder is covered, and the
 * step is capped by MaxVelocity. The remainder is set only through ModifiedLeft, taken at the next
 * Next, and NormalLeave replaces it with the stopping distance from the last step. Next returns 0
 * until IsRunning is set, and clears IsRunning once the distance is used up.
 */
using System;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Motions
{
    public class VariableStepMotionInterpolator : IManualInterpolator
    {
        public double AccVelocity = 0;
        public double MaxVelocity = 0;
        public double Startup = 0;
        double _lastTimeV = 0;
        bool _isLeftModifed = false;
        double _modifiedLeft=0;
        double _left = 0;
        public double ModifiedLeft
        {
            get
            {
                return _modifiedLeft;
            }
            set
            {
                _modifiedLeft = value;
                _isLeftModifed = true;
            }
        }
        public bool IsRunning { get; set; }
        public bool IsBusy { get { return IsRunning; } }
        public void Reset()
        {
            _lastTimeV = 0;
            _left = 0;
            _isLeftModifed = false;
            IsRunning = false;
        }
        public void NormalLeave()
        {
            double velocity = Math.Abs(_lastTimeV);
            double acc = AccVelocity;
            // Stopping distance v²/(2·a) with the sign of the last step: last step 10 with
            // AccVelocity 2 gives 25.
            ModifiedLeft = (_lastTimeV < 0 ? -1 : 1) * velocity * velocity / (2 * acc);
        }
        public double Next()
        {
            // A value set through ModifiedLeft is taken here; when IsRunning is false it is
            // dropped on the following lines.
            if (_isLeftModifed)
            {
                _left = ModifiedLeft;
                _isLeftModifed = false;
            }
            if (IsRunning == false)
            {
                _left = 0;
                return 0;
            }
            // The step is computed on magnitudes, and the sign of _left is applied at the end.
            int direction = _left < 0 ? -1 : 1;
            double velocity = Math.Abs(_lastTimeV);
            double left = Math.Abs(_left);
            double acc = AccVelocity;
            double maxVelocity = MaxVelocity;
            double step = 0;
            // Case choice, with velocity as the last step's size: finish within one step;
            // accelerate while the braking distance after speeding up still fits; brake with v -
            // v²/(2·left) when the braking distance already reaches the remainder; otherwise
            // cruise. Example: AccVelocity 1, velocity 4, left 6: 4²/2 = 8 ≥ 6, so step = 4 -
            // 16/12 ≈ 2.67.
            if (left <= acc)
            {
                step = left;
            }
            else if ((velocity + acc) * (velocity + acc) / (2 * acc) < left)
            {
                step = velocity + acc;
            }
            else if (velocity * velocity / (2 * acc) >= left)
            {
                step = velocity - velocity * velocity / (2 * left);
            }
            else
            {
                step = velocity;
            }
            if (step > left)
            {
                step = left;
            }
            if (step > maxVelocity)
            {
                step = maxVelocity;
            }
            step *= direction;
            _left = _left - step;
            _lastTimeV = step;
            // Running ends when the remainder is within 1e-9 of zero.
            if (Math.Abs(_left - 0) < 0.000000001)
            {
                IsRunning = false;
            }
            return step;
        }
    }
}
