/*
 * Routes user-interface access to parameters through one replaceable conversion object. Lookups go
 * to the runtime's data manager, and reads, writes and units pass through Conversion. Validation,
 * saving and prompt text are handed to the runtime. The base conversion passes node values and
 * units through unchanged. Because Conversion is static, replacing it changes every later
 * GetValue, SetValue and GetUnit call.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 界面显示参数时的换算：界面上的值和单位。默认显示参数节点本身的值和单位，
    /// 插件可派生并设置到 Ui.Conversion。
    /// </summary>
    public class UiParameterConversion
    {
        public virtual ParameterUnit GetUnit(IParameterNode ipn)
        {
            return ipn.Unit;
        }

        public virtual object GetValue(IParameterNode ipn)
        {
            return ipn.Value;
        }

        public virtual void SetValue(IParameterNode ipn, object value)
        {
            ipn.Value = value;
        }
    }

    /// <summary>
    /// 界面访问参数的入口：按路径取参数，经换算读写值，验证、保存参数，取参数的提示文字
    /// </summary>
    public static class Ui
    {
        private static UiParameterConversion conversion = new UiParameterConversion();

        /// <summary>
        /// 界面使用的参数换算
        /// </summary>
        public static UiParameterConversion Conversion
        {
            get { return conversion; }
            set { conversion = value; }
        }

        /// <summary>
        /// 按路径获取参数节点（依次在状态、参数、动态数据中查找），找不到时返回 null
        /// </summary>
        public static IParameterNode GetParameter(string path)
        {
            return MCRuntime.Instance.DataManager.GetParaemterNode(path);
        }

        public static object GetValue(IParameterNode ipn)
        {
            return conversion.GetValue(ipn);
        }

        public static void SetValue(IParameterNode ipn, object value)
        {
            conversion.SetValue(ipn, value);
        }

        public static ParameterUnit GetUnit(IParameterNode ipn)
        {
            return conversion.GetUnit(ipn);
        }

        /// <summary>
        /// 验证带验证的参数分类（如点动速度不大于快速点动速度）：某一分类的验证不通过时返回 false，并给出该分类的提示信息
        /// </summary>
        public static bool VerifyPara(out string message)
        {
            message = string.Empty;
            // Categories are checked in the dictionary's enumeration order and the first failing
            // one decides the message. A category without an ExpressPara delegate counts as
            // passing. With no categories the result is true and the message is empty.
            foreach (ParameterCategoryNodeContainsVerify category in MCRuntime.Instance.DataManager.Parameter.VerifyCategory.Values)
            {
                if (category.ExpressPara != null && !category.ExpressPara())
                {
                    message = category.ExceptionMessage;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 保存参数（并备份）
        /// </summary>
        public static void SaveData()
        {
            MCRuntime.Instance.DataManager.Save();
        }

        /// <summary>
        /// 参数的提示文字，如 GetPrompt("EffectTime", "Now")；提示来自插件路径 /NcStudio/Runtime/IDE/Prompt，
        /// 第一次使用时构建。没有提示时返回空字符串。
        /// </summary>
        public static string GetPrompt(string category, string value)
        {
            Prompt prompt = Prompt.GetInstance();
            // With no Prompt instance yet, every add-in under the prompt path is built and the
            // instance is fetched again. Designer mode skips the build. If the instance is still
            // absent, the empty string is returned.
            if (prompt == null && !MCRuntime.IsDesignerMode)
            {
                foreach (IAddInType addInType in MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/IDE/Prompt", false))
                {
                    MCRuntime.Instance.AddIns.BuildAddIn(addInType);
                }
                prompt = Prompt.GetInstance();
            }
            return prompt == null ? string.Empty : prompt.PromptDicContainsKey(category, value);
        }
    }
}
