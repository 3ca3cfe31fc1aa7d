/*
 * Sends a fixed command ID, read from the ID attribute, to the host's message target each time it
 * runs. The command is always executable.
 */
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
            // uint.Parse throws on an absent, negative or non-numeric ID, so Build fails with an
            // exception instead of returning false.
            m_nID = uint.Parse(strId);
            return base.Build(addInType_, ref buildError_);
        }

        public override bool CanExecute(Object parameter_)
        {
            return true;
        }

        /// <summary>
        /// 向宿主的消息目标发 WM_COMMAND（0x0111），wParam 为命令 ID
        /// </summary>
        public override void Execute(Object parameter_)
        {
            Module1.SendTargetMessage(0, 0x0111, m_nID, 0);
        }
    }
}
