/*
 * Stops only the main channel's current motion by telling it to leave. It uses the "MainChannel"
 * reference resolved at Initialize.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class SystemStopCommand_Gallelin : CommandBase
    {

        /// <summary>
        /// Static, so all instances share the channel set by the latest Initialize. It is null when
        /// no "MainChannel" reference exists, which keeps CanExecute false.
        /// </summary>
        private static Channel m_mainChannel;

        protected override void Initialize()
        {
            m_mainChannel = MCRefComponentManager.GetComponent<Channel>("MainChannel");
            base.Initialize();
        }

        /// <summary>
        /// 主通道暂停或运行中可以停止
        /// </summary>
        public override bool CanExecute(object parameter_)
        {
            return m_mainChannel != null && m_mainChannel.CurrentMotion != null
                && (m_mainChannel.ChannelState == ChannelState.Pausing || m_mainChannel.ChannelState == ChannelState.Running);
        }

        /// <summary>
        /// 停止主通道的当前运动
        /// </summary>
        public override void Execute(object parameter_)
        {
            if (m_mainChannel.CurrentMotion != null)
            {
                m_mainChannel.CurrentMotion.BeginLeave(false, null, null);
            }
        }
    }
}
