/*
 * Pairs a nominal axis position with separate physical values for the positive and the negative
 * direction. GetPhysical returns the value for the given direction and throws ArgumentException
 * for any other direction, such as Undefined.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    public struct AxisErrorCheckPoint
    {
        public double PositivePhysical;
        public double NegativePhysical;
        public double Nominal;
        public AxisErrorCheckPoint(double nominal, double positivePhysical, double negativePhysical)
        {
            PositivePhysical = positivePhysical;
            NegativePhysical = negativePhysical;
            Nominal = nominal;
        }
        public double GetPhysical(Direction direction)
        {
            if (direction == Direction.Positive)
            {
                return PositivePhysical;
            }
            else if (direction == Direction.Negative)
            {
                return NegativePhysical;
            }
            else
                throw new ArgumentException("direction");
        }

    }
}
