/*
 * Splits parameter text such as "1,Name" at the comma into an integer index and a parameter name.
 * It then reads that parameter's value from the data manager, parses it as a double and passes
 * both the index and the value to the coordinate's SetWorkcoorOffset.
 */
using System;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
	/// <summary>
	/// 设置当前工件坐标系偏移量命令
	/// </summary>
	public class SetWorkcoorOffsetCommand : GWorkcoorCommandAbstract
	{
		/// <summary>
		/// 设置工件坐标系偏移量的值
		/// </summary>
		/// <param name="parameter">坐标系类型为'0' or '1' and 参数名称分别用','进行分割</param>
		public override void Execute(object parameter)
		{
			string[] parts = parameter.ToString().Split(',');
			int index = int.Parse(parts[0]);
			string parameterName = parts[1];
			this.Coor.SetWorkcoorOffset(index, double.Parse(MCRuntime.Instance.DataManager.GetParameterValue(parameterName).ToString()));
		}
	}
}
