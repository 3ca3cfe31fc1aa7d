/*
 * Toggles the emergency stop through the shared StopOrEstopCmpt component: it reads the current
 * estop state, then asks the component to enter estop if not already in it, or to leave it
 * otherwise, logging a matching message.
 */
using ZFollowSystem;
using ZFollowSystemUI.Properties;
using static ZFollowSystemUI.ZfsComponents;
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.Commands
{
    public class EstopCommand : CommandBase
    {
        /// <summary>
        /// Always enabled, so the toggle can be used in either state.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var estopOn = !StopOrEstopCmpt.IsInEstopState;

            if (estopOn)
            {
                StopOrEstopCmpt.EstopSystem(Resources.Log_Information_EstopOn, estopOn);
            }
            else
            {
                StopOrEstopCmpt.EstopSystem(Resources.Log_Information_EstopOff, estopOn);
            }
        }
    }
}
