/*
 * Base for commands that act on the "Task" component. Build reads an optional IsRefered attribute
 * from the add-in XML and resolves it to a parameter node. Initialize then looks up the task and
 * task-motion components. It subscribes to their task, channel and motion events and to changes of
 * that parameter's Value, each calling OnRaiseCanExecuteChanged so that derived commands
 * re-evaluate.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public abstract class TaskCommandAbstract : CommandBase
    {
        /// <summary>
        /// Set by Initialize; CanExecute here and in derived commands treats null as disabled.
        /// </summary>
        protected AbstractTask AbstrackTask;

        protected AbstractTaskMotion AbstractTaskMotion;

        protected IParameterNode IsInteralRefered;

        /// <summary>
        /// Command是否已经被制定为有效参数
        /// </summary>
        public virtual bool IsRefered
        {
            get
            {
                // With no IsRefered attribute the command counts as referenced; otherwise the
                // node's Value must hold a Boolean, or the cast throws.
                if (IsInteralRefered == null) return true;
                return (Boolean)IsInteralRefered.Value;
            }
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                XmlElement element = addInType.Element;
                string isRefered = element.GetAttribute("IsRefered");
                if (!string.IsNullOrWhiteSpace(isRefered))
                {
                    IsInteralRefered = Ui.GetParameter(isRefered);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
            }
            // Any exception, including one from base.Build, is swallowed and reported as a failed
            // build without setting buildError.
            return false;
        }

        protected override void Initialize()
        {
            if (MCRuntime.IsDesignerMode) return;
            //获取任务
            if (AbstrackTask == null)
            {
                AbstrackTask = MCRefComponentManager.GetComponent<AbstractTask>("Task");
            }
            // Without a task nothing is subscribed, not even the task-motion events or the
            // IsRefered listener below, which are reached only after both lookups succeed.
            if (AbstrackTask == null) { return; }
            //订阅事件

            AbstrackTask.Owner.StateChanged += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstrackTask.CurrentTaskMotionChanged += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstrackTask.Owner.ChannelMotionChanged += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstrackTask.FileLoaded += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstrackTask.FileUnloaded += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstrackTask.Owner.ReferencePointChanged += (sender, e) => { OnRaiseCanExecuteChanged(); };
            //获取加工运动
            if (AbstractTaskMotion == null)
            {
                AbstractTaskMotion = MCRefComponentManager.GetComponent<AbstractTaskMotion>("TaskMotion");
            }
            if (AbstractTaskMotion == null) return;
            //订阅加工运动事件
            AbstractTaskMotion.Entered += (sender, e) => { OnRaiseCanExecuteChanged(); };
            AbstractTaskMotion.Left += (sender, e) => { OnRaiseCanExecuteChanged(); };
            // A weak listener on Value lets parameter changes refresh the command without the node
            // keeping the command alive.
            if(IsInteralRefered!=null && IsInteralRefered is System.ComponentModel.INotifyPropertyChanged)
                System.ComponentModel.PropertyChangedEventManager.AddListener(IsInteralRefered as System.ComponentModel.INotifyPropertyChanged, this, "Value");
        }

        public override bool CanExecute(object parameter)
        {
            if (AbstrackTask == null) return false;
            return true;
        }
    }
}
