/*
 * Event data holding a task's old and new motion, settable only inside this assembly.
 */
using System;

namespace Bravevia.MotionControl.Core
{
    public class TaskMotionChangeAgrs : EventArgs
    {
        public ITaskMotion OldMotion
        {
            get;
            internal set;
        }
        public ITaskMotion NewMotion
        {
            get;
            internal set;
        }
    }
}
