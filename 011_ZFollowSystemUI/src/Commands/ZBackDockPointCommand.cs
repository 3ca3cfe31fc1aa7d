/*
 * Command that can always run; executing it writes a run-log entry and then tells the Z-axis
 * up-motion component to go back to its dock point.
 */
using Bravevia.Motion.IDE;
using static ZFollowSystemUI.Commands.ZfsCommands;
using ZFollowSystem;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystemUI.Commands
{
    public class ZBackDockPointCommand : CommandBase
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            RecordData.RecordRunString("Z轴回停靠点命令");
            ZfsComponents.ZAxeUpMotion.ZBackDockPoint();
        }
    }
}
