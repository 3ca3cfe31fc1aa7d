using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    /// <summary>
    /// Command with no members of its own; all behaviour comes from CommandBase.
    /// </summary>
    public class CBackToSafeMachPosCommand : Bravevia.Motion.IDE.CommandBase
    {
    }
}
