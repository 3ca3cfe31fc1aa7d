using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数加载命令
    /// </summary>
	public class ParameterLoadCommand : CommandBase
	{
		/// <summary>
		/// Instance is checked for null before Machine is read, so a null Instance
		/// returns false.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
            // 只有系统运行时才允许加载参数
            return (MCRuntime.Instance != null && MCRuntime.Instance.Machine.CanModifyParameter  //机床状态允许
                && MCRuntime.Instance.DataManager != null && MCRuntime.Instance.DataManager.Parameter != null);
		}

		public override void Execute(object parameter)
		{
            MCRuntime.Instance.DataManager.Parameter.Load();
		}
	}
}
