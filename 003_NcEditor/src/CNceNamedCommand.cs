/*
 * Forwards a named target and a control string to the interpreter as a pair of ANSI string
 * pointers in one target message, and is always executable. Build reads both strings. Execute
 * copies them to unmanaged memory, sends the message, then frees the copies.
 */
using System;
using Bravevia.Utility;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;
using System.Xml;
using System.Runtime.InteropServices;

namespace NcEditor
{
    public class CNceNamedCommand : CommandBase
    {
        protected string m_strTarget;
        protected string m_strCommand;

        public CNceNamedCommand()
        {
            m_strTarget = "";
            m_strCommand = "";
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            XmlElement element = addInType_.Element;
            // 名称
            m_strTarget = element.GetAttribute("Target");
            // 控制代码
            m_strCommand = element.GetAttribute("Command");

            return base.Build(addInType_, ref buildError_);
        }

        public override bool CanExecute(Object parameter_)
        {
            return true;
        }

        public override unsafe void Execute(Object parameter_)
        {
            sbyte* tagptr;
            sbyte* infoptr;

            // StringToHGlobalAnsi allocates an unmanaged copy that the garbage collector does not
            // track, so each copy must be released with FreeHGlobal.
            IntPtr tagIntPtr = Marshal.StringToHGlobalAnsi(m_strTarget);
            tagptr = (sbyte*)tagIntPtr.ToPointer();
            IntPtr infoIntPtr = Marshal.StringToHGlobalAnsi(m_strCommand);
            infoptr = (sbyte*)infoIntPtr.ToPointer();

            // 向解释器下发命令 wParam:tagname lParam:infoptr(wParam是字符串名称，lParam是字符串的控制码).
            Module1.SendTargetMessage((uint)0, 0x8411, tagptr, infoptr);

            // The buffers are freed once SendTargetMessage returns, so the pointers are valid only
            // for the duration of that call.
            IntPtr ptr = new IntPtr(tagptr); 
            Marshal.FreeHGlobal(ptr);

            ptr = new IntPtr(infoptr); 
            Marshal.FreeHGlobal(ptr);
        }
    }
}
