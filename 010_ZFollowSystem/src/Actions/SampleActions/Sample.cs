/*
 * Runs a calibration sample as a set of DeviceTimer tick handlers that share the IsInSample flag.
 * Setting IsInSample true resets SampleDataManager and registers the collided-value detector and
 * the other-data collector, while IsInRecordData and IsInRecord5MmData each register their own
 * collector. On each tick a collector reads the device value and the current Z, drops readings at
 * or below CollideValue, and hands the pair to SampleDataManager. Once its flag is false a
 * collector unregisters itself, and the main and other-data collectors then trigger analysis on
 * the WPF dispatcher. The end of Channel1's current motion clears IsInSample, and an abnormal end
 * marks the run as interrupted.
 */
using System;
using System.Windows;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem;
using ZFollowSystem.Motions;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Override;
using ZFollowSystem.Override.ZfsLog;

namespace ZFollowSystem.Actions.SampleActions
{
    public class Sample : SubComponent
    {
        private DeviceControl _deviceControl;
        private ZfsAxes _zfsAxes;

        private SampleDataManager _sampleDataManager;

        private bool _isInRecordData;
        private bool _isInRecord5MmData;
        private double _sampleReadyVeloctiy;
        private double _sampleVeloctiy;
        private bool _isCollidedValueAutoSetted;
        private double _sampleLength;

        private bool _isFirstTime = true;
        /// <summary>
        /// int.MaxValue means no window average yet. AutoSetCollidedValue puts both sentinels back
        /// when it stops.
        /// </summary>
        private int _lastAverageCptValue = int.MaxValue;
        private int _lastDeltaAverageCptValue = int.MaxValue;
        /// <summary>
        /// This length and SampleReadyVeloctiy together size the averaging window in
        /// AutoSetCollidedValue.
        /// </summary>
        private double _nTLength = 0.33333333333;
        /// <summary>
        /// Set when the motion ends abnormally. It tells CollectSampleData to log an interruption
        /// instead of analysing the data.
        /// </summary>
        private bool _isBreak;
        private EventHandler<EventArgs> _leftSample;

        /// <summary>
        /// Setting true registers CollectSampleData. Setting false registers nothing; the handler
        /// removes itself on its next tick when it sees the flag cleared. Repeated values and sets
        /// before configuration are ignored.
        /// </summary>
        private bool IsInRecordData
        {
            get { return _isInRecordData; }
            set
            {
                if (_isInRecordData == value||!this.IsConfigured)
                {
                    return;
                }

                _isInRecordData = value;

                if (_isInRecordData)
                {
                    DeviceTimer.Instance.AddElapsedEventHandler(CollectSampleData);
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as IsInRecordData, but drives Collect5MmData.
        /// </summary>
        private bool IsInRecord5MmData
        {
            get { return _isInRecord5MmData; }
            set
            {
                if (_isInRecord5MmData == value||!this.IsConfigured)
                {
                    return;
                }

                _isInRecord5MmData = value;

                if (_isInRecord5MmData)
                {
                    DeviceTimer.Instance.AddElapsedEventHandler(Collect5MmData);
                }
            }
        }

        public double SampleReadyVeloctiy
        {
            get { return _sampleReadyVeloctiy; }
            set 
            {
                // CheckScope rejects values outside 0 to 10000000, and the previous value stays.
                if (!ParameterScope.CheckScope(value, 0, 10000000, "标定时触板动作的速度"))
                {
                    return;
                }

                this._sampleReadyVeloctiy = value; 
            }
        }

        public double SampleVeloctiy
        {
            get { return _sampleVeloctiy; }
            set 
            {
                if (!ParameterScope.CheckScope(value, 0, 10000000,"标定速度"))
                {
                    return;
                }

                this._sampleVeloctiy = value; 
            }
        }

        public bool IsCollidedValueAutoSetted
        {
            get { return _isCollidedValueAutoSetted; }
            set 
            {
                // Turning the option off needs a resolved DeviceControl. CollideValue is zeroed
                // only on a true-to-false change, but LeftSample is queued on every false
                // assignment, even a repeated one.
                if (value == false&&_deviceControl!=null)
                {
                    if (_isCollidedValueAutoSetted != value)
                    {
                        _deviceControl.PrePrmtMgr.CollideValue = 0;
                    }
                    // The delegate is copied first, so the queued call uses the subscriber list as
                    // it is at this moment.
                    EventHandler<EventArgs> leftSample = _leftSample;
                    if (leftSample != null)
                    {
                        MCRuntime.Instance.Application.BeginCall(new Action(() =>
                        {
                            leftSample(null, null);
                        }));
                    }
                }

                // The field is stored even before DeviceControl is resolved; in that case no reset
                // or event happens.
                this._isCollidedValueAutoSetted = value; 
            }
        }

        public double SampleLength
        {
            get { return _sampleLength; }
            set 
            {
                // The accepted range is 0 to 25; out-of-range values leave the old length.
                if (!ParameterScope.CheckScope(value, 0, 25,"标定长度"))
                {
                    return;
                }

                this._sampleLength = value; 
            }
        }

        /// <summary>
        /// Raised with a null sender and null args when collided-value auto setting stops, either
        /// from the IsCollidedValueAutoSetted setter or from AutoSetCollidedValue.
        /// </summary>
        public event EventHandler<EventArgs> LeftSample
        {
            add { _leftSample += value; }
            remove { _leftSample -= value; }
        }

        /// <summary>
        /// Tick counter, window size, running sum and first-tick flag for the window averaging in
        /// AutoSetCollidedValue.
        /// </summary>
        private int _nEnterTimes;
        private int _nT;
        private int _lastnTCptValue;
        private bool _bFirstEnter = true;


        private bool _isInSample;
        /// <summary>
        /// A public delegate field, raised with a null sender and the new IsInSample value.
        /// </summary>
        public EventHandler<OneEventArgs<bool>> IsInSampleChanged;
        private bool _whetherRecordOtherData;
        /// <summary>
        /// Changes take effect only after configuration and only when the value actually changes.
        /// </summary>
        public bool IsInSample
        {
            get { return _isInSample; }
            set 
            {
                if (_isInSample == value||!this.IsConfigured)
                {
                    return;
                }

                _isInSample = value;

                if (value==true) 
                {
                    _isBreak = false;
                     
                } 

                // Both transitions clear the recording flags. Every collector therefore starts
                // disabled, and any still registered removes itself on its next tick.
                _whetherRecordOtherData = false;
                IsInRecord5MmData = false;
                IsInRecordData = false;

                if (value)
                {
                    // These two handlers stay registered for the whole run and remove themselves
                    // once IsInSample is false.
                    DeviceTimer.Instance.AddElapsedEventHandler(AutoSetCollidedValue);
                    DeviceTimer.Instance.AddElapsedEventHandler(CollectOtherData);

 
                    // The reset comes after the flags are cleared and before the change event, so
                    // listeners see an empty data set.
                    _sampleDataManager.Reset();

                }

                if (IsInSampleChanged != null)
                {
                    IsInSampleChanged(null,new OneEventArgs<bool>( value));
                }
            }
        }

        /// <summary>
        /// Runs on every DeviceTimer tick while registered. When either flag is off it ends the
        /// main recording: it unregisters, allows CollectOtherData to record, then either logs an
        /// interruption or analyses the data, and finally clears _isBreak.
        /// </summary>
        private void CollectSampleData(object o,EventArgs e)
        {
            if (!this.IsInSample||!this.IsInRecordData)
            {
                DeviceTimer.Instance.RemoveElapsedEventHandler(CollectSampleData);
                _whetherRecordOtherData = true;
                if (_isBreak)
                {
                    Override.ZfsLog.ZfsLog.ShowEvent("o.Zfs", LogLevel.Information, Properties.Resources.Log_Information_SampleIsInterrupted);
                }
                else
                {
                    // Dispatcher.Invoke blocks this timer callback until AnalyzeAllData finishes
                    // on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(_sampleDataManager.AnalyzeAllData));
                }
                _isBreak = false;
                return;
            }

            //采集光学数据
            double deviceValue = _deviceControl.CptValueMgr.CpctValue;

            //小于碰撞光学数据则不采集数据
            if (deviceValue <= _deviceControl.PrePrmtMgr.CollideValue)
            {
                return;
            }

            // The distance is the Z position taken on the same tick as the reading.
            double distance = _zfsAxes.CurrentZ;

            _sampleDataManager.SampleOriginalDataAdd(new DistAndCptValue(distance, deviceValue));
        }

        /// <summary>
        /// Follows the same flow as CollectSampleData for the 5 mm data, but stopping only
        /// unregisters; no analysis runs here.
        /// </summary>
        private void Collect5MmData(object o, EventArgs e)
        {
            if (!this.IsInSample || !this.IsInRecord5MmData)
            {
                DeviceTimer.Instance.RemoveElapsedEventHandler(Collect5MmData);
                return;
            }

            //采集光学数据
            double deviceValue = _deviceControl.CptValueMgr.CpctValue;

            //小于碰撞光学数据则不采集数据
            if (deviceValue <= _deviceControl.PrePrmtMgr.CollideValue)
            {
                return;
            }

            double distance = _zfsAxes.CurrentZ;

            _sampleDataManager.FiveMmDownDataAdd(new DistAndCptValue(distance, deviceValue));
        }

        /// <summary>
        /// Stays registered for the whole run but records only after CollectSampleData has
        /// finished. Every IsInSample change clears _whetherRecordOtherData, and only
        /// CollectSampleData sets it.
        /// </summary>
        private void CollectOtherData(object o,EventArgs e)
        {
            if (!this.IsInSample)
            {
                DeviceTimer.Instance.RemoveElapsedEventHandler(CollectOtherData);

                //最大值应该选择Z轴行程内的最大值
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Runs on the UI thread, and this tick waits until it returns.
                    _sampleDataManager.SetMaxCptValue();
                }));
                return;
            }

            if (!_whetherRecordOtherData)
            {
                return;
            }

            //采集光学数据
            double deviceValue = _deviceControl.CptValueMgr.CpctValue;

            //小于碰撞光学数据则不采集数据
            if (deviceValue <= _deviceControl.PrePrmtMgr.CollideValue)
            {
                return;
            }

            double distance = _zfsAxes.CurrentZ;


            _sampleDataManager.OtherOriginalListAdd(new DistAndCptValue(distance, deviceValue));
        }

        /// <summary>
        /// While the option is on during a sample, derives the collided value from successive
        /// window averages. Readings are summed over _nT ticks and each full window's integer
        /// average is compared with the previous one. When the fall between windows eases by more
        /// than 5 while both falls are steeper than -20, CollideValue takes the newest average.
        /// </summary>
        public void AutoSetCollidedValue(object o,EventArgs e)
        {
            if (!this.IsCollidedValueAutoSetted || !this.IsInSample)
            {
                // Stopping resets all window state so the next run starts again from the
                // first-tick branch. It also queues LeftSample.
                DeviceTimer.Instance.RemoveElapsedEventHandler(AutoSetCollidedValue);
                _nEnterTimes = 0;
                _lastAverageCptValue = int.MaxValue;
                _lastDeltaAverageCptValue = int.MaxValue;
                _bFirstEnter = true;

                _lastnTCptValue = 0;

                EventHandler<EventArgs> leftSample = _leftSample;
                if (leftSample != null)
                {
                    MCRuntime.Instance.Application.BeginCall(new Action(() =>
                    {
                        leftSample(null, null);
                    }));
                }
                return;
            }

            if (_bFirstEnter)
            {
                _bFirstEnter = false;
                // Worked example with the default of 40: 40/60/1000 ≈ 0.000667, and
                // 0.33333/0.000667 ≈ 500 after rounding. Halving gives a 250-tick window, and
                // Math.Max keeps the window at least 1.
                _nT = (int)((_nTLength / (this.SampleReadyVeloctiy / 60 / 1000)) + 0.5);
                _nT = Math.Max(_nT / 2, 1);

                // Clearing CollideValue lets the collectors keep every positive reading until a
                // new value is found.
                _deviceControl.PrePrmtMgr.CollideValue = 0;
            }
            int cptValue = _deviceControl.CptValueMgr.CpctValue;
            // Tick 0 is skipped, so each average covers exactly _nT readings. With _nT = 250, the
            // first average is taken at tick 250 from ticks 0 to 249.
            if (_nEnterTimes % _nT == 0 && _nEnterTimes != 0)
            {
                int lastAverageCptValue = _lastnTCptValue / _nT;
                if (_lastAverageCptValue == int.MaxValue)
                {
                    // The first full window only sets the baseline average.
                    _lastAverageCptValue = lastAverageCptValue;
                }
                else if (_lastDeltaAverageCptValue == int.MaxValue)
                {
                    // The second window records the first fall between averages.
                    _lastDeltaAverageCptValue = lastAverageCptValue - _lastAverageCptValue;
                    _lastAverageCptValue = lastAverageCptValue;
                }
                else
                {
                    int deltaAveCptValue = lastAverageCptValue - _lastAverageCptValue;
                    // Example: averages 1000, 960 and 930 give falls of -40 and then -30. Since
                    // -30 > -35, -30 < -20 and -40 < -20, CollideValue becomes 930.
                    if (deltaAveCptValue > _lastDeltaAverageCptValue + 5 && deltaAveCptValue < -20 && _lastDeltaAverageCptValue < -20)//平均差增大超过5点并且差数值小于-20
                    {
                        _deviceControl.PrePrmtMgr.CollideValue = lastAverageCptValue;
                    }
                    _lastAverageCptValue = lastAverageCptValue;
                    _lastDeltaAverageCptValue = deltaAveCptValue;

                }

                // The sum restarts for the next window, and the current tick's reading opens it.
                _lastnTCptValue = 0;

            }

            _lastnTCptValue += cptValue;

            _nEnterTimes++;
        }

        /// <summary>
        /// Sets defaults through the range-checked setters, then exposes them as parameter nodes.
        /// The run flags become state nodes whose setters drive this class.
        /// </summary>
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            this.SampleVeloctiy = 30;
            this.SampleReadyVeloctiy = 40;
            this.SampleLength = 15;

            nnt.CreateParamterNode<bool>("IsCollidedValueAutoSetted",
                () =>
                {
                    return this.IsCollidedValueAutoSetted;
                }, (d) =>
                {
                    this.IsCollidedValueAutoSetted = d;
                },
                () =>
                {
                    return new ParameterProperty()
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name=Properties.Resources.Parameter_IsCollidedValueAutoSetted_Name,
                        Desc=Properties.Resources.Parameter_IsCollidedValueAutoSetted_Desc,
                    };
                }
                );

            nnt.CreateParamterNode<double>("SampleReadyVeloctiy", ParameterUnit.VelocityMinute,
                () =>
                {
                    return this.SampleReadyVeloctiy;
                }, (d) =>
                {
                    this.SampleReadyVeloctiy = d;
                },
                () =>
                {
                    return new ParameterProperty()
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name=Properties.Resources.Parameter_SampleReadyVeloctiy_Name,
                        Desc=Properties.Resources.Parameter_SampleReadyVeloctiy_Desc
                    };
                }
                );

            nnt.CreateParamterNode<double>("SampleVeloctiy", ParameterUnit.VelocityMinute,
                () =>
                {
                    return this.SampleVeloctiy;
                }, (d) =>
                {
                    this.SampleVeloctiy = d;
                },
                () =>
                {
                    return new ParameterProperty()
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name=Properties.Resources.Parameter_SampleVeloctiy_Name,
                        Desc=Properties.Resources.Parameter_SampleVeloctiy_Desc
                    };
                }
                );

            nnt.CreateParamterNode<double>("SampleLength", ParameterUnit.Length,
                () =>
                {
                    return this.SampleLength;
                }, (d) =>
                {
                    this.SampleLength = d;
                },
                () =>
                {
                    return new ParameterProperty()
                    {
                        
                        Name=Properties.Resources.Parameter_SampleLength_Name,
                        EffectTime = ParameterEffectTime.Now,
                        Desc=Properties.Resources.Parameter_SampleLength_Desc,
                        Level=ParameterLevel.Develop
                    };
                }
                );

            // Writing this state node starts or stops a run through the IsInSample setter.
            state.CreateParamterNode<bool>("IsInSample",
                () =>
                {
                    return this.IsInSample;
                }, (d) =>
                {
                    this.IsInSample = d;
                }
                );

            // StabilizationAndSmoothnessConverter adds its own nodes to the same two categories.
            StabilizationAndSmoothnessConverter.InitializeParameter(nnt, state);

            state.CreateParamterNode<bool>("IsInRecordData",
                () =>
                {
                    return this.IsInRecordData;
                }, (d) =>
                {
                    this.IsInRecordData = d;
                }
                );

            state.CreateParamterNode<bool>("IsInRecord5MmData",
                () =>
                {
                    return this.IsInRecord5MmData;
                }, (d) =>
                {
                    this.IsInRecord5MmData = d;
                }
                );
        }

        public override void Configure()
        {
            // The tick handlers and IsCollidedValueAutoSetted use these sibling references.
            _deviceControl = this.Owner.GetSubComponent<DeviceControl>();
            _zfsAxes = this.Owner.GetSubComponent<ZfsAxes>();
            _sampleDataManager = this.Owner.GetSubComponent<SampleDataManager>();

            // Any completion of Channel1's current motion ends the run. An abnormal end first sets
            // _isBreak, so CollectSampleData logs an interruption instead of analysing.
            this.Owner.Channel1.CurrentMotionNextReady += (o, e) =>
            {
                if (!e.Normal)//异常触发
                {
                    _isBreak = true;
                }
                this.IsInSample = false;
            };

            base.Configure();
        }
    }
}
