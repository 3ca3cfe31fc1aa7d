/*
 * Spreads a signed displacement over device cycles with a trapezoidal speed profile. Each Next
 * call returns one cycle's displacement. SpeedUp proposes the next speed, GetStopSpeed caps it so
 * the axis can still slow down by Delta within what is left, and the last cycle returns exactly
 * the remainder. Stopping, by IsStop or by a Direction other than Positive or Negative, drops the
 * remainder and ramps the speed down through SlowDown. For example, with Delta 1, Startup 0, Max 3
 * and Left 5, the returned values are 1, 2, 1.5, 0.5.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 增量插补器：把 Left 给出的位移（带符号）按梯形速度（加速、匀速、减速）分到各个设备周期，
    /// 每次 Next 返回一个周期的位移，一次启动的全部返回值之和等于给定的位移，不会越过。
    /// 速度都以设备周期为单位：Max、Startup 为每周期位移，Delta 为每周期的速度变化。
    /// </summary>
    public class IncreaseMotionInterpolator : IManualInterpolator
    {
        /// <summary>
        /// 小于此值的剩余位移并入当前周期，免得浮点误差多出一帧
        /// </summary>
        private const double Epsilon = 1e-9;

        /// <summary>
        /// 只有正向、负向时才运动，其它值表示停止；运动的符号取自 Left
        /// </summary>
        public Direction Direction = Direction.Undefined;

        /// <summary>
        /// 加速度（每周期的速度变化），不大于 0 时速度不受加速度限制
        /// </summary>
        public double Delta = 0;

        /// <summary>
        /// 启动速度，低于它的速度直接跳过（最后一个周期除外）
        /// </summary>
        public double Startup = 0;

        /// <summary>
        /// 最大速度
        /// </summary>
        public double Max = 0;

        /// <summary>
        /// 剩余位移（带符号），每个周期减去走过的位移
        /// </summary>
        public double Left = 0;

        /// <summary>
        /// 为 true 时放弃剩余位移，按加速度减速到停止
        /// </summary>
        public bool IsStop = false;

        /// <summary>
        /// 当前速度（绝对值）
        /// </summary>
        private double current = 0;

        /// <summary>
        /// 当前运动的符号
        /// </summary>
        private double sign = 1;

        /// <summary>
        /// Stays true after a stop until current speed reaches zero, so a ramp-down still counts as
        /// busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return current != 0 || (IsRunning && Left != 0);
            }
        }

        private bool IsRunning
        {
            get
            {
                return (Direction == Direction.Positive || Direction == Direction.Negative) && !IsStop;
            }
        }

        /// <summary>
        /// Puts every field back to idle. Setting Left and then Direction starts a new run.
        /// </summary>
        public void Reset()
        {
            current = 0;
            sign = 1;
            Left = 0;
            Direction = Direction.Undefined;
            IsStop = false;
        }

        public double Next()
        {
            if (!IsRunning || Left == 0)
            {
                // 停止：剩余位移作废，速度降到零
                Left = 0;
                // The sign from the last moving cycle is kept, so the ramp-down continues in the
                // same direction.
                current = SlowDown(current);
                return sign * current;
            }

            double rest = Math.Abs(Left);
            // The sign is taken again each cycle from Left, not from Direction.
            sign = Left < 0 ? -1 : 1;

            double next = SpeedUp(current);
            // 不超过剩余距离内还能按 Delta 减速停下的速度
            double stopSpeed = GetStopSpeed(rest);
            if (next > stopSpeed)
            {
                // On the second cycle of the example, SpeedUp proposes 2 and the stop speed for
                // rest 4 is 7/3, so 2 is kept. On the third cycle, 3 is cut to 1.5.
                next = stopSpeed;
            }

            if (rest - next < Epsilon)
            {
                // 最后一个周期走完全部剩余位移
                Left = 0;
                current = 0;
                return sign * rest;
            }

            current = next;
            // Left moves toward zero by the distance just travelled.
            Left -= sign * next;
            return sign * next;
        }

        /// <summary>
        /// Returns the startup speed, clamped to the range 0 to the target speed. A negative
        /// startup speed gives 0.
        /// </summary>
        private double GetLowSpeed(double target)
        {
            double low = Startup > 0 ? Startup : 0;
            return low > target ? target : low;
        }

        /// <summary>
        /// 朝 Max 变化一个 Delta，低于启动速度时取启动速度
        /// </summary>
        private double SpeedUp(double speed)
        {
            double target = Max > 0 ? Max : 0;
            double next;
            if (Delta <= 0)
            {
                // Without a positive Delta the speed jumps straight to Max.
                next = target;
            }
            else if (speed < target)
            {
                next = Math.Min(speed + Delta, target);
            }
            else
            {
                // A speed above Max is brought down by one Delta per cycle rather than all at
                // once.
                next = Math.Max(speed - Delta, target);
            }

            double low = GetLowSpeed(target);
            if (next < low)
            {
                next = low;
            }
            return next;
        }

        /// <summary>
        /// 减速一个 Delta；降到启动速度以下时先停在启动速度一个周期，再到零
        /// </summary>
        private double SlowDown(double speed)
        {
            if (Delta <= 0)
            {
                // Without a positive Delta the speed drops to zero in one cycle.
                return 0;
            }
            double low = GetLowSpeed(Max > 0 ? Max : 0);
            double next = speed - Delta;
            if (next <= low)
            {
                // With Delta 1 and Startup 0.5, a speed of 1.2 returns 0.5. The next call, from
                // 0.5, returns 0.
                return speed > low ? low : 0;
            }
            return next;
        }

        /// <summary>
        /// 本周期的最大速度 v：走完 v 之后，以 v-Delta、v-2Delta… 减速（高于启动速度的部分）仍不超过剩余距离。
        /// 以 v 起共 m 个周期的减速距离为 m*v - Delta*m*(m-1)/2，v 在 (s+(m-1)Delta, s+m*Delta] 内（s 为启动速度）；
        /// 先求满足 G(m) = m*s + Delta*m*(m+1)/2 不小于剩余距离的最小 m，再在该段内求 v。
        /// </summary>
        private double GetStopSpeed(double rest)
        {
            if (Delta <= 0)
            {
                return rest;
            }
            double s = GetLowSpeed(Max > 0 ? Max : 0);
            double b = s + Delta / 2;
            // Solves m*s + Delta*m*(m+1)/2 = rest for m and rounds up. With rest 5, s 0 and Delta
            // 1, sqrt(10.25) - 0.5 ≈ 2.70 gives m = 3.
            double m = Math.Ceiling((Math.Sqrt(b * b + 2 * Delta * rest) - b) / Delta);
            if (m < 1)
            {
                m = 1;
            }
            // 修正浮点误差
            while (m > 1 && GetTopDistance(m - 1, s) >= rest)
            {
                m--;
            }
            while (GetTopDistance(m, s) < rest)
            {
                m++;
            }

            if (m == 1)
            {
                // A single remaining cycle can cover the whole remainder.
                return rest;
            }
            if (rest <= GetTopDistance(m - 1, s) + s)
            {
                // 落在两段之间（多出一个启动速度周期的跳变处），取上一段的最高速度
                return s + (m - 1) * Delta;
            }
            // With rest 5, m 3, s 0 and Delta 1, this gives (5 + 3) / 3 ≈ 2.667. Then 3*2.667 - 3
            // = 5, exactly the remainder.
            return (rest + Delta * m * (m - 1) / 2) / m;
        }

        /// <summary>
        /// 以 s+m*Delta 起减速的总距离
        /// </summary>
        private double GetTopDistance(double m, double s)
        {
            return m * s + Delta * m * (m + 1) / 2;
        }
    }
}
