/*
 * Wraps a parameter-tree node as a bindable view model. It reads and writes the node's value
 * through Ui, and exposes metadata from the node's ParameterProperty with fixed fallbacks when the
 * node or property is null. It also builds a tab-indented display name. When notification is
 * enabled, it weakly listens for the node's "Value" change and re-raises "Value" through
 * MCRuntime.Instance.Application.BeginCall. Dispose removes that listener, so views created with
 * notification should be disposed when no longer shown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Implements IWeakEventListener so PropertyChangedEventManager can deliver the node's changes
    /// without the node's event holding a strong reference to this view.
    /// </summary>
    public class ParameterNodeView : ModelBase, IDisposable, IWeakEventListener
    {
        #region 构造函数

        /// <summary>
        /// 提供一个创建器，根据节点创建视图
        /// </summary>
        /// <param name="notify">是否初始化值变化通知</param>
        public static ParameterNodeView Create(IParameterNode ipn, int indent = 0, bool notify = false)
        {
            // A null node yields null rather than a view, so callers must check the result; the
            // shared Empty instance is the separate no-node placeholder.
            if (ipn == null)
            {
                return null;
            }
            return new ParameterNodeView(ipn, indent, notify);
        }

        /// <summary>
        /// 提供一个创建器，根具路径创建视图
        /// </summary>
        public static ParameterNodeView Create(string path, int indent = 0, bool notify = false)
        {
            // An unknown path gives a null node from Ui.GetParameter, and therefore a null view.
            IParameterNode ipn = Ui.GetParameter(path);
            if (ipn == null)
            {
                return null;
            }
            return Create(ipn, indent, notify);
        }

        /// <summary>
        /// 将一个参数树节点做成视图视图
        /// </summary>
        public ParameterNodeView(IParameterNode ipn)
            : this(ipn, 0)
        {
        }

        /// <summary>
        /// These constructors default notify to true, while both Create overloads default it to
        /// false.
        /// </summary>
        public ParameterNodeView(IParameterNode ipn, int indent)
            : this(ipn, indent, true)
        {
        }

        public ParameterNodeView(IParameterNode ipn, int indent, bool notify)
        {
            Indent = indent;
            ParameterNode = ipn;
            // Without notification, changes made to the node elsewhere are not re-raised here;
            // only writes through this view raise "Value".
            if (notify)
            {
                InitNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 初始化值（是=>Value）变化通知
        /// </summary>
        private void InitNotifyPropertyChanged()
        {
            var ipn = ParameterNode;
            if (ipn != null && ipn is System.ComponentModel.INotifyPropertyChanged)
            {
                // The listener is filtered to the "Value" property name, so other property changes
                // on the node are not delivered to ReceiveWeakEvent.
                System.ComponentModel.PropertyChangedEventManager.AddListener((System.ComponentModel.INotifyPropertyChanged)ipn, this, "Value");
            }
        }

        /// <summary>
        /// 反初始化【是=>Value】变化通知
        /// </summary>
        private void UInitNotifyPropertyChanged()
        {
            var ipn = ParameterNode;
            if (ipn != null && ipn is System.ComponentModel.INotifyPropertyChanged)
            {
                // Removal must use the same source, listener and property name as the AddListener
                // call to take effect.
                System.ComponentModel.PropertyChangedEventManager.RemoveListener((System.ComponentModel.INotifyPropertyChanged)ipn, this, "Value");
            }
        }

        /// <summary>
        /// 参数节点
        /// </summary>
        public IParameterNode ParameterNode { get; private set; }

        /// <summary>
        /// 显示值
        /// </summary>
        public Object Value
        {
            get
            {
                var ipn = ParameterNode;
                if (ipn == null)
                {
                    return null;
                }
                return Ui.GetValue(ipn);
            }
            set
            {
                if (ParameterNode == null)
                {
                    return;
                }
                // The current value is kept so it can be restored if verification rejects the new
                // one.
                var tmp = Ui.GetValue(ParameterNode);
                var result = string.Empty;
                // The new value is stored before checking, because VerifyPara takes no value and
                // reports on the stored parameters, giving its message through the out argument.
                Ui.SetValue(ParameterNode, value);
                if (!Ui.VerifyPara(out result))
                {
                    // On a failed check the old value is restored and data is saved before
                    // throwing the verifier's message; "Value" is not raised in that case.
                    Ui.SetValue(ParameterNode, tmp);
                    Save();
                    throw new Exception(result);
                }
                OnValuePropertyChanged();
            }
        }

        /// <summary>
        /// 显示值
        /// </summary>
        public Object FormatValue
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null)
                {
                    return null;
                }
                var value = Ui.GetValue(ipn);
                if (value.GetType() == typeof(double))
                {
                    // Doubles are rounded to three decimals by formatting and parsing back, e.g.
                    // 1.23456 becomes "1.235" and then 1.235; other types pass through unchanged.
                    value = double.Parse(string.Format("{0:F3}", value));
                }
                return value;
            }
            set
            {
                // Unlike Value, this setter writes directly with no VerifyPara check and no
                // rollback, then raises "Value".
                Ui.SetValue(ParameterNode, value);
                OnValuePropertyChanged();
            }
        }

        public ParameterEffectTime EffectTime
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    // Fallback used when there is no node or no ParameterProperty.
                    return ParameterEffectTime.Reserved3;
                }
                return ipn.ParameterProperty.EffectTime;
            }
        }

        public string EffectTimeDes
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                // Uses the enum's description attribute text, whereas EffectDes looks up a prompt
                // instead.
                return ipn.ParameterProperty.EffectTime.GetDescription();
            }
        }

        public string EffectDes
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                var str = ipn.ParameterProperty.EffectTime.ToString();

                // The enum member name is the key for a prompt lookup in the "EffectTime"
                // category; a blank or whitespace prompt gives an empty string.
                var prompted = Ui.GetPrompt("EffectTime", str);
                if (ipn == null || ipn.ParameterProperty == null || String.IsNullOrWhiteSpace(prompted))
                {
                    return string.Empty;
                }
                return prompted;
            }
        }

        public ParameterLevel Level
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    // Fallback level when there is no node or property.
                    return ParameterLevel.Manager;
                }
                return ipn.ParameterProperty.Level;
            }
        }

        public string LevelDes
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                return ipn.ParameterProperty.Level.GetDescription();
            }
        }

        public string LevelDesc
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                var str = ipn.ParameterProperty.Level.ToString();
                // Same prompt lookup pattern as EffectDes, keyed by the Level member name under
                // "Level".
                var prompted = Ui.GetPrompt("Level", str);
                if (ipn == null || ipn.ParameterProperty == null || String.IsNullOrWhiteSpace(prompted))
                {
                    return string.Empty;
                }
                return prompted;
            }
        }

        public ParameterOperateWay ShowTye
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    // Fallback display mode when there is no node or property.
                    return ParameterOperateWay.Show;
                }
                return ipn.ParameterProperty.ShowType;
            }
        }

        public string ShowTypeDesc
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                var str = ipn.ParameterProperty.ShowType.ToString();
                // Prompt lookup keyed by the ShowType member name under "ShowType"; blank prompts
                // become empty.
                var prompted = Ui.GetPrompt("ShowType", str);
                if (ipn == null || ipn.ParameterProperty == null || String.IsNullOrWhiteSpace(prompted))
                {
                    return string.Empty;
                }
                return prompted;
            }
        }

        public string Description
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                return ipn.ParameterProperty.Desc;
            }
        }

        public string Name
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    return string.Empty;
                }
                return ipn.ParameterProperty.Name;
            }
        }

        public int Id
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null || ipn.ParameterProperty == null)
                {
                    // Zero is returned when there is no node or property.
                    return 0;
                }
                return ipn.ParameterProperty.Id;
            }
        }

        public ParameterUnit Unit
        {
            get
            {
                IParameterNode ipn = ParameterNode;
                if (ipn == null)
                {
                    return ParameterUnit.None;
                }
                // The unit comes from Ui.GetUnit rather than ParameterProperty, so it is available
                // even when the property is null.
                return Ui.GetUnit(ipn);
            }
        }

        public string UnitDes
        {
            get
            {
                // With no node this is the description of ParameterUnit.None.
                return Unit.GetDescription();
            }
        }

        private object tag;
        public object Tag
        {
            get { return tag; }
            // Tag is free caller data; this class never reads it.
            set { tag = value; OnPropertyChanged("Tag"); }
        }

        private string num = string.Empty;
        public string Num
        {
            get { return num; }
            // Num, when not blank, is shown as a bracketed prefix by IndentName.
            set { num = value; OnPropertyChanged("Num"); }
        }

        public void OnValuePropertyChanged()
        {
            OnPropertyChanged("Value");
        }

        private int indent;
        public int Indent
        {
            get { return indent; }
            set { indent = value; OnPropertyChanged("Indent"); }
        }

        private string indentName = string.Empty;
        public string IndentName
        {
            get
            {
                // An explicitly set IndentName replaces Name as the base text; a blank result
                // returns empty even when Num is set. Example: Name "Speed", Indent 2, Num "3"
                // gives "[3]\t\t\tSpeed", with two indent tabs plus one separator tab.
                string name = string.IsNullOrWhiteSpace(indentName) ? Name : indentName;
                if (string.IsNullOrWhiteSpace(name))
                {
                    return string.Empty;
                }
                // One tab is prepended per indent level; zero or negative Indent adds none.
                for (int i = 0; i < Indent; i++)
                {
                    name = "\t" + name;
                }
                if (!string.IsNullOrWhiteSpace(Num))
                {
                    name = "[" + Num + "]\t" + name;
                }
                return name;
            }
            set { indentName = value; OnPropertyChanged("IndentName"); }
        }

        protected virtual void Dispose(bool dispose)
        {
            // The listener is only removed on an explicit Dispose call; disposing false does
            // nothing.
            if (dispose)
            {
                UInitNotifyPropertyChanged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Save()
        {
            // Ui.SaveData is called with no node argument, so this node is not singled out for
            // saving.
            Ui.SaveData();
        }

        /// <summary>
        /// Shared placeholder with no node; every getter returns its fallback (Reserved3, Manager,
        /// Show, 0, None or an empty string). No listener is registered because the node is
        /// null.
        /// </summary>
        public static readonly ParameterNodeView Empty = new ParameterNodeView(null);


        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only events from PropertyChangedEventManager are handled; any other manager gets
            // false.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                // With no application, the event is dropped but still reported as handled.
                if (MCRuntime.Instance.Application == null)
                {
                    return true;
                }

                // The "Value" notification is passed to the application's BeginCall instead of
                // being raised directly in the sender's call.
                Action act = () =>
                {
                    this.OnPropertyChanged("Value");
                };
                MCRuntime.Instance.Application.BeginCall(act, null);
                
                return true;
            }
            return false;
        }
        #endregion
    }
}
