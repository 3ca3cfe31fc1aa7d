/*
 * Saves the runtime's parameter store; enabled whenever the runtime and its parameter store exist,
 * with no machine-state check, unlike the parameter load command.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数保存命令
    /// </summary>
	public class ParameterSaveCommand : CommandBase
	{
		public override bool CanExecute(object parameter)
		{
            // 只有系统运行时才允许保存参数
            return (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null && MCRuntime.Instance.DataManager.Parameter != null);
		}

		public override void Execute(object parameter)
		{
            MCRuntime.Instance.DataManager.Parameter.Save();
		}
	}
}
