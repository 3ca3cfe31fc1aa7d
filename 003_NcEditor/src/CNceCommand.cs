using System;
using Bravevia.Utility;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    public class CNceCommand : CommandBase
    {
        protected uint m_nID;
        public CNceCommand()
        {
            m_nID = 0;
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // 取得通道ID
            String strId = addInType_.Element.GetAttribute("ID");
            // The ID attribute must be an unsigned integer; a missing, empty or negative value
            // throws from uint.Parse during Build.
            m_nID = uint.Parse(strId);
            return base.Build(addInType_, ref buildError_);
        }

        public override bool CanExecute(Object parameter_)
        {
            return true;
        }
    }
}
