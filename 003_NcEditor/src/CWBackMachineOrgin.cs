/*
 * Blocks the two-task chain command while any channel of the current kernel is running, then
 * leaves the decision to the base check.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystemUI.Commands;

namespace NcEditor
{
    public class CWBackMachineOrgin : TwoTaskChainCommand
    {
        #region overwrite
        public override bool CanExecute(object parameter)
        {
            int nChannelCout = MCRuntime.Instance.CurrentKernel.Channels.Length;
            for (int i = 0; i <  nChannelCout; i++)
            {
                // Only Running blocks; a Pausing or idle channel still lets the base check decide.
                if (MCRuntime.Instance.CurrentKernel.Channels[i].ChannelState == ChannelState.Running)
                {
                    return false;
                }
            }
            return base.CanExecute(parameter);
        }

        #endregion
    }
}
