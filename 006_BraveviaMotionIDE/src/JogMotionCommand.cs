/*
 * Jogs one axis of the manual-motion component, or switches its turbo flag, based on an
 * "axis,direction" string parameter. CanExecute parses the parameter and requires an IJogMotion
 * with an owner. That owner must be idle, or running with this motion as its current one. Execute
 * parses again and either switches turbo, when the axis is -1, or runs the axis. Parsing stores
 * its results in the axisIndex and dir fields, which both methods share.
 */
using System;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 点动命令
    /// </summary>
    public class JogMotionCommand : AbstractManualMotionCommand
    {
        /// <summary>
        /// 坐标轴索引
        /// </summary>
        protected int axisIndex;

        /// <summary>
        /// 方向
        /// </summary>
        protected Direction dir;

        /// <summary>
        /// 判读命令参数是否合法
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        protected bool CanParser(string parser)
        {
            // This has a side effect: it overwrites axisIndex and dir even for a call made only to
            // check the parameter. For example, "2,1" stores axis 2 and (Direction)1.
            try
            {
                var parms = parser.Split(',');
                // Exactly two parts are required, so "1" and "1,0,5" are both rejected.
                if (parms.Length != 2)
                    return false;
                axisIndex = int.Parse(parms[0]);
                dir = (Direction)int.Parse(parms[1]);
                return true;
            }
            catch (Exception)
            {
                // Non-numeric or overflowing parts fail the check instead of throwing.
                return false;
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
            // A running channel is accepted only when the running motion is this same component,
            // so jogging can continue within an active manual mode.
            return base.CanExecute(parameter)
                && parameter is string
                && CanParser((string)parameter)
                && ManualMotion != null
                && ManualMotion is IJogMotion
                && ManualMotion.Owner != null
                && (ManualMotion.Owner.ChannelState == ChannelState.Idle || (ManualMotion.Owner.ChannelState == ChannelState.Running && ManualMotion.Owner.CurrentMotion == ManualMotion));
        }

        /// <summary>
        /// 检测通道状态是否允许
        /// </summary>
        /// <returns></returns>
        protected bool CanExecute()
        {
            if (ManualMotion.Owner.ChannelState == ChannelState.Idle)
                return true;
            if ((ManualMotion.Owner.CurrentMotion == ManualMotion) && ManualMotion.Owner.ChannelState == ChannelState.Running)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            // The parameter is parsed again because the fields may hold values from a CanExecute
            // call with a different parameter.
            if (!CanParser((string)parameter))
                return;
            IJogMotion target = ManualMotion as IJogMotion;
            // An axis index of -1 is not a real axis. Negative turns turbo off, and any other
            // direction turns it on.
            if (axisIndex == -1)
            {
                target.IsTurboOn = dir == Direction.Negative ? false : true;
            }
            else
            {
                target.RunAxis(dir, axisIndex);
            }
        }
    }
}
