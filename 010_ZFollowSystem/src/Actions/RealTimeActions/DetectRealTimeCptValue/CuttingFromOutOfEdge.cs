/*
 * Watches the capacitance reading on each DeviceTimer tick to switch following on when
 * FollowReadyStateJudge reports Ready, and to switch it off again once the position passes out
 * beyond the edge. Detect is hooked to the timer only while AllowDetectingGoingInEdge is true. It
 * counts consecutive matching ticks in _signalCount and switches following when that count passes
 * a threshold derived from the sensitivities. The out-edge switch also turns detection off, so
 * each enable covers one in-and-out pass. Configure must run before detection is enabled, because
 * it builds the judge that both the setter and Detect use.
 */
using System;
using ZFollowSystem.DeviceConnect;
using Bravevia.Utility;
using ZFollowSystem.Override;
using ZFollowSystem.Actions.SampleActions;

namespace ZFollowSystem.Actions.RealTimeActions.DetectRealTimeCptValue
{
    /// <summary>
    /// 先入边前移动方向判定
    /// </summary>
    public enum MotionDirection
    {
        Unkown = 0,//未知
        Up,//正在抬起
        Down,//正在下降
    }

    /// <summary>
    /// 跟随就绪状态
    /// </summary>
    public enum FollowReadyState
    {
        Unkown = 0,//未知状态
        Ready,//就绪
        OutUpperLimit,//超出当前位置上边界
        OutLowerLimit,//超出当前位置下边界
    }

    public class CuttingFromOutOfEdge : SubComponent
    {
        private DeviceControl _deviceControl;
        private SampleDataManager _sampleDataManager;
        private FollowReadyStateJudge _followReadyState;

        /// <summary>
        /// 允许检测入边
        /// </summary>
        private bool _allowDetectingGoingInEdge;
        /// <summary>
        /// 入边容差
        /// </summary>
        private double _inEdgeAllowance = 0.5d;
        /// <summary>
        /// 入边灵敏度
        /// </summary>
        private int _goingInEdgeSensitivity = 5;
        /// <summary>
        /// 出边灵敏度
        /// </summary>
        private int _cuttingOutEdgeSensitivity = 5;
        /// <summary>
        /// 出边跳变距离
        /// </summary>
        private double _cuttingOutEdgeJumpyDist = 2d;
        /// <summary>
        /// 计数
        /// </summary>
        private int _signalCount = 0;

        #region 公共属性
        /// <summary>
        /// 允许检测进入边沿
        /// </summary>
        public bool AllowDetectingGoingInEdge
        {
            get
            {
                return _allowDetectingGoingInEdge;
            }
            set
            {
                // Reset runs before the unchanged-value check, so writing even the current value
                // clears the tick count and the judge's state.
                Reset();
                if (_allowDetectingGoingInEdge == value)
                    return;
                _allowDetectingGoingInEdge = value;
                if (value == true)
                {
                    // Subscribing here and unsubscribing on false means Detect runs only while
                    // detection is allowed.
                    DeviceTimer.Instance.AddElapsedEventHandler(Detect);
                    // Detect switches the judge to the out-edge allowance once following is on, so
                    // enabling puts the in-edge allowance back for the next pass; this line needs
                    // the judge that Configure creates.
                    _followReadyState.DistanceAllowance = CuttingInEdgeAllowance;
                }
                else
                {
                    DeviceTimer.Instance.RemoveElapsedEventHandler(Detect);
                }
            }
        }
        /// <summary>
        /// 入边容差
        /// </summary>
        public double CuttingInEdgeAllowance
        {
            get
            {
                return _inEdgeAllowance;
            }
            set
            {
                // A value that CheckScope rejects leaves the old allowance in place; the accepted
                // range is 0 to 5.
                if (ParameterScope.CheckScope(value, 0, 5, "入边容差") == false)
                    return;
                _inEdgeAllowance = value;
            }
        }
        /// <summary>
        /// 入边灵敏度
        /// </summary>
        public int CuttingInEdgeSensitivity
        {
            get
            {
                return _goingInEdgeSensitivity;
            }
            set
            {
                // The 1..10 range keeps Detect's in-edge threshold, 100 - 10 × sensitivity,
                // between 90 and 0.
                if (ParameterScope.CheckScope(value, 1, 10, "入边灵敏度") == false)
                    return;
                _goingInEdgeSensitivity = value;
            }
        }
        /// <summary>
        /// 出边灵敏度
        /// </summary>
        public int CuttingOutEdgeSensitivity
        {
            get
            {
                return _cuttingOutEdgeSensitivity;
            }
            set
            {
                // The 1..10 range keeps Detect's out-edge threshold, 10 - sensitivity, between 9
                // and 0.
                if (ParameterScope.CheckScope(value, 1, 10, "出边灵敏度") == false)
                    return;
                _cuttingOutEdgeSensitivity = value;
            }
        }
        /// <summary>
        /// 出边跳变距离
        /// </summary>
        private double CuttingOutEdgeAllowance
        {
            get
            {
                return _cuttingOutEdgeJumpyDist;
            }
            set
            {
                // The property is private, but InitializeParameter exposes it as
                // CuttingOutEdgeAllowance, so this 0..20 check still guards writes made through
                // the parameter tree.
                if (ParameterScope.CheckScope(value, 0, 20, "判断出边的跳变距离") == false)
                    return;
                _cuttingOutEdgeJumpyDist = value;
            }
        }
        #endregion

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // This toggle is registered on the state node and the tunables on nnt; its setter goes
            // through the property, so a change subscribes or unsubscribes Detect at once.
            state.CreateParamterNode(
                            "AllowDetectingGoingInEdge",
                            () => { return AllowDetectingGoingInEdge; },
                            (d) => { AllowDetectingGoingInEdge = d; },
                            () =>
                            {
                                return new ParameterProperty
                                {
                                    EffectTime = ParameterEffectTime.Now,
                                    Name = "开启板外切割行为",
                                    Desc = "随动没有开的情况下，检测电容值变成跟随高度处的电容值就认为是入边了"
                                };
                            }
                            );

            nnt.CreateParamterNode(
                            "CuttingInEdgeSensitivity",
                            () => { return CuttingInEdgeSensitivity; },
                            (d) => { CuttingInEdgeSensitivity = d; },
                            () =>
                            {
                                return new ParameterProperty
                                {
                                    EffectTime = ParameterEffectTime.Now,
                                    Name = "板外切割时入边灵敏度",
                                    Desc = "敏度范围[1-10],灵敏度值越高越容易判断成入边"
                                };
                            }
                            );
            nnt.CreateParamterNode(
                           "CuttingOutEdgeSensitivity",
                           () => { return CuttingOutEdgeSensitivity; },
                           (d) => { CuttingOutEdgeSensitivity = d; },
                           () =>
                           {
                               return new ParameterProperty
                               {
                                   EffectTime = ParameterEffectTime.Now,
                                   Name = "板外切割时出边灵敏度",
                                   Desc = "敏度范围[1-10],灵敏度值越高越容易判断成出边"
                               };
                           }
                           );
            nnt.CreateParamterNode(
            "CuttingInEdgeAllowance",
                ParameterUnit.Length,
                () => { return CuttingInEdgeAllowance; },
                (d) => { CuttingInEdgeAllowance = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "板外切割时入边容差",
                        Desc = "与跟随高度处的位置比较，当前位置在容差范围内时认为入边了"
                    };
                }
            );
            nnt.CreateParamterNode(
            "CuttingOutEdgeAllowance",
                ParameterUnit.Length,
                () => { return CuttingOutEdgeAllowance; },
                (d) => { CuttingOutEdgeAllowance = d; },
                () =>
                {
                    return new ParameterProperty
                    {
                        EffectTime = ParameterEffectTime.Now,
                        Name = "板外切割时出边容差",
                        Desc = "与跟随高度处的位置比较，当前位置在容差范围外时认为出边了"
                    };
                }
            );
        }

        public override void Configure()
        {
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _sampleDataManager = Owner.GetSubComponent<SampleDataManager>();
            // The judge shares the sample data and device control used by Detect; until this line
            // runs, the setter's allowance assignment has no judge to use.
            _followReadyState = new FollowReadyStateJudge(_sampleDataManager, _deviceControl);

            //跟随关闭时，同时关闭板外行为
            _deviceControl.IsInFollowChanged += e =>
                {
                    // Following being switched off ends detection as well, which unhooks Detect
                    // and resets the count.
                    if (e.FirstArg == false)//跟随关闭了
                        AllowDetectingGoingInEdge = false;
                };

            base.Configure();
        }

        /// <summary>
        /// 检测是否需要长开跟随
        /// 跟随没开：实际电容 <= 跟随高度处的电容 + 容差
        /// </summary>
        private void Detect(object o, EventArgs e)
        {
            int currentCptValue = _deviceControl.CptValueMgr.CpctValue;
            // With following off, Detect looks for the in-edge; with following on, it looks for
            // the out-edge.
            if (_deviceControl.OpenOrCloseFollowing == false)
            {
                if (FollowReadyState.Ready == _followReadyState.JudgeState(currentCptValue))
                {
                    // Counts consecutive Ready ticks; any other state clears the count in the else
                    // branch.
                    _signalCount++;
                    // For example, sensitivity 5 needs a count above 50, which is 51 Ready ticks
                    // in a row; sensitivity 10 needs a count above 0, so a single tick is enough.
                    if (_signalCount > (100 - CuttingInEdgeSensitivity * 10))
                    {
                        _deviceControl.OpenOrCloseFollowing = true;
                        // Clearing the count here lets the out-edge branch start its own count
                        // from zero on the next tick.
                        _signalCount = 0;
                    }
                }
                else
                    _signalCount = 0;
            }
            else//跟随已经开启
            {
                // From here on the judge compares against the out-edge jump distance; the setter
                // restores the in-edge allowance on the next enable.
                _followReadyState.DistanceAllowance = CuttingOutEdgeAllowance;
                // Both conditions must hold on the same tick: a falling reading and a state above
                // the upper limit.
                if (MotionDirection.Down == _followReadyState.JudgeCptValueDirection(currentCptValue)//电容值下降
                    && FollowReadyState.OutUpperLimit == _followReadyState.JudgeState(currentCptValue)//当前位置高于跟随高度，表示已经切出了边沿
                    )
                {
                    _signalCount++;
                    // For example, sensitivity 5 needs a count above 5, which is 6 matching ticks
                    // in a row.
                    if (_signalCount > (10 - CuttingOutEdgeSensitivity))
                    {
                        _deviceControl.OpenOrCloseFollowing = false;
                        // Disabling calls Reset and unhooks Detect, so this is the last tick
                        // handled and the count is cleared there.
                        AllowDetectingGoingInEdge = false;//关闭检测
                    }
                }
                else
                    _signalCount = 0;
            }
        }

        /// <summary>
        /// 复位
        /// </summary>
        private void Reset()
        {
            // The null check covers calls made before Configure has built the judge.
            _signalCount = 0;
            if (_followReadyState != null)
                _followReadyState.Reset();
        }
    }
}
