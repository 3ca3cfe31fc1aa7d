/*
 * Serves as the base class for commands that act on bit ports. It finds a bit-port manager on
 * first use and keeps it. A command counts as executable only while a manager can be found.
 */
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public abstract class AbstractBitPortCommand : CommandBase
    {
        private AbstractBitPortManager bitPortManager;

        protected AbstractBitPortManager BitPortManager
        {
            get
            {
                if (bitPortManager == null)
                {
                    // The named reference component is tried first, then the runtime path. If both
                    // are null, nothing is cached, so the lookup runs again on the next access.
                    bitPortManager = MCRefComponentManager.GetComponent<AbstractBitPortManager>("BitPortManager");
                    if (bitPortManager == null)
                    {
                        bitPortManager = MCRuntime.Instance.GetComponent<AbstractBitPortManager>("/Kernel0/BitPortManager0");
                    }
                }
                return bitPortManager;
            }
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
            // This stays false until one of the two lookups in BitPortManager returns a manager.
            return this.BitPortManager != null;
        }
       
        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode)
                return;
        }
    }
}
