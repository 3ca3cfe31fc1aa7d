using System;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 增量命令
    /// </summary>
    public class IncreaseMotionCommand : AbstractManualMotionCommand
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
        /// 要增加的位移
        /// </summary>
        protected double distance = double.NaN;

        /// <summary>
        /// 判读命令参数是否合法
        /// </summary>
        /// <param name="parser"></param>
        /// <returns></returns>
        protected bool CanParser(string parser)
        {
            // Expects "axis,direction" or "axis,direction,distance", e.g. "0,1,0.5" for a distance
            // of 0.5 on axis 0. The distance uses the invariant culture. With two parts, distance
            // resets to NaN.
            try
            {
                var parms = parser.Split(',');
                if (parms.Length != 2 && parms.Length != 3)
                    return false;
                axisIndex = int.Parse(parms[0]);
                dir = (Direction)int.Parse(parms[1]);
                distance = parms.Length == 3 ? double.Parse(parms[2], System.Globalization.CultureInfo.InvariantCulture) : double.NaN;
                return true;
            }
            catch (Exception)
            {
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
            // Allowed when the channel is idle, or while this same manual motion is the running
            // one.
            return base.CanExecute(parameter)
                && parameter is string
                && CanParser((string)parameter)
                && ManualMotion != null
                && ManualMotion is IIncreaseMotion
                && ManualMotion.Owner != null
                && (ManualMotion.Owner.ChannelState == ChannelState.Idle || (ManualMotion.Owner.ChannelState == ChannelState.Running && ManualMotion.Owner.CurrentMotion == ManualMotion));
        }

        /// <summary>
        /// 定义在调用此命令时调用的方法。
        /// </summary>
        /// <param name="parameter">此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。</param>
        public override void Execute(object parameter)
        {
            // Parses again so the fields match this parameter.
            if (!CanParser((string)parameter))
                return;
            IIncreaseMotion target = ManualMotion as IIncreaseMotion;
            // NaN means no distance was given, so the motion keeps its current Distance.
            if (!double.IsNaN(distance))
            {
                target.Distance = distance;
            }
            target.RunAxis(dir, axisIndex);
        }
    }
}
