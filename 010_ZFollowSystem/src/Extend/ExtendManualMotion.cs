/*
 * Holds manual-motion settings and copies them into the runtime's jog and increment motions. The
 * custom step goes to the Distance of both IncreaseMotion0 and IncreaseMotion1, the XY
 * acceleration to JogMotion0 and IncreaseMotion0, and the Z acceleration to JogMotion1 and
 * IncreaseMotion1. A second static class registers unit labels for two extended parameter units.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Properties;

namespace ZFollowSystem.Extend
{
    public class ExtendManualMotion : SubComponent
    {
        private double _customStep;
        public double CustomStep
        {
            get { return _customStep; }
            set
            {
                // Steps outside [0, 10000000] are rejected before anything is stored or pushed.
                if (!ParameterScope.CheckScope(value, 0, 10000000, "自定义步长"))
                {
                    return;
                }
                _customStep = value;
                MCRuntime.Instance.DataManager.SetParameterValue(
                    "IncreaseMotion0/Distance", value);
                MCRuntime.Instance.DataManager.SetParameterValue(
                    "IncreaseMotion1/Distance", value);
            }
        }

        public double XyManualAcc { get; set; }

        public double ZManualAcc { get; set; }

        public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // CustomStep goes through its setter and is pushed to both motions, while the two
            // accelerations are set as plain properties and reach the runtime only when their node
            // setters run.
            CustomStep = 10;
            XyManualAcc = 800;
            ZManualAcc = 800;
            nnt.CreateParamterNode("CustomStep",
                () => CustomStep,
                d => CustomStep = d,
                () => new ParameterProperty
                {
                    Name = "自定义步进长度",
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = "自定义步进长度",
                    Level = ParameterLevel.Manager
                });
            nnt.CreateParamterNode("XyManualAcc", ParameterUnit.Accelerator,
                () => XyManualAcc,
                d =>
                {
                    // XY acceleration accepts [0, 10000000]; a rejected value is neither stored
                    // nor pushed.
                    if (!ParameterScope.CheckScope(d, 0, 10000000, ""))
                    {
                        return;
                    }
                    XyManualAcc = d;
                    MCRuntime.Instance.DataManager.SetParameterValue("JogMotion0/JogAcc", d);
                    MCRuntime.Instance.DataManager.SetParameterValue("IncreaseMotion0/IncAcc", d);
                }, () => new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = "Xy的手动加速度",
                    Name = "Xy的手动加速度",
                });
            nnt.CreateParamterNode("ZManualAcc", ParameterUnit.Accelerator,
                () => ZManualAcc,
                d =>
                {
                    // Z acceleration accepts [0.001, 30000], so zero is rejected, unlike on the XY
                    // side.
                    if (!ParameterScope.CheckScope(d, 0.001, 30000, ""))
                    {
                        return;
                    }
                    ZManualAcc = d;
                    MCRuntime.Instance.DataManager.SetParameterValue("JogMotion1/JogAcc", d);
                    MCRuntime.Instance.DataManager.SetParameterValue("IncreaseMotion1/IncAcc", d);
                }, () => new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Restart,
                    Desc = Resources.Parameter_ZManualAcc_Desc,
                    Name = Resources.Parameter_ZManualAcc_Name
                });
        }
    }
}
namespace ZFollowSystem.Extend
{
    /// <summary>
    /// 拓展参数单位操作类
    /// </summary>
    public static class ExtendParameterUnitFuction
    {
        /// <summary>
        /// 设置拓展参数单位代理
        /// </summary>
        public static void SetExtendParameterUnitFuction()
        {
            // Must be called for GetDescription to be installed; the plain assignment replaces any
            // delegate set before.
            ParameterUnitHelper.GetExtendDescription = GetDescription;
        }

        /// <summary>
        /// 获取拓展参数单位描述
        /// </summary>
        private static string GetDescription(ParameterUnit parameterUnit)
        {
            switch (parameterUnit)
            {
                case ParameterUnit.VoltFactor:
                    return "pf";
                case ParameterUnit.Freq:
                    return "Hz";
                // Every other unit gets an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
