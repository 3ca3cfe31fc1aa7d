using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数加载命令
    /// </summary>
	public class DynamicParameterLoadCommand : CommandBase
	{
		/// <summary>
		/// Instance is checked before Machine is dereferenced; the DataManager checks guard
		/// the Dynamic store.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
            // 只有系统运行时才允许加载参数
            return (MCRuntime.Instance != null && MCRuntime.Instance.Machine.CanModifyParameter  //机床状态允许
                && MCRuntime.Instance.DataManager != null && MCRuntime.Instance.DataManager.Dynamic != null);
		}

		public override void Execute(object parameter)
		{
            MCRuntime.Instance.DataManager.Dynamic.Load();
		}
	}
}
