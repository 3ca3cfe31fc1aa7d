/*
 * Saves the runtime's dynamic data store; enabled whenever the runtime and its dynamic store
 * exist, without the machine-state check the dynamic load command uses.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数保存命令
    /// </summary>
	public class DynamicParameterSaveCommand : CommandBase
	{
		public override bool CanExecute(object parameter)
		{
            // 只有系统运行时才允许保存参数
            return (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null && MCRuntime.Instance.DataManager.Dynamic != null);
		}

		public override void Execute(object parameter)
		{
            MCRuntime.Instance.DataManager.Dynamic.Save();
		}
	}
}
