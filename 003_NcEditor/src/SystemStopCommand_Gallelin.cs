using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public class SystemStopCommand_Gallelin : CommandBase
    {

        /// <summary>
        /// Static, so every instance shares the last looked-up main channel.
        /// </summary>
        private static Channel m_mainChannel;

        protected override void Initialize()
        {
            m_mainChannel = MCRefComponentManager.GetComponent<Channel>("MainChannel");
            base.Initialize();
        }
    }
}
