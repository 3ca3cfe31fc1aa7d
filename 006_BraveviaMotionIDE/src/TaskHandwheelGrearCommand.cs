/*
 * Switches the handwheel gear on and off for a real task motion, using a gear component looked up
 * by name in Initialize. A Boolean parameter forces the state and a null parameter toggles it.
 */
using System;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    ///<summary>手轮</summary>
    public class TaskHandwheelGrearCommand : TaskCommandAbstract
    {
        protected IHandWheelGear gear;

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // A gear that is already assigned is kept; the lookup runs only while the field is
            // still null.
            if (this.gear == null)
            {
                this.gear = MCRefComponentManager.GetComponent<IHandWheelGear>("HandWheelGear");
            }
        }

        ///<summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter)
                    && this.gear != null
                    && this.AbstractTaskMotion != null
                    && this.AbstractTaskMotion is ITaskReal;
        }
        ///<summary>执行</summary>
        public override void Execute(object parameter)
        {
            if (parameter != null)
            {
                // Any non-null parameter must be a boxed Boolean, or the cast throws.
                Boolean isEnable = (Boolean)parameter;
                if (isEnable) this.gear.Enter();
                else this.gear.Leave();
            }
            else
            {
                if (this.gear.IsEntered) this.gear.Leave();
                else this.gear.Enter();
            }
        }
    }
}
