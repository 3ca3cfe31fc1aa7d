/*
 * Restores data through the runtime's data manager, passing the command parameter's string form to
 * Restore.
 */
using System.Security;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
	/// <summary>
	/// 参数恢复
	/// </summary>
	public class ParameterRevertCommand : CommandBase
	{
		/// <summary>
		/// Enabled only while the machine allows parameter changes and the parameter's text is not
		/// null, empty or whitespace; for example, "" or "  " disables the command.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
            return MCRuntime.Instance.Machine.CanModifyParameter  //机床状态允许
                && parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()); //获取有效参数          
		}

        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name = "FullTrust")]
        [System.Security.Permissions.HostProtection(System.Security.Permissions.SecurityAction.LinkDemand, SharedState = true, Synchronization = true, ExternalProcessMgmt = true, SelfAffectingProcessMgmt = true)]
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
        public override void Execute(object parameter)
		{
            // Execute does not check the machine state again; that check lives only in CanExecute.
            MCRuntime.Instance.DataManager.Restore(parameter.ToString());
		}
	}
}
