/*
 * Carries Normal for the Leaving and Left events; false marks an abnormal leave.
 */
using System;
namespace Bravevia.MotionControl.Core
{
    public class MotionLeaveEventAgrs : EventArgs
    {
        public bool Normal
        {
            get;
            internal set;
        }
        public MotionLeaveEventAgrs(bool normal)
        {
            Normal = normal;
        }
    }
}
