/*
 * Looks up a public method by name on ObjectInstance, calls it with the MethodParameters list and
 * writes the return value into the Content dependency property, where a view can bind to it. When
 * IsRealTime is true and the element is visible at load, each tick of the shared
 * SigletonTimerInterval runs OnTimerTick. For an action-hosted function, that handler first sets
 * the element's IsEnabled from the busy state, then calls Show. The method lookup runs once and
 * its result is kept, so MethodName and ObjectInstance must be set before the first Show.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 调用方法举动类
    /// </summary>
    public class CallMethodBehavior:IdeFunction
    { 
        /// <summary>
        /// Arguments passed by position to the looked-up method; filled through MethodParameters,
        /// usually from XAML.
        /// </summary>
        private ArrayList methodParameters = new ArrayList();//方法参数

        /// <summary>
        /// 是否实时
        /// </summary>
        public static readonly DependencyProperty IsRealTimeProperty=
            DependencyProperty.Register("IsRealTime", 
                typeof(bool), typeof(CallMethodBehavior),
                new PropertyMetadata(true ));
        /// <summary>
        /// 获取或设置当前结果是否是实时 
        /// </summary>
        [Description("实时参数，用于不断把参数值更新到界面上")]
        public virtual bool IsRealTime
        {
            get { return (bool)GetValue(IsRealTimeProperty); }
            set  {  SetValue(IsRealTimeProperty, value); }
        }

        /// <summary>
        /// 结果
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content",
                typeof(object), typeof(CallMethodBehavior),
                new PropertyMetadata(null));
        /// <summary>
        /// 获取或设置结果 
        /// </summary>
        [Description("参数值，把此值与界面的值需要双向绑定")]
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }


        /// <summary>
        /// 当视觉元素Loaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">e事件参数</param>
        protected override void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribes only if the element is already visible when it loads; an element that
            // loads hidden gets no timer updates.
            if (IsRealTime == true && AssociatedObject.IsVisible == true)
            {
                SigletonTimerInterval.OnTimerInterval += this.OnTimerTick;
            }
        }
        /// <summary>
        /// 当视觉元素unLoaded时
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        protected override void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            if (IsRealTime == true)
            {
                // Removing a handler that was never added has no effect, so an element that loaded
                // while hidden unloads without error.
                SigletonTimerInterval.OnTimerInterval -= this.OnTimerTick;
            }
        }
        /// <summary>
        /// 定时器触发时执行
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">e事件参数</param>
        protected virtual void OnTimerTick(object sender, EventArgs e)
        {
            //区分行为器和动作类型
           if (this.IsBehaviorOrAction == false)
            {
                // IsBehaviorOrAction is false when IdeFunctionAction hosts this function. The
                // element is disabled while the machine is busy and enabled again once it is idle,
                // and IsEnabled is written only when it differs.
                if (this.IsBusy == true && this.AssociatedObject.IsEnabled == true)
                {
                    this.AssociatedObject.IsEnabled = false;
                }
                else if (this.IsBusy == false && this.AssociatedObject.IsEnabled == false)
                {
                    this.AssociatedObject.IsEnabled = true;
                }
            }
            // Runs whatever the host is, so Content is refreshed on every tick.
            Show();
        }

        /// <summary>
        /// 获取或设置方法名
        /// </summary>
        public String MethodName { get; set; }

        /// <summary>
        /// 获取方法参数集合
        /// </summary>
        public IList MethodParameters
        {
            get
            {
                return this.methodParameters;
            }
        } 
               
        /// <summary>
        /// 获取或设置对象实例
        /// </summary>
        public Object ObjectInstance { get; set; }

        private bool isInit;//是否已经初始化过
        private MethodInfo myMethodInfo;//方法信息

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            // isInit guards the lookup, so a null result from GetMethod is also kept and not
            // retried; GetMethod(string) finds public methods only and throws
            // AmbiguousMatchException when more than one public method has that name.
            if (isInit==false )
            {
                 myMethodInfo = ObjectInstance.GetType().GetMethod(MethodName);
                isInit = true;
            }
            if (myMethodInfo != null)
            {
                // The argument array is rebuilt from the list on each call, so edits to the list
                // take effect on the next tick; a void method's Invoke returns null, which sets
                // Content to null.
                Content = myMethodInfo.Invoke(ObjectInstance, this.methodParameters.ToArray());
            }
               
                
        }
        
    }
}
