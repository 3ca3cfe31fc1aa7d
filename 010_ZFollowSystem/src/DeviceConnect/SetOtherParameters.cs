/*
 * Holds the follow height and the Z maximum velocity and writes them to the controller's analog
 * ports. Each public property calls its Set method, and only a true result updates the backing
 * field. Before Configure supplies SetPreParameters, both Set methods return true without checking
 * or writing, so values just land in the fields. After that, the follow height is checked against
 * ActualSampleLength, written in hundredths and followed by a configuration upload, with callbacks
 * before and after; the velocity is range-checked and converted to port units.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Properties;

namespace ZFollowSystem.DeviceConnect
{
    public class SetOtherParameters
    {
        private SetPreParameters _preParameters;
        private AnalogPort _maxVelocityAnlgPrt;
        private AnalogPort _followHeightAnlgPrt;
        private bool _isConfigured;

        private AnalogPort MaxVelocityAnlgPrt
        {
            get
            {
                // A failed lookup leaves the field null, and the lookup is retried on the next
                // access.
                if (_maxVelocityAnlgPrt == null)
                {
                    _maxVelocityAnlgPrt = MCRuntime.Instance.GetComponent<AnalogPort>(
                        "/Kernel0/MVAnlgPrt");
                }
                return _maxVelocityAnlgPrt;
            }
        }

        private AnalogPort FollowHeightAnlgPrt
        {
            get
            {
                if (_followHeightAnlgPrt == null)
                {
                    _followHeightAnlgPrt = MCRuntime.Instance.GetComponent<AnalogPort>(
                        "/Kernel0/FHAnlgPrt");
                }
                return _followHeightAnlgPrt;
            }
        }

        private double _zDeviceMaxVelocity;
        public double ZDeviceMaxVelocity
        {
            get { return _zDeviceMaxVelocity; }
            set
            {
                var result = SetDeviceMaxVelocity(value);
                if (!result)
                {
                    // A rejected or unchanged value leaves the stored velocity as it was.
                    return;
                }
                _zDeviceMaxVelocity = value;
            }
        }

        private double _followHeight;
        public double FollowHeight
        {
            get { return _followHeight; }
            set
            {
                var result = SetDeviceFollowHeight(value);
                if (!result)
                {
                    return;
                }
                _followHeight = value;
            }
        }

        private double _actualSampleLength = 30;
        public double ActualSampleLength
        {
            get { return _actualSampleLength; }
            set
            {
                _actualSampleLength = value;
                // Shrinking the sample length pulls the follow height down with it; e.g. going
                // from 30 to 10 with a follow height of 12 writes 10 through the device path.
                if (_actualSampleLength < FollowHeight)
                {
                    FollowHeight = _actualSampleLength;
                }
            }
        }

        public bool SetDeviceFollowHeight(double value)
        {
            if (!_isConfigured)
            {
                return true;
            }
            // Heights outside [0, ActualSampleLength] are rejected.
            if (!ParameterScope.CheckScope(value, 0.0, ActualSampleLength, "跟随高度"))
            {
                return false;
            }
            // A value equal to what the device last received returns false, so the property field
            // is not updated either; the -1 start value lets the first real write through.
            if (Math.Abs(_curDeviceFollowHeigth - value) < 1e-8)
            {
                return false;
            }
            // Raised before the port write, while the old height is still in effect.
            if (BeginFollowHeightChang != null)
            {
                BeginFollowHeightChang(value);
            }
            _curDeviceFollowHeigth = value;
            // Stored in hundredths; e.g. 1.25 becomes 125.
            FollowHeightAnlgPrt.Value = (ushort)(_curDeviceFollowHeigth * 100.0);
            _preParameters.UploadCfgParameters();
            RecordData.RecordRunString("_curFollowHeigth:" + _curDeviceFollowHeigth.ToString());
            if (FollowHeightChanged != null)
            {
                FollowHeightChanged(value);
            }
            return true;
        }

        public Action<Double> BeginFollowHeightChang;
        public Action<Double> FollowHeightChanged;

        public bool SetDeviceMaxVelocity(double value)
        {
            if (!_isConfigured)
            {
                return true;
            }
            var zPulseDist = 60 * 1000 * _preParameters.PerPulse;
            // zPulseDist is also the divisor for the port value, so the upper bound of 0xFFFF
            // times it keeps that value at most 65535; e.g. PerPulse 0.001 gives 60 and a range of
            // [60, 3932100].
            if (!ParameterScope.CheckScope(value, (int)zPulseDist,
                Multiply.DoubleMultiply(0xFFFF, (int)zPulseDist), "最大速度"))
            {
                return false;
            }
            if (Math.Abs(_curDeviceMaxVelocity - value) < 1e-8)
            {
                return false;
            }
            var zNoLoadVelocity = MCRuntime.Instance.DataManager
                .GetParameterValue("ZFollow0_ZNoloadVelocity");
            var followHightMaxVelocity = MCRuntime.Instance.DataManager
                .GetParameterValue("ZFollow0_FollowMaxSpeed");
            // A second check raises the lower bound to the larger of the ZFollow0_ZNoloadVelocity
            // and ZFollow0_FollowMaxSpeed parameter values.
            if (!ParameterScope.CheckScope(value,
                Math.Max(Convert.ToDouble(zNoLoadVelocity), Convert.ToDouble(followHightMaxVelocity)),
                Multiply.DoubleMultiply(0xFFFF, (int)zPulseDist), ""))
            {
                return false;
            }
            _curDeviceMaxVelocity = value;
            // Divides by 60000·PerPulse, which equals zPulseDist, and truncates; e.g. 20000 with
            // PerPulse 0.001 becomes 333.
            MaxVelocityAnlgPrt.Value = (ushort)(_curDeviceMaxVelocity / 60000 / _preParameters.PerPulse);
            return true;
        }

        private double _curDeviceFollowHeigth = -1;
        private double _curDeviceMaxVelocity = -1;

        public void InitializeParameter(
            ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // The defaults go through the setters; before Configure they only set the backing
            // fields.
            FollowHeight = 1;
            ZDeviceMaxVelocity = 20000;
            // The third setter writes _zDeviceMaxVelocity directly, skipping the range checks and
            // the port write; the FollowHeight node below does the same.
            nnt.CreateParamterNode("ZDeviceMaxVelocity", ParameterUnit.VelocityMinute,
                () => ZDeviceMaxVelocity,
                d => ZDeviceMaxVelocity = d,
                d => _zDeviceMaxVelocity = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_ZDeviceMaxVelocity_Name,
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = Resources.Parameter_ZDeviceMaxVelocity_Desc,
                    Level = ParameterLevel.Manager
                });
            nnt.CreateParamterNode("FollowHeight", ParameterUnit.Length,
                () => FollowHeight,
                d => FollowHeight = d,
                d => _followHeight = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_FollowHeight_Name,
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = Resources.Parameter_FollowHeight_Desc,
                    Level = ParameterLevel.Manager
                });
            // Exposed as read-only state, with no setter node here.
            state.CreateParamterNode("ActualSampleLength", ParameterUnit.Length,
                () => ActualSampleLength);
        }

        public void Configure(SetPreParameters preParameters)
        {
            _isConfigured = true;
            _preParameters = preParameters;
        }
    }
}
