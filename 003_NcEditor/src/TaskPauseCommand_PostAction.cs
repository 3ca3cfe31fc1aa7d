/*
 * Pauses the task without checking CanExecute. Once the owning channel reports Pausing, it runs
 * the actions in the PostAction attribute on a worker through PunchStringParser.DoAction. Execute
 * sets a pending flag and calls the base pause. The StateChanged handler wired in Initialize
 * clears the flag on Running or Cranking and starts the post action on Pausing. Build must run
 * before the first Pausing event, because it creates the action delegate. Post-action failures are
 * posted to the main thread and rethrown there. The named-parameter helpers read and write Int32
 * or Boolean parameters by name.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public partial class TaskPauseCommand_PostAction : TaskPauseCommand
    {
        /// <summary>
        /// True from Execute until the channel reports Running or Cranking. A Pausing transition
        /// triggers the post action only while this is true.
        /// </summary>
        private bool m_bPause = false;
        private Action m_action = null;
        private String m_strPostAction = null;

        public TaskPauseCommand_PostAction()
        {
        
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // 取得 PostAction 属性
            m_strPostAction = addInType_.Element.GetAttribute("PostAction");
            m_action = new Action(Pause);

            return base.Build(addInType_, ref buildError_);
        }

        public override void Execute(object parameter_)
        {
            Module1.CloseScanCutting();
            // 这里直接无条件用 true ，不判断 CanExecute(parameter_), 
            // 主要是情况： 执行过一次 WHMC_COMMAND5_PAUSE 指令，即暂停了指令，效果没出来，
            // 又无暂停入口了；所以直接无条件暂停。
            this.m_bPause = true;

            // base.Execute issues the pause; the post action waits for the StateChanged callback
            // reporting Pausing.
            base.Execute(parameter_);

        }

        protected override void Initialize()
        {
            base.Initialize();
            // Without a task no handler is attached, so the post action never runs.
            if (AbstrackTask != null)
            {
                AbstrackTask.Owner.StateChanged += new EventHandler<ChannelStateChangeEventArgs>(channel_StateChanged);
            }
        }

        protected void Pause()
        {
            try
            {
                char[] strSplit = { ' ', ';', '\t', '\r', '\n' };
                // Empty entries from adjacent separators are also passed to DoAction. An exception
                // stops the remaining entries.
                string[] strArray = m_strPostAction.Split(strSplit);
                foreach (string strCmd in strArray)
                {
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
            // Rethrown on the main thread through BeginCall, with the original's ToString text as
            // the message so its stack trace is kept.
            throw new Exception(e_.ToString());
        }
        protected AbstractBitPortManager GetAbstractBitPortManager()
        {
            if (MCRuntime.Instance == null)
            {
                return null;
            }
            // Null when no runtime exists; otherwise it returns the bit-port manager at a fixed
            // component path.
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

                // Only Int32 and Boolean parameters are written. For a Boolean, 0 stores false and
                // any other value, such as 5, stores true.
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
            // A missing runtime, data manager or node gives 0, and so does any other value type.
            // Boolean true gives 1.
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

        /// <summary>
        /// Runs on whatever thread raises StateChanged. BeginInvoke keeps the post action off that
        /// thread, so the event returns at once.
        /// </summary>
        protected void channel_StateChanged(object sender_, ChannelStateChangeEventArgs e_)
        {
            if (e_.NewState == ChannelState.Running
                || e_.NewState == ChannelState.Cranking
                || e_.NewState == ChannelState.Running)
            {
                m_bPause = false;
            }

            // m_bPause stays true after firing, so another Pausing transition without an intervening
            // Running or Cranking runs the post action again.
            if (m_bPause && e_.NewState == ChannelState.Pausing)
            {
                //在暂停动作执行完毕后执行
                this.m_action.BeginInvoke(null, null);
            }
        }
    }
}
