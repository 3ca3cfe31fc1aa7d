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
        /// 支持调平条件，第一个通道处于空闲状态
        /// </summary>
        /// <param name="parameter_">输入参数</param>
        /// <returns>真可以执行调平</returns>
        public override bool CanExecute(Object parameter_)
        {
            return (MCRuntime.Instance.CurrentKernel.Channels[0].ChannelState == ChannelState.WHMC_COMMAND5_IDLE);
        }
        #endregion
    }
}
