/*
 * Enters the manual-motion mode named by the string parameter, looked up as a component of the
 * "channel" reference component. It is allowed only when the channel is idle, its owner and device
 * exist, and the name resolves to an AbstractManualMotion. Hand-wheel modes are refused while the
 * device is in simulation.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 手动模式命令
    /// </summary>
    public class SelectManualMotionCommand : CommandBase
    {
        protected Channel channel;

        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode)
                return;
            if (channel == null)
                channel = MCRefComponentManager.GetComponent<Channel>("channel");
        }

        /// <summary>
        /// 定义一个方法，该方法确定此命令是否可以在其当前状态下执行。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        /// <returns>
        ///  如果可以执行此命令，则为 true；否则为 false。
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // The exact-type check accepts only a string parameter. The channel must be idle and
            // have an owner with a device, because the device is read below.
            if (channel == null || parameter == null || typeof(string) != parameter.GetType()
                || channel.ChannelState != ChannelState.Idle
                || channel.Owner == null
                || channel.Owner.Device==null)
                return false;
            var parms = parameter.ToString();
            if (string.IsNullOrWhiteSpace(parms))
                return false;
            var motion = channel.GetComponent(parms) as AbstractManualMotion;
            if (motion == null)
                return false;
            // For example, a name that resolves to an IHandWheelMotion is rejected when
            // IsSimulation is true and accepted otherwise.
            if (motion is IHandWheelMotion && channel.Owner.Device.IsSimulation)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            // The component is resolved again from the parameter. This assumes CanExecute approved
            // it, since a null result would throw on Enter.
            var manualMotion = channel.GetComponent(parameter as string) as AbstractManualMotion;
            manualMotion.Enter();
        }
    }
}
