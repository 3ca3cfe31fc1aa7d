/*
 * Tracks whether cutting has entered or left the plate from outside. It compares the capacitance
 * reading against the values that SampleDataManager maps to two reference heights. While
 * EnableCuttingFromOutside is true, Detect runs on DeviceTimer and latches _edgeState to 1 (in) or
 * 2 (out) once the reading has stayed past the matching threshold long enough; the
 * IsInFollowChanged handler also sets these states when following turns on or off. Separately,
 * UpdatSurfaceCoor runs on DeviceTimer20 from Configure until disposal, averaging Z minus the
 * follow height into MaterialSurfaceCoor with a credit level. Detect uses that surface from level
 * 3 upward to hold back the in-edge and to force the out-edge, and enabling also caps the
 * configured Kp until it is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZFollowSystem.DeviceConnect;
using Bravevia.Utility;
using ZFollowSystem.Override;
using ZFollowSystem.Actions.SampleActions;
using ZFollowSystem.Axes;
using ZFollowSystem.Properties;
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Actions.RealTimeActions.DetectRealTimeCptValue
{
    /// <summary>
    /// 从板外切入进出
    /// </summary>
    public class CuttingFromOutOfEdge_R2 : SubComponent
    {
        private DeviceControl _deviceControl;
        private SampleDataManager _sampleDataManager;
        private FollowReadyStateJudge _followReadyState;

        /// <summary>
        /// 启用板外跟随
        /// 从板外切板内，当前电容值小于入边参照高度对应的电容值，自动打开随动。
        /// 从板内切板外，当前电容值大于等于出边参照高度对应的电容值，自动关闭随动上抬。
        /// </summary>
        private bool _enableCuttingFromOutside;
        /// <summary>
        /// 从板外切入向板内切割时，关闭最大跟随速度，而用户选择的跟随速度比最大跟随速度
        /// 大时在板内切割时就会频繁切换到最大跟随速度。该bool值指示了这一状态。
        /// </summary>
        private bool _IsBackupSpeed = false;
        /// <summary>
        /// 入边参照高度，从板外切入时，当前电容值小于入边参照高度对应的电容值，认为从板外切入了板内
        /// </summary>
        private double _inEdgeReferHeight = 1.5d;
        /// <summary>
        /// 出边参照高度，电容值检测到在该参照高度处，且持续延时ms认为从板内切出到板外
        /// </summary>
        private double _outEdgeReferHeight = 5d;
        /// <summary>
        /// 出边检测持续时间
        /// </summary>
        private int _outEdgeDetecDelay = 50;
        /// <summary>
        /// 入边检测持续时间
        /// </summary>
        private int _inEdgeDetecDelay = 10;

        /// <summary>
        /// 板外切割Z轴机械坐标
        /// </summary>
        ///  该机械坐标是一固定位置，对应于参照高度处的机械坐标
        private double _outsideCutPos = -10;

        /// <summary>
        /// 板外时Kp最大值
        /// </summary>
        private int _outsideMaxFollowSpeed = 100;
        /// <summary>
        /// 保存原设定的最大跟随速度
        /// </summary>
        private int _IniFollowSpeed = 65535;

        /// <summary>
        /// 边沿状态
        /// </summary>
        private int _edgeState = 0;
        /// <summary>
        /// 工件表面机械坐标
        /// </summary>
        private double _materialSurfaceCoor = 0;

        /// <summary>
        /// 板面坐标列表，用于过滤平稳度
        /// </summary>
        private List<double> m_listSurfaceCoor = new List<double>();
        /// <summary>
        /// 板面坐标可信度
        /// 0：无数据 1：只有1个数据 2：<=10个数据 3：<=20个数据 10：>20个数据
        /// </summary>
        int m_CreditLevel = 0;
        /// <summary>
        /// 上一次可信度
        /// </summary>
        int m_LastCreditLevel = 0;
        /// <summary>
        /// 下扎深度，距离板面多少mm时停止下落
        /// </summary>
        double _maxDropDownDis;

        /// <summary>
        /// 需要在改变启用状态之后进入延时
        /// </summary>
        private int _signalCount = 0;

        #region 公共属性
        /// <summary>
        /// 启用板外切割
        /// </summary>
        public bool EnableCuttingFromOutside
        {
            get
            {
                return _enableCuttingFromOutside;
            }
            set
            {
                // Writing the same value does nothing, so the Kp backup and the timer subscription
                // happen only on a real change.
                if (_enableCuttingFromOutside == value)
                    return;

                _enableCuttingFromOutside = value;

                // The edge state and counter restart on every enable or disable, so a latch from
                // an earlier pass does not carry over.
                _edgeState = 0;
                _signalCount = 0;
                if (value)
                {
                    // Kp is capped only when it is above the outside maximum. For example, with Kp
                    // 300 and OutsideMaxFollowSpeed 100, 300 is saved, Kp becomes 100 and the flag
                    // is set; with Kp 80 nothing changes and nothing is restored later.
                    int kpHasSetted = _deviceControl.PrePrmtMgr.CurConfigKp;
                    if (kpHasSetted > _outsideMaxFollowSpeed)
                    {
                        _IniFollowSpeed = kpHasSetted;
                        // The cast fits because OutsideMaxFollowSpeed is limited to 0..65535.
                        _deviceControl.PrePrmtMgr.CurConfigKp = (ushort)_outsideMaxFollowSpeed;
                        _IsBackupSpeed = true;
                    }
                    DeviceTimer.Instance.AddElapsedEventHandler(this.Detect);
                }
                else
                {
                    // Only a Kp that this class saved is restored, and the flag is cleared
                    // afterwards.
                    if (_IsBackupSpeed)
                    {
                        _deviceControl.PrePrmtMgr.CurConfigKp = (ushort)(_IniFollowSpeed);
                        _IsBackupSpeed = false;
                    }
                    // Detect is unhooked only here; DisposeUnmanagerResource removes only
                    // UpdatSurfaceCoor.
                    DeviceTimer.Instance.RemoveElapsedEventHandler(this.Detect);
                }
            }
        }

        /// <summary>
        /// 入边参照高度
        /// </summary>
        public double InEdgeReferHeight
        {
            get
            {
                return _inEdgeReferHeight;
            }
            set
            {
                // The upper bound is the current out-edge height, so the in-edge height cannot be
                // set above it; a rejected value keeps the old one.
                if (ParameterScope.CheckScope(value, 0.01, _outEdgeReferHeight, "入边参照高度") == false)
                    return;
                _inEdgeReferHeight = value;
            }
        }

        /// <summary>
        /// 出边参照高度
        /// </summary>
        public double OutEdgeReferHeight
        {
            get
            {
                return _outEdgeReferHeight;
            }
            set
            {
                // The lower bound is the current in-edge height, which pairs with the check in
                // InEdgeReferHeight.
                if (ParameterScope.CheckScope(value, _inEdgeReferHeight, 20, "出边参照高度") == false)
                    return;
                _outEdgeReferHeight = value;
            }
        }

        /// <summary>
        /// 出边检测持续时间
        /// </summary>
        public int OutEdgeDetecDelay
        {
            get
            {
                return _outEdgeDetecDelay;
            }
            set
            {
                // Detect counts each tick as 2 units, so the default 50 needs 25 consecutive
                // qualifying ticks.
                if (ParameterScope.CheckScope(value, 1, 500, "出边感应延时") == false)
                    return;
                _outEdgeDetecDelay = value;
            }
        }

        /// <summary>
        /// 入边检测持续时间
        /// </summary>
        public int InEdgeDetecDelay
        {
            get
            {
                return _inEdgeDetecDelay;
            }
            set
            {
                // The same 1..500 bound applies; the default 10 needs 5 consecutive qualifying
                // ticks in Detect.
                if (ParameterScope.CheckScope(value, 1, 500, "入边感应延时") == false)
                    return;
                _inEdgeDetecDelay = value;
            }
        }

        /// <summary>
        /// 板外切割Z轴机械坐标
        /// </summary>
        public double OutsideCutPos
        {
            get
            {
                return _outsideCutPos;
            }
            set
            {
                if (ParameterScope.CheckScope(value, -10000, 10000, "板外Z轴机械坐标") == false)
                    return;
                _outsideCutPos = value;
            }
        }

        /// <summary>
        /// 板外切割最大跟随速度
        /// </summary>
        public int OutsideMaxFollowSpeed
        {
            get
            {
                return _outsideMaxFollowSpeed;
            }
            set
            {
                // The range 0..65535 matches the ushort cast used when this value is written into
                // CurConfigKp.
                if (ParameterScope.CheckScope(value, 0, 65535, "板外跟随最大Kp值") == false)
                    return;
                _outsideMaxFollowSpeed = value;
            }
        }

        /// <summary>
        /// 边沿状态
        /// </summary>
        public int EdgeState
        {
            get
            {
                return _edgeState;
            }
        }

        /// <summary>
        /// 工件表面机械坐标
        /// </summary>
        public double MaterialSurfaceCoor
        {
            get
            {
                return _materialSurfaceCoor;
            }
            set
            {
                // There is no range check, because UpdatSurfaceCoor writes this value from
                // averaged samples.
                if (value == _materialSurfaceCoor)
                    return;
                _materialSurfaceCoor = value;
            }
        }

        /// <summary>
        /// 板面坐标可信度
        /// 0：无数据 1：只有1个数据 2：<=10个数据 3：<=20个数据 10：>20个数据
        /// </summary>
        public int CreditLevel
        {
            get
            {
                return m_CreditLevel;
            }
            set
            {
                if (value == m_CreditLevel)
                    return;
                m_CreditLevel = value;
                // A level of 0 empties the sample list, so the surface average starts over;
                // GetSurfaceCoor writes m_CreditLevel directly and never takes this path.
                if (m_CreditLevel == 0)
                {
                    m_listSurfaceCoor.Clear();
                }
            }
        }


        /// <summary>
        /// 下扎深度，距离板面多少mm时停止下落
        /// </summary>
        public double MaxDropDownDis
        {
            get
            {
                return _maxDropDownDis;
            }
            set
            {
                if (value == _maxDropDownDis)
                    return;
                // The accepted range is 0..5. The field starts at 0, and at that value Detect
                // forces the out-edge as soon as Z is at or below the trusted surface.
                if (ParameterScope.CheckScope(value, 0, 5, "最大下扎深度") == false)
                    return;
                _maxDropDownDis = value;
            }
        }
        #endregion

        #region 公共只读属性 (显示性属性，主要是供界面的Binding显示使用)
        /// <summary>
        /// 当前电容值
        /// </summary>
        public int CurrentCpt
        {
            get
            {
                return _deviceControl.CptValueMgr.CpctValue;
            }
        }

        /// <summary>
        /// 入边电容值
        /// </summary>
        public int InEdgeCpt
        {
            get
            {
                // Maps the in-edge reference height to a capacitance value; Detect compares the
                // reading against this same mapping.
                return _sampleDataManager.GetCptValue(_inEdgeReferHeight);
            }
        }

        /// <summary>
        /// 出边电容值
        /// </summary>
        public int OutEdgeCpt
        {
            get
            {
                return _sampleDataManager.GetCptValue(_outEdgeReferHeight);
            }
        }
        #endregion
        /// <summary>
        /// Z轴
        /// </summary>
        private ZfsAxes m_ZAxis;
        /// <summary>
        /// 进入次数
        /// </summary>
        int m_nEnterCount = 0;
        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            nnt.CreateParamterNode("EnableCuttingFromOutside",
                () => { return EnableCuttingFromOutside; },
                d => { this.EnableCuttingFromOutside = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now, //参数立即生效
                        Name = "启用板外跟随",
                        Desc = "从板外切入板内，当前电容值小于入边参照高度对应的电容值，自动打开随动；从板内切出板外，当前电容值在出边感应延时内持续大于出边参照高度对应的电容值，关闭随动上抬至参照高度。"
                    };
                }
                );
            // The second setter lambda writes the field directly, without the range check that the
            // property setter applies.
            nnt.CreateParamterNode(                                
                "InEdgeReferHeight",
                ParameterUnit.Length,
                () => { return InEdgeReferHeight; },
                d => { this.InEdgeReferHeight = d; },
                d => { _inEdgeReferHeight = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = Resources.Parameter_InEdgeReferHeight_Name,
                        Desc = Resources.Parameter_InEdgeReferHeight_Desc
                    };
                }                
            );
            nnt.CreateParamterNode(
                "OutEdgeReferHeight",
                ParameterUnit.Length,
                () => { return OutEdgeReferHeight; },
                d => { this.OutEdgeReferHeight = d; },
                d => { _outEdgeReferHeight = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = Resources.Parameter_OutEdgeReferHeight_Name,
                        Desc = Resources.Parameter_OutEdgeReferHeight_Desc
                    };
                }                
            );
            nnt.CreateParamterNode(
                "OutEdgeDetecDelay",
                ParameterUnit.Millisecond,
                () => { return OutEdgeDetecDelay; },
                d => { this.OutEdgeDetecDelay = d; },
                d => { _outEdgeDetecDelay = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = Resources.Parameter_OutEdgeDetecDelay_Name,
                        Desc = Resources.Parameter_OutEdgeDetecDelay_Desc
                    };
                }                
            );
            nnt.CreateParamterNode(
                "InEdgeDetecDelay",
                ParameterUnit.Millisecond,
                () => { return InEdgeDetecDelay; },
                d => { this.InEdgeDetecDelay = d; },
                 d => { _inEdgeDetecDelay = d; },                
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = Resources.Parameter_InEdgeDetecDelay_Name,
                        Desc = Resources.Parameter_InEdgeDetecDelay_Desc
                    };
                }

            );
            nnt.CreateParamterNode(
                "OutsideCutPos",//Paramter的name
                ParameterUnit.Length,
                () => { return OutsideCutPos; },
                d => { this.OutsideCutPos = d; },
                d => { _outsideCutPos = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now, //参数立即生效
                        Name = "参照高度坐标",
                        Desc = "参照高度对应的Z轴机械坐标，范围[-10000, 10000]。"
                    };
                }
            );
            nnt.CreateParamterNode(
                "OutsideMaxFollowSpeed",
                ParameterUnit.None,
                () => { return OutsideMaxFollowSpeed; },
                d => { this.OutsideMaxFollowSpeed = d; },
                d => { _outsideMaxFollowSpeed = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = Resources.Parameter_OutsideMaxFollowSpeed_Name,
                        Desc = Resources.Parameter_OutsideMaxFollowSpeed_Desc
                    };
                }
            );
            nnt.CreateParamterNode("MaxDropDownDis",//Paramter的name
                ParameterUnit.Length,
                () => { return MaxDropDownDis; },
                d => { this.MaxDropDownDis = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now, //参数立即生效
                        Name = Resources.Parameter_MaxDropDownDis_Name,
                        Desc = Resources.Parameter_MaxDropDownDis_Desc
                    };
                }
                );


            // These state nodes pass null as the setter; CreditLevel further down is the one state
            // node with a setter, and writing 0 to it clears the samples.
            state.CreateParamterNode(
                "CurrentCpt",
                ParameterUnit.None,
                () => { return CurrentCpt; },
                null,
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "当前电容值",
                        Desc = "当前电容值。"
                    };
                }
            );
            state.CreateParamterNode(
                "InEdgeCpt",
                ParameterUnit.None,
                () => { return InEdgeCpt; },
                null,
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "入边电容值",
                        Desc = "入边电容值。"
                    };
                }
            );
            state.CreateParamterNode(
                "OutEdgeCpt",
                ParameterUnit.None,
                () => { return OutEdgeCpt; },
                null,
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "出边电容值",
                        Desc = "出边电容值。"
                    };
                }
            );
            state.CreateParamterNode(
                "EdgeState",
                ParameterUnit.None,
                () => { return EdgeState; },
                null,
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "边沿状态",
                        Desc = "边沿状态。"
                    };
                }
            );
            state.CreateParamterNode(
                "MaterialSurfaceCoor",
                ParameterUnit.Length,
                () => { return MaterialSurfaceCoor; },
                null,
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "工件表面机械坐标",
                        Desc = "工件表面机械坐标。"
                    };
                }
            );
            state.CreateParamterNode("CreditLevel",//Paramter的name
                ParameterUnit.Length,
                () => { return CreditLevel; },
                d => { this.CreditLevel = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now, //参数立即生效
                        Name = "板面坐标可信度",
                        Desc = "板面坐标可信度。"
                    };
                }
                );
        }

        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _sampleDataManager = Owner.GetSubComponent<SampleDataManager>();
            _followReadyState = new FollowReadyStateJudge(_sampleDataManager, _deviceControl);
            // Both UpdatSurfaceCoor and Detect need the Z axis for the current Z.
            m_ZAxis = Owner.GetSubComponent<ZfsAxes>();
            _deviceControl.IsInFollowChanged += e =>
            {
                // Follow changes affect the edge state only while outside cutting is enabled; the
                // counter is cleared so Detect does not reuse a count or latch value from the
                // other branch.
                if (!_enableCuttingFromOutside)
                    return;
                _signalCount = 0;
                if (e.FirstArg)
                {
                    if (_edgeState != 1)
                        _edgeState = 1;//入边
                }
                else
                {
                    if (_edgeState != 2)
                        _edgeState = 2;//出边
                }
            };

            // Surface sampling is hooked whether or not outside cutting is enabled, and stays
            // hooked until DisposeUnmanagerResource.
            DeviceTimer20.Instance.AddElapsedEventHandler(this.UpdatSurfaceCoor);
            base.Configure();
        }

        /// <summary>
        /// 取得当前表面坐标
        /// </summary>
        /// <returns></returns>
        private double GetSurfaceCoor()
        {
            // Each branch sets the credit level as a side effect, and UpdatSurfaceCoor reads it
            // right after the call.
            if (m_listSurfaceCoor.Count <= 0)
            {
                m_CreditLevel = 0;
                return 0;
            }
            if (m_listSurfaceCoor.Count == 1)
            {
                m_CreditLevel = 1;
                return m_listSurfaceCoor[0];
            }
            // With 2 to 10 samples, the mean of all of them is used at level 2.
            if (m_listSurfaceCoor.Count <= 10)
            {
                m_CreditLevel = 2;
                double dSum = 0;
                for (int i = 0; i < m_listSurfaceCoor.Count; i++)
                {
                    dSum += m_listSurfaceCoor[i];
                }
                return dSum / m_listSurfaceCoor.Count;
            }
            // With 11 to 20 samples, the mean of all of them is used at level 3, the first level
            // that UpdatSurfaceCoor publishes.
            if (m_listSurfaceCoor.Count <= 20)
            {
                m_CreditLevel = 3;
                double dSum = 0;
                for (int i = 0; i < m_listSurfaceCoor.Count; i++)
                {
                    dSum += m_listSurfaceCoor[i];
                }
                return dSum / m_listSurfaceCoor.Count;
            }
            double dSum1 = 0;
            // With more than 20 samples, only the newest 20 are averaged; for example, with 25
            // samples the loop sums indices 24 down to 5.
            for (int i = m_listSurfaceCoor.Count - 1; i >= m_listSurfaceCoor.Count - 20; i--)
            {
                dSum1 += m_listSurfaceCoor[i];
            }
            m_CreditLevel = 10;
            return dSum1 / 20;
        }
        /// <summary>
        /// 定时检测表面位置
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void UpdatSurfaceCoor(object o, EventArgs e)
        {
            // Only every third call does work: counts 0, 3, 6 and so on pass, and the other calls
            // just increment.
            if (m_nEnterCount % 3 != 0)
            {
                m_nEnterCount++;
                return;
            }
            m_nEnterCount++;
            // Wrapping at 9999 keeps the counter bounded.
            if (m_nEnterCount >= 9999)
                m_nEnterCount = 0;
            // Samples are taken only while the device is ready and following is on.
            if (_deviceControl.StatusMgr.IsReady == false || _deviceControl.OpenOrCloseFollowing == false)
                return;
            double dCurZ = m_ZAxis.CurrentZ;//当前高度
            // The surface estimate is current Z minus the follow height; for example, Z -18 with a
            // follow height of 2 gives -20.
            double dFollowZ = dCurZ - _deviceControl.OtherPrmtMgr.FollowHeight;//板面坐标
            m_listSurfaceCoor.Add(dFollowZ);
            // The list keeps at most the newest 500 samples, and GetSurfaceCoor uses at most the
            // last 20 of them.
            if (m_listSurfaceCoor.Count > 500)
                m_listSurfaceCoor.RemoveRange(0, m_listSurfaceCoor.Count - 500);
            double dTmep = GetSurfaceCoor();
            // The average is published only above 10 samples (levels 3 and 10); with fewer samples
            // the previous surface value stays.
            if (m_CreditLevel >= 3)
            {
                MaterialSurfaceCoor = dTmep;
            }
            m_LastCreditLevel = m_CreditLevel;
        }
        /// <summary>
        /// 检测是否需要改变边沿状态
        /// </summary>
        private void Detect(object o, EventArgs e)
        {
            // An idle channel 0 clears the counter, so an edge is never latched while it is idle.
            if (this.Owner.Channel0.ChannelState == Bravevia.MotionControl.Core.ChannelState.Idle)
            {
                _signalCount = 0;
                return;
            }
            int currentCptValue = _deviceControl.CptValueMgr.CpctValue;
            if (_deviceControl.OpenOrCloseFollowing == false)
            {
                // With following off, an in-edge is a reading below the in-edge reference value
                // that is held for InEdgeDetecDelay.
                if (currentCptValue < _sampleDataManager.GetCptValue(_inEdgeReferHeight))
                {
                    // _signalCount also serves as a latch: -1 means the in-edge is already latched
                    // and -2 the out-edge. A leftover out-edge latch restarts counting at 0.
                    if (_signalCount == -2)
                        _signalCount = 0;
                    // After an in-edge latch the count stays at -1, so the state and the log entry
                    // are not repeated on every tick.
                    if (_signalCount != -1)
                        _signalCount++;
                    const int delayUnit = 2;
                    // Each tick counts as 2 units, so a delay of 10 needs a count of 5. With a
                    // surface at level 3 or above, Z must also be above MaterialSurfaceCoor; with
                    // fewer samples, the Z check is skipped.
                    if (_signalCount * delayUnit >= this._inEdgeDetecDelay
                     && (m_CreditLevel < 3 || (m_CreditLevel >= 3 && m_ZAxis.CurrentZ > MaterialSurfaceCoor))
                        )
                    {
                        // Detect only records the edge here and in the run log; it does not switch
                        // following itself.
                        _edgeState = 1;
                        _signalCount = -1;
                        string log = string.Format("入边：cpt:{0} height:{1}", currentCptValue, _inEdgeReferHeight);
                        RecordData.RecordRunString(log);
                    }
                }
                else
                {
                    // A reading at or above the threshold restarts the count and releases the -1
                    // latch.
                    _signalCount = 0;
                }
            }
            else
            {
                // With following on, an out-edge is a reading at or above the out-edge reference
                // value that is held for OutEdgeDetecDelay.
                if (currentCptValue >= _sampleDataManager.GetCptValue(_outEdgeReferHeight))
                {
                    // This mirrors the in-edge latch: a leftover -1 restarts at 0, and -2 stops
                    // counting after the out-edge is latched.
                    if (_signalCount == -1)
                        _signalCount = 0;
                    if (_signalCount != -2)
                        _signalCount++;
                    const int delayUnit = 2;
                    if (_signalCount * delayUnit >= _outEdgeDetecDelay)
                    {
                        _edgeState = 2;
                        _signalCount = -2;
                        string log = string.Format("出边1：cpt:{0} height:{1}", currentCptValue, _outEdgeReferHeight);
                        RecordData.RecordRunString(log);
                    }
                }
                else
                {
                    // A reading below the out-edge value clears the count and the -2 latch.
                    _signalCount = 0;
                }
                // This is a depth guard independent of capacitance. Once the surface is trusted
                // (level 3 or higher), the edge is forced to out-edge once Z reaches
                // MaxDropDownDis below it. For example,
                // with a surface of -20 and a depth of 2, this happens at Z <= -22.
                if (m_CreditLevel >= 3
                    && m_ZAxis.CurrentZ <= MaterialSurfaceCoor - MaxDropDownDis
                    )
                {
                    // This sets the state without touching _signalCount or logging, so it is
                    // applied again on every tick while Z stays that low.
                    _edgeState = 2;  
                }
            }
        }

        public override void DisposeUnmanagerResource()
        {
            if (IsDisposed)
                return;
            // Removes the DeviceTimer20 handler added in Configure; the IsDisposed check above
            // skips it on a repeated call.
            DeviceTimer20.Instance.RemoveElapsedEventHandler(this.UpdatSurfaceCoor);
            base.DisposeUnmanagerResource();
        }
    }

}
