/*
 * Produces the per-tick speed for manual Z jogging. Each Next call ramps or decays Current, adds
 * it to PositionGoingTo and returns it.
 */
using System;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Motions
{
    /// <summary>
    /// Manual jog profile for Z. Speed ramps up by Delta each tick to Max while a direction is
    /// held, and ramps down by Delta after Direction becomes Undefined.
    /// </summary>
    public class ZfsZJogInterpolator : IManualInterpolator
    {
        public double PositionGoingTo;

        public double ZUpLimitPos;

        public double ZLwLimitPos;

        public Direction Direction;

        /// <summary>
        /// 添加量
        /// </summary>
        public double Delta;

        /// <summary>
        /// 当前速度
        /// </summary>
        public double Current;

        /// <summary>
        /// 初速度
        /// </summary>
        public double Startup;

        /// <summary>
        /// 最大速度
        /// </summary>
        public double Max;

        /// <summary>
        /// When true, a held direction keeps its current speed instead of ramping. Reset clears it.
        /// </summary>
        public bool WhetherDecrease;

        /// <summary>
        /// Called after every tick taken in the negative direction.
        /// </summary>
        public Action NegetiveCptValueJudge;

        #region IManualInterpolator Members

        public bool IsBusy
        {
            get
            {
                // Stays busy after release until the decay brings Current to 0.
                return Current != 0 ||
                       Direction != Direction.Undefined;
            }
        }

        public void Reset()
        {
            Current = 0;
            Direction = Direction.Undefined;
            WhetherDecrease = false;
        }

        public double Next()
        {
            if(Direction == Direction.Negative || Direction == Direction.Positive)
            {
                // v is the speed measured along Direction. With Delta 2, Startup 5 and Max 10 from
                // rest, 2 is lifted to 5, then rises to 7 and 9, and 11 is clamped to 10.
                var v = (int) Direction*Current;
                if(v < Max && WhetherDecrease == false)
                {
                    v += Delta;
                    if(v > Max)
                    {
                        v = Max;
                    }
                    if(Math.Abs(v) < Startup)
                    {
                        v = Startup;
                    }
                }
                Current = (int) Direction*v;
            }
            else
            {
                // With the same numbers, 10 falls to 8, 6 and 4, then to 0 because 4 is not above
                // Startup, so speed never lingers below Startup.
                if(Math.Abs(Current) <= Delta || Math.Abs(Current) <= Startup)
                {
                    Current = 0;
                }
                else
                {
                    Current -= (Current > 0 ? 1 : -1)*Delta;
                }
            }

            // The target advances by this tick's signed speed.
            PositionGoingTo += Current;
            if(Direction == Direction.Negative && NegetiveCptValueJudge != null)
            {
                NegetiveCptValueJudge();
            }

            return Current;
        }

        #endregion
    }
}
