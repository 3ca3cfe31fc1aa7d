/*
 * Passes a parameter path into two inner behaviors, nameBehavior and ValueBehavior, so that both
 * refer to the same parameter. The path can be set through the plain ParameterPath property or
 * through the ParaPath dependency property, which supports XAML binding. Both routes write the
 * same value to both behaviors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace ZFollowSystemUI.ZfsIde.IdeControls
{
    /// <summary>
    /// 参数控件-内部有值和T值等等
    /// </summary>
    public partial class ParameterItem : UserControl
    {
        #region 参数路径属性
        private string _parameterPath;
        [Description("参数路径，用于识别参数的标识符")]
        public string ParameterPath
        {
            get
            {
                return _parameterPath;
            }
            set
            {
                _parameterPath = value;
                // Every assignment, including null, is pushed to both behaviors. _parameterPath is
                // the only copy stored by this property.
                nameBehavior.ParameterPath = value;
                ValueBehavior.ParameterPath = value;
            }
        }
        #endregion

        #region 参数路径属性
        /// <summary>
        /// The default is the empty string. WPF calls ParaPathChanged only when the value actually
        /// changes, so the default alone never reaches the behaviors.
        /// </summary>
        private static readonly DependencyProperty ParaPathProperty =
            ////依附属性注册 
            DependencyProperty.Register(
                "ParaPath"
                , typeof(string)//类型--注意保持一致
                , typeof(ParameterItem)//本控件名
                //默认值和回调函数
                , new PropertyMetadata("", new PropertyChangedCallback(ParaPathChanged), null)
                //验证函数
                , new ValidateValueCallback(ParaPathCallback)); ////属性值的取值有效性回调函数

        public string ParaPath
        {
            get { return (String)GetValue(ParaPathProperty); }
            set { SetValue(ParaPathProperty, value); }
        }

        private static void ParaPathChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            //回调函数--连接依附属性和背后的字段
            ParameterItem ucButton = (ParameterItem)obj;
            // Both behaviors receive the new value, the same way ParameterPath's setter updates
            // them.
            ucButton.nameBehavior.ParameterPath = (string)args.NewValue;
            ucButton.ValueBehavior.ParameterPath = (string)args.NewValue;
        }

        static Boolean ParaPathCallback(object sender)
        {//验证函数--验证数据是否符合期望  
          return true;
        }
        #endregion

        public ParameterItem()
        {
            InitializeComponent();
        }
    }
}
