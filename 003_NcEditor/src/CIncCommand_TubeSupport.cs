/*
 * Adds one gate to the inherited incremental-move command: moving axis 1 in direction 1 is refused
 * while any of four tube-message bit ports is set; otherwise the base decision stands.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class CIncCommand_TubeSupport : NcEditor.CIncCommand
    {
        public override bool CanExecute(object parameter_)
        {
            bool bCanExecute = base.CanExecute(parameter_);

            if (m_nAxis == 1 && m_nDir == 1)
            {
                // The bit-port manager is looked up again on each call by its fixed runtime path.
                AbstractBitPortManager sbp = GetAbstractBitPortManager();
                if (sbp.GetBitPort("SBP.TubeMsgShowOne").Value
                    || sbp.GetBitPort("SBP.TubeMsgShowTwo").Value
                    || sbp.GetBitPort("SBP.TubeMsgShowThree").Value
                    || sbp.GetBitPort("SBP.TubeMsgShowFour").Value
                    )
                {
                    return false;
                }
            }

            return bCanExecute;
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
                return null;

            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }
    }
}
