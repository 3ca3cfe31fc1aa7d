namespace Bravevia.Motion.Task
{
    using System;
    using Bravevia.MotionControl.Core;

    public partial class Task
    {
        /// <summary>
        /// The engine's command callback: writes one interpreter command to the channel through the
        /// current task motion's WriteFifo. False while the FIFO is full (or no task motion is
        /// current), and the engine then offers the same command again.
        /// </summary>
        protected virtual bool InterpBuildCommand(IntPtr commandPtr)
        {
            AbstractTaskMotion motion = this.CurrentMotion as AbstractTaskMotion;
            if (motion == null)
            {
                return false;
            }

            return motion.WriteFifo(commandPtr);
        }
    }
}
