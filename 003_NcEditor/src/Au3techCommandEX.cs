/*
 * UI command that takes its command ID from the CmdID attribute of its add-in element at build
 * time and sends that ID to the shared device on each execution, ignoring the execute parameter.
 */
using System;

using Bravevia.Motion.IDE;
using Bravevia.Utility;

using Au3tech;

namespace NcEditor
{
    public unsafe class Au3techCommandEX : CommandBase
    {
        protected int m_nCmdID;
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 把 CmdID 发给调高器
        /// </summary>
        public override void Execute(object parameter)
        {
            CAu3tech.SendCommand(CAu3techComponent.m_pAu3tech, m_nCmdID);
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // A missing or non-decimal attribute fails TryParse and leaves m_nCmdID at 0. For
            // example, "12" sets 12, while "0x0C" keeps 0.
            string strVal = addInType_.Element.GetAttribute("CmdID");
            int nVal = 0;
            if (Int32.TryParse(strVal, out nVal))
            {
                m_nCmdID = nVal;
            }

            return base.Build(addInType_, ref buildError_);
        }
    }
}
