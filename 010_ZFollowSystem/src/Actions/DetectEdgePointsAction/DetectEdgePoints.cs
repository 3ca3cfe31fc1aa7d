/*
 * Records up to four workpiece edge positions by watching a capacitance reading while a detection
 * mode is on. Turning IsInDetectEdge on resets the point index and the baseline reading, then
 * hooks CptValueChanged onto the shared device timer. On each tick, the current capacitance is
 * compared with the stored baseline. A jump larger than the threshold counts as an edge: it sets
 * IsOutWork from the sign of the jump and copies the current X/Y axis position into the next slot.
 * The conveyor channel's next-motion event turns detection off, and the following tick unhooks the
 * handler.
 */
using System;
using System.CodeDom;
using System.Windows;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.SampleActions;
using ZFollowSystem.Axes;
using ZFollowSystem.Override;

namespace ZFollowSystem.Actions.DetectEdgePointsAction
{
    public class DetectEdgePoints : SubComponent
    {
        /// <summary>
        /// Slots 0–1 are the horizontal pair and slots 2–3 the vertical pair, as the parameter
        /// names show; DetecteEdgePoint fills them in order.
        /// </summary>
        public EdgePoint[] EdgePointArray = new EdgePoint[] { new EdgePoint(), new EdgePoint(), new EdgePoint(), new EdgePoint() };
        private double _intervalDist = 10;
        private double _cptValueDifChangeState = 10;
        private DeviceControl _deviceControl;
        private Sample _sample;
        private ZfsAxes _zfsAxes;
        /// <summary>
        /// -1 means there is no baseline yet, so the first tick after enabling only stores a
        /// reading.
        /// </summary>
        private int _lastCptValue = -1;
        private bool _isInDetectEdge = false;
        public EventHandler<OneEventArgs<bool>> IsInDetectEdgeChanged;
        /// <summary>
        /// Set to -1 when detection starts, so the pre-increment in DetecteEdgePoint writes slot 0
        /// first.
        /// </summary>
        private int _curSetPointIndex = 0;
        public override void Configure()
        {
            _deviceControl = (DeviceControl)(Owner.GetSubComponent<DeviceControl>());
            _zfsAxes = (ZfsAxes)(Owner.GetSubComponent<ZfsAxes>());
            _sample = (Sample)(Owner.GetSubComponent<Sample>());
            // Channel 0 is treated as the conveyor; whenever its next motion becomes ready,
            // detection is switched off.
            Channel chnConveyor = MCRuntime.Instance.CurrentKernel.Channels[0];
            if (chnConveyor != null)
                chnConveyor.CurrentMotionNextReady += (o, e) =>
                    {
                        this.IsInDetectEdge = false;
                    };
            base.Configure();
        }
        public bool IsInDetectEdge
        {
            get
            {
                return _isInDetectEdge;
            }
            set
            {
                // Returning on an unchanged value keeps the timer handler from being added twice
                // and suppresses duplicate change events.
                if (_isInDetectEdge == value)
                    return;
                _isInDetectEdge = value;
                if (_isInDetectEdge)
                {
                    _curSetPointIndex=-1;
                    _lastCptValue = -1;
                    // Only the enabling path subscribes; switching off leaves the handler in place
                    // until CptValueChanged removes itself on the next tick.
                    DeviceTimer.Instance.AddElapsedEventHandler(CptValueChanged);
                }
                if (IsInDetectEdgeChanged != null)
                    IsInDetectEdgeChanged(this, new OneEventArgs<bool>(value));
            }
        }

        public double IntervalDist
        {
            get
            {
                return _intervalDist;
            }
            set
            {
                _intervalDist = value;
            }
        }
        public double CptDifValueWhenStateChanges
        {
            get
            {
                return _cptValueDifChangeState;
            }
            set
            {
                // Values outside 0 to 10000000 are rejected by CheckScope, and the previous
                // threshold is kept.
                if (!ParameterScope.CheckScope(value, 0, 10000000, "出入边时（状态变化时）电容变化的差值"))
                    return;
                _cptValueDifChangeState = value;
            }
        }

        public bool IsOutWork { get; set; }
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            nnt.CreateParamterNode("HorizontalFirstPointX", () => { return EdgePointArray[0].X; }, (d) => { EdgePointArray[0].X = d; });
            nnt.CreateParamterNode("HorizontalFirstPointY", () => { return EdgePointArray[0].Y; }, (d) => { EdgePointArray[0].Y = d; });
            nnt.CreateParamterNode("HorizontalSecndPointX", () => { return EdgePointArray[1].X; }, (d) => { EdgePointArray[1].X = d; });
            nnt.CreateParamterNode("HorizontalSecndPointY", () => { return EdgePointArray[1].Y; }, (d) => { EdgePointArray[1].Y = d; });

            nnt.CreateParamterNode("VerticalFirstPointX", () => { return EdgePointArray[2].X; }, (d) => { EdgePointArray[2].X = d; });
            nnt.CreateParamterNode("VerticalFirstPointY", () => { return EdgePointArray[2].Y; }, (d) => { EdgePointArray[2].Y = d; });
            nnt.CreateParamterNode("VerticalSecndPointX", () => { return EdgePointArray[3].X; }, (d) => { EdgePointArray[3].X = d; });
            nnt.CreateParamterNode("VerticalSecndPointY", () => { return EdgePointArray[3].Y; }, (d) => { EdgePointArray[3].Y = d; });
            nnt.CreateParamterNode("IntervalDist", () => { return IntervalDist; }, d => { IntervalDist = d; },
               () => { return new ParameterProperty() { Name = "间隔距离", EffectTime = ParameterEffectTime.Now, Desc = "自动巡边时两点的间隔距离", Level = ParameterLevel.Manufacturer }; });
            nnt.CreateParamterNode("CptValueDifChangeState", () => { return CptDifValueWhenStateChanges; }, d => { CptDifValueWhenStateChanges = d; },
                () => { return new ParameterProperty() { Name = "出入边时电容变化的差值", EffectTime = ParameterEffectTime.Now, Desc = "超出边沿时，状态变化时（出边和入边两种状态）电容变化的差值", Level = ParameterLevel.Manufacturer }; });

            // Because this sits under the state node, writing it through parameters starts or
            // stops detection with the same reset as the property setter.
            state.CreateParamterNode("IsInDetectEdge", () => { return IsInDetectEdge; }, d => { IsInDetectEdge = d; });
        }

        public void CptValueChanged(object o, EventArgs e)
        {
            if (!IsInDetectEdge)
            {
                DeviceTimer.Instance.RemoveElapsedEventHandler(CptValueChanged);
                return;
            }
            DetecteEdgePoint();
        }
        private void DetecteEdgePoint()
        {
            // Ticks during sampling are skipped without touching the baseline.
            if (!IsInDetectEdge || _sample.IsInSample)
                return;
            int curCptValue = _deviceControl.CptValueMgr.CpctValue;
            if (_lastCptValue == -1)
            {
                _lastCptValue = curCptValue;
                return;
            }
            // The baseline moves only on a jump. For example, with threshold 10 and baseline 500,
            // a reading of 515 gives dif 15, so the baseline becomes 515, IsOutWork becomes false
            // and a point is stored. A reading of 505 instead leaves the baseline at 500, so slow
            // drift is measured against the old value.
            int dif = curCptValue - _lastCptValue;
            if (Math.Abs(dif) > CptDifValueWhenStateChanges)
            {
                _lastCptValue = curCptValue;
                if (dif > 0)
                    IsOutWork = false;
                else
                    IsOutWork = true;
                _curSetPointIndex++;
                // After four edges, further jumps still update the baseline and IsOutWork, but no
                // point is stored, which keeps the index inside the array.
                if (_curSetPointIndex > 3)
                    return;
                EdgePointArray[_curSetPointIndex].X = _zfsAxes.CurrentX;
                EdgePointArray[_curSetPointIndex].Y = _zfsAxes.CurrentY;
            }
        }
    }
    /// <summary>
    /// X/Y pair that DetecteEdgePoint fills from ZfsAxes.CurrentX and CurrentY.
    /// </summary>
    public class EdgePoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
