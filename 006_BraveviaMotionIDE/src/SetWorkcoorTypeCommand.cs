/*
 * Switches the coordinate's work coordinate type to the enum member named by a RadioButton's Name.
 */
using System;
using System.Windows.Controls;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
	/// <summary>
	/// 设置工作坐标系命令
	/// </summary>
	public class SetWorkcoorTypeCommand : GWorkcoorCommandAbstract
	{
		public override bool CanExecute(object parameter)
		{
			if (!base.CanExecute(parameter))
			{
				return false;
			}

			// CanExecute also checks the radio button whose Name matches the current type, so the
			// buttons show the current type each time enablement is queried again.
			if (parameter != null && (parameter as RadioButton).Name == this.Coor.WorkcoorType.ToString())
			{
				(parameter as RadioButton).IsChecked = true;
			}
			
			return true;
		}
		/// <summary>
		/// 设置工作坐标型命令
		/// </summary>
		/// <param name="parameter">参数必须是一个RadioButton，它的Name是WorkcoorType的成员值</param>
		public override void Execute(object parameter)
		{
			string s = (parameter as RadioButton).Name;
			// Enum.Parse here is case-sensitive and throws ArgumentException for a name that is
			// not a WorkcoorType member.
			this.Coor.WorkcoorType = (WorkcoorType)Enum.Parse(typeof(WorkcoorType),s);
		}
	}
}
