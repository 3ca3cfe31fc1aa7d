/*
 * Serves as the base class for manual-motion commands. Initialize resolves the component named
 * "ManualMotion" once, outside designer mode, and CanExecute reports false until it is found.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 手动模式统一抽象
    /// </summary>
    public abstract class AbstractManualMotionCommand : CommandBase
    {
        protected AbstractManualMotion ManualMotion { get; set; }

        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode)
                return;
            // The lookup runs only here, not on each access. If it finds nothing, ManualMotion
            // stays null until Initialize runs again.
            this.ManualMotion = MCRefComponentManager.GetComponent<AbstractManualMotion>("ManualMotion");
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
            return this.ManualMotion != null;
        }
    }
}
