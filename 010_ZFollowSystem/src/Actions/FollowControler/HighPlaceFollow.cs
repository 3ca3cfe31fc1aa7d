/*
 * Drives following at a raised height. Switching FollowToHighPlace on turns device following on
 * and registers ToHightPlace on the shared DeviceTimer. If HighFollowHeight exceeds
 * DirectFollowHeight, the device follow height is first set to 1. Once the device is ready, the
 * timer handler then issues one Z move tagged with _myMotionType, and ZMotionNextReady sets
 * HighPlaceFollowReady when that motion type is reached. Otherwise the height is written directly
 * and the handler only mirrors the device's ready state. Configure must run before the switch is
 * turned on, because the setter and the handler use the sibling components it resolves.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Actions.ZAxeActions;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Motions;
using ZFollowSystem.Override;
using ZFollowSystem.Properties;

namespace ZFollowSystem.Actions.FollowControler
{
    internal class HighPlaceFollow : SubComponent
    {
        /// <summary>
        /// Shared tag for the Z moves issued here; ZMotionNextReady compares the entered motion
        /// type against this same instance to tell them apart from other moves.
        /// </summary>
        public static readonly VarStepMotionType _myMotionType = new VarStepMotionType(2, "高位置跟随");
        private DeviceControl _deviceControl;
        private ZMotion _zMotion;
        private bool _beenInFollow;
        /// <summary>
        /// True from the moment ToHightPlace issues the move until ZMotionNextReady sees it, so
        /// later timer ticks do not issue the move again.
        /// </summary>
        private bool _isGoingToTargetHeight;

        #region 参数
        private bool _followToHighPlace;
        public bool FollowToHighPlace
        {
            get { return _followToHighPlace; }
            set
            {
                // Setting the same value again is a no-op, so repeating true does not add the
                // timer handler a second time.
                if (value == _followToHighPlace)
                {
                    return;
                }
                _followToHighPlace = value;
                // Both switching on and switching off reset the progress flags, so each switch-on
                // starts the raise sequence anew.
                _beenInFollow = false;
                _hightPlaceFollowReady = false;
                _isGoingToTargetHeight = false;
                if (_followToHighPlace == true)
                {
                    // E.g. with HighFollowHeight 12 and DirectFollowHeight 8 the difference
                    // exceeds 1e-8, so the device starts following at 1 and ToHightPlace moves the
                    // rest later; with 8 and 8 the height 8 is written directly.
                    if ((_highFollowHeight - _directFollowHeight) > 1e-8)//在一定参数,触发直接跳到较高高度
                    {
                        _deviceControl.OtherPrmtMgr.FollowHeight = 1;
                    }
                    else
                    {
                        _deviceControl.OtherPrmtMgr.FollowHeight = _highFollowHeight;
                    }
                    _deviceControl.OpenOrCloseFollowing = true;
                    // The handler runs on every timer tick until the switch is turned off, and the
                    // removal in the other branch pairs with this add.
                    DeviceTimer.Instance.AddElapsedEventHandler(ToHightPlace);
                }
                else
                {
                    _deviceControl.OpenOrCloseFollowing = false;
                    HighPlaceFollowReady = false;
                    DeviceTimer.Instance.RemoveElapsedEventHandler(ToHightPlace);
                }

            }
        }

        private double _directFollowHeight = 8;
        public double DirectFollowHeight
        {
            get { return _directFollowHeight; }
            set
            {
                // The upper limit is the device's ActualSampleLength, or 15 while the device
                // control or its parameter manager is not yet available; values outside [1, limit]
                // are rejected and the old value is kept.
                var max = _deviceControl == null || _deviceControl.OtherPrmtMgr == null
                    ? 15 : _deviceControl.OtherPrmtMgr.ActualSampleLength;
                if (!ParameterScope.CheckScope(value, 1, max, Resources.Parameter_DirectFollowHeight_Name))
                {
                    return;
                }
                if (Math.Abs(_directFollowHeight - value) < 1e-8)
                {
                    return;
                }
                _directFollowHeight = value;
            }
        }

        private bool _hightPlaceFollowReady;
        public bool HighPlaceFollowReady
        {
            get { return _hightPlaceFollowReady; }
            set
            {
                if (_hightPlaceFollowReady == value)
                {
                    return;
                }
                _hightPlaceFollowReady = value;
            }
        }

        private double _highFollowHeight = 1;
        public double HighFollowHeight
        {
            get { return _highFollowHeight; }
            set
            {
                // Values outside [0, 500] are rejected and leave the old value in place.
                if (!ParameterScope.CheckScope(value, 0, 500, "跟随高度"))
                {
                    return;
                }
                if (Math.Abs(_highFollowHeight - value) < 1e-8)
                {
                    return;
                }
                _highFollowHeight = value;
            }
        }
        #endregion

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            state.CreateParamterNode("FollowToHighPlace",
                () => FollowToHighPlace,
                d => FollowToHighPlace = d);

            state.CreateParamterNode("HighPlaceFollowReady",
                () => HighPlaceFollowReady,
                d => HighPlaceFollowReady = d);

            // Besides the checked setter, this node gets a raw setter that writes the field
            // directly and bypasses the range check.
            nnt.CreateParamterNode("DirectFollowHeight", ParameterUnit.Length,
                () => DirectFollowHeight,
                d => DirectFollowHeight = d,
                d => _directFollowHeight = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_DirectFollowHeight_Name,
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = Resources.Parameter_DirectFollowHeight_Desc,
                    Level = ParameterLevel.Manager
                });
            nnt.CreateParamterNode("HighFollowHeight", ParameterUnit.Length,
                () => HighFollowHeight,
                d => HighFollowHeight = d,
                () => new ParameterProperty
                {
                    Name = "跟随高度",
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = "跟随高度。范围[0, 500]。",
                    Level = ParameterLevel.Manager
                });
        }

        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _zMotion = Owner.GetSubComponent<ZMotion>();
            // Completion of the raise move is detected only through this subscription.
            _zMotion.VarStepMotion.NextReady += ZMotionNextReady;
            base.Configure();
        }

        private void ToHightPlace(object o,EventArgs e)
        {
            //不需直接跳到较高处
            if ((_highFollowHeight - _directFollowHeight) <= 1e-8) 
            {
                // In the direct case no move is needed, so the ready flag simply follows the
                // device's ready state on each tick.
                _hightPlaceFollowReady = _deviceControl.StatusMgr.IsReady;
                return;
            }
            if (!_deviceControl.StatusMgr.IsReady)
            {
                return;
            }
            // Skips while a move is in flight or after it has finished, so only one move is issued
            // per switch-on.
            if (_isGoingToTargetHeight || _hightPlaceFollowReady)
            {
                return;
            }
            var oldDeviceControl = Owner.GetSubComponent<ZAxeUpMotion>();
            // Moves by HighFollowHeight − 1 to match the follow height of 1 set by the setter, at
            // ZDockVelocity divided by 60; e.g. 12 gives a move of 11.
            _zMotion.MoveDistValue(_highFollowHeight - 1, oldDeviceControl.ZDockVelocity / 60, _myMotionType);
            _isGoingToTargetHeight = true;
        }

        private void ZMotionNextReady(object o, MotionNextReadyEventArgs e)
        {
            // Only the move tagged here counts; other motions reaching their next-ready point
            // leave the flags alone.
            if (_isGoingToTargetHeight && _zMotion.VarStepMotion.EnteredMotionType == _myMotionType)
            {
                _hightPlaceFollowReady = true;
                _isGoingToTargetHeight = false;
            }
        }
    }
}
