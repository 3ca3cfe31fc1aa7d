/*
 * Always-enabled command that writes a run log entry and then calls StartZUpMotion on
 * ZfsComponents.ZAxeUpMotion.
 */
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.Commands
{
    public class StartZUpMotionCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            ZFollowSystem.RecordData.RecordRunString("开始Z浮命令");
            ZfsComponents.ZAxeUpMotion.StartZUpMotion();
        }
    }
}
