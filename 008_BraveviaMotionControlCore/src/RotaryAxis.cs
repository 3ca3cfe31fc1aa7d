/*
 * Physical axis marked as rotary that adds a diameter for converting between degrees and arc
 * length. Initialize relabels the inherited PerPulse parameter as arc seconds and registers
 * Diameter as a manager-level parameter that takes effect at once. Configure first derives Round
 * from PerPulse, logging a notice when the ratio is not close to a whole number, and then runs the
 * base configuration.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 旋转轴。
    /// </summary>
    public class RotaryAxis : PhysicalAxis, IRotary
    {
        /// <summary>
        /// Default diameter in millimetres; the Diameter setter accepts 1 to 3000, but the
        /// parameter's value setter registered in Initialize writes this field directly without
        /// that check.
        /// </summary>
        private double diameter = 10;

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.RotaryAxis"/> 对象。
        /// </summary>
        public RotaryAxis()
            : base()
        {
            this.m_bIsRotary = true;
        }

        /// <summary>
        /// 初始化此 运动控制组件。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode pgn = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            // Relies on the base Initialize having created a PerPulse node under the same Name.
            pgn.ParameterNodes["PerPulse"].Unit = ParameterUnit.ArcSecond;

            // 添加 Diamater 属性
            pgn.CreateParamterNode<double>("Diameter",
                 ParameterUnit.Length,
                 () => { return Diameter; }, // Getter，获取参数的方法
                 (d) => { Diameter = d; }, // Setter，设置参数的方法
                (d1) => { diameter = d1; }, // ValueSetter，该参数为激活值，设置参数的方法
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_Diameter_Name,
                        Desc = Resources.Parameter_Diameter_Desc,
                        EffectTime = ParameterEffectTime.Now,
                        Level = ParameterLevel.Manager
                    };
                });
        }

        /// <summary>
        /// 配置因旋转轴角度值与脉冲的换算关系所导致的细分不足。
        /// </summary>
        protected void ConfigureRound()
        {
            // Example: PerPulse 7 gives 6582.857, rounded to 6583 with an error of 0.143, which
            // exceeds 0.1 and is logged; PerPulse 4.5 gives exactly 10240 and nothing is logged.
            double count = 46080.0 / PerPulse;
            int oldRound = (int)(count + 0.5); // 四舍五入
            double error = oldRound - count;
            if (Math.Abs(error) > 0.1)
            {
                Log.ShowEvent(
                    "s.RotaryAxis.Round", LogLevel.Information, Resources.Log_RotaryPulseError);
            }

            // Round takes the rounded count even when the error was logged.
            Round = oldRound;
        }

        /// <summary>
        /// 完成对对象的配置，这包括与控制卡相应对象的关联，在 Configure 方法调用
        /// 完成之前，诸多对象属性设置及方法调用是无效的。
        /// </summary>
        public override void Configure()
        {
            // Round is set before the base configuration runs.
            ConfigureRound();
            base.Configure();
        }

        /// <summary>
        /// 获取或设置此运动轴所对应的圆直径（单位：毫米）。
        /// </summary>
        public virtual double Diameter
        {
            get
            {
                return diameter;
            }
            set
            {
                // Out-of-range values throw and leave the previous diameter in place.
                if (value < 1 || value > 3000)
                {
                    throw new ArgumentOutOfRangeException("Diameter", value, Resources.Exception_ParameterNotInRange);
                }

                diameter = value;
            }
        }

        /// <summary>
        /// 将角度制参数转换成长度的参数。角度和长度取正向的值。
        /// </summary>
        /// <param name="angle">角度值（单位：度）。</param>
        /// <returns>长度值（单位：毫米）。</returns>
        public double AngleToArc(double angle)
        {
            // Example: diameter 10 and 90 degrees give 90·π·10/360 ≈ 7.854 mm, and ArcToAngle maps
            // that back to 90.
            double arc = angle * Math.PI * this.Diameter / 360;
            return arc;
        }

        /// <summary>
        /// 将长度的参数转换成角度制的参数。角度和长度取正向的值。
        /// </summary>
        /// <param name="arc">长度值（单位：毫米）。</param>
        /// <returns>角度值（单位：度）。</returns>
        public double ArcToAngle(double arc)
        {
            double angle = arc * 360 / (Math.PI * this.Diameter);
            return angle;
        }
    }
}
