/*
 * Base for work-coordinate commands. Initialize looks up the referenced component "Coor" before
 * calling the base, and CanExecute allows a command only when Coor was found.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 工件坐标系命令的基类：工件坐标系取自引用组件 "Coor"（如 /Kernel0/Channel0/GWorkcoor0）
    /// </summary>
    public abstract class GWorkcoorCommandAbstract : CommandBase
    {
        /// <summary>
        /// 工件坐标系
        /// </summary>
        public GWorkcoor Coor { get; protected set; }

        protected override void Initialize()
        {
            // In designer mode Coor stays null and base.Initialize is skipped, so every such
            // command is disabled.
            if (MCRuntime.IsDesignerMode)
                return;
            Coor = MCRefComponentManager.GetComponent<GWorkcoor>("Coor");
            base.Initialize();
        }

        public override bool CanExecute(object parameter)
        {
            return Coor != null;
        }
    }
}
