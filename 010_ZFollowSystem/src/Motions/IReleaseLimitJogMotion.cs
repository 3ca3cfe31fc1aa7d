/*
 * Extends jog motion with per-axis queries: whether an axis is at a limit and whether a direction
 * can release it.
 */
using Bravevia.MotionControl.Core;

namespace ZFollowSystem.Motions
{
    public interface IReleaseLimitJogMotion : IJogMotion, IMotion, IMCReadInstruction
    {
        bool IsInLimitState(int indexOfAxes);
        bool CanReleaseLimit(Direction direction,int indexOfAxes);
    }
}
