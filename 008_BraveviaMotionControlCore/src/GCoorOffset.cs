/*
 * Keeps one offset per axis for each of the six work coordinate systems G54 to G59, in a table
 * with one row per axis and one column per coordinate system. Initialize sizes the table from the
 * owning channel's axis count and exposes every cell as a length parameter that reads and writes
 * through the three-argument GetOffset and SetOffset. The one-argument accessors check the axis
 * index with the owner and act on the owner's currently selected system. G92 and G921 rebase the
 * selected system so the current axis position reads as the given work coordinate.
 */
namespace Bravevia.MotionControl.Core
{
	using System;
	using Bravevia.Utility;
	using Bravevia.MotionControl.Core.Properties;

	/// <summary>
	/// G代码工件偏移
	/// </summary>
	public class GCoorOffset :
		MCAbstractComponent<WorkcoorManager>,
		IGCoorOffset
	{
		/// <summary>
		/// Indexed as [axis, (int)WorkcoorType]. Column i holds the system named
		/// workcoorTypeNames[i].
		/// </summary>
		private double[,] workcoorOffset;

		#region @ 创建

		public override void Initialize()
		{
			int axes = Owner.Owner.Axes.Length;
			int workcoorTypeMaxNo = 6;

			string[] workcoorTypeNames = new string[6] { "G54", "G55", "G56", "G57", "G58", "G59" };

			workcoorOffset = new double[axes, workcoorTypeMaxNo];

			// 为工件偏移创建参数组
			var paramterCategoryNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);

			for (int i = 0; i < workcoorTypeMaxNo; i++)
			{
				// Column i is paired with the enum value whose integer value is i. This matches
				// the (int) casts used everywhere else.
				WorkcoorType curr = (WorkcoorType)i;

				for (int j = 0; j < axes; j++)
				{
					// Copies of the loop variables, so each parameter's closures keep their own
					// axis and system instead of the final loop values.
					int type = i;

					int index = j;
					AbstractAxis axis = Owner.Owner.Axes[index];

					// 工件偏移参数描述
					paramterCategoryNode.CreateParamterNode<double>(workcoorTypeNames[type] + "Offset" + axis.Description,
							  ParameterUnit.Length,
							  () =>
							  {
								  return GetOffset(index, curr);
							  },
							  (d) =>
							  {
								  SetOffset(index, d, curr);
							  },
							  () =>
							  {
								  return new ParameterProperty()
								  {
									  Name = workcoorTypeNames[type] + Resources.Parameter_WookOffset_Name + axis.Description,
									  Desc = workcoorTypeNames[type] + Resources.Parameter_WookOffset_Desc + axis.Description,
									  EffectTime = ParameterEffectTime.Load,
									  Level = ParameterLevel.Manager
								  };
							  });
				}
			}

			base.Initialize();
		}

		public override void Configure()
		{

		}

		#endregion


		/// <summary>
		/// 根据指定的工件偏移获取偏移定
		/// </summary>
		/// <param name="index">指定索引</param>
		/// <returns>偏移值</returns>
		public double GetOffset(int index)
		{
			Owner.VerifyIndex(index);

			// The column comes from the owner's current WorkcoorType, so the same index returns a
			// different value after the system is switched.
			return workcoorOffset[index, (int)Owner.WorkcoorType];
		}

		/// <summary>
		/// 根据指定的工件偏移设置偏移值
		/// </summary>
		/// <param name="index">指定索引</param>
		/// <param name="value">偏移值</param>
		public void SetOffset(int index, double value)
		{
			Owner.VerifyIndex(index);

			workcoorOffset[index, (int)Owner.WorkcoorType] = value;

		}

		/// <summary>
		/// 当工件偏移发生变化时
		/// </summary>
		protected void OnRaiseOffsetChanged()
		{
			var handle = OffsetChanged;
			if (handle != null)
			{
				handle(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 当工件偏移发生变化
		/// </summary>
		public event EventHandler<EventArgs> OffsetChanged;

		/// <summary>
		/// Unlike the one-argument overload, this one does no index check, so a bad axis index
		/// surfaces as an array index exception.
		/// </summary>
		public double GetOffset(int index, WorkcoorType workcoorType)
		{
			return workcoorOffset[index, (int)workcoorType];
		}

		public void SetOffset(int index, double offset, WorkcoorType workcoorType)
		{
			workcoorOffset[index, (int)workcoorType] = offset;
		}

		#region G代码实现算法

		/// <summary>
		/// 重新设定工件偏移
		/// </summary>
		/// <param name="workcoor">工件点</param>
		unsafe private void G92(double* workcoor)
		{
			#region 计算偏移 为了下一个相对移动运动开始点为0

			// Holds how much each given axis's current-system offset changed, so the same shift
			// can be applied to the other five systems.
			double* offset = stackalloc double[Owner.Owner.Axes.Length];

			for (int i = 0; i < Owner.Owner.Axes.Length; i++)
			{
				if (!double.IsNaN(workcoor[i]))
				{
					// 基本偏移
					double baseOffset = Owner.GetOrign(i);

					// 指令坐标偏移
					double workcoorActlOffset = workcoorOffset[i, (int)Owner.WorkcoorType];

					// i轴的偏移量
					double baseWorkcoorActlOffset = baseOffset - workcoorActlOffset;

					//工件偏差 = 现在电机位置值 - 工件位置 - 机床坐标所在值
					double finalOffset = Owner.Owner.Axes[i].Position - workcoor[i] - baseWorkcoorActlOffset;

					// Reduces to position - workcoor[i] - origin. Example: with position 100,
					// workcoor 10, origin 20 and an old offset of 5, finalOffset is 100 - 10 - 15
					// = 75 and the shift is 70.
					offset[i] = finalOffset - workcoorActlOffset;

					workcoorOffset[i, (int)Owner.WorkcoorType] = finalOffset;
				}
			}
			#endregion

			#region 更新其它偏移值

			// 更新其他坐标偏移
			for (WorkcoorType i = WorkcoorType.G54; i <= WorkcoorType.G59; i++)
			{
				// The current system already holds finalOffset, so adding the shift again would
				// count it twice.
				if (i == Owner.WorkcoorType)
				{
					continue;
				}

				for (int j = 0; j < Owner.Owner.Axes.Length; j++)
				{
					workcoorOffset[j, (int)i] = workcoorOffset[j, (int)i] + offset[j];
				}
			}
			#endregion
		}

		/// <summary>
		/// 以当前点为基准设置坐标系
		/// </summary>
		/// <param name="workcoor"></param>
		unsafe private void G921(double* workcoor)
		{
			// Uses the same per-axis calculation as G92 but changes only the current system. The
			// other five keep their offsets.
			for (int i = 0; i < Owner.Owner.Axes.Length; i++)
			{
				if (!double.IsNaN(workcoor[i]))
				{
					// 基本偏移
					double baseOffset = Owner.GetOrign(i);

					// 指令坐标偏移
					double workcoorActlOffset = workcoorOffset[i, (int)Owner.WorkcoorType];

					// i轴的偏移量
					double baseWorkcoorActlOffset = baseOffset - workcoorActlOffset;

					//工件偏差 = 现在电机位置值 - 工件位置 - 机床坐标所在值
					double finalOffset = Owner.Owner.Axes[i].Position - workcoor[i] - baseWorkcoorActlOffset;

					workcoorOffset[i, (int)Owner.WorkcoorType] = finalOffset;
				}
			}
		}

		#endregion
	}
}
