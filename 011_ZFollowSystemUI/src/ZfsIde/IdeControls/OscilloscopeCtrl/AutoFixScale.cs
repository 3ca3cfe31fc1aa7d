/*
 * Fits oscilloscope axis ranges and tick spacing to one curve. DetectData scans the curve's points
 * for their X and Y extremes and stores the Y peak-to-peak span. When the shared OsclscpParameters
 * object asks for automatic setup, DetectData also writes the horizontal range, adjusts the
 * vertical range within a tolerance, and calls AutoSetUnitValue. AutoSetUnitValue turns each range
 * into a per-tick step and rounds it onto a 1, 2, 5 series with ScaleUnitProcess.
 * OsclscpPrmtrObject must be assigned before DetectData is called.
 */
using System;
using System.Windows;

namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    public class AutoFixScale
    {
        /// <summary>
        /// Parameter object that DetectData both reads and writes; every result of this class is
        /// stored here.
        /// </summary>
        public OsclscpParameters OsclscpPrmtrObject;

        public void DetectData(Curve curve, double maxYDelta = 1, double minYDelta = 1)
        {
            double minX = 0;
            double maxX = 0;
            double minY = 0;
            double maxY = 0;
            // Extremes start from the first and last points. An empty curve leaves all four at
            // zero, so the horizontal range collapses to 0..0 and MaxJumpyValue becomes 0.
            if (curve.Points.Count != 0)
            {
                minX = curve.Points[0].X;
                maxX = curve.Points[curve.Points.Count - 1].X;
                minY = curve.Points[0].Y;
                maxY = curve.Points[curve.Points.Count - 1].Y;
            }
            for (var i = 0; i < curve.Points.Count; i++)
            {
                var p = curve.Points[i];
                double x = p.X;
                double y = p.Y;
                if (x < minX)
                {
                    minX = x;
                }
                else if (x > maxX)
                {
                    maxX = x;
                }
                if (y < minY)
                {
                    minY = y;
                }
                else if (y > maxY)
                {
                    maxY = y;
                }
            }
            // Peak-to-peak Y span, rounded to five decimals, is stored whether or not automatic
            // setup is on.
            OsclscpPrmtrObject.MaxJumpyValue = Math.Round(maxY - minY, 5);
            if (OsclscpPrmtrObject.IsAutoSetParameter)
            {
                OsclscpPrmtrObject.HrzntlMaxValue = maxX;
                OsclscpPrmtrObject.HrzntlMinValue = minX;
                // The top moves only when it is more than maxYDelta away from maxY + maxYDelta, so
                // small changes do not rescale. Example with maxYDelta 1: top 11 and maxY 10 give
                // |11 - 1 - 10| = 0, so the top stays; maxY 12.5 gives 1.5, so the top becomes
                // 13.5.
                if (Math.Abs(OsclscpPrmtrObject.VrtclMaxValue - maxYDelta - maxY) > maxYDelta)
                {
                    OsclscpPrmtrObject.VrtclMaxValue = maxY + maxYDelta;
                }
                // The same drift test is made for the bottom, but the distance is compared against
                // minYDelta; the new bottom is minY - maxYDelta.
                if (Math.Abs(OsclscpPrmtrObject.VrtclMinValue + maxYDelta - minY) > minYDelta)
                {
                    OsclscpPrmtrObject.VrtclMinValue = minY - maxYDelta;
                }
                AutoSetUnitValue();
            }
        }
        private void AutoSetUnitValue()
        {
            // Spans are rounded to three decimals. A negative span leaves the existing scale units
            // untouched.
            double horizontalDecimation = Math.Round(OsclscpPrmtrObject.HrzntlMaxValue - OsclscpPrmtrObject.HrzntlMinValue, 3);
            double verticalDecimation = Math.Round(OsclscpPrmtrObject.VrtclMaxValue - OsclscpPrmtrObject.VrtclMinValue, 3);
            if (horizontalDecimation < 0 || verticalDecimation < 0)
            {
                return;
            }
            // The horizontal span is split into 110 ticks and the vertical span into 50. Example:
            // a horizontal span of 0..55 gives 0.5, which ScaleUnitProcess keeps at 0.5.
            double hScaleUnit = horizontalDecimation / 110;
            hScaleUnit = ScaleUnitProcess(hScaleUnit);
            double vScaleUnit = verticalDecimation / 50;
            vScaleUnit = ScaleUnitProcess(vScaleUnit);
            OsclscpPrmtrObject.HrzntlScaleUnitValue = hScaleUnit;
            OsclscpPrmtrObject.VrtclScaleUnitValue = vScaleUnit;
        }

        /// <summary>
        /// Rounds a positive step up to the next value of 1, 2 or 5 times a power of ten, while
        /// zero and exact powers of ten come back unchanged. Example 37: digit is 1, 37 / 10 = 3.7
        /// rounds up to 5, and the result is 50. AutoSetUnitValue never passes a negative value.
        /// </summary>
        public static double ScaleUnitProcess(double scaleUnitValue)
        {
            if (Math.Abs(scaleUnitValue - 0) < 1e-9)
            {
                return 0;
            }
            if (scaleUnitValue >= 1)
            {
                var digit = (int)Math.Log10(scaleUnitValue);
                if (Math.Abs(digit - Math.Log10(scaleUnitValue)) < 1e-8)
                {
                    return scaleUnitValue;
                }
                scaleUnitValue /= Math.Pow(10, digit);
                if (scaleUnitValue <= 1)
                {
                    scaleUnitValue = 1;
                }
                else if (scaleUnitValue <= 2)
                {
                    scaleUnitValue = 2;
                }
                else if (scaleUnitValue <= 5)
                {
                    scaleUnitValue = 5;
                }
                else
                {
                    scaleUnitValue = 10;
                }
                scaleUnitValue *= Math.Pow(10, digit);
            }
            else
            {
                // Below 1 the power is taken from the reciprocal and then incremented, so the
                // mantissa lands between 1 and 10. Example 0.24: 1 / 0.24 ≈ 4.17 gives digit 0,
                // which becomes 1; 0.24 · 10 = 2.4 rounds up to 5, and the result is 0.5.
                var digit = (int)Math.Log10(1 / scaleUnitValue);
                if (Math.Abs(digit - Math.Log10(1 / scaleUnitValue)) < 1e-8)
                {
                    return scaleUnitValue;
                }
                digit++;
                scaleUnitValue *= Math.Pow(10, digit);
                if (scaleUnitValue <= 1)
                {
                    scaleUnitValue = 1;
                }
                else if (scaleUnitValue <= 2)
                {
                    scaleUnitValue = 2;
                }
                else if (scaleUnitValue <= 5)
                {
                    scaleUnitValue = 5;
                }
                else
                {
                    scaleUnitValue = 10;
                }
                scaleUnitValue /= Math.Pow(10, digit);
            }
            return scaleUnitValue;
        }
    }
}
