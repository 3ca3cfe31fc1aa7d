/*
 * UI command that converts its parameter to an int and sends it as a command ID to the device
 * object shared through CAu3techComponent.m_pAu3tech; CanExecute returns true in every state.
 */
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Au3tech;
namespace NcEditor
{
    public unsafe class Au3techCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 命令参数作为命令 ID 发给调高器
        /// </summary>
        public override void Execute(object parameter)
        {
            CAu3tech.SendCommand(CAu3techComponent.m_pAu3tech, System.Convert.ToInt32(parameter));
        }
    }
}
