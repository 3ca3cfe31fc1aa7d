/*
 * Runs a centre-finding code through the "TaskMotion" memory-code motion. It picks one
 * "|"-separated segment of the Codes attribute by the current tube-type parameter value. Build
 * stores the attribute values, CanExecute requires channel 0 to be idle, and Execute looks up the
 * parameter and the motion on each call.
 */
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
        /// 经存储代码运动（引用 "TaskMotion"）运行当前管体类型的找中心代码：Codes 以 "|" 分隔各管体类型
        /// （0、1、2…）的代码，超出的类型和没有管体类型参数时取第一段
        /// </summary>
        public override void Execute(Object parameter_)
        {
            String[] arrayCodes = m_strCodes.Split('|');
            IParameterNode pTubeType = MCRuntime.Instance.DataManager.GetParaemterNode(m_strKeyOfTubeType);
            // A missing parameter node counts as tube type 0. Convert.ToInt32 throws if the value
            // cannot be converted.
            int nTubeType = (pTubeType != null) ? Convert.ToInt32(pTubeType.Value) : 0;
            TaskMemoryCode pCodeMotion = MCRefComponentManager.GetComponent<TaskMemoryCode>("TaskMotion");
            // For example, Codes "A|B|C" with tube type 2 gives "C", and tube type 5 or -1 gives
            // "A".
            pCodeMotion.MemoryCode = arrayCodes[(nTubeType >= 0 && nTubeType < arrayCodes.Length) ? nTubeType : 0];
            pCodeMotion.Enter();
        }
        #endregion
    }
}
