/*
 * Drives the Z axis for punching. The IZMotion move methods pass targets, distances and speeds to
 * the shared ZMotion and record the kind of move started in m_pCurrentType. When ZMotion reports a
 * finished move of that kind, _NextReady sets the MotionReady port (unless a punch is running) and
 * releases the punch parsers through PunchAction.Continue. Build creates the PunchAction and hands
 * it this component's move and stop callbacks. Initialize resolves ports, axis, feedback and
 * ZMotion and publishes the parameters; Configure then subscribes to ZMotion, so it must follow
 * Initialize.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using NcEditor;

using ZFollowSystem;
using ZFollowSystem.Actions;
using ZFollowSystem.Actions.ZAxeActions;
using ZFollowSystem.Motions;

namespace NcEditor
{
	/// <summary>
	/// Z轴伺服电机驱动组件
	/// </summary>
	public partial class CZMotionImpWHComponent : MCAbstractComponent<Channel>, IZMotion
	{
		/* 默认微动定位参数 */

		protected static bool m_bNextReady = true;
		/// <summary>
		/// Tags for each kind of move; _NextReady compares the finished move with the one last
		/// started.
		/// </summary>
		protected static VarStepMotionType m_pMoveToFixPosWType = new VarStepMotionType(2, "移动到指定工件坐标", 1);
		protected static VarStepMotionType m_pMoveToFixPosMType = new VarStepMotionType(2, "移动到指定机械坐标", 1);
		protected static VarStepMotionType m_pMoveGivenDisType = new VarStepMotionType(2, "移动指定距离", 1);
		protected static VarStepMotionType m_pDoConPerActionType = new VarStepMotionType(2, "渐进穿孔", 1);
		protected static VarStepMotionType m_pDoSegPerActionType = new VarStepMotionType(2, "分段穿孔", 1);

		/// <summary>
		/// Static, so shared by every instance; each constructor resets it to null and Initialize
		/// sets it.
		/// </summary>
		public static ZMotion m_pZMotion = null;
		/// <summary>
		/// Configured Z speed, used when a move gets a negative speed.
		/// </summary>
		public static double m_nVelocity;              //Z速度      
		protected double m_nFeedbackTolerance;

		// 组合的逻辑实体组件
		protected PhysicalAxis m_pAxis;

		// 组合的逻辑实体组件
		protected AxisFeedback m_pFeedback;

		protected GWorkcoor m_pWorkcoor;
		// Z轴到位置，给抬刀用
		protected static IMCBitPort m_pZPosReady;
		// 仿真跟踪
		protected IMCBitPort m_pSimuFollow;
		// 穿孔过程
		protected bool m_bIsInPunch;

		/// <summary>
		/// Kind of the latest move, written by every move method.
		/// </summary>
		protected static VarStepMotionType m_pCurrentType;

		// 穿孔关键操作接口
		protected PunchAction m_pPunchAction;
		public CZMotionImpWHComponent()
		{
			// If the body throws, the base is disposed before the exception leaves the
			// constructor.
			bool succedOnConstructed = false;
			try
			{
				m_nFeedbackTolerance = 0.001;

				m_pAxis = null;
				m_pFeedback = null;
				m_pZMotion = null;
				m_nVelocity = 250;
				succedOnConstructed = true;
			}
			finally
			{
				if (!succedOnConstructed)
					base.Dispose(true);
			}
		}

		#region 电机速度的，反馈的基本参数
		public virtual double GetVelocity()
		{
			return m_nVelocity;
		}
		/// <summary>
		/// 用户速度变化要通知电子齿轮驱动器，
		/// 给运行中的循迹任务使用，
		/// 通过它设置loopTime速度
		/// </summary>
		/// <param name="nSpeed_"></param>
		public virtual void SetVelocity(double nSpeed_)
		{
			// Accepts 0.001 up to the axis maximum; needs m_pAxis from Initialize.
			if (nSpeed_ >= 0.001 && nSpeed_ <= m_pAxis.MaxVelocity)
			{
				m_nVelocity = nSpeed_;
			}
			else
			{
				throw new ParameterRangeOutOfArgumentException(nSpeed_, 0.001, m_pAxis.MaxVelocity);
			}
		}

		//要在电子齿轮比控制其创建完毕后调用（电子齿轮比控制其会调用到此处）
		public virtual void InitializeVelocity(double nSpeed_)
		{
			// No range check, since the axis may not be resolved yet when this runs.
			m_nVelocity = nSpeed_;
		}
		public double GetFBTolerance()
		{
			return m_nFeedbackTolerance;
		}
		public void SetFBTolerance(double nTolerance_)
		{
			if (nTolerance_ >= 0 && nTolerance_ <= 10000)
			{
				m_nFeedbackTolerance = nTolerance_;
			}
			else
			{
				throw new ParameterRangeOutOfArgumentException(nTolerance_, 0, 10000);
			}
		}
		public double GetPosition()
		{
			// A zero dividing ratio means no feedback is used, so the axis position is returned.
			if (m_pFeedback.FrequencyDividingRatio != 0)
			{
				return m_pFeedback.Position;
			}
			else
			{
				return m_pAxis.Position;
			}
		}
		#endregion

		#region IZMotion 接口
		// 穿孔状态
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetIsInPunch()
		{
			return m_bIsInPunch;
		}

		public virtual void SetIsInPunch([MarshalAs(UnmanagedType.U1)] bool isInPunch_)
		{
			m_bIsInPunch = isInPunch_;
		}
		#endregion


		/// <summary>
		/// 加载组件工作前的必要参数
		/// </summary>
		/// <param name="addInType_"></param>
		/// <param name="buildError_"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Build(IAddInType addInType_, ref string buildError_)
		{
			XmlElement pXmlElement = addInType_.Element;

			// 初始化穿孔角色
			m_pPunchAction = new PunchAction();
			// Punch scripts come from attributes of the component's XML element.
			m_pPunchAction.Build(pXmlElement);
			// 把z运动连接到穿孔类里
			m_pPunchAction.SetZMotionAction(new Action<double, double>(_MoveGivenDisAction), new Action(_StopMovingGivenDisAction));

			return base.Build(addInType_, ref buildError_);
		}
		/// <summary>
		/// 先于其他组件初始化，可以关联其它组件
		/// </summary>
		public override void Initialize()
		{
			m_pZPosReady = base.RefBitPortManager.GetBitPort("MotionReady");
			m_pSimuFollow = base.RefBitPortManager.GetBitPort("SimuFollow");

			m_pAxis = base.RefComponentManager.GetComponent<PhysicalAxis>("Axis");
			m_pFeedback = base.RefComponentManager.GetComponent<AxisFeedback>("Feedback");
			m_pWorkcoor = base.RefComponentManager.GetComponent<GWorkcoor>("Workcoor");

			//数字伺服通道组件
			m_pZMotion = base.RefComponentManager.GetComponent<ZFollowComponent>("ZFollowCmpt").GetSubComponent<ZMotion>();

			// Parameters are registered under this component's name; the getters and setters above
			// enforce their ranges.
			ParameterCategoryNode parameterNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);
			ParameterCategoryNode StateNode = MCRuntime.Instance.DataManager.State.Create(Name);
			parameterNode.CreateParamterNode<double>("FBTolerance", ParameterUnit.Length, GetFBTolerance, SetFBTolerance, GetFBToleranceProperty);
			parameterNode.CreateParamterNode<double>("Velocity", ParameterUnit.VelocitySecond, GetVelocity, SetVelocity, InitializeVelocity, GetVelocityProperty);

			ParameterCategoryNode dynamicNode = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
			dynamicNode.CreateParamterNode<double>("Position", ParameterUnit.Length, GetPosition);

			StateNode.CreateParamterNode<bool>("IsInPunch", GetIsInPunch, SetIsInPunch);

			base.Initialize();
		}
		// 析构组件前做的工作
		public override void UnInitialize()
		{
			base.UnInitialize();
		}
		// 初始化完成后，可以做的配置工作、订阅事件等
		public override void Configure()
		{
			// 处理Z轴运动事件
			m_pZMotion.VarStepMotion.ZMotionFinishEvent += _NextReady;
		}

		#region IZMotion 接口
		// 以机床工件坐标来定位坐标值坐标
		public virtual void MoveToFixPosW(double nWorkcoor_, double nVelocity_)
		{
			// A speed equal to this exact constant or below zero falls back to GetVelocity().
			if (nVelocity_ == 1.2345678987654321e-123 || nVelocity_ < 0)
			{
				nVelocity_ = GetVelocity();
			}
			m_pCurrentType = m_pMoveToFixPosWType;
			m_pZMotion.MoveToWorkCoor(nWorkcoor_, nVelocity_, m_pCurrentType);
		}

		// 以机床机械坐标来定位坐标值坐标
		public virtual void MoveToFixPosM(double nMachcoor_, double nVelocity_)
		{
			if (nVelocity_ == 1.2345678987654321e-123 || nVelocity_ < 0)
			{
				nVelocity_ = GetVelocity();
			}
			m_pCurrentType = m_pMoveToFixPosMType;
			m_pZMotion.MoveToMachineCoor(nMachcoor_, nVelocity_, m_pCurrentType);
		}

		// 移动指定距离
		public virtual void MoveGivenDis(double nDistance_, double nVelocity_)
		{
			if (nVelocity_ == 1.2345678987654321e-123 || nVelocity_ < 0)
			{
				nVelocity_ = GetVelocity();
			}
			m_pCurrentType = m_pMoveGivenDisType;
			m_pZMotion.MoveDistValue(nDistance_, nVelocity_, m_pCurrentType);
		}

		// 抬刀到安全高度
		public virtual void ZUpSafeHeight(double nDistance_, double nVelocity_)
		{
			if (nVelocity_ == 1.2345678987654321e-123 || nVelocity_ < 0)
			{
				nVelocity_ = GetVelocity();
			}
			m_pCurrentType = ZMotionType.ZUpSafeHeight;
			m_pZMotion.MoveDistValue(nDistance_, nVelocity_, m_pCurrentType);
		}

		// 渐进穿孔：用指定的时间（毫秒）移动指定的高度
		public virtual void DoConPerAction(double nHeight_, int nTime_)
		{
			// E.g. height 2 and time 500 give "MoveGivenDis(2,500)", run by the parser at speed 4;
			// invariant culture keeps '.' as decimal separator.
			m_pPunchAction.DoZConPer(string.Format(System.Globalization.CultureInfo.InvariantCulture, "MoveGivenDis({0},{1})", nHeight_, nTime_));
		}

		// 分段穿孔：高度和时间平分为若干段
		public virtual void DoSegPerAction(double nHeight_, int nTime_, int nSegments_)
		{
			// Doubled braces are literal braces. Height and time are split evenly, the time by
			// integer division: 3 and 1000 in 3 segments give "G65{MoveGivenDis(1,333)}H=3".
			m_pPunchAction.DoZSegPer(string.Format(System.Globalization.CultureInfo.InvariantCulture, "G65{{MoveGivenDis({0},{1})}}H={2}", nHeight_ / nSegments_, nTime_ / nSegments_, nSegments_));
		}
		#endregion

		public ParameterProperty GetFBToleranceProperty()
		{
			return new ParameterProperty { Name = "Z轴反馈误差", Desc = "Z轴到位时允许的反馈误差", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
		}

		public ParameterProperty GetVelocityProperty()
		{
			return new ParameterProperty { Name = "Z轴速度", Desc = "Z轴定位速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
		}

		#region Z轴事件处理
		private void _NextReady(object sender_, ZMotionFinish e_)
		{
			// Finish events of another kind, or after a newer move was started, are ignored.
			if (e_.MotionType == m_pCurrentType)
			{
				// During a punch the ready port is left unchanged.
				if (!m_bIsInPunch)
				{
					m_pZPosReady.Value = m_bNextReady;
				}
				// Releases a parser waiting in MoveGivenDis.
				m_pPunchAction.Continue();
			}
		}
		private void _MoveGivenDisAction(double nDistance_, double nVelocity_)
		{
			MoveGivenDis(nDistance_, nVelocity_);
		}
		private void _StopMovingGivenDisAction()
		{
			// Aborts only when the move in progress is of the kind this component last started.
			if (m_pZMotion.VarStepMotion.EnteredMotionType == m_pCurrentType)//用于暂停
			{
				m_pZMotion.VarStepMotion.BeginLeave(false, null, null);
			}
		}
		#endregion

		/// <summary>
		/// 应当确保需要的时候释放非托管资源，
		/// 「不需要的时候必须释放非托管资源」；由于调用者是明确的，所以应当调用
		/// </summary>
		/// <param name="disposing"></param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches only call the base Dispose.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					// 清理托管资源，如果直接或间接保留了托管资源的引用。
					base.Dispose(disposing);
				}
			}
			else
			{
				//  清理非托管资源，这样基类资源可以进一步被关闭
				try
				{
				}
				finally
				{
					base.Dispose(disposing);
				}
				// 保证基类被清理
			}
		}
	}
}
