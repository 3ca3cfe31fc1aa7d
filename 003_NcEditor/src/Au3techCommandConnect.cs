/*
 * UI command that tells the shared device object in CAu3techComponent.m_pAu3tech to connect;
 * CanExecute returns true whatever the connection state.
 */
using Bravevia.Motion.IDE;
using Bravevia.Utility;
using Au3tech;
namespace NcEditor
{
    public unsafe class Au3techCommandConnect : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 连接调高器
        /// </summary>
        public override void Execute(object parameter)
        {
            CAu3tech.Connect(CAu3techComponent.m_pAu3tech);
        }
    }
}
