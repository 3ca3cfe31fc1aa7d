/*
 * Builds a jog speed profile one tick at a time. Each Next call moves Current by at most Delta
 * toward the int value of Direction times Max, or toward zero when Direction is neither Positive
 * nor Negative, and returns the new Current. Reset stops the profile at once.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    public class JogMotionInterpolator : IManualInterpolator
    {
        public Direction Direction = Direction.Undefined;
        public double Delta = 0;
        public double Current = 0;
        public double Startup = 0;
        public double Max = 0;
        public bool IsBusy
        {

            get
            {
                return Current != 0 || Direction != Direction.Undefined;
            }
        }
        public virtual void Reset()
        {
            Current = 0;
            Direction = Direction.Undefined;
        }
        public virtual double Next()
        {
            if (Direction == Direction.Negative || Direction == Direction.Positive)
            {
                Current = UpdateSpeed(Current, ((int)Direction) * Max);
            }
            else
            {
                Current = UpdateSpeed(Current, 0);
            }
            return Current;
        }

        /// <summary>
        /// Nonzero speeds below Startup are skipped. With Delta 2, Startup 5 and target 10, a speed
        /// of 0 goes to 5 because the step to 2 is raised, then 7, 9, and 10 by the overshoot
        /// clamp. Slowing to 0 gives 8, 6, 5, then 0. A step that would flip the sign stops at 0
        /// for that tick.
        /// </summary>
        protected virtual double UpdateSpeed(double currentSpeed, double targetSpeed)
        {
            if (currentSpeed == targetSpeed)
            {
                return currentSpeed;
            }
            double next = currentSpeed;
            next += Delta * Math.Sign(targetSpeed - currentSpeed);

            if ((targetSpeed - currentSpeed) * (targetSpeed - next) < 0)
            {
                next = targetSpeed;
            }
            if (next * currentSpeed < 0)
            {
                next = 0;
            }
            if (targetSpeed == 0 || Math.Abs(targetSpeed) > Startup)
            {
                if (next != 0 && Math.Abs(next) < Startup)
                {
                    if (Math.Abs(currentSpeed) > Startup || Math.Abs(currentSpeed) < Math.Abs(next))
                    {
                        next = Startup * Math.Sign(next);
                    }
                    else
                    {
                        next = 0;
                    }
                }
            }
            return next;
        }
    }
}
