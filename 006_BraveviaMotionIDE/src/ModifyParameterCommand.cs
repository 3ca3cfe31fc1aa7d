/*
 * Opens the modify-parameter dialog for the node view resolved from Path, owned by the
 * application's active window; whether it is enabled is decided entirely by the base class.
 */
namespace Bravevia.Motion.IDE
{
    using System.Windows;

    /// <summary>
    /// 参数修改命令类
    /// </summary>
    public class ModifyParameterCommand : AbstractParamterCommandModel
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">命令参数</param>
        public override void Execute(object parameter)
        {
            MCMessageBox.ShowModifyParameterBox(MCApplicationHelper.GetActiveWindow(Application.Current), this.ParameterNodeView);
        }
    }
}
