/*
 * Compares the feedback positions of two encoders on the Y axis and records a warning code when
 * they drift apart by more than an allowed gap. Y1 is read through the shared feedback component's
 * axis-1 count, and Y2 is read from a separate AxisFeedback. Configure looks up both feedbacks,
 * forces enable off when no Y2 feedback exists, hooks the Y axis reference-point event and
 * subscribes to the kernel's multimedia timer. On each tick the handler adds the timer interval to
 * a counter; once the counter reaches the idle or running period, it compares the two positions
 * against the idle or running gap. Reaching the reference point stores both raw counts as bases,
 * so positions are measured from there, and clears the warning.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CDbYErrorDetectComponent
        : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Shared feedback component that supplies the Y1 raw count (slot 1) and the Y
        /// frequency-dividing ratio. It stays null until Configure, and the timer check returns
        /// early while it is null.
        /// </summary>
        protected CFeedbackComponent m_pFeedbackComponent;

        /// <summary>
        /// 配置指定为Y2的轴的编码器反馈（RefComponent Y2Feedback）
        /// </summary>
        protected AxisFeedback m_pY2Feedback;

        /// <summary>
        /// 是否使能
        /// </summary>
        protected bool m_nEnbale;

        /// <summary>
        /// Y1 Y2方向是否一致，true-相同，false-相反
        /// </summary>
        protected bool m_bSameDirection;

        /// <summary>
        /// 0 无警告
        /// 1 停止Y1Y2警告
        /// 2 运行Y1Y2警告
        /// 3 停止Y3Y4警告
        /// 4 运行Y3Y4警告
        /// </summary>
        protected int m_nTypeWarning;

        /// <summary>
        /// 空闲检查定时器
        /// </summary>
        protected int m_nIdleDetectInterval;

        /// <summary>
        /// 运行检查定时器
        /// </summary>
        protected int m_nRunningDetectInterval;

        /// <summary>
        ///  Y1Y2空闲最大缝隙（下为偶）
        /// </summary>
        protected double m_nY1Y2IdleSpace;

        /// <summary>
        /// Y1Y2运行缝隙
        /// </summary>
        protected double m_nY1Y2RunningSpace;

        /// <summary>
        /// Raw Y1 and Y2 counts captured when the Y axis reaches its reference point; each feedback
        /// position is the current count minus its base. Both start at zero and are also writable
        /// as parameters.
        /// </summary>
        protected int m_nY1BaseCount;
        protected int m_nY2BaseCount;

        public CDbYErrorDetectComponent()
        {
            bool bReturn = false;
            try
            {
                // Enable starts true; Configure passes it through SetEnable, so it stays on only with
                // a double-Y configuration.
                m_nEnbale = true;
                m_bSameDirection = false;
                m_nTypeWarning = 0;

                // Default allowed gaps of 3 in the length unit; Initialize exposes both with the
                // (0,100) verify range.
                m_nY1Y2IdleSpace = 3;
                m_nY1Y2RunningSpace = 3;

                // Check periods in the same units as the multimedia timer's Interval, which the
                // handler adds to m_nDetectTicks on every tick.
                m_nIdleDetectInterval = 2000;
                m_nRunningDetectInterval = 4000;

                m_pFeedbackComponent = null;

                bReturn = true;
            }
            finally
            {
                if (bReturn == false)
                {
                    Dispose(true);
                }
            }
        }

        #region 外部接口

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode nodeParameter = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            nodeParameter.CreateParamterNode<bool>("Enable", ParameterUnit.None, GetEnable, SetEnable, GetEnableProperty);
            nodeParameter.CreateParamterNode<bool>("SameDirection", ParameterUnit.None, GetSameDirection, SetSameDirection, GetSameDirectionProperty);
            nodeParameter.CreateParamterNode<double>("Y1Y2IdleSpace", ParameterUnit.Length, GetY1Y2IdleSpace, SetY1Y2IdleSpace, GetY1Y2IdleSpaceProperty, GetY1Y2IdleSpaceVerify);
            nodeParameter.CreateParamterNode<double>("Y1Y2RunningSpace", ParameterUnit.Length, GetY1Y2RunningSpace, SetY1Y2RunningSpace, GetY1Y2RunningSpaceProperty, GetY1Y2RunningSpaceVerify);
            nodeParameter.CreateParamterNode<int>("Y1BaseCount", GetY1BaseCount, SetY1BaseCount);
            nodeParameter.CreateParamterNode<int>("Y2BaseCount", GetY2BaseCount, SetY2BaseCount);

            // Warning gets only a getter, so it is read-only from outside; only the timer check
            // and the reference-point handler change it.
            MCRuntime.Instance.DataManager.Dynamic.Create(Name).CreateParamterNode<int>("Warning", ParameterUnit.None, GetWarning);
            
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetSameDirection()
        {
            return m_bSameDirection;
        }
        public void SetSameDirection([MarshalAs(UnmanagedType.U1)]bool bValue_)
        {
            m_bSameDirection = bValue_;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEnable()
        {
            return m_nEnbale;
        }
        /// <summary>
        /// Enable can be true only when the Y2Feedback reference resolves. Otherwise any request,
        /// including true, stores false, which makes the timer handler return early.
        /// </summary>
        public void SetEnable([MarshalAs(UnmanagedType.U1)]bool bValue_)
        {
            if (IsDoubleYConfig())
            {
                m_nEnbale = bValue_;
            }
            else
            {
                m_nEnbale = false;
            }
        }

        public int GetWarning()
        {
            return m_nTypeWarning;
        }

        public double GetY1Y2IdleSpace()
        {
            return m_nY1Y2IdleSpace;
        }
        public void SetY1Y2IdleSpace(double nIdleSpace_)
        {
            m_nY1Y2IdleSpace = nIdleSpace_;
        }
        public IParameterVerify GetY1Y2IdleSpaceVerify()
        {
            return ParameterVerifyFactory.Create("(0,100)");
        }

        public double GetY1Y2RunningSpace()
        {
            return m_nY1Y2RunningSpace;
        }
        public void SetY1Y2RunningSpace(double nRunningSpace_)
        {
            m_nY1Y2RunningSpace = nRunningSpace_;
        }
        public IParameterVerify GetY1Y2RunningSpaceVerify()
        {
            return ParameterVerifyFactory.Create("(0,100)");
        }

        public int GetY1BaseCount()
        {
            return m_nY1BaseCount;
        }
        public void SetY1BaseCount(int nValue_)
        {
            m_nY1BaseCount = nValue_;
        }
        public int GetY2BaseCount()
        {
            return m_nY2BaseCount;
        }
        public void SetY2BaseCount(int nValue_)
        {
            m_nY2BaseCount = nValue_;
        }

        /// <summary>
        /// Y1 position = PerPulse of kernel axis 1 × (count − base) × Y ratio. Example: count 5000,
        /// base 1000, ratio 1 and PerPulse 0.001 give 4.0. Needs m_pFeedbackComponent, which
        /// Configure sets.
        /// </summary>
        public double GetY1FeedbackPos()
        {
            CFeedbackComponent pComp = m_pFeedbackComponent;
            int nRealCount = pComp.GetCountInSWAxis1();
            double nReturn = Owner.Axes[1].PerPulse * ((nRealCount - m_nY1BaseCount) * pComp.GetFDRY());
            return nReturn;
        }

        public void SetY1FeedbackPos(double nRunningSpace_)
        {
        }

        public ParameterProperty GetY1FeedbackPosProperty()
        {
            return new ParameterProperty
            {
                Name = "Y1编码器反馈",
                Desc = "Y1编码器反馈",
                EffectTime = ParameterEffectTime.Load,
                Level = ParameterLevel.Manager
            };
        }

        /// <summary>
        /// Uses the same formula as Y1, but with Y2's own count and base, and negates it when the
        /// encoders count in opposite directions. Example: count −3990, base 0, opposite direction,
        /// ratio 1 and PerPulse 0.001 give 3.99, within 0.01 of a Y1 of 4.0.
        /// </summary>
        public double GetY2FeedbackPos()
        {
            int nDirection = 1;

            if (!m_bSameDirection)
            {
                nDirection = -nDirection;//反向了乘-1
            }

            CFeedbackComponent pComp = m_pFeedbackComponent;
            int nRealCount = m_pY2Feedback.CountInSW;
            double nReturn = Owner.Axes[1].PerPulse * ((nRealCount - m_nY2BaseCount) * nDirection * pComp.GetFDRY());
            return nReturn;
        }

        public void SetY2FeedbackPos(double nRunningSpace_)
        {

        }

        public ParameterProperty GetY2FeedbackPosProperty()
        {
            return new ParameterProperty
            {
                Name = "Y2编码器反馈",
                Desc = "Y2编码器反馈",
                EffectTime = ParameterEffectTime.Load,
                Level = ParameterLevel.Manager
            };
        }

        /// <summary>
        /// Removes the timer handler added in Configure so no check runs after uninitialization.
        /// </summary>
        public override void UnInitialize()
        {
            Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            base.UnInitialize();
        }

        /// <summary>
        /// Only a change to referenced resets state. Both current raw counts become the new bases,
        /// so both positions read 0 right after, and any latched warning returns to 0. Losing the
        /// reference changes nothing.
        /// </summary>
        public void ReferencePointChangedY(object sender_, ReferencePointChangedEventAgrs e_)
        {
            if (e_.NewIsRefered)
            {
                CFeedbackComponent pComp = m_pFeedbackComponent;
                m_nY1BaseCount = pComp.GetCountInSWAxis1();
                m_nY2BaseCount = m_pY2Feedback.CountInSW;

                m_nTypeWarning = 0;
            }
        }

        #endregion

        public ParameterProperty GetEnableProperty()
        {
            return new ParameterProperty { Name = "双Y误差检测", Desc = "是否检测Y1、Y2的反馈误差（仅双Y配置时可打开）", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetSameDirectionProperty()
        {
            return new ParameterProperty { Name = "Y1Y2方向相同", Desc = "Y2编码器的计数方向是否与Y1相同", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetY1Y2IdleSpaceProperty()
        {
            return new ParameterProperty { Name = "Y1Y2空闲最大误差", Desc = "空闲时Y1、Y2反馈位置允许的最大差", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetY1Y2RunningSpaceProperty()
        {
            return new ParameterProperty { Name = "Y1Y2运行最大误差", Desc = "运行时Y1、Y2反馈位置允许的最大差", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        /// <summary>
        /// 配置指定了Y2的编码器反馈（RefComponent Y2Feedback）时为双Y配置
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsDoubleYConfig()
        {
            return RefComponentManager.GetComponent<AxisFeedback>("Y2Feedback") != null;
        }

        public override void Configure()
        {
            m_pFeedbackComponent = RefComponentManager.GetComponent<CFeedbackComponent>("Feedback");
            m_pY2Feedback = RefComponentManager.GetComponent<AxisFeedback>("Y2Feedback");
            SetEnable(m_nEnbale);
            IReferencePoint pReferenceY = Owner.Axes[1] as IReferencePoint;
            // The handler needs both a Y2 feedback and an axis 1 that raises reference-point
            // events; otherwise the bases keep their parameter values.
            if (pReferenceY != null && m_pY2Feedback != null)
            {
                pReferenceY.ReferencePointChanged += ReferencePointChangedY;
            }
            Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;
        }

        /// <summary>
        /// 空闲时每 2 秒、运行时每 4 秒比较一次 Y1、Y2 的反馈位置，差超过允许值时记下警告
        /// </summary>
        public void OnMmTimerElapsed(object sender_, System.EventArgs e_)
        {
            // Running or idle is decided again on each tick, so both the period and the gap follow
            // the present state. A counter already past 2000 fires at once if the channel stops
            // before the count reaches 4000.
            bool bRunning = ChannelStateHelper.IsRunning(MCRuntime.Instance.CurrentKernel.CurrentChannel.ChannelState);
            // The counter keeps growing even while disabled; it is reset only when a check
            // actually runs.
            m_nDetectTicks += (int)Owner.MultimediaTimer.Interval;
            if (!m_nEnbale || m_pFeedbackComponent == null || m_nDetectTicks < (bRunning ? m_nRunningDetectInterval : m_nIdleDetectInterval))
            {
                return;
            }
            m_nDetectTicks = 0;
            // Example: idle, Y1 4.0, Y2 0.5 and gap 3 give 3.5 > 3, so the warning becomes 1. The
            // warning stays latched: a later check within the gap does not clear it, only a new
            // reference point does.
            if (System.Math.Abs(GetY1FeedbackPos() - GetY2FeedbackPos()) > (bRunning ? m_nY1Y2RunningSpace : m_nY1Y2IdleSpace))
            {
                m_nTypeWarning = bRunning ? 2 : 1;
            }
        }

        private int m_nDetectTicks;

        #region IMCDisposable 成员

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {

                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {

                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion
    }
}
