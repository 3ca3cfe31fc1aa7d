/*
 * Static shortcuts to commands registered with MCCommands. Each property looks up its command by
 * name on every access instead of caching it, so the result always reflects the current
 * registration.
 */
using Bravevia.Motion.IDE;
using System.Windows.Input;

namespace ZFollowSystemUI.Commands
{
    public static class ZfsCommands
    {
        public static ICommand GetCommand(string commandName)
        {
            return MCCommands.GetCommand(commandName);
        }

        public static ICommand FollowStartCmd { get { return GetCommand("FollowStartCmd"); } }

        public static ICommand SystemStopCmd { get { return GetCommand("SystemStopCmd"); } }

        /// <summary>
        /// The property name and the registered name differ; this property looks up
        /// "BackMachineOrgin1".
        /// </summary>
        public static ICommand BackMachineOrgin  { get { return GetCommand("BackMachineOrgin1"); } }

        /// <summary>
        /// Looks up "RunCode0", not "RunGCode0".
        /// </summary>
        public static ICommand RunGCode0 { get { return GetCommand("RunCode0"); } }

        public static ICommand GrdPunchCmd { get { return GetCommand("GrdPunchCmd"); } }

        public static ICommand SegPunchCmd { get { return GetCommand("SegPunchCmd"); } }

        public static ICommand AdjustParameter { get { return GetCommand("AdjustParameterCmd"); } }

        public static ICommand FollowSettingCmd { get { return GetCommand("FollowSettingCmd"); } }

        public static ICommand LogListCmd { get { return GetCommand("LogListCmd"); } }

        public static ICommand SampleCmd { get { return GetCommand("SampleCmd"); } }

        public static ICommand DectEdgeCmd { get { return GetCommand("DectEdgeCmd"); } }

        public static ICommand BackMachineOrgin0 { get { return GetCommand("BackMachineOrgin0"); } }

        public static ICommand UpdateCmd { get { return GetCommand("UpdateCmd"); } }

        public static ICommand DirectSetReferenceCmd { get { return GetCommand("DirectSetReferenceCmd"); } }

        public static ICommand EstopCmd { get { return GetCommand("EstopCmd"); } }

        /// <summary>
        /// StartZUpCmd and StopZUpCmd map to registered names that contain "Motion".
        /// </summary>
        public static ICommand StartZUpCmd { get { return GetCommand("StartZUpMotionCmd"); } }

        public static ICommand StopZUpCmd { get { return GetCommand("StopZUpMotionCmd"); } }

        /// <summary>
        /// Looks up the command registered as "FollowCtrl".
        /// </summary>
        public static ICommand ShowUiCmd { get { return GetCommand("FollowCtrl"); } }

        public static ICommand SerZeroComCmd { get { return GetCommand("SerZeroComCmd"); } }

        public static ICommand FollowAdjustCmd { get { return GetCommand("FollowAdjustCmd"); } }
    }
}
