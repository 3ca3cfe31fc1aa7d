/*
 * Implements a hardware-backed axis that holds travel limits, a reference point, and velocity and
 * acceleration bounds, each guarded by range checks. It resolves its input bit ports lazily and
 * talks to the device through DeviceIOControl blocks. Initialize requires the owner's
 * BitPortManager and registers each setting as a parameter and IsRefered as state. Configure sends
 * the axis setup, binds the returned FIFO and pulse-count buffers, then pushes motion settings
 * through UpateAxis. Lengths cross to the device in units of 1/128 pulse, that is length /
 * PerPulse * 128.
 */
namespace Bravevia.MotionControl.Core
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	using Bravevia.Utility;
	using Bravevia.MotionControl.Core.Properties;

	using Math = System.Math;

	public class PhysicalAxis : AbstractAxis, ILimit, IAxisPort, IReferencePoint, IKinetic
	{
		#region Constructor

		/// <summary>
		/// 默认构造函数，不推荐使用
		/// </summary>
		public PhysicalAxis()
			: this(string.Empty)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">名称</param>
		public PhysicalAxis(string name)
			: base(name)
		{
			// 属性初始化
			m_LowerLimit = -1000;
			// These assignments run after the field initializers, so a new axis starts with limits
			// of plus or minus 1000 and MaxAcceleration 400. They write fields directly and skip
			// the setter checks, which need Owner.Device.
			m_UpperLimit = 1000;

			m_IsRefered = false;
			m_ReferencePoint = 0;

			m_StartupVelocity = 0;
			m_MaxVelocity = 150;
			m_MaxAcceleration = 400;
			m_MaxAccAcc = 10000;

			m_bIsRotary = false;
		}

		#endregion

		#region Properties and Methods

		#region PerPulse

		/// <summary>
		/// 获取或设置每个脉冲的空间当量
		/// <remarks>每个脉冲的空间当量，这和具体的机械系统参数有关。该属性会影响到最大速度的设定。</remarks>
		/// </summary>
		public override double PerPulse
		{
			get { return base.PerPulse; }
			set
			{
				// Rejects a PerPulse below MaxVelocity * T / MaxPpc, keeping MaxVelocity
				// reachable. For example, MaxVelocity 150, T 0.001 and MaxPpc 100 require PerPulse
				// >= 0.0015. The check is skipped while Owner or Device is null.
				if (Owner != null && Owner.Device != null) // 有可能发生跨线程访问的情况，那么可能会出现Owner为空状况
				{
					// 必须要满足 最大速度 < PerPulse / T * MaxPpc                
					uint maxPpc = Owner.Device.MaxPpc;
					double temVelocity = this.MaxVelocity;
					double leftValue = temVelocity * Owner.Device.T / maxPpc;
					if (value < leftValue)
					{
						throw new ArgumentException(
							string.Format(Resources.Exception_MaxValueRangeError,
							leftValue,
							value
							));
					}
				}

				base.PerPulse = value;
			}
		}

		#endregion

		#region Limit

		private double m_LowerLimit = -2147483648;
		public double LowerLimit
		{
			get { return m_LowerLimit; }
			set
			{
				// LowerLimit must lie in [-999999, UpperLimit), and UpperLimit checks against
				// LowerLimit in turn, so the order of changes matters. Moving from (-1000, 1000)
				// to (2000, 3000) needs UpperLimit set first, because LowerLimit 2000 would not be
				// below 1000.
				if (value < -999999 || value >= UpperLimit)
				{
					throw new ParameterRangeOutOfArgumentException(value, -999999, this.UpperLimit);
				}

				m_LowerLimit = value;
			}
		}

		private double m_UpperLimit = 2147483647;
		public double UpperLimit
		{
			get { return m_UpperLimit; }
			set
			{
				// UpperLimit must lie in (LowerLimit, 999999].
				if (value <= LowerLimit || value > 999999)
				{
					throw new ParameterRangeOutOfArgumentException(value, this.LowerLimit, 999999);
				}

				m_UpperLimit = value;
			}
		}

		private bool m_IsCheckedLimit = true;
		public bool IsCheckedLimit
		{
			get
			{
				return m_IsCheckedLimit;
			}
			set
			{
				m_IsCheckedLimit = value;
			}
		}

		/// <summary>
		/// Returns true when pos is outside the limits, and false whenever IsCheckedLimit is off.
		/// Rounding to 5 decimals lets 1000.000004 pass an UpperLimit of 1000.
		/// </summary>
		public bool CheckLimit(double pos)
		{
			double low = this.LowerLimit;
			double high = this.UpperLimit;

			return this.IsCheckedLimit
				&& (Math.Round(pos, 5) < low || Math.Round(pos, 5) > high);
		}

		/// <summary>
		/// 仅供内部位置验证使用
		/// </summary>
		/// <param name="pos"></param>
		protected void VertifyLimit(double pos)
		{
			if (this.CheckLimit(pos))
			{
				throw new LimitException();
			}
		}

		#endregion

		#region AxisPort

		IInBitPort serveAlarm;
		public IInBitPort ServeAlarm
		{
			get
			{
				if (serveAlarm == null)
				{
					// Each port getter looks up its named port once and falls back to the owner's
					// default input port. The result is cached only if it is an IInBitPort;
					// otherwise the field stays null and the lookup repeats on the next read.
					IMCBitPort port = RefBitPortManager.GetBitPort("ServeAlarm");
					if (port == null)
					{
						port = Owner.BitPortManager.DefaultInBitPort;
					}
					serveAlarm = port as IInBitPort;
				}

				return serveAlarm;
			}
		}

		IInBitPort positiveLimit;
		public IInBitPort PositiveLimit
		{
			get
			{
				if (positiveLimit == null)
				{
					IMCBitPort port = RefBitPortManager.GetBitPort("PositiveLimit");
					if (port == null)
					{
						port = Owner.BitPortManager.DefaultInBitPort;
					}
					positiveLimit = port as IInBitPort;
				}

				return positiveLimit;
			}
		}

		IInBitPort negativeLimit;
		public IInBitPort NegativeLimit
		{
			get
			{
				if (negativeLimit == null)
				{
					IMCBitPort port = RefBitPortManager.GetBitPort("NegativeLimit");
					if (port == null)
					{
						port = Owner.BitPortManager.DefaultInBitPort;
					}
					negativeLimit = port as IInBitPort;
				}

				return negativeLimit;
			}
		}

		IInBitPort roughPort;
		public IInBitPort RoughPort
		{
			get
			{
				if (roughPort == null)
				{
					IMCBitPort port = RefBitPortManager.GetBitPort("RoughPort");
					if (port == null)
					{
						port = Owner.BitPortManager.DefaultInBitPort;
					}
					roughPort = port as IInBitPort;
				}

				return roughPort;
			}
		}

		IInBitPort accuratePort;
		public IInBitPort AccuratePort
		{
			get
			{
				if (accuratePort == null)
				{
					IMCBitPort port = RefBitPortManager.GetBitPort("AccuratePort");
					if (port == null)
					{
						port = Owner.BitPortManager.DefaultInBitPort;
					}
					accuratePort = port as IInBitPort;
				}

				return accuratePort;
			}
		}

		#endregion

		#region ReferencePoint

		/// <summary>
		/// 指定参考点是否被触发
		/// </summary>
		private bool m_IsRefered = false;
		public bool IsRefered
		{
			get
			{
				return m_IsRefered;
			}
			set
			{
				// Setting the same value does nothing, so no device call or event occurs. Setting
				// true first runs VertifyLimit on the current Position, which throws
				// LimitException before any state changes if limit checking is on and the axis is
				// outside the limits.
				if (value == m_IsRefered)
				{
					return;
				}

				// 先进行位置验证
				if (value)
				{
					// 只有当前位置在正负限制之内，才能触发参考点
					this.VertifyLimit(Position);
				}

				// The old value is kept for the event args. The field must be updated before
				// SetRefenercePoint, which reads m_IsRefered for its Enable flag.
				bool obool = m_IsRefered;
				m_IsRefered = value;

				// 坐标系设置
				SetRefenercePoint();

				// Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
				// between the check and the Invoke.
				var temHandler = this.ReferencePointChangedEvent;
				if (temHandler != null)
				{
					ReferencePointChangedEventAgrs eventAgrs = new ReferencePointChangedEventAgrs();
					eventAgrs.NewIsRefered = value;
					eventAgrs.OldIsRefered = obool;

					temHandler.Invoke(this, eventAgrs);
				}
			}
		}

		/// <summary>
		/// 参考点位置
		/// </summary>
		private double m_ReferencePoint = 0;
		public double ReferencePoint
		{
			// CompareExchange with 0 and 0 never changes the field but returns its current value
			// as one atomic read.
			get
			{
				// 使用一次原子操作，确保多线程情况下数据正确获取
				return Interlocked.CompareExchange(ref m_ReferencePoint, 0, 0);
			}
			set
			{
				// An equal value returns early and leaves IsRefered as it is.
				if (value == this.ReferencePoint)
				{
					return;
				}

				// The reference point must lie within the limits, inclusive. A new value clears
				// IsRefered, which tells the device to disable the reference and raises
				// ReferencePointChanged if it had been set.
				if (value > UpperLimit ||
					value < LowerLimit)
				{
					throw new ParameterRangeOutOfArgumentException(value, LowerLimit, UpperLimit);
				}

				// 使用一次原子操作，确保多线程情况下数据正确获取
				Interlocked.Exchange(ref m_ReferencePoint, value);

				// 重设
				IsRefered = false;
			}
		}

		/// <summary>
		/// Backing delegate for ReferencePointChanged; the accessors below change it without a
		/// lock.
		/// </summary>
		private EventHandler<ReferencePointChangedEventAgrs> ReferencePointChangedEvent; // 内部使用的临时事件，使其线程安全，参考微软推荐方式
		public event EventHandler<ReferencePointChangedEventAgrs> ReferencePointChanged
		{
			add
			{
				// Adds the handler without a lock: it builds the combined delegate and retries
				// CompareExchange until no other thread changed the field in between.
				EventHandler<ReferencePointChangedEventAgrs> handler = this.ReferencePointChangedEvent;
				EventHandler<ReferencePointChangedEventAgrs> temHandler;
				do
				{
					temHandler = handler;
					EventHandler<ReferencePointChangedEventAgrs> newHandler = (EventHandler<ReferencePointChangedEventAgrs>)Delegate.Combine(temHandler, value);
					handler = Interlocked.CompareExchange(ref this.ReferencePointChangedEvent, newHandler, temHandler);
				}
				while (handler != temHandler);       // Exchange handler in case we get preempted (Interlocked instead of lock)
			}
			remove
			{
				// Removes the handler with the same retry loop as add.
				EventHandler<ReferencePointChangedEventAgrs> handler = this.ReferencePointChangedEvent;
				EventHandler<ReferencePointChangedEventAgrs> temHandler;
				do
				{
					temHandler = handler;
					EventHandler<ReferencePointChangedEventAgrs> newHandler = (EventHandler<ReferencePointChangedEventAgrs>)Delegate.Remove(temHandler, value);
					handler = Interlocked.CompareExchange(ref this.ReferencePointChangedEvent, newHandler, temHandler);
				}
				while (handler != temHandler);       // Exchange handler in case we get preempted (Interlocked instead of lock)
			}
		}

		#endregion

		#region 速度、加速度

		private double m_StartupVelocity;
		public virtual double StartupVelocity
		{
			get
			{
				return m_StartupVelocity;
			}

			set
			{
				// StartupVelocity must lie in [0, MaxVelocity]; a value above MaxVelocity by no
				// more than 0.000001 is accepted.
				if (value < 0 ||
					value > this.MaxVelocity && Math.Abs(value - this.MaxVelocity) > 0.000001)
				{
					throw new ParameterRangeOutOfArgumentException(value, 0, this.MaxVelocity);
				}

				m_StartupVelocity = value;
			}
		}

		protected double m_MaxVelocity;
		public virtual double MaxVelocity
		{
			get { return m_MaxVelocity; }
			set
			{
				// MaxVelocity must lie in (0, PerPulse * MaxPpc / T]. For example, PerPulse 0.001,
				// MaxPpc 100 and T 0.001 allow at most 100. Unlike the PerPulse setter, this
				// setter needs Owner and Device set.
				uint maxPpc = this.Owner.Device.MaxPpc;
				double maxVelocity = this.PerPulse * maxPpc / this.Owner.Device.T;

				if (value <= 0 || value > maxVelocity)
				{
					throw new ParameterRangeOutOfArgumentException(value, 0, maxVelocity);
				}

				m_MaxVelocity = value;
			}
		}

		private double m_MaxAcceleration = 100;
		public virtual double MaxAcceleration
		{
			get
			{
				return m_MaxAcceleration;
			}
			set
			{
				// Acceleration and jerk share the range (0, 10000000].
				if (value <= 0 || value > 10000000)
				{
					throw new ParameterRangeOutOfArgumentException(value, 0, 10000000);
				}

				m_MaxAcceleration = value;
			}
		}

		private double m_MaxAccAcc = 10000;
		public virtual double MaxAccAcc
		{
			get
			{
				return m_MaxAccAcc;
			}
			set
			{
				if (value <= 0 || value > 10000000)
				{
					throw new ParameterRangeOutOfArgumentException(value, 0, 10000000);
				}

				m_MaxAccAcc = value;
			}
		}

		#endregion

		#region IAbstractAxis

		/// <summary>
		/// Sends the reference state and the current position in 1/128 pulse, truncated toward
		/// zero. For example, Position 1.5 with PerPulse 0.001 gives 192000. The output size of 0
		/// means nothing is read back.
		/// </summary>
		public unsafe override void SetRefenercePoint()
		{
			FnapSetRefPoint op = new FnapSetRefPoint();
			FnapHeader.Initialize(out op.Header, sizeof(FnapSetRefPoint), 0, this.Name, "FnapSetRefPoint");

			op.Enable = m_IsRefered;

			// 这里要先根据PerPulse换算成每个pulse的实际长度，并乘以128
			op.Pos128 = (long)(this.Position * 128 / PerPulse);

			this.Owner.Device.DeviceIOControl((FnapHeader*)&op);
		}

		public override void Initialize()
		{
			// The port getters depend on the owner's BitPortManager, so Initialize fails before
			// base.Initialize if it is null.
			if (Owner.BitPortManager == null)
			{
				throw new Exception(string.Format(Resources.Exception_ConstructOrderError
					, "BitPortManager"
					, "PhysicalAxis"));
			}

			base.Initialize();

			#region Parameters

			ParameterCategoryNode root = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
			root.CreateParamterNode<bool>("IsCheckedLimit"
				, () => this.IsCheckedLimit
				, d => this.IsCheckedLimit = d
				, () => new ParameterProperty() 
				{ 
					Name = Resources.Parameter_IsCheckedLimit_Name,
					Desc = Resources.Parameter_IsCheckedLimit_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);
			// Each length or velocity node gets a getter, a setter through the checked property
			// and a third lambda that writes the field directly without range checks. MaxVelocity,
			// MaxAccAcc and ReferencePoint are marked to take effect on restart and the others on
			// load.
			root.CreateParamterNode<double>("LowerLimit"
				, ParameterUnit.Length
				, () => this.LowerLimit
				, d => this.LowerLimit = d
				, d => m_LowerLimit = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_LowerLimit_Name,
					Desc = Resources.Parameter_LowerLimit_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);

			root.CreateParamterNode<double>("UpperLimit"
				, ParameterUnit.Length
				, () => this.UpperLimit
				, d => this.UpperLimit = d
				, d => m_UpperLimit = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_UpperLimit_Name,
					Desc = Resources.Parameter_UpperLimit_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);
			
			root.CreateParamterNode<double>("StartupVelocity"
				, ParameterUnit.VelocitySecond
				, () => this.StartupVelocity
				, d => this.StartupVelocity = d
				, d => m_StartupVelocity = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_StartupVelocity_Name,
					Desc = Resources.Parameter_StartupVelocity_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Manager
				}
			);
			root.CreateParamterNode<double>("MaxVelocity"
				, ParameterUnit.VelocitySecond
				, () => this.MaxVelocity
				, d => this.MaxVelocity = d
				, d => m_MaxVelocity = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_MaxVelocity_Name,
					Desc = Resources.Parameter_MaxVelocity_Desc,
					EffectTime = ParameterEffectTime.Restart,
					Level = ParameterLevel.Develop
				}
			);
			root.CreateParamterNode<double>("MaxAcceleration"
				, ParameterUnit.Accelerator
				, () => this.MaxAcceleration
				, d => this.MaxAcceleration = d
				, d => m_MaxAcceleration = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_MaxAcceleration_Name,
					Desc = Resources.Parameter_MaxAcceleration_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);
			root.CreateParamterNode<double>("MaxAccAcc"
				, ParameterUnit.AccAccelerator
				, () => this.MaxAccAcc
				, d => this.MaxAccAcc = d
				, d => m_MaxAccAcc = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_MaxAccAcc_Name,
					Desc = Resources.Parameter_MaxAccAcc_Desc,
					EffectTime = ParameterEffectTime.Restart,
					Level = ParameterLevel.Develop
				}
			);
			root.CreateParamterNode<double>("ReferencePoint"
				, ParameterUnit.Length
				, () => this.ReferencePoint
				, d => this.ReferencePoint = d
				, d => Interlocked.Exchange(ref this.m_ReferencePoint, d) // 这里就直接使用原子操作，一是保证其效率，二是保证不会在其调用时，去判断当前位置是否在正负限制内
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_ReferencePoint_Name,
					Desc = Resources.Parameter_ReferencePoint_Desc,
					EffectTime = ParameterEffectTime.Restart,
					Level = ParameterLevel.Develop
				}
			);
			#endregion

			#region State

			ParameterCategoryNode state = MCRuntime.Instance.DataManager.State.Create(this.Name);
			// The state setter goes through IsRefered, so changing it runs the limit check, the
			// device call and the event.
			state.CreateParamterNode<bool>("IsRefered"
				, () => this.IsRefered
				, d => this.IsRefered = d
			);
			#endregion
		}

		/// <summary>
		/// 配置硬件
		/// </summary>
		public unsafe override void Configure()
		{
			// Configure runs once; later calls return until IsConfigured is cleared elsewhere.
			if (this.IsConfigured)
			{
				return;
			}

			FnapConfigureAxis op = new FnapConfigureAxis();
			FnapHeader.Initialize(out op.Header, sizeof(FnapConfigureAxis), sizeof(FnapConfigureAxis), this.Name, "FnapConfigureAxis");

			op.AssemblyDirection = (int)this.AssemblyDirection;
			op.CheckLimit = this.m_IsCheckedLimit;
			// Limits are sent in 1/128 pulse and truncated by the long cast. For example, -1000 /
			// 0.001 * 128 = -128000000.
			op.LimitLower128 = (long)(this.m_LowerLimit / this.PerPulse * 128);
			op.LimitUpper128 = (long)(this.m_UpperLimit / this.PerPulse * 128);
			op.Pulse128PerRound = this.Round;
			op.Revolving = this.IsRotary;

			// Addresses start null. Only the normal down and up FIFO addresses are checked below;
			// the pause, jiggle and pulse-count addresses are bound as the device returns them.
			op.m_pUpFifoR3Address = null;
			op.m_pDownFifoR3Address = null;
			op.m_pPauseDownFifoR3Address = null;
			op.m_pJiggleDownFifoR3Address = null;
			op.m_pCurSendPulseR3Address = null;

			Owner.Device.DeviceIOControl((FnapHeader*)&op);

			if (op.m_pDownFifoR3Address == null
				|| op.m_pUpFifoR3Address == null)
			{
				throw new Exception(string.Format(Resources.Exception_ObjectInitializeError, this.Name));
			}

			this.NormalDownFifo.Bind((RingBufferAxisMotion8X4096*)op.m_pDownFifoR3Address);
			this.PauseDownFifo.Bind((RingBufferAxisMotion8X4096*)op.m_pPauseDownFifoR3Address);
			this.JiggleDownFifo.Bind((RingBufferAxisMotion8X4096*)op.m_pJiggleDownFifoR3Address);
			this.NormalUpFifo.Bind((RingBufferAxisMotion8X4096*)op.m_pUpFifoR3Address);
			this.PulseTotalShare.Bind((int*)op.m_pCurSendPulseR3Address);

			// 用下载列表是否初始化成功来判断是否初始化成功
			this.IsConfigured = this.NormalDownFifo.IsBound && this.NormalUpFifo.IsBound;

			// UpateAxis returns at once unless both normal FIFOs were bound.
			this.UpateAxis();
		}
		#endregion

		/// <summary>
		/// Pushes current motion settings to the device, converted to 1/128 pulse per period T, and
		/// returns unless configured. The position is rounded to whole pulses first: 1.2344 / 0.001
		/// + 0.5 floors to 1234, giving 157952. For example, MaxVelocity 150 with T 0.001 and
		/// PerPulse 0.001 gives 150 * 0.001 * 128 / 0.001 = 19200. MaxAcceleration 400 gives 400 *
		/// 0.000001 * 128 / 0.001 = 51.2, truncated to 51.
		/// </summary>
		public unsafe void UpateAxis()
		{
			if (!IsConfigured)
			{
				return;
			}

			FnapUpdateAxis op = new FnapUpdateAxis();
			FnapHeader.Initialize(out op.Header, sizeof(FnapUpdateAxis), sizeof(FnapUpdateAxis), this.Name, "FnapUpateAxis");

			op.nAssembleDir = (int)this.AssemblyDirection;
			op.bCheckLimit = this.m_IsCheckedLimit;
			op.nLimitLower128 = (long)(this.m_LowerLimit / this.PerPulse * 128);
			op.nLimitUpper128 = (long)(this.m_UpperLimit / this.PerPulse * 128);
			op.bRevolving = this.IsRotary;

			op.m_nIndex = this.Index;
			op.nPos128 = (long)(Math.Floor(Position / PerPulse + 0.5)) * 128;
			op.nAcc128 = (int)(this.MaxAcceleration * Owner.Device.T * Owner.Device.T * 128 / this.PerPulse);
			op.nVini128 = (int)(this.StartupVelocity * Owner.Device.T * 128 / this.PerPulse);
			op.nVmax128 = (int)(this.MaxVelocity * Owner.Device.T * 128 / this.PerPulse);

			Owner.Device.DeviceIOControl((FnapHeader*)&op);
		}

		#endregion
	}
}
