/*
 * Produces signed per-cycle steps that consume Left with a ramp of Delta per cycle, capped at Max,
 * in three variants. Next starts from zero speed, and Next2 starts from Startup and brakes toward
 * it. Next3 accelerates or decelerates by exactly Delta. Setting IsStop makes the next Next or
 * Next2 call replace Left with the stopping distance from the current speed. Reset clears speed,
 * Left and Direction, and IsBusy needs both a nonzero Left and a defined Direction.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Motions
{
    public class ZfsZIncInterpolator : IManualInterpolator
    {
        public Direction Direction;//方向
        double current;//当前速度
        public double Left;//剩余位移
        public double Delta;//递增值
        public double Max;//递增上限
        public double Startup;//起跳速度
        double mydist;//自定义
        /// <summary>
        /// Last step of Next3, kept apart from current and not cleared by Reset.
        /// </summary>
        double _lastDist;
        public bool IsBusy
        {
            get
            {
                return Left != 0 && Direction != Direction.Undefined;
            }
        }

        public bool IsStop { get; set; }

        #region IManualInterpolator 成员

        public void Reset()
        {
            current = 0;
            Left = 0;
            Direction = Direction.Undefined;
        }

        public double Next()
        {
            if (IsStop)
            {
                // Signed stopping distance current·|current|/(2·Delta): current -6 with Delta 2
                // gives -9.
                Left = this.current * Math.Abs(this.current) * 0.5 / Delta;
                IsStop = false;
            }
            double current = this.current;
            double left = this.Left;
            double delta = this.Delta;
            double max = this.Max;
            double ret = 0;
            // Left and speed are folded to magnitudes so one set of comparisons serves both
            // directions.
            int sign = left < 0 ? -1 : 1;
            left = left * sign;
            current = current * sign;
            // Finish within one step, accelerate by Delta while the enlarged braking distance
            // still fits, brake with c - c²/(2·left), or hold speed. Example: Delta 1, current 0,
            // Left 10: 1/2 < 10, so the step is 1.
            if (left <= delta)
                ret = left;
            else if ((current + delta) * (current + delta) / (2.0 * delta) < left)
                ret = current + delta;
            else if (current * current / (2.0 * delta) >= left)
                ret = current - current * current / (2.0 * left);
            else
                ret = current;
            if (ret > left)
                ret = left;
            if (ret > Max)
                ret = Max;
            ret = ret * sign;
            Left -= ret;
            // The stored speed keeps its sign, so a later call folds it with the sign of the new
            // Left.
            this.current = ret;
            return this.current;
        }

        #endregion

        /// <summary>
        /// 从起跳速度开始
        /// </summary>
        /// <returns></returns>
        public double Next2()
        {
            if (IsStop)
            {
                Left = this.current * Math.Abs(this.current) * 0.5 / Delta;
                IsStop = false;
            }
            double current = this.current;
            double left = this.Left;
            double delta = this.Delta;
            double max = this.Max;
            double ret = 0;
            int sign = left < 0 ? -1 : 1;
            left = left * sign;
            current = current * sign;
            if (left <= delta)
                ret = left;
            else
                if (current == 0)
                    ret = (Startup >= left) ? left : Startup;
                else if (left < Startup)
                    ret = left;
                else if (((current + delta) * (current + delta) - Startup * Startup) / (2.0 * delta) <= left)
                    ret = current + delta;
                else if ((current * current - Startup * Startup) / (2.0 * delta) >= left)
                    ret = current - (current * current - Startup * Startup) / (2.0 * left);
                else
                    ret = current;
            if (ret > left)
                ret = left;
            if (ret > Max)
                ret = Max;
            ret = ret * sign;
            Left -= ret;
            this.current = ret;
            return this.current;
        }


        /// <summary>
        /// Unlike Next and Next2, this variant ignores IsStop and Startup and works from _lastDist.
        /// </summary>
        public double Next3()
        {
            double lastDist = _lastDist;
            double left = this.Left;
            double delta = this.Delta;
            double max = this.Max;
            double lastSpeed = Math.Abs(lastDist);
            double remaining = Math.Abs(left);
            double nextV = 0;

            // Braking distance from the last step's speed at rate Delta: speed 4 with Delta 1
            // gives 8.
            double accDist = lastSpeed * lastSpeed / (2.0 * delta);
            // When braking from lastSpeed needs all of the remaining distance, the speed drops by
            // Delta, never below 0 and never above what remains.
            if (accDist >= remaining)//剩余量不足
            {
                nextV = lastSpeed - delta;
                if (nextV < 0)
                    nextV = 0;
                if (remaining < nextV) //按剩余的值来算
                    nextV = remaining;
            }
            else
            {
                nextV = lastSpeed + delta;
                if (nextV>max)
                {
                    nextV = max;
                }
                if (remaining < nextV)
                    nextV = remaining;
            }

            // A Left of exactly 0 takes the negative sign, but nextV is then 0, so the step is 0.
            int sign = left > 0 ? 1 : -1;
            double ret = nextV * sign;
            Left -= ret;
            _lastDist = ret;
            return ret;
        }
    }
}
