/*
 * Keeps quadrant error compensation settings for the X, Y and Z axes, each split into a positive
 * and a negative direction with four values (compensation, delay, compensating time and touch
 * rate), plus an enable flag. Initialize publishes every setting to the runtime parameter tree.
 * Each parameter name is bound to its getter, its setter, a property description and, for the
 * numeric settings, a range verifier. Separately, the constructor creates a native compensator
 * object and a native command buffer. Put, Get and Clear forward to that compensator, and Dispose
 * frees both native objects on either disposal path before the base class disposes.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Bravevia;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using QEC;

namespace NcEditor
{
    public partial class CQECComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        /// <summary>
        /// Native command buffer of c_nMaxCommandSize bytes, allocated by the constructor and set
        /// back to null once ReleaseResources frees it.
        /// </summary>
        protected unsafe void* m_pCmd;
        /// <summary>
        /// Backs the Enable parameter; its property descriptor marks it as taking effect at load
        /// and editable at Manager level.
        /// </summary>
        protected bool m_bEnableQEC;
        /// <summary>
        /// The 24 doubles from here on follow one pattern: axis letter X, Y or Z, then P or N for
        /// direction, then Compensation, Delay, CompensationTime or TouchRate. Each has a plain
        /// getter, a plain setter and one parameter node in Initialize.
        /// </summary>
        protected double m_nXPCompensation;
        protected double m_nXPDelay;
        protected double m_nXPCompensationTime;
        /// <summary>
        /// The six touch rate fields start at 0, and once written through their setters they are
        /// never below 0.01.
        /// </summary>
        protected double m_nXPTouchRate;
        protected double m_nXNCompensation;
        protected double m_nXNDelay;
        protected double m_nXNCompensationTime;
        protected double m_nXNTouchRate;
        protected double m_nYPCompensation;
        protected double m_nYPDelay;
        protected double m_nYPCompensationTime;
        protected double m_nYPTouchRate;
        protected double m_nYNCompensation;
        protected double m_nYNDelay;
        protected double m_nYNCompensationTime;
        protected double m_nYNTouchRate;
        protected double m_nZPCompensation;
        protected double m_nZPDelay;
        protected double m_nZPCompensationTime;
        protected double m_nZPTouchRate;
        protected double m_nZNCompensation;
        protected double m_nZNDelay;
        protected double m_nZNCompensationTime;
        protected double m_nZNTouchRate;
        /// <summary>
        /// Native compensator created in the constructor. Put, Get and Clear all hand it to
        /// Module1, so they rely on it being live, which holds from construction until
        /// ReleaseResources sets it to null.
        /// </summary>
        unsafe protected CQECompensator* m_pQECompensator;


        /// <summary>
        /// MarshalAs U1 makes the bool cross to native callers as a single byte, as on the other
        /// bool signatures in this class.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // No component-specific attributes are read here; the result and any error text come
            // entirely from the base build.
            return base.Build(addInType_, ref buildError_);
        }
        /// <summary>
        /// Registers every setting with the runtime so that it can be read and written through the
        /// parameter tree.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The category is keyed by this component's Name, and every node below hangs under it.
            ParameterCategoryNode paramterNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // Enable gets no verifier argument, unlike the numeric nodes that follow.
            paramterNode.CreateParamterNode<bool>("Enable", ParameterUnit.None, GetEnable, SetEnable, GetEnableProperty);
            // Each numeric node binds a getter, a setter, a property provider and a verifier.
            // Parameter keys spell CompensatingTime while the accessors say CompensationTime, so a
            // text search by one spelling misses the other.
            paramterNode.CreateParamterNode<double>("XPCompensation", ParameterUnit.Length, GetXPCompensation, SetXPCompensation, GetXPCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("XPDelay", ParameterUnit.Millisecond, GetXPDelay, SetXPDelay, GetXPDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("XPCompensatingTime", ParameterUnit.Millisecond, GetXPCompensationTime, SetXPCompensationTime, GetXPCompensationTimeProperty, Get1to10Verify);
            // The touch rate verifier lists the range 0.01 to 0.99. SetXPTouchRate itself only
            // lifts values below 0.01 and does not cap the upper end.
            paramterNode.CreateParamterNode<double>("XPTouchRate", ParameterUnit.None, GetXPTouchRate, SetXPTouchRate, GetXPTouchRateProperty, Get0to1Verify);
            paramterNode.CreateParamterNode<double>("XNCompensation", ParameterUnit.Length, GetXNCompensation, SetXNCompensation, GetXNCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("XNDelay", ParameterUnit.Millisecond, GetXNDelay, SetXNDelay, GetXNDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("XNCompensatingTime", ParameterUnit.Millisecond, GetXNCompensationTime, SetXNCompensationTime, GetXNCompensationTimeProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("XNTouchRate", ParameterUnit.None, GetXNTouchRate, SetXNTouchRate, GetXNTouchRateProperty, Get0to1Verify);
            paramterNode.CreateParamterNode<double>("YPCompensation", ParameterUnit.Length, GetYPCompensation, SetYPCompensation, GetYPCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YPDelay", ParameterUnit.Millisecond, GetYPDelay, SetYPDelay, GetYPDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YPCompensatingTime", ParameterUnit.Millisecond, GetYPCompensationTime, SetYPCompensationTime, GetYPCompensationTimeProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YPTouchRate", ParameterUnit.None, GetYPTouchRate, SetYPTouchRate, GetYPTouchRateProperty, Get0to1Verify);
            paramterNode.CreateParamterNode<double>("YNCompensation", ParameterUnit.Length, GetYNCompensation, SetYNCompensation, GetYNCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YNDelay", ParameterUnit.Millisecond, GetYNDelay, SetYNDelay, GetYNDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YNCompensatingTime", ParameterUnit.Millisecond, GetYNCompensationTime, SetYNCompensationTime, GetYNCompensationTimeProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("YNTouchRate", ParameterUnit.None, GetYNTouchRate, SetYNTouchRate, GetYNTouchRateProperty, Get0to1Verify);
            paramterNode.CreateParamterNode<double>("ZPCompensation", ParameterUnit.Length, GetZPCompensation, SetZPCompensation, GetZPCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZPDelay", ParameterUnit.Millisecond, GetZPDelay, SetZPDelay, GetZPDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZPCompensatingTime", ParameterUnit.Millisecond, GetZPCompensationTime, SetZPCompensationTime, GetZPCompensationTimeProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZPTouchRate", ParameterUnit.None, GetZPTouchRate, SetZPTouchRate, GetZPTouchRateProperty, Get0to1Verify);
            paramterNode.CreateParamterNode<double>("ZNCompensation", ParameterUnit.Length, GetZNCompensation, SetZNCompensation, GetZNCompensationProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZNDelay", ParameterUnit.Millisecond, GetZNDelay, SetZNDelay, GetZNDelayProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZNCompensatingTime", ParameterUnit.Millisecond, GetZNCompensationTime, SetZNCompensationTime, GetZNCompensationTimeProperty, Get1to10Verify);
            paramterNode.CreateParamterNode<double>("ZNTouchRate", ParameterUnit.None, GetZNTouchRate, SetZNTouchRate, GetZNTouchRateProperty, Get0to1Verify);

        }
        /// <summary>
        /// Nothing to configure: the settings live only in the fields, and the native objects
        /// already exist from the constructor.
        /// </summary>
        public override void Configure()
        {
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEnable()
        {
            return m_bEnableQEC;
        }
        public void SetEnable([MarshalAs(UnmanagedType.U1)] bool nEnable_)
        {
            m_bEnableQEC = nEnable_;
        }
        /// <summary>
        /// The compensation getters and setters store and return values exactly as given, with no
        /// range check. Any range limit is left to the verifier attached in Initialize.
        /// </summary>
        public double GetXPCompensation()
        {
            return m_nXPCompensation;
        }
        public void SetXPCompensation(double nXPCompensation_)
        {
            m_nXPCompensation = nXPCompensation_;
        }
        public double GetXNCompensation()
        {
            return m_nXNCompensation;
        }
        public void SetXNCompensation(double nXNCompensation_)
        {
            m_nXNCompensation = nXNCompensation_;
        }
        public double GetYPCompensation()
        {
            return m_nYPCompensation;
        }
        public void SetYPCompensation(double nYPCompensation_)
        {
            m_nYPCompensation = nYPCompensation_;
        }
        public double GetYNCompensation()
        {
            return m_nYNCompensation;
        }
        public void SetYNCompensation(double nYNCompensation_)
        {
            m_nYNCompensation = nYNCompensation_;
        }
        public double GetZPCompensation()
        {
            return m_nZPCompensation;
        }
        public void SetZPCompensation(double nZPCompensation_)
        {
            m_nZPCompensation = nZPCompensation_;
        }
        public double GetZNCompensation()
        {
            return m_nZNCompensation;
        }
        public void SetZNCompensation(double nZNCompensation_)
        {
            m_nZNCompensation = nZNCompensation_;
        }
        /// <summary>
        /// Delay accessors work the same way; the parameter registration gives their unit as
        /// milliseconds.
        /// </summary>
        public double GetXPDelay()
        {
            return m_nXPDelay;
        }
        public void SetXPDelay(double nXPDelay_)
        {
            m_nXPDelay = nXPDelay_;
        }
        public double GetXNDelay()
        {
            return m_nXNDelay;
        }
        public void SetXNDelay(double nXNDelay_)
        {
            m_nXNDelay = nXNDelay_;
        }
        public double GetYPDelay()
        {
            return m_nYPDelay;
        }
        public void SetYPDelay(double nYPDelay_)
        {
            m_nYPDelay = nYPDelay_;
        }
        public double GetYNDelay()
        {
            return m_nYNDelay;
        }
        public void SetYNDelay(double nYNDelay_)
        {
            m_nYNDelay = nYNDelay_;
        }
        public double GetZPDelay()
        {
            return m_nZPDelay;
        }
        public void SetZPDelay(double nZPDelay_)
        {
            m_nZPDelay = nZPDelay_;
        }
        public double GetZNDelay()
        {
            return m_nZNDelay;
        }
        public void SetZNDelay(double nZNDelay_)
        {
            m_nZNDelay = nZNDelay_;
        }
        /// <summary>
        /// Compensating time accessors also store values unchecked; their unit is milliseconds per
        /// the registration.
        /// </summary>
        public double GetXPCompensationTime()
        {
            return m_nXPCompensationTime;
        }
        public void SetXPCompensationTime(double nXPCompensationTime_)
        {
            m_nXPCompensationTime = nXPCompensationTime_;
        }
        public double GetXNCompensationTime()
        {
            return m_nXNCompensationTime;
        }
        public void SetXNCompensationTime(double nXNCompensationTime_)
        {
            m_nXNCompensationTime = nXNCompensationTime_;
        }
        public double GetYPCompensationTime()
        {
            return m_nYPCompensationTime;
        }
        public void SetYPCompensationTime(double nYPCompensationTime_)
        {
            m_nYPCompensationTime = nYPCompensationTime_;
        }
        public double GetYNCompensationTime()
        {
            return m_nYNCompensationTime;
        }
        public void SetYNCompensationTime(double nYNCompensationTime_)
        {
            m_nYNCompensationTime = nYNCompensationTime_;
        }
        public double GetZPCompensationTime()
        {
            return m_nZPCompensationTime;
        }
        public void SetZPCompensationTime(double nZPCompensationTime_)
        {
            m_nZPCompensationTime = nZPCompensationTime_;
        }
        public double GetZNCompensationTime()
        {
            return m_nZNCompensationTime;
        }
        public void SetZNCompensationTime(double nZNCompensationTime_)
        {
            m_nZNCompensationTime = nZNCompensationTime_;
        }
        public double GetXPTouchRate()
        {
            return m_nXPTouchRate;
        }
        /// <summary>
        /// Worked through the floor: 0.5 is kept, while 0.01 and 0.005 both become 0.01. A negative
        /// or NaN input also becomes 0.01, because the greater-than comparison is false for it.
        /// </summary>
        public void SetXPTouchRate(double nXPTouchRate_)
        {
            m_nXPTouchRate = ((nXPTouchRate_ > 0.01) ? nXPTouchRate_ : 0.01);
        }
        public double GetXNTouchRate()
        {
            return m_nXNTouchRate;
        }
        /// <summary>
        /// Same 0.01 floor as SetXPTouchRate; the YP, YN, ZP and ZN setters below repeat it for
        /// their own fields.
        /// </summary>
        public void SetXNTouchRate(double nXNTouchRate_)
        {
            m_nXNTouchRate = ((nXNTouchRate_ > 0.01) ? nXNTouchRate_ : 0.01);
        }
        public double GetYPTouchRate()
        {
            return m_nYPTouchRate;
        }
        public void SetYPTouchRate(double nYPTouchRate_)
        {
            m_nYPTouchRate = ((nYPTouchRate_ > 0.01) ? nYPTouchRate_ : 0.01);
        }
        public double GetYNTouchRate()
        {
            return m_nYNTouchRate;
        }
        public void SetYNTouchRate(double nYNTouchRate_)
        {
            m_nYNTouchRate = ((nYNTouchRate_ > 0.01) ? nYNTouchRate_ : 0.01);
        }
        public double GetZPTouchRate()
        {
            return m_nZPTouchRate;
        }
        public void SetZPTouchRate(double nZPTouchRate_)
        {
            m_nZPTouchRate = ((nZPTouchRate_ > 0.01) ? nZPTouchRate_ : 0.01);
        }
        public double GetZNTouchRate()
        {
            return m_nZNTouchRate;
        }
        public void SetZNTouchRate(double nZNTouchRate_)
        {
            m_nZNTouchRate = ((nZNTouchRate_ > 0.01) ? nZNTouchRate_ : 0.01);


        }

        /// <summary>
        /// Builds a fresh verifier from the range text [0,10] on each call. All 18 compensation,
        /// delay and compensating time nodes use it.
        /// </summary>
        public IParameterVerify Get1to10Verify()
        {
            return ParameterVerifyFactory.Create("[0,10]");
        }

        /// <summary>
        /// Fresh verifier for the range text [0.01, 0.99], used by the six touch rate nodes. Its
        /// lower bound equals the floor that the touch rate setters enforce.
        /// </summary>
        public IParameterVerify Get0to1Verify()
        {
            return ParameterVerifyFactory.Create("[0.01, 0.99]");
        }

        /// <summary>
        /// Size in bytes of the native command buffer. Because it is a static field rather than a
        /// constant, a change affects only instances constructed afterwards.
        /// </summary>
        protected static int c_nMaxCommandSize = 65536;

        /// <summary>
        /// Native resources are created here rather than in Initialize, so they exist for the whole
        /// object lifetime and are freed only through Dispose.
        /// </summary>
        unsafe public CQECComponent()
        {
            // 补偿器（替身补偿量为零）兼作指令队列
            m_pQECompensator = Module1.ConstructDoer((CQECompensator*)Module1.@new((uint)sizeof(CQECompensator)));
            // Allocated once per instance and never resized.
            m_pCmd = Module1.AllocMemory(c_nMaxCommandSize);
        }

        /// <summary>
        /// Hands a command, given by the address of its header, to the native compensator and
        /// returns whatever PutCommand reports.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Put(void* pCommandHeader_)
        {
            return Module1.PutCommand(m_pQECompensator, pCommandHeader_);
        }

        /// <summary>
        /// Fetches a command from the native compensator into memory the caller supplies at
        /// pCommandHeader_, returning the flag from GetCommand.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(m_pQECompensator, pCommandHeader_);
        }

        /// <summary>
        /// Calls ClearDoer on the native compensator; unlike ReleaseResources, the object stays
        /// allocated and usable.
        /// </summary>
        unsafe public void Clear()
        {
            Module1.ClearDoer(m_pQECompensator);
        }

        /// <summary>
        /// Destroys the compensator and frees the command buffer, nulling each field right after so
        /// that no stale address stays stored.
        /// </summary>
        unsafe protected void ReleaseResources()
        {
            Module1.DestructDoer(m_pQECompensator);
            m_pQECompensator = null;
            Module1.FreeMemory(m_pCmd);
            m_pCmd = null;
        }

        /// <summary>
        /// Both disposal paths end up in ReleaseResources; this method only forwards to it.
        /// </summary>
        protected void FinalizeResources()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Each property provider returns a new descriptor per call, with a Chinese display name
        /// and description. Enable is at Manager level and every per-axis setting is at
        /// Manufacturer level; all of them take effect at Load.
        /// </summary>
        public ParameterProperty GetEnableProperty()
        {
            return new ParameterProperty { Name = "象限误差补偿", Desc = "是否打开象限误差补偿", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetXPCompensationProperty()
        {
            return new ParameterProperty { Name = "X轴正向补偿量", Desc = "过象限时X轴正向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXPDelayProperty()
        {
            return new ParameterProperty { Name = "X轴正向补偿延时", Desc = "X轴正向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXPCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "X轴正向补偿时间", Desc = "X轴正向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXPTouchRateProperty()
        {
            return new ParameterProperty { Name = "X轴正向补偿接触率", Desc = "X轴正向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXNCompensationProperty()
        {
            return new ParameterProperty { Name = "X轴负向补偿量", Desc = "过象限时X轴负向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXNDelayProperty()
        {
            return new ParameterProperty { Name = "X轴负向补偿延时", Desc = "X轴负向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXNCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "X轴负向补偿时间", Desc = "X轴负向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetXNTouchRateProperty()
        {
            return new ParameterProperty { Name = "X轴负向补偿接触率", Desc = "X轴负向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYPCompensationProperty()
        {
            return new ParameterProperty { Name = "Y轴正向补偿量", Desc = "过象限时Y轴正向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYPDelayProperty()
        {
            return new ParameterProperty { Name = "Y轴正向补偿延时", Desc = "Y轴正向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYPCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "Y轴正向补偿时间", Desc = "Y轴正向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYPTouchRateProperty()
        {
            return new ParameterProperty { Name = "Y轴正向补偿接触率", Desc = "Y轴正向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYNCompensationProperty()
        {
            return new ParameterProperty { Name = "Y轴负向补偿量", Desc = "过象限时Y轴负向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYNDelayProperty()
        {
            return new ParameterProperty { Name = "Y轴负向补偿延时", Desc = "Y轴负向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYNCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "Y轴负向补偿时间", Desc = "Y轴负向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetYNTouchRateProperty()
        {
            return new ParameterProperty { Name = "Y轴负向补偿接触率", Desc = "Y轴负向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZPCompensationProperty()
        {
            return new ParameterProperty { Name = "Z轴正向补偿量", Desc = "过象限时Z轴正向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZPDelayProperty()
        {
            return new ParameterProperty { Name = "Z轴正向补偿延时", Desc = "Z轴正向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZPCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "Z轴正向补偿时间", Desc = "Z轴正向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZPTouchRateProperty()
        {
            return new ParameterProperty { Name = "Z轴正向补偿接触率", Desc = "Z轴正向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZNCompensationProperty()
        {
            return new ParameterProperty { Name = "Z轴负向补偿量", Desc = "过象限时Z轴负向的补偿量", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZNDelayProperty()
        {
            return new ParameterProperty { Name = "Z轴负向补偿延时", Desc = "Z轴负向过象限后开始补偿的延时", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZNCompensationTimeProperty()
        {
            return new ParameterProperty { Name = "Z轴负向补偿时间", Desc = "Z轴负向补偿持续的时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetZNTouchRateProperty()
        {
            return new ParameterProperty { Name = "Z轴负向补偿接触率", Desc = "Z轴负向补偿的接触率", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }
        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets this method's try/finally blocks observe
        /// corrupted-state exceptions raised by the native calls on .NET Framework. Both branches
        /// free the native objects first, and the finally runs base.Dispose with the matching flag
        /// even if freeing throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path only native pointers held in fields are touched, so the
                // same release as the disposing path is used.
                try
                {
                    FinalizeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

    }
}
