using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 开启仿真模式
    /// </summary>
    public class StartSimulationCommand:TaskCommandAbstract
    {
        /// <summary>
        /// 定义一个方法，该方法确定此命令是否可以在其当前状态下执行。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        /// <returns>
        ///  如果可以执行此命令，则为 true；否则为 false。
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // Requires an idle task on an idle owner channel, a loaded code file, and a task
            // motion that is a TaskSimulation. Execute enters that motion without checking again.
            return base.CanExecute(parameter) && AbstrackTask.IsIdle && AbstrackTask.Owner != null&&AbstrackTask.Owner.ChannelState.IsIdle() &&
                      AbstrackTask.CodeFileInformation.IsLoad && AbstractTaskMotion != null && AbstractTaskMotion is TaskSimulation;
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            AbstractTaskMotion.Enter();
        }
    }
}
