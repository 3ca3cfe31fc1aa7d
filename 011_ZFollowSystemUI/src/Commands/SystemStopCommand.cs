/*
 * Runs one stop action on StopOrEstopCmpt, chosen by the command parameter. "Stop" stops the
 * system, "StopAll" stops all motions, "StopChannel0" and "StopChannel1" stop one channel each,
 * and "CollideStop" and "NozzleStop" call their own stop methods. CanExecute always returns true.
 */
using Bravevia.Motion.IDE;
using static ZFollowSystemUI.ZfsComponents;

namespace ZFollowSystemUI.Commands
{
    public class SystemStopCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Matching uses exact, case-sensitive ToString comparisons. A non-null parameter that
            // matches none of the six strings does nothing. A null parameter falls back to
            // StopSystem.
            if (parameter != null)
            {
                if (parameter.ToString() == "Stop")
                {
                    StopOrEstopCmpt.StopSystem("");
                    
                    return;
                }
                else if (parameter.ToString() == "StopAll")
                {
                    StopOrEstopCmpt.StopAllMotions();
                    return;
                }
                else if (parameter.ToString() == "StopChannel0")
                {
                    StopOrEstopCmpt.StopChannel0();
                    return;
                }
                else if (parameter.ToString() == "StopChannel1")
                {
                    StopOrEstopCmpt.StopChannel1();
                    return;
                }
                else if (parameter.ToString() == "CollideStop")
                {
                    StopOrEstopCmpt.CollidedStop("");
                    return;
                }
                else if (parameter.ToString() == "NozzleStop")
                {
                    StopOrEstopCmpt.NozzleStop("");
                    return;
                }
            }
            else
            {
                StopOrEstopCmpt.StopSystem("");
            }
        }
    }
}
