/*
 * Holds the Z-follow controller's tuning and limit parameters and pushes them to a device whenever
 * one changes. Each setter checks the value through ParameterScope and drops it if unchanged. It
 * then either rebuilds and sends the whole configure struct through UploadCfgParameters, or, for
 * the values at indexes 15 to 20, sends one indexed short through UploadCfgParameter.
 * ConfigureDevice must be called first; until then uploads return without sending, though most
 * setters still store the value. InitializeParameter exposes the properties to a parameter tree by
 * key, and each full upload converts user units into device units and reads the live Z axis
 * position.
 */
using System;
using System.Collections.Generic;
using Bravevia.MotionControl;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.DeviceConnect.DeviceStruct;
using ZFollowSystem.Properties;


namespace ZFollowSystem.DeviceConnect
{
    public class SetPreParameters
    {
        /// <summary>
        /// Half of T; its negative is the one filter value rejected, since the filter conversion
        /// divides by CnfgFilteringValue + 0.5 and -0.5 would make that divisor zero.
        /// </summary>
        const double ConstT = 1.0 / 2;//常量T

        #region parameters
        /// <summary>
        /// Gain defaults kept as raw device values; Kp 200 reads back as 10 through CnfgKpWrap.
        /// </summary>
        private int _cnfgKp = 200;
        private int _cnfgKi = 25;
        private int _cnfgKd = 15000;

        /// <summary>
        /// Defaults in user units; the InPlaceValue and OutPlaceValue setters bound each other so
        /// the in-place value never drops below the out-place value.
        /// </summary>
        private double _cnfgFilteringValue = 0.1;
        private double _inPlaceValue = 0.1;
        private double _outPlaceValue = 0.05;
        private double _followMaxSpeed = 20000;
        private double _followAcc = 5000;
        /// <summary>
        /// Distance per pulse; the full upload divides by it several times, which is why its setter
        /// keeps it between 1e-12 and 10.
        /// </summary>
        private double _perPulse = 1.0 / 1000;
        private int _servantDirection;
        private int _stopStatus=0;
        private int _collideValue = 0;

        //下位机内部参数
        private bool _enableDynKp = false;
        /// <summary>
        /// Recomputed from the Z axis on every full upload rather than entered by the user.
        /// </summary>
        private int _limitZNinFB;
        /// <summary>
        /// Device-internal values; those from SerZeroCom to PGRatio are also sent singly at indexes
        /// 15 to 20, and all of them are carried in the full struct.
        /// </summary>
        private int _serZeroCom = 0;
        private int _depressRation;
        private int _feedForRation = 100;
        private int _capacitanceCom = 0;
        private int _rpmPerVoltage = 300;
        /// <summary>
        /// Fixed point with 1024 as one; the default -1024 reads back through PGRatio as -1.0.
        /// </summary>
        private int _pgRatio=-1024;
        private int _pulsePerRound = 10000;
        #endregion

        #region properties
        public string Name
        {
            get;
            set;
        }

        public int CnfgKp
        {
            get { return _cnfgKp; }
            set
            {
                // Values outside 0..65535 are dropped silently, as are repeats, so no upload
                // happens for them.
                if (!ParameterScope.CheckScope(value, 0, 65535, ""))
                    return;
                if (_cnfgKp == value)
                    return;
                _cnfgKp = value;
                // Resets the backing field directly rather than CurConfigKp, so the V1-only Kp
                // upload is not triggered; the full upload that follows sends the new Kp.
                _curConfigKp = (ushort)_cnfgKp;
                UploadCfgParameters();
            }
        }
        /// <summary>
        /// Kp scaled down by 20 for display: a wrap of 2.5 stores Kp 50, and the 0..20 range covers
        /// Kp 0..400. The cast truncates, so 2.57 stores 51 and reads back as 2.55.
        /// </summary>
        public double CnfgKpWrap
        {
            get { return CnfgKp / 20.0; }
            set
            {
                if (!ParameterScope.CheckScope(value, 0, 20.0d, ""))
                    return;
                CnfgKp = (int)(value * 20);
            }
        }

        public int CnfgKi
        {
            get { return _cnfgKi; }
            set
            {
                if (!ParameterScope.CheckScope(value, 0, 65535, ""))
                    return;
                if (_cnfgKi == value)
                    return;
                _cnfgKi = value;
                UploadCfgParameters();
            }
        }

        public int CnfgKd
        {
            get { return _cnfgKd; }
            set
            {
                if (!ParameterScope.CheckScope(value, 0, 65535, ""))
                    return;
                if (_cnfgKd == value)
                    return;
                _cnfgKd = value;
                UploadCfgParameters();
            }
        }

        public int ServantDirection
        {
            get { return _servantDirection; }
            set
            {
                if (_servantDirection == value)
                    return;
                // Only -1 and 1 pass; the repeat check runs first, so re-assigning the current
                // value returns before validation.
                if (!ParameterScope.CheckEqual(value, new List<double> { -1, 1 }, "伺服方向"))
                    return;
                _servantDirection = value;
                UploadCfgParameters();
            }
        }

        public double CnfgFilteringValue
        {
            get { return _cnfgFilteringValue; }
            set
            {
                // Rejects -ConstT because the filter coefficient computed in the fill divides by
                // this value plus 0.5.
                if (!ParameterScope.CheckNotEqual(value, new List<double> { -ConstT }, "滤波参数"))
                    return;
                if (_cnfgFilteringValue == value)
                    return;
                _cnfgFilteringValue = value;
                UploadCfgParameters();
            }
        }
        /// <summary>
        /// Filter coefficient in the device's 16-bit scale, recomputed during each struct fill; it
        /// stays 0 until one fill has run with a device attached.
        /// </summary>
        public ushort CnfgFilterA
        {
            get; private set;
               
        }
        public double InPlaceValue
        {
            get { return _inPlaceValue; }
            set
            {
                // The lower bound is the current OutPlaceValue, and OutPlaceValue's upper bound is
                // this value. When moving both below the current OutPlaceValue, set OutPlaceValue
                // first; when moving both above the current InPlaceValue, set InPlaceValue first.
                // The 655 cap keeps the ×100 device value within a ushort (65500).
                if (!ParameterScope.CheckScope(value, OutPlaceValue, 655, "到位参数"))
                    return;
                if (_inPlaceValue == value)
                    return;
                _inPlaceValue = value;
                UploadCfgParameters();
            }
        }

        public double OutPlaceValue
        {
            get { return _outPlaceValue; }
            set
            {
                if (!ParameterScope.CheckScope(value, 0, InPlaceValue, "脱位参数"))
                    return;
                if (_outPlaceValue == value)
                    return;
                _outPlaceValue = value;
                UploadCfgParameters();
            }
        }

        public double FollowMaxSpeed
        {
            get { return _followMaxSpeed; }
            set
            {
                // Lower bound 0; the upper bound is given by the key string rather than a literal
                // number.
                if (!ParameterScope.CheckScope(value, 0d, "ZFollow0_ZDeviceMaxVelocity", ""))
                    return;
                if (_followMaxSpeed == value)
                    return;
                _followMaxSpeed = value;

                UploadCfgParameters();
            }
        }
        public double FollowAcc
        {
            get { return _followAcc; }
            set
            {
                // No range check here; any change triggers a full upload.
                if (_followAcc == value)
                    return;
                _followAcc = value;
                UploadCfgParameters();
            }
        }

        /// <summary>
        /// Sent in the device StopStatus word, where the fill also ORs in bit 0x80 for EnableDynKp.
        /// </summary>
        public int StopStatus
        {
            get { return _stopStatus; }
            set
            {
                if (_stopStatus == value)
                    return;
                _stopStatus = value;
                UploadCfgParameters();
            }
        }


        public int CollideValue
        {
            get { return _collideValue; }
            set
            {
                // Only non-negative values pass; the value goes into the struct without
                // conversion.
                if (!ParameterScope.CheckScope(value, 0, int.MaxValue, "碰板电容值"))
                    return;
                if (_collideValue == value)
                    return;
                _collideValue = value;
                UploadCfgParameters();
            }
        }

        public double PerPulse
        {
            get { return _perPulse; }
            set
            {
                // When a GetSystemPerPulse handler is attached, its result replaces the assigned
                // value, so an assignment only triggers a resync. With several handlers, the
                // delegate returns the last handler's result.
                var getSystemPerPulse = GetSystemPerPulse;
                if (getSystemPerPulse != null)
                    value = getSystemPerPulse();
                if (!ParameterScope.CheckScope(value, 1e-12, 10, "脉冲当量"))
                    return;
                if (_perPulse == value)
                    return;
                _perPulse = value;
                UploadCfgParameters();
            }
        }

        public bool EnableDynKp
        {
            get { return _enableDynKp; }
            set
            {
                // Has no struct field of its own; the fill packs it into bit 0x80 of StopStatus.
                if (_enableDynKp == value)
                    return;
                _enableDynKp = value;
                UploadCfgParameters(); 
            }
        }

        public int LimitZNinFB
        {
            get { return _limitZNinFB; }
            set
            {
                // Normally assigned by the fill itself. A changed value starts a nested full
                // upload, which computes the same count, finds it unchanged and stops there.
                if (_limitZNinFB == value)
                    return;
                _limitZNinFB = value;
                UploadCfgParameters();
            }
        }

        public int SerZeroCom
        {
            get { return _serZeroCom; }
            set
            {
                if (_serZeroCom == value)
                    return;
                _serZeroCom = value;
                // Sent alone at its index; the int is narrowed to short, so only values within
                // short's range reach the device unchanged.
                UploadCfgParameter(15, (short)_serZeroCom);
            }
        }

        public int DepressRation
        {
            get { return _depressRation; }
            set
            {
                if (_depressRation == value)
                    return;
                _depressRation = value;
                // Same single-index path as SerZeroCom, at index 16; no range check before
                // narrowing.
                UploadCfgParameter(16, (short)_depressRation);
            }
        }

        public int FeedForRation
        {
            get { return _feedForRation; }
            set
            {
                if (_feedForRation == value)
                    return;
                _feedForRation = value;
                UploadCfgParameter(17, (short)_feedForRation);
            }
        }

        public int CapacitanceCom
        {
            get { return _capacitanceCom; }
            set
            {
                if (_capacitanceCom == value)
                    return;
                _capacitanceCom = value;
                UploadCfgParameter(18, (short)_capacitanceCom);
            }
        }

        public int RPMPerVoltage
        {
            get { return _rpmPerVoltage; }
            set
            {
                if (_rpmPerVoltage == value)
                    return;
                _rpmPerVoltage = value;
                UploadCfgParameter(19, (short)_rpmPerVoltage);
            }
        }

        public double PGRatio
        {
            // Only multiples of 1/1024 survive, so a value read back can differ slightly from the
            // one assigned.
            get { return _pgRatio / 1024.0; }
            set
            {
                // Rounds half away from zero into 1024-based fixed point. For example, 0.3 gives
                // 307.2 + 0.5 → 307 and -0.3 gives -307.7 → -307, because the cast truncates
                // toward zero. Exactly 0 takes the negative branch, giving -0.5 → 0.
                int ratio = (int)(value > 0 ? value * 1024 + 0.5 : (value * 1024 - 0.5));
                if (_pgRatio == ratio)
                    return;
                _pgRatio = ratio;
                // Narrowed to short, so ratios with a magnitude up to about 32 fit.
                UploadCfgParameter(20, (short)_pgRatio);
            }
        }

        public int PulsePerRound
        {
            get { return _pulsePerRound; }
            set
            {
                if (_pulsePerRound == value)
                    return;
                _pulsePerRound = value;
                UploadCfgParameters();
            }
        }
        #endregion


        /// <summary>
        /// Optional source that overrides whatever value is assigned to PerPulse.
        /// </summary>
        public event Func<double> GetSystemPerPulse;

        /// <summary>
        /// Mirrors the default Kp into _curConfigKp; no device is attached yet, so nothing is
        /// uploaded.
        /// </summary>
        public SetPreParameters()
        {
            Name = "ConfigureParameters";
            _curConfigKp = (ushort)CnfgKp;
        }

        public void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // Each node pairs a key with a getter, a setter that runs through the validating
            // property, and a factory for its display metadata. LimitZNinFB and PGRatio are not
            // registered because the fill computes them.
            nnt.CreateParamterNode(
                "CnfgKp",
                () => CnfgKp,
                d => CnfgKp = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_CnfgKp_Name,
                    Desc = Resources.Parameter_CnfgKp_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manager,
                });
            nnt.CreateParamterNode(
                "CnfgKpWrap",
                () => CnfgKpWrap,
                d => CnfgKpWrap = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_CnfgKpWrap_Name,
                    Desc = Resources.Parameter_CnfgKpWrap_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manager,
                });
            nnt.CreateParamterNode(
                "CnfgKi",
                () => CnfgKi,
                d => CnfgKi = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_CnfgKi_Name,
                    Desc = Resources.Parameter_CnfgKi_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "CnfgKd",
                () => CnfgKd,
                d => CnfgKd = d,
                () => new ParameterProperty
                {
                    Name = "跟随下行速度",
                    Desc = "跟随下行速度，mm/min",
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manager,
                });
            nnt.CreateParamterNode(
               "CnfgFilteringValue",
               ParameterUnit.None,
               () => CnfgFilteringValue,
               d => CnfgFilteringValue = d,
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_CnfgFilteringValue_Name,
                   Desc = Resources.Parameter_CnfgFilteringValue_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manufacturer,
               });
            nnt.CreateParamterNode(
              "ServantDirection",
              () => ServantDirection,
              d => ServantDirection = d,
              () => new ParameterProperty
              {
                  Name = "伺服方向",
                  Desc = "1表示正方向，-1表示负方向",
                  EffectTime = ParameterEffectTime.Now,
                  Level = ParameterLevel.Manufacturer,
              }); nnt.CreateParamterNode(
               "InPlaceValue",
               ParameterUnit.Length,
               () => InPlaceValue,
               d => InPlaceValue = d,
               d => {
                   // This extra delegate writes the field directly and uploads, skipping the
                   // range, ordering and repeat checks of the InPlaceValue setter.
                   _inPlaceValue = d;
                   UploadCfgParameters();
               },
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_InPlaceValue_Name,
                   Desc = Resources.Parameter_InPlaceValue_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manufacturer,
               });
            nnt.CreateParamterNode(
               "OutPlaceValue",
               ParameterUnit.Length,
               () => OutPlaceValue,
               d => OutPlaceValue = d,
               d =>
               {
                   // As for InPlaceValue, this path bypasses the bound against InPlaceValue and
                   // the repeat check.
                   _outPlaceValue = d;
                   UploadCfgParameters();
               },
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_OutPlaceValue_Name,
                   Desc = Resources.Parameter_OutPlaceValue_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manufacturer,
               });
            nnt.CreateParamterNode(
               "FollowMaxSpeed",
               ParameterUnit.VelocityMinute,
               () => FollowMaxSpeed,
               d => FollowMaxSpeed = d,
              d =>
              {
                  // Bypasses the range check and repeat check of the FollowMaxSpeed setter before
                  // uploading.
                  _followMaxSpeed = d;
                  UploadCfgParameters();
              },
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_FollowMaxSpeed_Name,
                   Desc = Resources.Parameter_FollowMaxSpeed_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manager,
               });
            nnt.CreateParamterNode(
               "FollowAcc",
               ParameterUnit.Accelerator,
               () => FollowAcc,
               d => FollowAcc = d,
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_FollowAcc_Name,
                   Desc = Resources.Parameter_FollowAcc_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manager,
               });
            // The key is "StopType" although it is bound to StopStatus, so a lookup by property
            // name will not find it.
            nnt.CreateParamterNode(
                "StopType",         
                () => StopStatus,
                d => StopStatus = d,
                () => new ParameterProperty
                {
                    Name = "停止类状态",
                    Desc = "停止类状态",
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                }); nnt.CreateParamterNode(
               "CollideValue",
               ParameterUnit.VoltFactor,
               () => CollideValue,
               d => CollideValue = d,
               () => new ParameterProperty
               {
                   Name = Resources.Parameter_CollideValue_Name,
                   Desc = Resources.Parameter_CollideValue_Desc,
                   EffectTime = ParameterEffectTime.Now,
                   Level = ParameterLevel.Manager,
               });
            // Values entered here are replaced by GetSystemPerPulse when a handler is attached.
            nnt.CreateParamterNode(
                "PerPulse",
                () => PerPulse,
                d => PerPulse = d,
                () => new ParameterProperty
                {
                    Name = "脉冲当量",
                    Desc = "脉冲当量，一个脉冲跟随走的距离",
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "EnableDynKp",
                () => EnableDynKp,
                d => EnableDynKp = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_EnableDynKp_Name,
                    Desc = Resources.Parameter_EnableDynKp_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "SerZeroCom",
                () => SerZeroCom,
                d => SerZeroCom = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_SerZeroCom_Name,
                    Desc = Resources.Parameter_SerZeroCom_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "DepressRation",
                () => DepressRation,
                d => DepressRation = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_DepressRation_Name,
                    Desc = Resources.Parameter_DepressRation_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "FeedForRation",
                () => FeedForRation,
                d => FeedForRation = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_FeedForRation_Name,
                    Desc = Resources.Parameter_FeedForRation_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "CapacitanceCom",
                () => CapacitanceCom,
                d => CapacitanceCom = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_CapacitanceCom_Name,
                    Desc = Resources.Parameter_CapacitanceCom_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "RPMPerVoltage",
                () => RPMPerVoltage,
                d => RPMPerVoltage = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_RPMPerVoltage_Name,
                    Desc = Resources.Parameter_RPMPerVoltage_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
            nnt.CreateParamterNode(
                "PulsePerRound",
                () => PulsePerRound,
                d => PulsePerRound = d,
                () => new ParameterProperty
                {
                    Name = Resources.Parameter_PulsePerRound_Name,
                    Desc = Resources.Parameter_PulsePerRound_Desc,
                    EffectTime = ParameterEffectTime.Now,
                    Level = ParameterLevel.Manufacturer,
                });
        }

        /// <summary>
        /// Null until ConfigureDevice runs; every upload path returns early on null, and the fill
        /// needs its Owner to find the ZFollow0 component.
        /// </summary>
        private AbstractDevice _device;

        /// <summary>
        /// Only stores the device; nothing is sent until a parameter changes or UploadCfgParameters
        /// is called.
        /// </summary>
        public void ConfigureDevice(AbstractDevice device)
        {
            _device = device;
        }



        /// <summary>
        /// Fills every payload field of the struct from the current properties, converting user
        /// units into device units; the header is left to the caller. It needs a configured device,
        /// a ZFollow0 component of type ZFollowComponent and a PhysicalAxis behind it, otherwise a
        /// null reference is hit.
        /// </summary>
        private void UploadCfgParameters(ref FnapConfigureStruct _configureStruct)
        {
            _configureStruct.CnfgKp = (ushort)CnfgKp;
            _configureStruct.CnfgKi = (ushort)CnfgKi;
            double actuallength = ActualSampleLength;
            // A zero sample length would divide by zero below, so 15 is used instead.
            if (Math.Abs(actuallength) < 1e-8)
                actuallength = 15;
            // Kd is scaled by 2048/60000 and divided by the sample length: the default 15000 with
            // length 15 gives 0.25 × 2048 / 15 ≈ 34.1, truncated to 34.
            _configureStruct.CnfgKd = (ushort)((CnfgKd / (60 * 1000.0)) * (2.0 * 1024) / actuallength);
            _configureStruct.ServantDirection = (short)ServantDirection;
            // The default 0.1 gives 0.1 / 0.6 × 65536 ≈ 10922.7, truncated to 10922; values
            // approaching 0.5 approach 32768.
            CnfgFilterA = (ushort)(CnfgFilteringValue / (CnfgFilteringValue + 0.5) * 65536.0);
            _configureStruct.CnfgFilteringValue = CnfgFilterA;
            // Sent in hundredths: the defaults 0.1 and 0.05 become 10 and 5.
            _configureStruct.InPlaceValue = (ushort)(InPlaceValue * 100);
            _configureStruct.OutPlaceValue = (ushort)(OutPlaceValue * 100);
            // A per-minute speed becomes pulses per millisecond: 20000 / 60000 / 0.001 ≈ 333.3,
            // truncated to 333.
            _configureStruct.FollowSpeed = (ushort)(FollowMaxSpeed / (60 * 1000.0) / PerPulse);
            // Acceleration divided by 1e6 and by PerPulse: 5000 gives 5 with the default PerPulse
            // of 0.001.
            _configureStruct.FollowAcc = (ushort)(FollowAcc / 1000000.0 / PerPulse);
            // EnableDynKp sets bit 0x80, so StopStatus 1 with it on is sent as 0x81 (129).
            _configureStruct.StopStatus = (ushort)(StopStatus | (EnableDynKp ? 0x80 : 0));
            _configureStruct.CollideValue = CollideValue;
            // Reciprocal of PerPulse: 0.001 gives 1000.
            _configureStruct.PulsePerMm = (ushort)((1.0 / PerPulse));

            var zfollowaxis = (_device.Owner.GetComponent("ZFollow0") as ZFollowComponent).AxisFeedbackZ;
            // Signed distance from the current Z position to its lower limit, read anew on every
            // fill so each upload reflects where the axis stands now.
            var limitZN = ((zfollowaxis.Axis as PhysicalAxis).LowerLimit - (zfollowaxis.Axis as PhysicalAxis).Position);
            int velocityalteration = 0;
            // Converted to feedback counts: lower limit -10, position 5, axis PerPulse 0.001 and
            // ratio 1 give -15 / 0.001 = -15000. Assigning the property re-enters
            // UploadCfgParameters when the count has changed.
            LimitZNinFB = velocityalteration + (int)(limitZN / zfollowaxis.Axis.PerPulse / zfollowaxis.FrequencyDividingRatio);
            // Assigning PGRatio sends index 20 on its own when the rounded ratio changed, before
            // this fill finishes.
            PGRatio = zfollowaxis.FrequencyDividingRatio;

            _configureStruct.LimitZNinFB = LimitZNinFB; ;
            _configureStruct.SerZeroCom = (short)SerZeroCom;
            _configureStruct.DepressRation = (ushort)DepressRation;
            _configureStruct.FeedForRation = (ushort)FeedForRation;
            _configureStruct.CapacitanceCom = (short)CapacitanceCom;
            _configureStruct.RPMPerVoltage = (short)RPMPerVoltage;
            // The raw 1024-based fixed-point field goes into the struct, not the PGRatio double.
            _configureStruct.PGRatio = (short)_pgRatio;
            _configureStruct.PulsePerRound = PulsePerRound;
        }

        /// <summary>
        /// Sends the full configuration twice, as a V1 and then a V2 struct, each filled afresh, so
        /// the axis is read twice. A failed send is logged and the other send still goes out. The
        /// structs are locals, so their header address can be taken without fixed.
        /// </summary>
        public unsafe void UploadCfgParameters()
        {
            if (_device == null)
                return;
            FnapConfigureStruct confstruct = new FnapConfigureStruct();
            UploadCfgParameters(ref confstruct);   
            confstruct.InitializeV1();         
            if (!_device.DeviceIOControl(&confstruct.Header))
                RecordData.RecordRunString("DeviceIo错误");


            FnapConfigureStruct confstruct2 = new FnapConfigureStruct();
            UploadCfgParameters(ref confstruct2);
            confstruct2.InitializeV2();
            if (!_device.DeviceIOControl(&confstruct2.Header))
                RecordData.RecordRunString("DeviceIo错误");

            // Logs the V2 struct as sent; slot 8 is filled with a fixed text.
            string msg =
                string.Format(
                    "上传参数：p:{0} I:{1} d:{2} Filter:{3} ClldVl:{4} Acc:{5} Speed:{6} HeaderType:{7} HeightVariation:{8} InPlaceValue:{9} " +
                    "OutPlaceValue:{10} PulsePerMm:{11} ServantDirection:{12} StopStatus:{13} ",
                    confstruct2.CnfgKp,
                    confstruct2.CnfgKi,
                    confstruct2.CnfgKd,
                    confstruct2.CnfgFilteringValue,
                    confstruct2.CollideValue,
                    confstruct2.FollowAcc,
                    confstruct2.FollowSpeed,
                    confstruct2.HeaderType,
                    "无",
                    confstruct2.InPlaceValue,
                    confstruct2.OutPlaceValue,
                    confstruct2.PulsePerMm,
                    confstruct2.ServantDirection,
                    confstruct2.StopStatus);
            RecordData.RecordRunString(msg);
        }

        /// <summary>
        /// Sends one indexed short through the shared _configureStruct_Single. That struct is a
        /// field of this object, so it is pinned with fixed while the device reads it, and every
        /// call overwrites the same instance.
        /// </summary>
        public unsafe void UploadCfgParameter(ushort index, short param)
        {
            if (_device == null)
                return;
            _configureStruct_Single.Initialize(index, param);
            fixed(FnapHeader* ptr = &_configureStruct_Single.Header)
            {
                if (!_device.DeviceIOControl(ptr))
                    RecordData.RecordRunString("DeviceIo错误");

                string msg =
                    string.Format("上传参数：index={0} param={1} ", index, param);
                RecordData.RecordRunString(msg);
            }

        }
        private FnapConfigureStruct_Single _configureStruct_Single;

        /// <summary>
        /// Divisor for Kd in the fill; left at 0 it is treated as 15. Setting it does not upload by
        /// itself.
        /// </summary>
        public double ActualSampleLength = 0;

        #region 参数验证代理


        /// <summary>
        /// Kp sent by _UploadCfgParam; kept in step with CnfgKp by the constructor and the CnfgKp
        /// setter.
        /// </summary>
        private ushort _curConfigKp = (ushort)200;
        public ushort CurConfigKp
        {
            get
            {
                return _curConfigKp;
            }
            set
            {
                // Without a device the value is dropped rather than stored.
                if (_device == null)
                    return;

                if (_curConfigKp == value)
                    return;

                // A change sends only a V1 struct with this Kp, leaving CnfgKp as it was, so the
                // next full upload sends CnfgKp again.
                _curConfigKp = value;
                _UploadCfgParam();
            }
        }
        /// <summary>
        /// Builds the full V1 struct, then replaces its Kp with CurConfigKp; the fill writes CnfgKp
        /// first, so the override has to follow it.
        /// </summary>
        private unsafe void _UploadCfgParam()
        {
            if (_device == null)
                return;
            FnapConfigureStruct confstruct = new FnapConfigureStruct();
            UploadCfgParameters(ref confstruct);
            confstruct.CnfgKp = CurConfigKp;
            confstruct.InitializeV1();
            if (!_device.DeviceIOControl(&confstruct.Header))
                RecordData.RecordRunString("DeviceIo错误");

            // Logs the V1 fields actually sent, including the overridden Kp.
            string msg =
               string.Format(
                   "上传参数：p:{0} I:{1} d:{2} Filter:{3} ClldVl:{4} Acc:{5} Speed:{6} HeaderType:{7} HeightVariation:{8} InPlaceValue:{9} " +
                   "OutPlaceValue:{10} PulsePerMm:{11} ServantDirection:{12} StopStatus:{13} ",
                   confstruct.CnfgKp,
                   confstruct.CnfgKi,
                   confstruct.CnfgKd,
                   confstruct.CnfgFilteringValue,
                   confstruct.CollideValue,
                   confstruct.FollowAcc,
                   confstruct.FollowSpeed,
                   confstruct.HeaderType,
                   "无",
                   confstruct.InPlaceValue,
                   confstruct.OutPlaceValue,
                   confstruct.PulsePerMm,
                   confstruct.ServantDirection,
                   confstruct.StopStatus);
            RecordData.RecordRunString(msg);
        }
        #endregion
    }
}
