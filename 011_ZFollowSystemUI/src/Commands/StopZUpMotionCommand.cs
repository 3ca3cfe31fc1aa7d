/*
 * Always-enabled command that writes a run log entry and then calls StopZUpMotion on
 * ZfsComponents.ZAxeUpMotion.
 */
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.Commands
{
    public class StopZUpMotionCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            ZFollowSystem.RecordData.RecordRunString("停止Z浮命令");
            ZfsComponents.ZAxeUpMotion.StopZUpMotion();
        }
    }
}
