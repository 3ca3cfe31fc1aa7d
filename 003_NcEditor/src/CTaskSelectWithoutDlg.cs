/*
 * Narrows dialog-less task selection so it is offered only when these conditions hold: the task
 * and its owning channel are idle, a code file is loaded, and the string parameter converts.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class CTaskSelectWithoutDlg : TaskSelectionWithoutDialog
    {
        #region overwrite
        public override bool CanExecute(Object parameter)
        {
            if (base.CanExecute(parameter)
                 && this.AbstrackTask.IsIdle
                 && this.AbstrackTask.Owner != null && this.AbstrackTask.Owner.ChannelState == ChannelState.Idle
                 && this.AbstrackTask.CodeFileInformation.IsLoad)
            {
                // This check passes when the owning channel is referenced, or when this command
                // itself is not.
                if (this.AbstrackTask.Owner.IsRefered || !this.IsRefered)
                {
                    // parameter must be a String; any other type throws InvalidCastException at
                    // this cast.
                    if (this.AbstractTaskMotion != null && parameter != null && TryConvert((String)parameter, (String[])null))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
