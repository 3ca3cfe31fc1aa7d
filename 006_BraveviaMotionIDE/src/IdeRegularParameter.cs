/*
 * Binds one parameter, found by its ParameterPath, to a displayed Content value and lets the user
 * edit it. The parameter view is created lazily from the path and gates Condition. Show reads the
 * view's current value and, through QualificatoryContent, turns it into Content, swapping in a
 * description from Items when one matches. Invoke refreshes the display, opens a modal edit box
 * for the same view and reads the value again when the box reports a change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>参数编辑类</summary>
    [ContentProperty("Items")]
    public class IdeRegularParameter : IdeFunctionParameter
    {
        /// <summary>通道参数路径</summary>
        public static readonly DependencyProperty ParameterPathProperty =
            DependencyProperty.Register("ParameterPath", typeof(String), typeof(IdeRegularParameter), new PropertyMetadata(String.Empty));

        /// <summary>参数路径</summary>
        [Description("参数路径，用于识别参数的标识符")]
        public string ParameterPath
        {
            get { return (string)GetValue(ParameterPathProperty); }
            set { SetValue(ParameterPathProperty, value); }
        }

        private ParameterNodeView parameterNodeView = null;
        protected ParameterNodeView ParameterNodeView
        {
            get
            {
                // The view is built from the path at first access and then cached, so a later
                // change to ParameterPath does not rebuild it; a null result from Create is
                // retried on the next access.
                if (parameterNodeView == null)
                {
                    parameterNodeView = ParameterNodeView.Create(ParameterPath, 0, false);
                }
                return parameterNodeView;
            }
        }

        /// <summary>绑定Content</summary>
        public static readonly DependencyProperty ContentProperty =
             DependencyProperty.Register("Content", typeof(Object), typeof(IdeRegularParameter), new PropertyMetadata(null));

        /// <summary>参数值 </summary>
        [Description("参数值，把此值与界面的值需要双向绑定")]
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        ///  条件
        /// </summary>
        public override bool Condition
        {
            get
            {
                // The blank-path test runs first, so Create is never called for an empty or
                // whitespace path.
                if (string.IsNullOrWhiteSpace(this.ParameterPath) || this.ParameterNodeView == null)
                {
                    return false;
                }
                return base.Condition;
            }
        }

        private List<IdeValueDescription> items = null;
        /// <summary>
        /// 根据数值显示不同的字符串
        /// </summary>
        [Description("用于参数值转换显示，通过值的字符串表示，来显示另外一个字符串")]
        public List<IdeValueDescription> Items
        {
            get
            {
                if (items == null)
                {
                    items = new List<IdeValueDescription>();
                }
                return items;
            }
        }

        /// <summary>
        /// 显示配置数据
        /// </summary>
        public override void Show()
        {
            if (this.Condition == false) return;

            Object value = ParameterNodeView.Value;

            try
            {
                // Content is refreshed when it is still null or when the value differs by Equals
                // or by string form; a null value leaves an existing Content untouched, and any
                // exception during the update is swallowed.
                if (this.Content == null ||
                  (value != null && (!value.Equals(this.Content) || value.ToString() != this.Content.ToString())))
                {
                    QualificatoryContent(value);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary> 将数值转换为对应的字符串，对应的字符串在Items里配置</summary>
        private void QualificatoryContent(Object value)
        {
            IdeValueDescription iivd = null;

            // Items are matched by the value's string form: value 1 with an item whose Value is
            // "1" and Description "On" sets Content to "On". With no match, the raw value is
            // stored.
            if (Items == null || Items.Count == 0 || (
                (iivd = Items.Find(d => d.Value == value.ToString())) == null))
            {
                Content = value;
                return;
            }
            Content = iivd.Description;
        }
        /// <summary>
        /// 弹出窗口修改
        /// </summary>
        public override void Invoke(object o)
        {
            try
            {
                if (this.Condition == false) return;

                this.Show();
                //情况允许 已修改完成
                if (MCMessageBox.ShowModifyParameterBox(this.SearchWindow(), this.ParameterNodeView))
                {
                    Show();
                }
            }
            catch (Exception e)
            {
                MCMessageBox.Show(Properties.Resources.MC_AmendParameterError + e.Message);
            }

        }
    }
}
