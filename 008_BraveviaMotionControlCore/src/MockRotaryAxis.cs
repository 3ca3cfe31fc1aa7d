/*
 * Emulates a rotary axis on top of the linear PhysicalAxis by treating motion as arc length on a
 * circle of the given Diameter. PerPulse is stored as a distance but exposed to parameters in
 * degrees per pulse. The constructor marks the axis rotary and sets PerPulse to the arc of 0.01
 * degree, rescaling MaxVelocity by the same factor. Initialize registers Diameter, lets the base
 * register its parameters, then swaps the PerPulse node for a degree-based one. Configure computes
 * Round, the count per revolution in 1/128 pulse, before the base sends the axis setup.
 */
namespace Bravevia.MotionControl.Core
{
	using System;
	using System.Collections.Generic;

	using Bravevia.Utility;
	using Bravevia.MotionControl.Core.Properties;

	/// <summary>
	/// 轴(假的旋转轴)
	/// <remarks>如果不支持D2304，请使用该类代替</remarks>
	/// </summary>
	public class MockRotaryAxis : PhysicalAxis
	{
		#region Properties and Methods

		#region MockRotaryAxis

		/// <summary>
		/// 构造函数
		/// </summary>
		public MockRotaryAxis()
		{
			this.m_bIsRotary = true;

			// 被动调整MaxVelocity~为兼容接口，维持一个恒定的转速，避免用户错误
			// 由于PerPulse修改时，也会调用m_MaxVelocity真正的set方法，不需要同步到PerPulse的set方法中
			this.m_MaxVelocity = this.m_MaxVelocity * this.AngleToArc(0.01) / this.m_PerPulse;
			this.m_PerPulse = this.AngleToArc(0.01);
		}

		#region Diameter

		private double diameter = 10;
		public virtual double Diameter
		{
			get { return diameter; }
			set
			{
				// Diameter is limited to 1..3000 in every state.
				if (value < 1 || value > 3000)
				{
					throw new ParameterRangeOutOfArgumentException(value, 1, 3000);
				}


				// Once configured, the angle per pulse is kept and PerPulse is rescaled to the new
				// diameter. For example, d 10 with PerPulse 0.000873 is 0.01 degree; new d 20
				// gives 0.01 * pi * 20 / 360, about 0.001745. The field changes only after the
				// PerPulse setter accepts the value, and an ArgumentOutOfRangeException from it is
				// rethrown with the velocity-limit message.
				if (this.IsConfigured)
				{
					//【1】首先得到当前每个脉冲对应的角度
					double curPerPulse = this.PerPulse * 360 / (Math.PI * diameter);

					//【2】利用当前每个脉冲的角度和要设定的Diameter进行每个脉冲的距离计算（单位距离）
					double singleTurnDistance = curPerPulse * Math.PI * value / 360;

					//【3】设置到PerPulse上
					// 实际上，这里会由于没有满足边界导致抛出异常，为了确保抛出的异常为Diameter的范围异常
					// 特地重新抛一个异常
					try
					{
						this.PerPulse = singleTurnDistance;
						this.diameter = value;
					}
					catch (ArgumentOutOfRangeException e)
					{
						throw new ArgumentOutOfRangeException(Resources.ParameteMaxVelocityLimit, e);
					}
				}
				else
				{
					// Before configuration only the diameter changes; PerPulse keeps its distance,
					// so the angle per pulse shifts.
					this.diameter = value;
				}
			}
		}



		#region 轴与圆心角的换算


		/// <summary>
		/// 角度→距离
		/// </summary>
		/// <param name="angle"></param>
		/// <returns></returns>
		public double AngleToArc(double angle)
		{
			// The arc is angle / 360 of the circumference, e.g. 90 degrees on diameter 10 gives 90
			// * pi * 10 / 360, about 7.854.
			return angle * Math.PI * this.Diameter / 360;
		}

		/// <summary>
		/// 距离→角度
		/// </summary>
		/// <param name="arc"></param>
		/// <returns></returns>
		public double ArcToAngle(double arc)
		{
			return arc * 360 / (Math.PI * Diameter);
		}
		#endregion
		#endregion


		public override double PerPulse
		{
			get
			{
				// 由于是伪旋转，所以这里的每个脉冲是距离，而不是个脉冲的角度值
				return m_PerPulse;
			}

			set
			{
				if (this as IKinetic != null && this.Owner != null && this.Owner.Device != null) // 有可能发生跨线程访问的情况，那么可能会出现Owner为空状况
				{
					// 必须要满足 最大速度 <= PerPulse / T * MaxPpc
					uint maxPpc = this.Owner.Device.MaxPpc;
					double temMaxVelocity = (this as IKinetic).MaxVelocity;
					// 最大速度所要求的最小PerPulse
					double leftRule = temMaxVelocity * this.Owner.Device.T / maxPpc;
					if (value < leftRule)
					{
						throw new RotaryAxisUintChangedHelperException(
							string.Format(Resources.Exception_MaxValueRangeError,
							ArcToAngle(leftRule),
							ArcToAngle(value)
							)
						);
					}
				}

				// The absolute bounds are distance per pulse; the exception carries Diameter so it
				// can be stated in angle.
				double minValue = 0.000000010;
				double maxValue = 1000;
				if (value > maxValue || value < minValue)
				{
					throw new RotaryAxisUintChangedHelperException(
						value
						, minValue
						, maxValue
						, this.Diameter
					);
				}

				// Writes m_PerPulse directly rather than through the PhysicalAxis setter, so that
				// setter's check does not run here.
				m_PerPulse = value;
			}
		}


		#endregion

		#region Configure Uprade&Initialize

		public override void Initialize()
		{
			#region Parameters
			ParameterCategoryNode root = MCRuntime.Instance.DataManager.Parameter.Create(this.Name);
			// Registered before base.Initialize. The third lambda writes the field without the
			// 1..3000 check or the PerPulse rescale.
			root.CreateParamterNode<double>("Diameter"
				, ParameterUnit.Length
				, () => this.Diameter
				, d => this.Diameter = d
				, d => this.diameter = d
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_Diameter_Name,
					Desc = Resources.Parameter_Diameter_Desc,
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Manager
				}
			);
			#endregion

			#region 基类属性初始化
			base.Initialize();
			#endregion

			// 重新设定属性
			root.ParameterNodes.Remove("PerPulse");
			root.CreateParamterNode<double>("PerPulse"
				, ParameterUnit.DegreePerPulse
				, () => this.ArcToAngle(this.PerPulse)
				, d => this.PerPulse = this.AngleToArc(d)
				, d => this.m_PerPulse = this.AngleToArc(d)
				, () => new ParameterProperty()
				{
					Name = Resources.Parameter_AxisPulse_Name,
					Desc = String.Format(Resources.Parameter_AxisPulse_Desc, ArcToAngle(0.00000001), ArcToAngle(1000)),
					EffectTime = ParameterEffectTime.Load,
					Level = ParameterLevel.Develop
				}
			);
		}

		/// <summary>
		/// Derives pulses per revolution from the angle per pulse. For example, 0.01 degree gives
		/// 360 / 0.01 = 36000, rounds to 36000 with error 0, and sets Round = 36000 * 128 =
		/// 4608000. A warning is logged when pulsePerRound is more than 0.1 pulse from a whole
		/// number, yet Round still uses the unrounded value.
		/// </summary>
		protected void ConfigureRound()
		{
			//【1】每圈的脉冲数
			double pulsePerRound = 360 / this.ArcToAngle(this.PerPulse);

			//【2】每圈的脉冲数应该是整数(该值可能非常接近一个整数，含小数误差)
			int gotRound = (int)(pulsePerRound + 0.5);

			//【3】算出误差
			double error = gotRound - pulsePerRound;
			if (Math.Abs(error) > 0.1)
			{
				// log记录异常
				Log.ShowEvent("s.RotaryAxis.Round", LogLevel.Warning, Resources.Log_RotaryPulseError);
			}

			//【4】Round以1/128脉冲为单位，按照128倍扩大即可
			int hardRoundSize = (int)(pulsePerRound * 128 + 0.5);
			this.Round = hardRoundSize;
		}

		/// <summary>
		/// 配置硬件
		/// </summary>
		public override void Configure()
		{
			//【1】修正Round
			ConfigureRound();

			//【2】基类递交
			base.Configure();
		}
		#endregion
		#endregion
	}

}
