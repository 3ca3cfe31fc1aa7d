/*
 * When invoked, writes TargetValue into the parameter identified by ParameterPath and saves it.
 * The ParameterNodeView is created lazily from the path and then cached. TargetValue is converted
 * to the runtime type of the parameter's current value before assignment.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 直接设定指定的值
    /// </summary>
    [Description("直接设定指定的值")]
    public class IdeDirectValueParameter : IdeFunctionParameter
    {
        private ParameterNodeView parameterNodeView;

        #region 依赖属性
        public static readonly DependencyProperty ParameterPathProperty =
            DependencyProperty.Register("ParameterPath", typeof(string), typeof(IdeDirectValueParameter)
            , new PropertyMetadata(string.Empty));

        /// <summary>
        /// 参数路径，用于识别参数的标识符
        /// </summary>
        [Description("参数路径，用于识别参数的标识符")]
        public string ParameterPath
        {
            get { return (string)GetValue(ParameterPathProperty); }
            set { SetValue(ParameterPathProperty, value); }
        }

        public static readonly DependencyProperty TargetValueProperty = DependencyProperty.Register("TargetValue", typeof(object), typeof(IdeDirectValueParameter));
        /// <summary>
        /// 设定的目标值
        /// </summary>
        [Description("设定的目标值")]
        public object TargetValue
        {
            get { return GetValue(TargetValueProperty); }
            set { SetValue(TargetValueProperty, value); }
        }
        #endregion 

        #region 协议显示对象
        protected ParameterNodeView ParameterNodeView
        {
            get
            {
                if (parameterNodeView == null)
                {
                    // The view is cached after the first creation. Changing ParameterPath later
                    // still writes to the first path.
                    parameterNodeView = ParameterNodeView.Create(ParameterPath, 0, false);
                }
                return parameterNodeView;
            }
        }
        #endregion

        public override void Invoke(object o)
        {
            var filePath = ParameterPath;
            var parameterView =ParameterNodeView;
            var defaultValue = TargetValue;
            // A blank path, a failed view creation or a null TargetValue makes Invoke do nothing.
            if (string.IsNullOrWhiteSpace(filePath) || parameterView == null || defaultValue == null)
            {
                return;
            }
            // The target type comes from the current value. For example, a double parameter with
            // TargetValue "1.5" is set to 1.5. A null current value or a value that cannot be
            // converted throws here, before Save runs.
            parameterView.Value = Convert.ChangeType(TargetValue, parameterView.Value.GetType());
            // Save runs only after a successful conversion and assignment.
            parameterView.Save();
        }

        public override void Show()
        {

        }
    }
}
