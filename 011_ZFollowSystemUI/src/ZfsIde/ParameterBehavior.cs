/*
 * Base behavior that binds a UI element to one motion-control parameter named by ParameterPath and
 * displays its value. Show chooses how to display it: without a ParamterConverter it calls
 * FormatShow, otherwise ConverterShow, and both are left for subclasses to fill. Invoke refreshes
 * the display, opens the modify-parameter dialog for the same node, and refreshes again when the
 * user confirms. OnAttached must succeed first, because it fills AssociatedT, which the subclasses
 * write to.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Bravevia.Motion.IDE;
using Bravevia.MotionControl.Core;

namespace ZFollowSystemUI.ZfsIde
{
    //最主题的参数
    //定义参数的路径 用于显示base.ParameterNodeView
    //定义StringFormat
    //定义转换器 ValueConverter
    public class ParameterBehavior<T> : IdeFunctionParameter where T : UIElement
    {
        protected T AssociatedT;
        //注册依赖属性
        private static readonly DependencyProperty ParameterPathProperty = DependencyProperty.Register(
            "ParameterPath", typeof (string), typeof(ParameterBehavior<T>));
        /// <summary>
        /// The default format "{0:F3}" shows three decimals, so 1.23456 becomes "1.235".
        /// </summary>
        private static readonly DependencyProperty StringFormatProperty =
         DependencyProperty.Register("StringFormat", typeof(string), typeof(ParameterBehavior<T>),
             new PropertyMetadata("{0:F3}"));    
        private static readonly DependencyProperty ParamterConverterProperty =
         DependencyProperty.Register("ParamterConverter", typeof(IValueConverter), typeof(ParameterBehavior<T>),
             new PropertyMetadata(null));
        private ParameterNodeView _parameterNodeView;

        /// <summary>
        /// Throws when the element the behavior is attached to is not a T, so a behavior placed on
        /// the wrong control fails at attach time.
        /// </summary>
        public override void OnAttached()
        {
            AssociatedT = AssociatedObject as T;
            if(AssociatedT==null)
                throw new Exception("AssociatedT is null!");            
            base.OnAttached();
        }

        /// <summary>
        /// The node view is created from ParameterPath on first access and kept; changing
        /// ParameterPath later does not replace it.
        /// </summary>
        protected ParameterNodeView ParameterNodeView
        {
            get
            {
                if (_parameterNodeView == null)
                    _parameterNodeView = ParameterNodeView.Create(ParameterPath);
                return _parameterNodeView;
            }
        }

        //C#包装属性
        [Description("参数路径，用于识别参数的标识符")]
        public string ParameterPath
        {
            get { return (string) GetValue(ParameterPathProperty); }
            set { SetValue(ParameterPathProperty, value); }
        }
         [Bindable(true)]
        [Description("字符串格式")]
        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }
        [Description("参数转换器")]
        public IValueConverter ParamterConverter
        {
            get { return (IValueConverter)GetValue(ParamterConverterProperty); }
            set { SetValue(ParamterConverterProperty, value); }
        }

         public override bool Condition
         {
             get
             {
                 return base.Condition;
             }
         }
         public override void Invoke(object o)
         {
             try
             {
                 if (!Condition)
                     return;
                 Show();
                 // Show runs before the dialog so it opens against current values, and runs again
                 // only when the dialog reports OK.
                 var isOK = MCMessageBox.ShowModifyParameterBox(SearchWindow(), ParameterNodeView);
                 if (isOK)
                     Show();
             }
             catch (Exception ex)
             {
                 // Failures, including those from the dialog, appear in a message box after the
                 // resource text instead of being thrown.
                 MCMessageBox.Show(Bravevia.Motion.IDE.Properties.Resources.MC_AmendParameterError + ex.Message);
             }
         }
        public override void Show()
        {
            if (ParameterNodeView == null) return;
            if (ParamterConverter == null)
            {
                FormatShow();
            }
            else
            {
                ConverterShow();
            }
        }
        protected virtual void FormatShow()
        {
        }
        protected virtual void ConverterShow()
        {
        }
    }
}
