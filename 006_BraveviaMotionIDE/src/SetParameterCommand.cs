using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
	/// <summary>
	/// 参数状态命令模型类
	/// </summary>
	public class SetParameterCommand : AbstractParamterCommandModel
	{
		/// <summary>
		/// 参数值
		/// </summary>
		private object value;

		/// <summary>
		/// 获取或设置参数值
		/// </summary>
		public object Value
		{
			get
			{
				return this.value;
			}

			set
			{
				this.value = value;
				this.InvalidateRequerySuggested();
			}
		}

		/// <summary>
		/// 命令是否可执行
		/// </summary>
		/// <param name="parameter">命令参数</param>
		/// <returns>True可执行，否则为False</returns>
		public override bool CanExecute(object parameter)
		{
			// A null Value keeps the command disabled; setting Value re-queries so the UI updates.
			return (base.CanExecute(parameter) && this.value != null);
		}

		/// <summary>
		/// 执行命令
		/// </summary>
		/// <param name="parameter">命令参数</param>
		public override void Execute(object parameter)
		{
			var pnv = this.ParameterNodeView;
			var pvalue = pnv.Value;
			// Value is converted to the runtime type of the node's current value, e.g. the string
			// "1.5" becomes the double 1.5 when the node holds a double; a null current value
			// throws.
			pnv.Value = Convert.ChangeType(this.Value,pvalue.GetType());
			// The node is saved right after its value changes.
			pnv.Save();
		}
	}
}
