using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 双向绑定
    /// </summary>
    public class TwoWayParameter : IdeFunction
    {
        /// <summary>
        /// 是否实时参数
        /// </summary>
        [Description("实时参数，用于不断把参数值更新到界面上")]
        public virtual bool IsRealTime
        {
            get
            {
                return (bool)this.GetValue(IsRealTimeProperty);
            }
            set
            {
                this.SetValue(IsRealTimeProperty, value);
            }
        }

        /// <summary>
        /// 参数路径
        /// </summary>
        [Description("参数路径，用于识别参数的标识符")]
        public string ParameterPath
        {
            get
            {
                return (string)this.GetValue(ParameterPathProperty);
            }
            set
            {
                this.SetValue(ParameterPathProperty, value);
            }
        }

        /// <summary>
        /// 绑定到的参数内容
        /// </summary>
        [Description("绑定到的参数内容")]
        public object Content
        {
            get
            {
                return this.GetValue(ContentProperty);
            }
            set
            {
                this.SetValue(ContentProperty, value);
            }
        }
        /// <summary>
        /// Applies a screen-side change of Content back to the parameter. Skipped in the designer,
        /// and skipped until initialize is set by the first timer tick, or on load when IsRealTime
        /// is false. Without that gate, the first
        /// Content assignment made in OnAssociatedObjectLoaded would write straight back to the
        /// parameter.
        /// </summary>
        private static void ContentPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return; 
            }
            TwoWayParameter toWayParameter = (TwoWayParameter)d;
            if (!toWayParameter.initialize)
            {
                return;
            }
            var parameter = toWayParameter.ParameterNodeView;
            if (parameter != null)
            {
                // The new value is converted to the runtime type of the current parameter value,
                // so a boxed int parameter stays an int. If the current value is null, the new value
                // is stored as is. A value that cannot be converted is ignored.
                try
                {
                    parameter.Value = parameter.Value == null ? e.NewValue : Convert.ChangeType(e.NewValue, parameter.Value.GetType());
                }
                catch (InvalidCastException) { }
                catch (FormatException) { }
                catch (OverflowException) { }
            }
        }

        /// <summary>
        /// Created lazily on first use from the current ParameterPath and then cached. A later
        /// change to ParameterPath does not rebuild it.
        /// </summary>
        protected ParameterNodeView ParameterNodeView
        {
            get
            {
                if (parameterNodeView == null)
                {
                    parameterNodeView = ParameterNodeView.Create(ParameterPath, 0, false);

                }
                return parameterNodeView;
            }
        }

        // Using a DependencyProperty as the backing store for IsRealTime.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsRealTimeProperty =
            DependencyProperty.Register("IsRealTime", typeof(bool), typeof(TwoWayParameter), new PropertyMetadata(true));

        // Using a DependencyProperty as the backing store for ParameterPath.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ParameterPathProperty =
            DependencyProperty.Register("ParameterPath", typeof(string), typeof(TwoWayParameter), new PropertyMetadata(string.Empty));

        // Using a DependencyProperty as the backing store for Content.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(TwoWayParameter), new PropertyMetadata(ContentPropertyChangedCallback));


        /// <summary>
        /// The timer is subscribed only when IsRealTime is true. The unload handler checks the same
        /// flag, so changing IsRealTime while loaded leaves the subscribe and unsubscribe out of
        /// step.
        /// </summary>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            if (IsRealTime == true)
            {
                SigletonTimerInterval.OnTimerInterval += OnTimerTick;
            }
            ParameterNodeView parameter = ParameterNodeView;
            if (parameter != null)
            {
                // This runs while initialize is still false, so the callback does not write the
                // value back to the parameter.
                Content = parameter.Value;
            }
            if (IsRealTime == false)
            {
                initialize = true;
            }
        }

        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {

            if (IsRealTime == true)
            {
                SigletonTimerInterval.OnTimerInterval -= OnTimerTick;
            }
        }
        ParameterNodeView parameterNodeView;
        bool initialize;

        /// <summary>
        /// Polls the parameter and pushes changes to Content. The first passing tick marks the
        /// behaviour initialized, and from then on screen edits flow back through the callback.
        /// </summary>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            if (Condition == false)
            {
                return;
            }
            ParameterNodeView parameter = ParameterNodeView;
            // There is no null check on parameter here, unlike the other accessors.
            var value = parameter.Value;
            if (initialize == false)
            {
                Content = value;
                initialize = true;
            }

            // Values are compared both by Equals and by their text. A boxed value whose type
            // differs from Content's type but reads the same still differs under Equals, so it is
            // refreshed.
            if (Content == null || !value.Equals(Content) || value.ToString() != Content.ToString())
            {
                Content = value;
            }
        }


        public object GetConvertValue()
        {
            ParameterNodeView parameter = ParameterNodeView;
            if (parameter == null)
            {
                return null;
            }
            return parameter.Value;
        }

        /// <summary>
        /// Writes the value without type conversion and persists it with Save. A missing parameter
        /// makes this a no-op.
        /// </summary>
        public void SetConvertValue(object value)
        {
            ParameterNodeView parameter = ParameterNodeView;
            if (parameter == null)
            {
                return;
            }
            parameter.Value = value;
            parameter.Save();
        }
    }
}
