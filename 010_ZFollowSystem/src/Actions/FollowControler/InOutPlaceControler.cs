/*
 * Holds two sets of follow-control tuning values, one for low and one for high follow height, and
 * pushes the matching set into the device's pre-parameter manager when the reported follow height
 * changes. Each property setter range-checks the new value, ignores an unchanged value, stores it
 * and asks the pre-parameter manager to upload its configuration. InitializeParameter fetches
 * _preParameters so the registered setters can reach it. Configure subscribes to
 * FollowHeightChanged, which is the only place the stored values are copied into CnfgKp,
 * InPlaceValue and OutPlaceValue.
 */
using ZFollowSystem.DeviceConnect;
using Bravevia.Utility;



namespace ZFollowSystem.Actions.FollowControler
{
    /// <summary>
    /// 到位参数和KP参数控制
    /// </summary>
    public class InOutPlaceControler:SubComponent
    {
        /// <summary>
        /// Pre-parameter manager taken from DeviceControl. Both the setters and the height handler
        /// write through it, so it must be assigned before either runs.
        /// </summary>
        private SetPreParameters _preParameters;
        private SetOtherParameters _otherParameters;

        //低位跟随的参数
        private int _lowKp = 200;
        /// <summary>
        /// The defaults keep the out-place value below the in-place value (0.05 &lt; 0.1), which
        /// the cross-checks in the two setters require.
        /// </summary>
        private double _lowInPlaceValue = 0.1;
        private double _lowOutPlaceValue = 0.05;

        //高位跟随的参数
        private int _highKp = 20;
        private double _highInPlaceValue = 1;
        private double _highOutPlaceValue = 0.8;


        /// <summary>
        /// 低位跟随时使用的Kp
        /// </summary>
        public int LowKp
        {
            get { return _lowKp; }
            set
            {
                // CheckScope throws ParameterRangeOutOfArgumentException instead of returning
                // false. An out-of-range value such as 70000 therefore leaves by exception, and
                // the field keeps its old value.
                if (!ParameterScope.CheckScope(value,0,65535)) return;
                if (_lowKp == value) return;
                _lowKp = value;
                // The new value is stored and uploaded but not copied into PrePrmtMgr.CnfgKp here.
                // That copy happens only in DeviceFollowHeightChanged, on the next follow-height
                // change.
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }
        /// <summary>
        /// 低位跟随时使用的到位允差
        /// </summary>
        public double LowInPlaceValue
        {
            get { return _lowInPlaceValue; }
            set
            {
                // The lower bound is the current LowOutPlaceValue, which keeps the pair ordered:
                // with the defaults, 0.04 throws because 0.04 < 0.05. 655 is the inclusive upper
                // bound.
                if (!ParameterScope.CheckScope(value, LowOutPlaceValue, 655, "到位参数")) return;
                if (_lowInPlaceValue == value) return;
                _lowInPlaceValue = value;
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }
        /// <summary>
        /// 低位跟随时使用的零点限速
        /// </summary>
        public double LowOutPlaceValue
        {
            get { return _lowOutPlaceValue; }
            set
            {
                
                // The upper bound is the current LowInPlaceValue, so with the defaults 0.2 fails
                // because it exceeds 0.1. To raise both values, set the in-place value first and
                // then the out-place value.
                if (!ParameterScope.CheckScope(value, 0, LowInPlaceValue, "脱位参数")) return;
                if (_lowOutPlaceValue == value) return;
                _lowOutPlaceValue = value;
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }


        /// <summary>
        /// 高位跟随时使用的Kp
        /// </summary>
        public int HighKp
        {
            get { return _highKp; }
            set
            {
                if (!ParameterScope.CheckScope(value, 0, 65535)) return;
                if (_highKp == value) return;
                _highKp = value;
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }
        /// <summary>
        /// 高位跟随时使用的到位允差
        /// </summary>
        public double HighInPlaceValue
        {
            get { return _highInPlaceValue; }
            set
            {
                // Same ordering rule as the low set: with the defaults 1 and 0.8, the in-place
                // value must stay within 0.8..655.
                if (!ParameterScope.CheckScope(value, HighOutPlaceValue, 655, "到位参数")) return;
                if (_highInPlaceValue == value) return;
                _highInPlaceValue = value;
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }
        /// <summary>
        /// 高位跟随时使用的零点限速
        /// </summary>
        public double HighOutPlaceValue
        {
            get { return _highOutPlaceValue; }
            set
            {
                
                // Example with the defaults: 1.2 is rejected because it is above HighInPlaceValue
                // 1, while 0.5 is accepted.
                if (!ParameterScope.CheckScope(value, 0, HighInPlaceValue, "脱位参数")) return;
                if (_highOutPlaceValue == value) return;
                _highOutPlaceValue = value;
                _preParameters.UploadCfgParameters(); //是否需要更新下位机
            }
        }

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // 参数在 Configure 之前加载：那时设备未配置，UploadCfgParameters 只保留数值不下发，启动后随整个配置一并上传
            _preParameters = Owner.GetSubComponent<DeviceControl>().PrePrmtMgr;
            // Values written through this node go through the LowKp setter and its 0..65535 check.
            // Kp nodes register no separate direct-write delegate.
            nnt.CreateParamterNode("LowKp", () => LowKp, v => LowKp = v, () => new ParameterProperty { Name = "低位跟随时的KP", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度小于10mm时跟随使用的KP", Level = ParameterLevel.Manufacturer });
            // The third delegate writes the field and uploads directly. It skips the range check
            // and equality test of the LowInPlaceValue setter, so a value arriving through it is
            // not compared with LowOutPlaceValue.
            nnt.CreateParamterNode("LowInPlaceValue", ParameterUnit.Length, () => LowInPlaceValue, v => LowInPlaceValue = v, v => { _lowInPlaceValue = v; _preParameters.UploadCfgParameters(); }, () => new ParameterProperty { Name = "低位跟随时的到位允差", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度小于10mm时跟随使用的到位允差" , Level = ParameterLevel.Manufacturer});
            nnt.CreateParamterNode("LowOutPlaceValue", ParameterUnit.Length, () => LowOutPlaceValue, v => LowOutPlaceValue = v, v => { _lowOutPlaceValue = v; _preParameters.UploadCfgParameters(); }, () => new ParameterProperty { Name = "低位跟随时的零点限速", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度小于10mm时跟随使用的零点限速", Level = ParameterLevel.Manufacturer });

            nnt.CreateParamterNode("HighKp", () => HighKp, v => HighKp = v, () => new ParameterProperty { Name = "高位跟随时的KP", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度大于10mm时跟随使用的KP", Level = ParameterLevel.Manufacturer });
            nnt.CreateParamterNode("HighInPlaceValue", ParameterUnit.Length, () => HighInPlaceValue, v => HighInPlaceValue = v, v => { _highInPlaceValue = v; _preParameters.UploadCfgParameters(); }, () => new ParameterProperty { Name = "高位跟随时的到位允差", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度大于10mm时跟随使用的到位允差", Level = ParameterLevel.Manufacturer });
            nnt.CreateParamterNode("HighOutPlaceValue", ParameterUnit.Length, () => HighOutPlaceValue, v => HighOutPlaceValue = v, v => { _highOutPlaceValue = v; _preParameters.UploadCfgParameters(); }, () => new ParameterProperty { Name = "高位跟随时的零点限速", EffectTime = ParameterEffectTime.Now, Desc = "跟随高度大于10mm时跟随使用的零点限速", Level = ParameterLevel.Manufacturer });
           
        }

        public override void Configure()
        {
            DeviceControl tmpDeviceControl = Owner.GetSubComponent<DeviceControl>();
            _preParameters = tmpDeviceControl.PrePrmtMgr;
            _otherParameters = tmpDeviceControl.OtherPrmtMgr;
            // From here on, each follow-height change replaces the device's active Kp and
            // tolerances with either the low or the high set.
            _otherParameters.FollowHeightChanged += DeviceFollowHeightChanged;
        }

        void DeviceFollowHeightChanged(double newValue)
        {
            // Only a height strictly greater than 10 selects the high set. With the defaults, 10.5
            // gives HighKp 20, in-place 1 and out-place 0.8, while exactly 10 gives LowKp 200, 0.1
            // and 0.05.
            if (newValue > 10)
            {
                _preParameters.CnfgKp = this.HighKp;
                _preParameters.InPlaceValue = this.HighInPlaceValue;
                _preParameters.OutPlaceValue = this.HighOutPlaceValue;
            }
            else
            {
                _preParameters.CnfgKp = this.LowKp;
                _preParameters.OutPlaceValue = this.LowOutPlaceValue;
                _preParameters.InPlaceValue = this.LowInPlaceValue;
            }
        }
    }
}
