/*
 * Lets a command lift Z through the "ZMotion" component only when that component exists and the
 * parameter parses as an invariant-culture number; Execute converts the same parameter with the
 * same culture.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    /// <summary>
    /// 回安全位置：Z 轴经引用 "ZMotion" 抬起到安全高度，抬起距离是命令参数，速度用 Z 轴运动自己的速度
    /// </summary>
    public class CBackToSafeMachPosCommand : Bravevia.Motion.IDE.CommandBase
    {
        public override bool CanExecute(object parameter_)
        {
            double nDistance;
            // "12.5" passes, but "12,5" fails, because Float style has no thousands separator and
            // the invariant culture uses a dot for decimals.
            return MCRefComponentManager.GetComponent<IZMotion>("ZMotion") != null && parameter_ != null
                && double.TryParse(parameter_.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out nDistance);
        }

        public override void Execute(object parameter_)
        {
            MCRefComponentManager.GetComponent<IZMotion>("ZMotion").ZUpSafeHeight(System.Convert.ToDouble(parameter_, System.Globalization.CultureInfo.InvariantCulture), -1);
        }
    }
}
