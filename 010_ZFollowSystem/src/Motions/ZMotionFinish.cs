/*
 * Event arguments carrying a VarStepMotionType value, supplied to the constructor and exposed as a
 * property.
 */
using System;

namespace ZFollowSystem.Motions
{
    public class ZMotionFinish : EventArgs
    {
        public VarStepMotionType MotionType { get; set; }
        public ZMotionFinish(VarStepMotionType type_)
        {
            MotionType = type_;
        }
    }
}
