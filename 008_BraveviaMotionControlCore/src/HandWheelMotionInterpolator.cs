/*
 * Plans a jog one control cycle at a time: each call to Next returns the distance to move this
 * cycle and subtracts it from LeftDisplacement. It accelerates or decelerates by Delta per cycle
 * and is capped by MaxVelocity and by the distance left. IsBusy drops only after the motion has
 * fully settled and a further DealyCycleCount cycles have passed.
 */
namespace Bravevia.MotionControl.Core
{
	public class HandWheelMotionInterpolator : IManualInterpolator
	{
		public double CurrentVelocity;

		private double leftDisplacement;

		public double LeftDisplacement
		{
			get
			{
				return leftDisplacement;
			}
			set
			{
				leftDisplacement = value;

				// A non-zero remainder restarts the idle-cycle count. Because Next writes through
				// this setter, the delay count only advances once the remainder reaches zero.
				if (leftDisplacement != 0)
				{
					IsBusy = true;
					currentCycleCount = 0;
				}
			}
		}

		public double Delta;
		public double MaxVelocity;

		public int DealyCycleCount;
		private int currentCycleCount;



		public double Next()
		{
			var currV = CurrentVelocity;
			var leftS = LeftDisplacement;
			var deltaV = Delta;
			var axisMaxVelocity = this.MaxVelocity;



			// 符号(1.0(正值), -1.0(负值))
			double sign = leftS < 0 ? -1.0 : 1.0;

			// 转换左值为正
			leftS *= sign;

			// 转换当前点速度为正 
			// 因为被默认为正 在实际使用时控制负移动的中断时可能会亚速度为负
			// 所以进入算法先正化才能进行
			currV *= sign;

			// Example with a remaining distance of 10, current velocity 0 and Delta 2: the test
			// (0+2)²/(2·2) = 1 < 10 passes, so the velocity rises to 2.
			double nextV;

			// 速度不能为负(正向运动中)
			if (currV < 0)
			{
				nextV = currV + deltaV;
			}
			// 如果剩余距离值小于Delta
			else if (leftS <= deltaV)
			{
				// When the remainder is within one step, the whole remainder is taken, which lands
				// the axis exactly on its target.
				nextV = leftS;
			}
			// 如果剩余距离可以允许加速到下一步
			else if ((currV + deltaV) * (currV + deltaV) / (2 * deltaV) < leftS)
			{
				nextV = currV + deltaV;
			}
			// 如果剩余距离不允许加速到下一步 则减速
			else if ((currV * currV) / (2 * deltaV) >= leftS)
			{
				// The braking distance v²/(2·Delta) has reached the remainder, so the velocity
				// ramps down.
				nextV = currV - deltaV;
			}
			else
			{
				nextV = currV;
			}

			// 当前速度不能超过剩余距离
			if (nextV > leftS)
			{
				nextV = leftS;
			}

			// 当前速度不能超过最大速度
			if (nextV > axisMaxVelocity)
			{
				nextV = axisMaxVelocity;
			}

			// 速度符号化(+-)
			nextV *= sign;

			LeftDisplacement -= nextV;

			CurrentVelocity = nextV;

			// 周期自增
			currentCycleCount++;

			// 当且仅当手轮的所有参数都为0
			if (currentCycleCount > DealyCycleCount &&
				 CurrentVelocity == 0 &&
				 LeftDisplacement == 0 &&
				 IsBusy)
			{
				// 标记任务完成
				IsBusy = false;
			}

			return CurrentVelocity;
		}

		public bool IsBusy { get; private set; }

		/// <summary>
		/// Setting LeftDisplacement to 0 goes through the setter without marking the interpolator
		/// busy.
		/// </summary>
		public void Reset()
		{
			LeftDisplacement = 0;
			CurrentVelocity = 0;
			MaxVelocity = 0;
			Delta = 0;
			this.currentCycleCount = 0;

			IsBusy = false;
		}
	}
}
