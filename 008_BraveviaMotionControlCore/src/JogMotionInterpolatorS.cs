/*
 * Replaces the jog interpolator's fixed speed step with a jerk-limited step. The per-tick speed
 * change currentDelta moves by at most MaxAccAcc per tick toward the acceleration
 * GetTargetAccelerate chooses, so speed follows an S-shaped curve. currentDelta carries across
 * ticks and is zeroed on Reset and whenever the target speed is reached.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    internal class JogMotionInterpolatorS : JogMotionInterpolator
    {
        protected double currentDelta = 0;

        public override void Reset()
        {
            base.Reset();
            currentDelta = 0;
        }
        /// <summary>
        /// Keeps the base's Startup-band and zero-crossing rules and adds two snaps. On overshoot
        /// it snaps to the target only once currentDelta is within one MaxAccAcc. When both speeds
        /// lie inside the Startup band, it goes straight to the target.
        /// </summary>
        protected override double UpdateSpeed(double currentSpeed, double targetSpeed)
        {
            if (targetSpeed == 0 && currentSpeed == targetSpeed)
            {
                currentDelta = 0;
                return currentSpeed;
            }
            var targetAcc = GetTargetAccelerate(currentSpeed, targetSpeed);
            currentDelta = UpdateAccelerate(currentDelta, targetAcc);
            double next = currentSpeed + currentDelta;
            if ((targetSpeed - currentSpeed) * (targetSpeed - next) < 0 && Math.Abs(currentDelta) <= MaxAccAcc)
            {
                next = targetSpeed;
            }
            if (Math.Abs(targetSpeed) <= Startup && Math.Abs(currentSpeed) <= Startup)
            {
                next = targetSpeed;
            }
            if (next * currentSpeed < 0)
            {
                next = 0;
            }
            if (targetSpeed == 0 || Math.Abs(targetSpeed) > Startup)
            {
                if (next != 0 && Math.Abs(next) <= Startup)
                {
                    if (Math.Abs(currentSpeed) > Startup || Math.Abs(currentSpeed) < Math.Abs(next))
                    {
                        next = Math.Sign(next) * Startup;
                    }
                    else
                    {
                        next = 0;
                    }
                }
            }
            if (next == targetSpeed)
            {
                currentDelta = 0;
            }
            return next;
        }

        public double MaxAccAcc = 0.00001;
        protected double UpdateAccelerate(double currentAcc, double targetAcc)
        {
            if (currentAcc == targetAcc)
            {
                return currentAcc;
            }
            var next = currentAcc;
            next += Math.Sign(targetAcc - currentAcc) * MaxAccAcc;
            if ((targetAcc - currentAcc) * (targetAcc - next) < 0)
            {
                next = targetAcc;
            }
            return next;
        }
        /// <summary>
        /// Takes the remaining speed change s, leaves out the part of the Startup band that will be
        /// jumped, and subtracts currentDelta. It returns sqrt(2·|s|·MaxAccAcc) with the sign of s:
        /// the largest acceleration that can still ramp down by MaxAccAcc per tick before the
        /// target is reached. For example, s 0.2 and MaxAccAcc 0.00001 give 0.002, which is cut to
        /// Delta if Delta is smaller and raised to MaxAccAcc if it falls below it.
        /// </summary>
        protected double GetTargetAccelerate(double currentSpeed, double targetSpeed)
        {
            double s = targetSpeed - currentSpeed;
            if (s == 0)
            {
                return 0;
            }
            if (Math.Abs(targetSpeed) < Startup && Math.Abs(currentSpeed) >= Startup)
            {
                s = Math.Sign(s) * (Math.Abs(currentSpeed) - Startup);
            }
            if (Math.Abs(targetSpeed) >= Startup)
            {
                if (targetSpeed * currentSpeed >= 0)//没有过Zero
                {
                    if (Math.Abs(currentSpeed) < Startup)
                    {
                        s = Math.Sign(s) * (Math.Abs(targetSpeed) - Startup);
                    }
                }
                else
                {
                    s = Math.Sign(s) * (Math.Abs(targetSpeed) - Startup);
                    if (Math.Abs(currentSpeed) > Startup)
                    {
                        s += Math.Sign(s) * (Math.Abs(currentSpeed) - Startup);
                    }
                }
            }
            s -= currentDelta;
            var deltaAcc = Math.Sign(s) * Math.Sqrt(2 * Math.Abs(s) * MaxAccAcc);
            if (deltaAcc != 0)
            {
                if (Math.Abs(deltaAcc) < MaxAccAcc)
                {
                    deltaAcc = Math.Sign(deltaAcc) * MaxAccAcc;
                }
                if (Math.Abs(deltaAcc) > Delta)
                {
                    deltaAcc = Math.Sign(deltaAcc) * Delta;
                }
            }
            return deltaAcc;
        }
    }
}
