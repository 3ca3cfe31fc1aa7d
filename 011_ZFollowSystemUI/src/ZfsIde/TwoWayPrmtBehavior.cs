/*
 * Gives the attached element the parameter's description as its tooltip, then runs the base
 * attach.
 */
using Bravevia.Motion.IDE;

namespace ZFollowSystemUI.ZfsIde
{
    public class TwoWayPrmtBehavior:TwoWayParameter
    {
        public override void OnAttached()
        {
            AssociatedObject.ToolTip = ParameterNodeView.Description;
            base.OnAttached();
        }
    }
}
