/*
 * Drives one Z axis through the channel's incremental-motion component. Targets in work or machine
 * coordinates become relative moves, and timed piercing moves derive their speed from height and
 * time. Initialize resolves the axis, feedback, work coordinate system, incremental motion and
 * ready bit port, and registers parameter and dynamic nodes. Configure must come after Initialize;
 * it hooks the motion events and the multimedia timer. The motion events toggle a static ready
 * flag shared by every instance. On each timer tick, that flag is used to start the next segment
 * of a segmented pierce, is mirrored to the ready port and, when the channel is idle, allows the
 * axis position to be pulled back to the feedback.
 */
using System;

using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;
using Bravevia.Utility;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CZMotionImpOtherComponent : MCAbstractComponent<Channel>, IZMotion
    {
        /// <summary>
        /// Sentinel meaning no value. The coordinate conversions return it when they cannot
        /// convert, and passing it as a velocity asks MoveGivenDis for the configured Z velocity;
        /// it is checked with exact equality.
        /// </summary>
        protected const double INVALID_VALUE = 1.2345678987654321e-123;

        protected int          m_nAxisIndex;        //轴号 
        protected IMCBitPort   m_pZPosReady;        //Z轴到位标志位
        /// <summary>
        /// Static, so every instance shares it: NextReady sets it, Entering clears it, and the
        /// timer reads it.
        /// </summary>
        protected static bool  m_bNextReady = true; //切段使能标志位
        protected double       m_nFeedbackTolerance;//反馈容差
        protected PhysicalAxis  m_pAxis;            //轴指针
        protected AxisFeedback  m_pFeedback;        //反馈
        protected GWorkcoor     m_pWorkcoor;        //工件坐标系
        protected IIncreaseMotion  m_pIncreaseMotion;   //增量运动
        protected double m_nVelocity;    //设置Z轴运动速度

        protected double m_nConPerHeight;//真空下压提升高度
        protected int    m_nConPerTime;  //真空下压时间
        protected double m_nSegPerHeight;//模式下压提升高度
        protected int    m_nSegPerTime;  //模式下压时间
        protected int    m_nSegperSegments;//循环段数
        /// <summary>
        /// Set by DoSegPerAction and consumed one segment per timer tick by OnMmTimerElapsed.
        /// </summary>
        protected int    m_nSegLeft;       //分段穿孔余下的段数
        protected double m_nSegDistance;   //分段穿孔每段的距离
        protected double m_nSegVelocity;   //分段穿孔的速度

        public CZMotionImpOtherComponent()
        {
            try
            {
                m_nAxisIndex        = 0;
                m_nFeedbackTolerance= 0.001d;
                m_pAxis             = null;
                m_pFeedback         = null;
                m_nVelocity         = 30d;
            }
            catch
            {
                // Releases base resources before the exception propagates.
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Z轴安全高度上抬动作 
        /// </summary>
        /// <param name="nDistance_">上抬位移</param>
        /// <param name="nVelocity_">位移速度</param>
        public virtual void ZUpSafeHeight(double nDistance_, double nVelocity_) 
        {
            MoveGivenDis(nDistance_, nVelocity_);
        }
 
        public virtual double GetVelocity()
        {
            return m_nVelocity;
        }

       
        public virtual void SetVelocity(double nSpeed_)
        {
            // Accepts 0.001 up to the axis MaxVelocity inclusive; m_pAxis is read here, so
            // Initialize must have run first.
            if (!(nSpeed_ < 0.001d) && !(nSpeed_ > m_pAxis.MaxVelocity))
            {
                m_nVelocity = nSpeed_;   
                return; 
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nSpeed_, 0.001d, m_pAxis.MaxVelocity);
            }
        }
        /// <summary>
        /// Stores the value without the range check that SetVelocity applies.
        /// </summary>
        public virtual void InitializeVelocity(double nSpeed_)
        {
            m_nVelocity = nSpeed_;
        }
        public double GetFBTolerance()
        {
            return m_nFeedbackTolerance;
        }
        public void SetFBTolerance(double nTolerance_)
        {
            // Accepts 0 to 10000 inclusive; _AdjustPosition tolerates this much gap between the
            // feedback and the axis position before it corrects the axis.
            if (!(nTolerance_ < 0.0d) && !(nTolerance_ > 10000d))
            {
                m_nFeedbackTolerance = nTolerance_;
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nTolerance_, 0.0d, 10000d);
            }
        }
        public double GetPosition()
        {
            double  val;

            // A nonzero dividing ratio selects the feedback position; otherwise the axis's own
            // position is returned, so _AdjustPosition then sees no difference.
            if (m_pFeedback.FrequencyDividingRatio != 0.0d)
            {
                val = m_pFeedback.Position;
            }
            else
            {
                val = m_pAxis.Position;
            }
            return val;
        }

        public double GetConPerHeight()
        {
            return m_nConPerHeight;
        }
        public int GetConPerTime()
        {
            return m_nConPerTime;
        }
        public double GetSegPerHeight()
        {
            return m_nSegPerHeight;
        }
        public int GetSegPerTime()
        {
            return m_nSegPerTime;
        }
        public int GetSegPerSegments()
        {
            return m_nSegperSegments;
        }
        
        public override void Initialize()
        {
            ParameterCategoryNode  parameterNodes;
            ParameterCategoryNode  dynamicNodes;

            //初始化反馈、工件坐标系和增量运动
            m_pZPosReady = RefBitPortManager.GetBitPort("MotionReady");
            m_pAxis      = RefComponentManager.GetComponent<PhysicalAxis>("Axis");
            m_pFeedback  = RefComponentManager.GetComponent<AxisFeedback>("Feedback");
            m_pWorkcoor  = RefComponentManager.GetComponent<GWorkcoor>("Workcoor");
            m_pIncreaseMotion = RefComponentManager.GetComponent<IncreaseMotion>("IncreaseMotion");
            // Linear search for m_pAxis in the channel's axes. If found, the index is its slot; if
            // absent, the loop stops with the index equal to Axes.Length; with no axes it stays 0.
            // Example: with m_pAxis as the third of three axes, the index is 2.
            m_nAxisIndex = 0;
            if (m_nAxisIndex < this.Owner.Axes.Length)
            {
                while (m_pAxis != Owner.Axes[m_nAxisIndex])
                {
                    m_nAxisIndex = m_nAxisIndex + 1;
                    if (m_nAxisIndex >= Owner.Axes.Length)
                    {
                        break;
                    }
                }
            }
            //注册参数配置树结点
            parameterNodes=MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
            // FBTolerance and Velocity are editable parameters routed through the range-checked
            // setters; the dynamic nodes below are read-only views of the position and the last
            // piercing values.
            parameterNodes.CreateParamterNode<double>(
                "FBTolerance",ParameterUnit.Length,
                () =>this.GetFBTolerance(),
                value_ =>this.SetFBTolerance(value_),
                ()=> this.GetFBToleranceProperty());
            parameterNodes.CreateParamterNode<double>(
                "Velocity", ParameterUnit.VelocitySecond,
                () => this.GetVelocity(),
                value_ => this.SetVelocity(value_),
                value_ => this.InitializeVelocity(value_),
                () => this.GetVelocityProperty(),
                (Func<IParameterVerify>)null);
            dynamicNodes=MCRuntime.Instance.DataManager.Dynamic.Create(this.Name);
            dynamicNodes.CreateParamterNode<double>("Position", ParameterUnit.Length,() => this.GetPosition()); 
            dynamicNodes.CreateParamterNode<double>("ConPerHeight", ParameterUnit.Length, () => this.GetConPerHeight());
            dynamicNodes.CreateParamterNode<int>("ConPerTime", ParameterUnit.Time, () => this.GetConPerTime());
            dynamicNodes.CreateParamterNode<double>("SegPerHeight", ParameterUnit.Length, () => this.GetSegPerHeight());
            dynamicNodes.CreateParamterNode<int>("SegPerSegments", ParameterUnit.None, () => this.GetSegPerSegments());
            dynamicNodes.CreateParamterNode<int>("SegPerTime", ParameterUnit.Time, () => this.GetSegPerTime());
            base.Initialize();
        }
        public override void UnInitialize()
        {
            // Detaches the timer handler so ticks stop reaching this component.
            Owner.Owner.MultimediaTimer.Elapsed -= new EventHandler(OnMmTimerElapsed);
            base.UnInitialize();
        }
        public override void Configure()
        {
            // Reads m_pIncreaseMotion, so Initialize must have run first.
            m_pIncreaseMotion.NextReady+= _NextReady;
            m_pIncreaseMotion.Entering +=_Entering;
            Owner.Owner.MultimediaTimer.Elapsed += new EventHandler(OnMmTimerElapsed);
            MCRuntime.Instance.Application.Loaded += new EventHandler<EventArgs>(OnLoad);
            
        }
        public static void OnLoad(object sender_, EventArgs e_)
        {
             Object HomeFileObject;

             HomeFileObject = ((AbstractTask)MCRuntime.Instance.CurrentKernel.Channels[1].GetComponent("Task1")).CodeFileInformation;
        }
        public virtual void MoveToFixPosW(double nWorkcoor_, double nVelocity_)
        {
            // When no work coordinate system exists, the conversion yields INVALID_VALUE and
            // MoveToFixPosM then does nothing.
            MoveToFixPosM(_WorkCoorToMachCoor(nWorkcoor_), nVelocity_);
        }

        public virtual void MoveToFixPosM(double nMachcoor_, double nVelocity_)
        {
            if (INVALID_VALUE == nMachcoor_)
            {
                return;
            }
            // Turns the absolute target into a relative move: a target of 50 with the axis at 42
            // moves +8.
            MoveGivenDis(nMachcoor_ - GetPosition(), nVelocity_);
        }

        /// <summary>
        /// Z轴以步进运动移动指定距离；速度为 INVALID_VALUE 或负数时用Z轴速度参数
        /// </summary>
        public virtual void MoveGivenDis(double nDistance_, double nVelocity_)
        {
            // Example: INVALID_VALUE or -1 both fall back to m_nVelocity, which is 30 from the
            // constructor.
            if (nVelocity_ == INVALID_VALUE || nVelocity_ < 0)
            {
                nVelocity_ = GetVelocity();
            }
            // Skips moves smaller than 1e-9 in size. It also skips the move when the incremental
            // motion is not entered and entering fails.
            if (System.Math.Abs(nDistance_) < 1e-9 || (!m_pIncreaseMotion.IsEntered && !m_pIncreaseMotion.Enter()))
            {
                return;
            }
            // Distance is passed as a magnitude and the sign picks the direction, so -3 becomes
            // Distance 3 in the Negative direction.
            m_pIncreaseMotion.Distance = System.Math.Abs(nDistance_);
            m_pIncreaseMotion.Velocity = nVelocity_;
            m_pIncreaseMotion.RunAxis(nDistance_ > 0 ? Direction.Positive : Direction.Negative, m_nAxisIndex);
        }

        // 渐进穿孔：用指定的时间（毫秒）移动指定的高度
        public virtual void DoConPerAction(double nHeight_, int nTime_)
        {
            m_nConPerHeight = nHeight_;
            m_nConPerTime = nTime_;
            // Speed is height over time in seconds: height 5 over 2000 ms gives 5 * 1000 / 2000 =
            // 2.5 per second. A time of zero or less sends INVALID_VALUE, so the configured
            // velocity is used.
            MoveGivenDis(nHeight_, nTime_ > 0 ? System.Math.Abs(nHeight_) * 1000 / nTime_ : INVALID_VALUE);
        }

        // 分段穿孔：高度和时间平分为若干段，各段速度相同，一段走完（切段使能）再走下一段（定时器中接续）
        public virtual void DoSegPerAction(double nHeight_, int nTime_, int nSegments_)
        {
            // The count is clamped to at least 1 for the arithmetic, while m_nSegperSegments keeps
            // the raw value for the dynamic node.
            int nSegments = nSegments_ > 1 ? nSegments_ : 1;
            m_nSegPerHeight = nHeight_;
            m_nSegPerTime = nTime_;
            m_nSegperSegments = nSegments_;
            m_nSegDistance = nHeight_ / nSegments;
            // Uses the full height over the full time, so every segment moves at the continuous
            // speed. For height 6, time 3000 ms and 3 segments, each segment covers 2 at 6 * 1000
            // / 3000 = 2 per second, about 1000 ms per segment.
            m_nSegVelocity = nTime_ > 0 ? System.Math.Abs(nHeight_) * 1000 / nTime_ : INVALID_VALUE;
            MoveGivenDis(m_nSegDistance, m_nSegVelocity);
            // Only the first segment starts here; the remaining count is left for the timer, which
            // issues one more per tick once the ready flag is set again.
            m_nSegLeft = nSegments - 1;
        }

        /// <summary>
        /// Z轴到位信号跟随步进运动的完成；空闲时按反馈校正轴位置
        /// </summary>
        protected void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // At most one segment is started per tick, and only while the shared flag is set.
            if (m_nSegLeft > 0 && m_bNextReady)
            {
                m_nSegLeft = m_nSegLeft - 1;
                MoveGivenDis(m_nSegDistance, m_nSegVelocity);
            }
            if (m_pZPosReady != null)
            {
                // The port is written after any segment issued in this tick.
                m_pZPosReady.Value = m_bNextReady;
            }
            // Position correction runs only when no move is pending and the channel is idle.
            if (m_bNextReady && m_pFeedback != null && Owner.ChannelState == ChannelState.Idle)
            {
                _AdjustPosition();
            }
        }

        public ParameterProperty GetFBToleranceProperty()
        {
            // Takes effect at load and is editable at manufacturer level, while the velocity
            // property below is at manager level.
            return new ParameterProperty { Name = "Z轴反馈误差", Desc = "Z轴到位时允许的反馈误差", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetVelocityProperty()
        {
            return new ParameterProperty { Name = "Z轴速度", Desc = "Z轴定位速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        protected void _UpdateAxis()
        {
            m_pAxis.UpateAxis();
        }
        protected Double _GetCurWorkCoor()
        {
            double[] nTempValue;

            double  nMachcoor;

             nMachcoor = GetPosition();
            // An INVALID_VALUE position is passed through rather than converted.
            if (INVALID_VALUE == nMachcoor)
            {
                return INVALID_VALUE;
            }
            // Conversion is given one slot per axis with only this axis set, and this axis
            // coordinate is read back.
            nTempValue = new double[Owner.Axes.Length];
            nTempValue[m_nAxisIndex] = nMachcoor;
            return m_pWorkcoor.MachCoorToWorkCoor(nTempValue)[m_nAxisIndex];
        }
        protected Double _WorkCoorToMachCoor(double nWorkCoor_)
        {
            int AxisIndex;
            double[] nMachcoor = null;

            if (m_pWorkcoor == null)
            {
                return INVALID_VALUE;
            }
            if (INVALID_VALUE == nWorkCoor_)
            {
                return INVALID_VALUE;
            }
            // Repeats the index search from Initialize against the current axis list.
            AxisIndex = 0;
            if (AxisIndex < Owner.Axes.Length)
            {
                while (m_pAxis != Owner.Axes[AxisIndex])
                {
                    AxisIndex = AxisIndex + 1;
                    if (AxisIndex >= Owner.Axes.Length)
                    {
                        break;
                    }
                }
            }
            // Resizing the null array allocates a zeroed array with one slot per axis; only this
            // axis's slot is filled before conversion and read back after.
            System.Array.Resize(ref nMachcoor, Owner.Axes.Length);
            nMachcoor[AxisIndex]=nWorkCoor_;
            return m_pWorkcoor.WorkCoorToMachCoor(nMachcoor)[AxisIndex];
        }
        protected void _AdjustPosition()
        {
            double nMachcoor;
            double nPosDiff;

            nMachcoor = GetPosition();
            // Example: with tolerance 0.001, feedback 10.005 and axis 10.000 differ by 0.005, so
            // the axis is set to 10.005.
            nPosDiff = System.Math.Abs(nMachcoor-m_pAxis.Position);
            if (nPosDiff > m_nFeedbackTolerance)
            {
                m_pAxis.Position = nMachcoor;
                // The axis update is queued on the application through BeginCall instead of
                // running inside the timer callback.
                MCRuntime.Instance.Application.BeginCall(new Action(this._UpdateAxis), null);
            }
        }
        /// <summary>
        /// NextReady marks the incremental move finished and Entering marks a new one starting;
        /// together they gate segment continuation in OnMmTimerElapsed.
        /// </summary>
        protected static void _NextReady(Object sender_,MotionNextReadyEventArgs e_)
        {
            m_bNextReady = true;
        }
        protected static void _Entering(Object sender_, EventArgs e_)
        {
            m_bNextReady = false;
        }
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
        {
            // Both paths only forward the flag to the base class.
            if (explicitDisposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
