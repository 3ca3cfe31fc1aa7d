/*
 * Runs the list of actions in the Action attribute, one PunchStringParser.DoAction call per token.
 * The list runs either on a worker through the delegate's BeginInvoke or inline on the caller.
 * Build must run before Execute, because it creates the delegate and reads Action and
 * Asynchronous. Errors in the action list are posted back to the application's main thread and
 * rethrown there. The named-parameter helpers read and write Int32 or Boolean runtime parameters
 * by name.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public partial class CommandAction : CommandBase
    {
        private Action<Object> m_action = null;
        private String m_strAction = null;
        /// <summary>
        /// Execution stays asynchronous when the Asynchronous attribute is empty or absent.
        /// </summary>
        private bool m_bAsynchronous = true;

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // 取得 Action 属性
            m_strAction = addInType_.Element.GetAttribute("Action");
            // 线程异步方式为真，表示异步执行默认为真
            m_action = new Action<Object>(TryAction);

            String strAsynchronous = addInType_.Element.GetAttribute("Asynchronous");

            if (!String.IsNullOrEmpty(strAsynchronous))
            {
                // Only "1" selects asynchronous execution; "0" or any other number selects inline
                // execution. Text that is not a number makes Convert.ToInt32 throw.
                m_bAsynchronous = (Convert.ToInt32(strAsynchronous) == 1);
            }
            return base.Build(addInType_, ref buildError_);
        }

        public override void Execute(object parameter)
        {
            if (m_bAsynchronous)
            {
                // BeginInvoke returns at once, so Execute does not wait for the actions, and their
                // failures never reach the caller directly.
                m_action.BeginInvoke(parameter, null, null);
            }
            else
            {
                m_action(parameter);
            }

        }

        public override bool CanExecute(Object parameter_)
        {
            return true;
        }

        public CommandAction()
        {

        }

        protected void TryAction(Object parameter)
        {
            try
            {
                char[] strSplit = { ' ', ';', '\t', '\r', '\n' };
                // Split keeps empty entries, so "A; B" yields "A", "" and "B", and each one is
                // handed to DoAction.
                string[] strArray = m_strAction.Split(strSplit);
                foreach (string strCmd in strArray)
                {
                    // CanExecute is checked again before each token, so an override that returns
                    // false stops the remaining actions.
                    if (!CanExecute(parameter))
                    {
                        // 中止执行。
                        break;
                    }
                    PunchStringParser.DoAction(strCmd);
                }
            }
            catch (Exception e)
            {
                // 异常提交到主线程里执行
                MCRuntime.Instance.Application.BeginCall(new Action<Exception>(ThrowException), new Object[] { e });
                return;
            }
        }

        protected void ThrowException(Exception e_)
        {
            // Runs on the main thread through BeginCall. The new exception carries the original's
            // ToString text, including its stack trace, as its message.
            throw new Exception(e_.ToString());
        }

        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }
            // Returns null when no runtime exists; otherwise it looks up the bit-port manager
            // under a fixed component path.
            return MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
        }

        /// <summary>
        /// 给定变量名称，不需要知道具体的数据类型，给变量赋值。
        /// </summary>
        protected void SetNamedParameter_Int32(String strParamName_, int nValue_)
        {
            IParameterNode parameterNode = null;
            MCDataManager dataManager = (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null) ? (MCRuntime.Instance.DataManager) : null;

            if (dataManager != null)
            {
                parameterNode = dataManager.GetParaemterNode(strParamName_);

                // Parameters of any type other than Int32 or Boolean are left unchanged. For
                // example, nValue_ 5 on a Boolean parameter stores true.
                if (parameterNode != null)
                {
                    // 获取变量当前的类型（类名字符串）,因为变量类型的类是 dll 内部定义，无法获取。
                    if (parameterNode.Value.GetType().FullName == "System.Int32")
                    {
                        parameterNode.Value = nValue_;
                    }
                    else if (parameterNode.Value.GetType().FullName == "System.Boolean")
                    {
                        bool bValue = (nValue_ != 0) ? true : false;
                        parameterNode.Value = bValue;
                    }
                }
            }
        }

        /// <summary>
        /// 给定变量名称，不需要知道具体的数据类型，取得变量的值。
        /// </summary>
        protected int GetNamedParameter_Int32(String strParamName_)
        {
            IParameterNode parameterNode = null;
            int nResult = 0;

            MCDataManager dataManager = (MCRuntime.Instance != null && MCRuntime.Instance.DataManager != null) ? (MCRuntime.Instance.DataManager) : null;

            if (dataManager == null)
            {
                return 0;
            }

            parameterNode = dataManager.GetParaemterNode(strParamName_);

            if (parameterNode == null)
            {
                return 0;
            }

            nResult = 0;
            // A missing runtime, data manager or parameter node gives 0, and so does any type
            // other than Int32 or Boolean. A Boolean gives 1 for true.
            if (parameterNode.Value.GetType().FullName == "System.Int32")
            {
                nResult = (int)parameterNode.Value;
            }
            else if (parameterNode.Value.GetType().FullName == "System.Boolean")
            {
                bool bValue = (bool)parameterNode.Value;
                nResult = (bValue) ? 1 : 0;
            }
            return nResult;
        }
    }
}
