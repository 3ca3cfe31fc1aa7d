using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    /// <summary>
    /// 找中心
    /// </summary>
    public class CFindMidCommand : CommandBase
    {
        #region member variable
        private String m_strKeyOfTubeType;
        private String m_strCodes;
        #endregion

        #region override
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            m_strKeyOfTubeType = addInType_.Element.GetAttribute("KeyOfTubeType");
            m_strCodes = addInType_.Element.GetAttribute("Codes");
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 第一个通道空闲时可以找中心
        /// </summary>
        public override bool CanExecute(Object parameter_)
        {
            return MCRuntime.Instance.CurrentKernel.Channels[0].ChannelState == ChannelState.Idle;
        }

        /// <summary>
        /// 经存储代码运动（引用 "TaskMotion"）运行找中心的代码
        /// </summary>
        public override void Execute(Object parameter_)
        {
            TaskMemoryCode pCodeMotion = MCRefComponentManager.GetComponent<TaskMemoryCode>("TaskMotion");
            pCodeMotion.MemoryCode = m_strCodes;
            pCodeMotion.Enter();
        }
        #endregion
    }
}
