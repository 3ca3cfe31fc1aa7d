/*
 * Runs a stored leveling code through the "TaskMotion" memory-code motion. It picks one of two
 * code strings from the add-in element by the value of a tube-type parameter. Build reads the
 * parameter name and both code strings, so it must run before Execute. CanExecute allows the
 * command only while channel 0 is idle.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class CAjustHorizonCommand : CommandBase
    {
        #region member variable
        private String m_strKeyOfTubeType;

        private String m_strAjustHorCircular;
        private String m_strAjustHorRect;
        #endregion


        #region override
        /// <summary>
        /// KeyOfTubeType 是管体类型参数的名称，AjustHorCircular、AjustHorRect 是圆管、矩形管的调平代码
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // XmlElement.GetAttribute returns an empty string when an attribute is absent, so a
            // missing KeyOfTubeType or code attribute reaches Execute as an empty string rather
            // than null.
            m_strKeyOfTubeType = addInType_.Element.GetAttribute("KeyOfTubeType");
            m_strAjustHorCircular = addInType_.Element.GetAttribute("AjustHorCircular");
            m_strAjustHorRect = addInType_.Element.GetAttribute("AjustHorRect");
            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 按当前管体类型（1 为圆管，其余按矩形管）经存储代码运动（引用 "TaskMotion"）运行调平代码
        /// </summary>
        public override void Execute(Object parameter_)
        {
            int nTubeType = Convert.ToInt32(MCRuntime.Instance.DataManager.GetParameterValue(m_strKeyOfTubeType));
            TaskMemoryCode pCodeMotion = MCRefComponentManager.GetComponent<TaskMemoryCode>("TaskMotion");
            // MemoryCode is assigned before Enter, so Enter starts the motion with the code this
            // command chose.
            pCodeMotion.MemoryCode = (nTubeType == 1) ? m_strAjustHorCircular : m_strAjustHorRect;
            pCodeMotion.Enter();
        }

        /// <summary>
        /// 支持调平条件，第一个通道处于空闲状态
        /// </summary>
        /// <param name="parameter_">输入参数</param>
        /// <returns>真可以执行调平</returns>
        public override bool CanExecute(Object parameter_)
        {
            return (MCRuntime.Instance.CurrentKernel.Channels[0].ChannelState == ChannelState.Idle);
        }
        #endregion
    }
}
