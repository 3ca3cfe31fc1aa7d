/*
 * Turns a raw encoder count, read through a pointer that the device returns during configuration,
 * into a position in the axis's length units. Build reads Index and the encoder type from the XML
 * element. Initialize finds the axis with the same Index and registers a dividing-ratio parameter
 * and a Position state value. Configure allocates the device resource, gets the count pointer and
 * takes a count base from the axis position. The base is taken again whenever the axis reports it
 * has become referenced, so Position stays aligned with the axis coordinate; until Configure
 * succeeds, Position and CountInSW read 0.
 */
namespace Bravevia.MotionControl.Core
{
	using System;
	using System.Linq;
	using System.Xml;

	using Bravevia.Utility;

	public class AxisFeedback : MCAbstractComponent<MCKernel>, IAxisFeedbackPosition
	{
		#region AxisFeedback

		public AxisFeedback()
		{
			// Default encoder type; Build replaces it only when the XML carries a non-blank
			// AxisEncoderType attribute.
			this.AxisEncoderType = AxisEncoderType.Feedback;
		}

		public AbstractAxis Axis { get; private set; }

		public double FrequencyDividingRatio { get; set; }

		/// <summary>
		/// 指令脉冲，表示方向以Axis为准
		/// <remarks>目前保证原来的算法不变，脉冲计数时的方向与Axis的方向一致，这表示方向取决于Axis的Direction属性</remarks>
		/// </summary>
		public unsafe double Position
		{
			//【1】以当前脉冲总计数为基础，任意时刻接受的Encoder计数与任何脉冲都有关，因此一旦Base点被设定，任意时刻的位置都可以被计算得到
			//【2】编码器计数上升，则为正向脉冲，下降则为负向，有FPGA记录，用户从当前位置开始运动时，从0开始，非常类似与轴
			get
			{
				// Position is (count - base) * FrequencyDividingRatio * Axis.PerPulse, e.g. count
				// 1500, base 1000, ratio 2, PerPulse 0.001 gives 500 * 2 * 0.001 = 1.0. It reads 0
				// before Configure has stored the pointer or when Initialize found no matching
				// axis.
				if (this.m_pnCountInSW == null || Axis == null)
				{
					return 0;
				}
				else
				{
					// 计数差值乘以分频比率和每个脉冲的当量
					return (*(int*)this.m_pnCountInSW - this.m_nCountBase) * this.FrequencyDividingRatio * Axis.PerPulse;
				}
			}
		}

		/// <summary>
		/// 编码器的原始计数；配置前为0
		/// </summary>
		public unsafe int CountInSW
		{
			get { return this.m_pnCountInSW == null ? 0 : *(int*)this.m_pnCountInSW; }
		}

		/// <summary>
		/// 索引
		/// </summary>
		public int Index { get; set; }

		// 轴的类型
		private AxisEncoderType AxisEncoderType { get; set; }

		#endregion

		#region AxisFeedback Methods
		public override bool Build(IAddInType addInType, ref string buildError)
		{
			// A non-numeric Index or an unknown encoder type name throws inside the try; the
			// message is appended to buildError and Build returns false without calling
			// base.Build.
			try
			{

				buildError = string.Empty;
				XmlElement element = addInType.Element;
				string idxStr = element.GetAttribute("Index");
				if (!string.IsNullOrWhiteSpace(idxStr))
				{
					this.Index = int.Parse(idxStr);
				}

				string typeStr = element.GetAttribute("AxisEncoderType");
				if (!string.IsNullOrWhiteSpace(typeStr))
				{
					// Enum.Parse is case-sensitive here and accepts only a defined member name or
					// a numeric string.
					this.AxisEncoderType = (AxisEncoderType)Enum.Parse(typeof(AxisEncoderType), typeStr);
				}

				return base.Build(addInType, ref buildError);
			}
			catch (Exception ex)
			{
				buildError += ex.Message;
			}

			return false;
		}

		public override void Initialize()
		{
			// Links to the axis whose Index equals this Index; Axis stays null when Owner.Axes is
			// null or nothing matches.
			Axis = Owner.Axes == null ? null : Owner.Axes.FirstOrDefault(d => d.Index == Index);

			#region Parameters

			ParameterCategoryNode root = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
			root.CreateParamterNode<double>("FrequencyDividingRatio"
				, () => this.FrequencyDividingRatio
				, d => this.FrequencyDividingRatio = d
				, () => new ParameterProperty()
				{
					Name = "PG分频比率" + Axis.Description,
					Desc = "PG分频比率" + Axis.Description,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);
			#endregion

			#region 状态数据
			ParameterCategoryNode State = MCRuntime.Instance.DataManager.State.Create(this.Name);
			State.CreateParamterNode<double>("Position"
				, ParameterUnit.Length
				, () => this.Position
			);
			#endregion

			base.Initialize();
		}

		public unsafe override void Configure()
		{
			if (this.IsConfigured)
			{
				return;
			}

			// The resource is allocated under this Name and Index before the configure request
			// goes to the device.
			Owner.Device.AllocResource(ResourceType.AxisFeedback, this.Name, Index);

			#region 设定计数基础

			var item = Axis as IReferencePoint;
			if (item != null)
			{
				// Subscribed only when the axis implements IReferencePoint; the base is retaken
				// only on a change to referenced, not when the reference is cleared.
				item.ReferencePointChanged += (object o, ReferencePointChangedEventAgrs e) =>
				{
					// 触发时，更新基础允许
					if (e.NewIsRefered)
					{
						this.SetFeedbackBase(this.Axis.Position);
					}
				};
			}
			#endregion

			FnapConfigureAxisFeedback op = new FnapConfigureAxisFeedback();
			// Input and output sizes are both the struct size, so the device can write
			// m_pnCountInSW back into op.
			FnapHeader.Initialize(out op.Header, sizeof(FnapConfigureAxisFeedback), sizeof(FnapConfigureAxisFeedback), this.Name, "FnapConfigureAxisFeedback");
			// Starts null so that a device that fills in nothing is detected just below.
			op.m_pnCountInSW = null;
			op.m_nType = this.AxisEncoderType;

			Owner.Device.DeviceIOControl((FnapHeader*)&op);

			// 初始化失败报错
			if (op.m_pnCountInSW == null)
			{
				throw new Exception(string.Format(Bravevia.MotionControl.Core.Properties.Resources.Exception_ObjectInitializeError, this.Name));
			}

			// 正确初始化
			this.m_pnCountInSW = (int*)op.m_pnCountInSW;
			// The pointer must be stored before SetFeedbackBase, which dereferences it;
			// IsConfigured is set only after both steps succeed.
			this.SetFeedbackBase(this.Axis.Position);

			this.IsConfigured = true;
		}

		/// <summary>
		/// Picks the base so that Position equals pos at this instant: base = count - pos /
		/// (PerPulse * ratio). With count 1000, pos 5, PerPulse 0.01 and ratio 1, base = 1000 - 500
		/// = 500, and Position = (1000 - 500) * 1 * 0.01 = 5.
		/// </summary>
		private unsafe void SetFeedbackBase(double pos)
		{
			// 当参考点变更过后，设定下一个参考点基础值
			m_nCountBase = *(int*)m_pnCountInSW;
			// 移动到这个地方(点)所需要的脉冲数
			m_nCountBase -= (pos / (Axis.PerPulse * this.FrequencyDividingRatio));
		}

		#endregion

		/// <summary>
		/// Points at the live encoder count held by the device; null until Configure succeeds.
		/// </summary>
		private unsafe int* m_pnCountInSW;
		/// <summary>
		/// Stored as double because the pulse count derived from the position need not be whole.
		/// </summary>
		private double m_nCountBase;

		#region FnapConfigureAxisFeedback - 配置AxisFeedback对象
		/// <summary>
		/// Sequential layout with 8-byte packing fixes field order and alignment for the block
		/// passed through DeviceIOControl.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
		internal struct FnapConfigureAxisFeedback
		{
			public FnapHeader Header;

			// 内核配置后的返回信息
			public unsafe void* m_pnCountInSW;
			public AxisEncoderType m_nType;

		}
		#endregion
	}
}
