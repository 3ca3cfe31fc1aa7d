/*
 * Carries Normal for the NextReady event, taken from the leave that just finished.
 */
using System;
namespace Bravevia.MotionControl.Core
{
    public class MotionNextReadyEventArgs : EventArgs
    {
        public bool Normal
        {
            get;
            internal set;
        }
        public MotionNextReadyEventArgs(bool normal)
        {
            Normal = normal;
        }
    }
}
