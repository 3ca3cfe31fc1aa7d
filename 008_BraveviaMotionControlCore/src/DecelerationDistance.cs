/*
 * Estimates how far a JOG move travels before stopping by running a JOG interpolator period by
 * period and summing each period's displacement. The interpolator is linear, or S-curve when
 * accAcc is positive. UpdateParameters supplies the limits and must come before
 * GetDecelerationDistance. That method assumes one more period of acceleration, simulates the stop
 * from there, and caches the result per input pair.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 减速距离：按 JOG 插补器自己的减速规律（给了加加速度时为 S 曲线，否则为直线）逐周期推算停下所走的距离。
    /// 各量都以设备周期为时间单位：速度为每周期位移，加速度为每周期的速度变化，加加速度为每周期的加速度变化。
    /// </summary>
    public class DecelerationDistance
    {
        /// <summary>
        /// 推算的最多周期数，超过时认为停不下来
        /// </summary>
        private const int MaxPeriods = 1000000;

        /// <summary>
        /// Both interpolators are reused across estimates. GetStopDistance resets them first, so no
        /// state carries over between calls.
        /// </summary>
        private readonly JogMotionInterpolator linear = new JogMotionInterpolator();
        private readonly SCurveInterpolator sCurve = new SCurveInterpolator();

        private double acceleration;
        /// <summary>
        /// A positive value selects the S-curve interpolator. Zero or less selects linear
        /// deceleration.
        /// </summary>
        private double accAcc;
        private double startup;

        /// <summary>
        /// 上次推算的输入和结果；匀速时输入不变，不必重算
        /// </summary>
        private bool hasLast;
        private double lastVelocity;
        private double lastAcceleration;
        private double lastDistance;

        /// <summary>
        /// 设置最大加速度、加加速度（不大于 0 时按直线减速）和启动速度
        /// </summary>
        public void UpdateParameters(double acceleration, double accAcc, double startup)
        {
            // The cached distance depends on these parameters, so the cache is dropped only when
            // one of them actually changes.
            if (this.acceleration != acceleration || this.accAcc != accAcc || this.startup != startup)
            {
                hasLast = false;
            }
            this.acceleration = acceleration;
            this.accAcc = accAcc;
            this.startup = startup;
        }

        /// <summary>
        /// 从当前速度和加速度（都以朝运动方向为正）起所需的减速距离。
        /// 调用方判断之后本周期还可能再加速一次，所以按“再加速一个周期后开始减速”计算：
        /// 只要此距离小于到限位的距离，下一周期再开始减速也不会越过。
        /// </summary>
        public double GetDecelerationDistance(double velocity, double acceleration)
        {
            // With no positive maximum acceleration the speed cannot be brought down, so the
            // distance is reported as unbounded.
            if (this.acceleration <= 0)
            {
                return double.MaxValue;
            }

            // 再加速一个周期后的加速度和速度（不计最大速度，偏大即偏安全）
            double nextAcc = this.acceleration;
            if (accAcc > 0)
            {
                // For example, current 2, accAcc 1 and max 5 give max(2, min(3, 5)) = 3. A current
                // acceleration of 6, above the max, gives max(6, 5) = 6 and is kept.
                nextAcc = Math.Max(acceleration, Math.Min(acceleration + accAcc, this.acceleration));
            }
            double next = velocity + nextAcc;
            if (velocity < 0)
            {
                // 反向时先经过零
                if (next > 0)
                {
                    next = 0;
                }
            }
            else if (next > 0 && next < startup)
            {
                // A forward speed below the startup velocity is raised to it, so the extra period
                // is not undercounted.
                next = startup;
            }
            if (next <= 0)
            {
                // Not moving toward the limit even after the extra period, so no stopping distance
                // is needed.
                return 0;
            }
            // The key is the caller's velocity and acceleration. Parameter changes are already
            // covered by the hasLast reset.
            if (!hasLast || lastVelocity != velocity || lastAcceleration != acceleration)
            {
                // For example, velocity 10 plus nextAcc 3 gives next 13. The result is 13 for the
                // extra period plus the distance to stop from 13.
                lastDistance = next + GetStopDistance(next, nextAcc);
                lastVelocity = velocity;
                lastAcceleration = acceleration;
                hasLast = true;
            }
            return lastDistance;
        }

        /// <summary>
        /// 从此刻起减速到停止所走的距离
        /// </summary>
        private double GetStopDistance(double velocity, double acceleration)
        {
            JogMotionInterpolator interp = linear;
            interp.Reset();
            if (accAcc > 0)
            {
                sCurve.Reset();
                sCurve.MaxAccAcc = accAcc;
                // Seeds the S-curve with the present acceleration, so its ramp-down starts from
                // there rather than from zero.
                sCurve.SetAcceleration(acceleration);
                interp = sCurve;
            }
            interp.Delta = this.acceleration;
            interp.Startup = startup;
            interp.Current = velocity;

            double distance = 0;
            for (int i = 0; i < MaxPeriods; i++)
            {
                // 无方向时 Next 朝速度 0 变化
                double v = interp.Next();
                // The first non-positive step marks the stop, and that period adds nothing.
                if (v <= 0)
                {
                    return distance;
                }
                // Velocity is displacement per period, so each period's velocity is its distance.
                distance += v;
            }
            // Not stopped within MaxPeriods, so the move is treated as unable to stop.
            return double.MaxValue;
        }

        /// <summary>
        /// S 曲线 JOG 插补器，可设当前加速度
        /// </summary>
        private sealed class SCurveInterpolator : JogMotionInterpolatorS
        {
            public void SetAcceleration(double value)
            {
                // Writes the base class's current-acceleration field directly.
                currentDelta = value;
            }
        }
    }
}
