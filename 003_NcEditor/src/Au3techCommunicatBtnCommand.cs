/*
 * UI command that converts its parameter to an int and sends it as a key code to the shared device
 * object in CAu3techComponent.m_pAu3tech.
 */
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Au3tech;
namespace NcEditor
{
    public unsafe class Au3techCommunicatBtnCommand:CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 命令参数作为按键码发给调高器（如 13 确认、27 取消）
        /// </summary>
        public override void Execute(object parameter)
        {
            CAu3tech.SendKey(CAu3techComponent.m_pAu3tech, System.Convert.ToInt32(parameter));
        }
    }
}
