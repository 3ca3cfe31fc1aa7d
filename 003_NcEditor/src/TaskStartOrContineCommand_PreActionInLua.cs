/*
 * Starts or continues the task through the base command, with one exception. When the owning
 * channel is Pausing and the "SBP.MotionGxx" bit port reads true, the continue runs on a worker
 * through the delegate's BeginInvoke and Execute returns at once. Build must run first, because it
 * creates that delegate.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;


namespace NcEditor
{
    public partial class TaskStartOrContineCommand_PreActionInLua : TaskStartOrContineCommand
    {
        private Action<Object> m_action = null;
        private String m_strPreAction = null;
        private bool m_bContinuing = false;
        private String m_strZMotionType = null;

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            m_action = new Action<Object>(this.Continue);
            m_bContinuing = false;
            m_strZMotionType = addInType_.Element.GetAttribute("ZMotionType");

            return base.Build(addInType_, ref buildError_);
        }

        public override void Execute(object parameter)
        {
            // Nothing happens when CanExecute is false, including the external-button path.
            if (this.CanExecute(parameter))
            {
                // 暂停状态下外部启动信号有效时，直接继续执行。
                IMCBitPort pExternalButton = (GetAbstractBitPortManager() != null) ? GetAbstractBitPortManager().GetBitPort("SBP.MotionGxx") : null;
                // A missing runtime, bit-port manager or bit port skips this path, and the base
                // Execute runs instead.
                if (this.AbstractTaskMotion.Owner.ChannelState == ChannelState.Pausing
                    && pExternalButton != null && pExternalButton.Value == true)
                {
                    m_action.BeginInvoke(parameter, null, null);
                    return;
                }

                base.Execute(parameter);
            }
        }

        /// <summary>
        /// 继续前的动作原在 Lua 脚本中，没有哪里给出脚本：同 TaskStartOrContineCommand_PreAction 动作为空时，允许就继续
        /// </summary>
        protected void Continue(object parameter)
        {
            // The base check runs again on the worker thread, because the channel state can change
            // after Execute queues the call.
            if (base.CanExecute(parameter))
            {
                base.Execute(parameter);
            }
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }
            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }
    }
}
