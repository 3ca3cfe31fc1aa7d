using System;
using System.Linq;
using System.Windows.Input;
using Bravevia.MotionControl.Core;
using Bravevia.MotionControl;
using Bravevia.Utility;
using System.Xml;
using System.Windows;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Command
    /// </summary>
    public abstract class CommandBase : ICommand, IAddIn, IMCCommand, IMCBitPortBindCommand, IWeakEventListener
    {
        #region Members

        /// <summary>
        /// Command manager.
        /// </summary>
        private MCRefComponentManager refComponentManager = new MCRefComponentManager();

        /// <summary>
        /// Component Build Error Action
        /// </summary>
        private static System.Action buildErrorAction = null;

        #endregion Members

        #region ICommand Members 继承自 ICommand 的成员

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        #endregion ICommand Members

        #region Construction 构造

        /// <summary>
        /// Tooltips are on unless the XML sets EnableToolTip to a parseable bool.
        /// </summary>
        public CommandBase()
        {
            EnableToolTip = true;
        }

        /// <summary>
        /// Component plugins which implements it in derived class to provide the construct. initialize member entity, event handler.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Initialize method is invoked after component build, it invokes in component create process.
        /// </para>
        /// </remarks>
        protected virtual void Initialize()
        { }

        #endregion Construction

        #region Members

        #region Operations 操作

        /// <summary>
        /// Defines the method to be called when pack 
        /// a command is issued.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            // When a port is bound and set, a command that can run reports false here, so the
            // button stays disabled while the port request is pending; a command that cannot run
            // clears the port instead.
            bool result = false;
            // With no port, or a port that is off, this is the plain CanExecute of the derived
            // class.
            if (this.BitPort == null || !this.BitPort.Value)
            {               
                result = this.CanExecute(parameter);
            }
            else if (this.BitPort.Value)
            {
                result = this.CanExecute(parameter);
                if (result)
                {
                    return false;
                }
                this.BitPort.Value = result;
            }
            return result;
        }

        /// <summary>
        /// Defines the method to be called when pack 
        /// a command is issued.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool IMCCommand.CanExecute(object parameter)
        {
            // Polled by the motion side: unlike the ICommand version this returns true while the
            // port is set, and copies the result back so a request that can no longer run is
            // dropped.
            bool result = false;
            if (this.BitPort == null || !this.BitPort.Value)
            {
                result = this.CanExecute(parameter);
            }
            else if (this.BitPort.Value)
            {
                result = this.CanExecute(parameter);
                this.BitPort.Value = result;
            }
            return result;
        }

        /// <summary>
        /// Defines the method to be called when pack 
        /// a command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        void ICommand.Execute(object parameter)
        {
            // With a bound port the UI only raises the port; the actual Execute runs later through
            // IMCCommand.Execute, which clears the port again.
            if (this.BitPort != null)
            {
                this.BitPort.Value = true;
            }
            else
            {
                this.Execute(parameter);
            }
        }

        /// <summary>
        /// Defines the method to be called when pack 
        /// a command is invoked.
        /// </summary>
        /// <param name="parameter"></param>
        void IMCCommand.Execute(object parameter)
        {
            // Runs the command first and clears the port afterwards, so the port stays set for the
            // whole execution and a repeat request is blocked meanwhile.
            this.Execute(parameter);
            if (this.BitPort != null)
            {
                this.BitPort.Value = false;
            }

        }
        #endregion Operations

        #region Properties 属性

        #region IMCCommand Members

        /// <summary>
        /// Gets/Sets the name of command.
        /// </summary>
        public string CommandName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>
        /// The tool tip.
        /// </value>
        public bool EnableToolTip
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the manager of references in config.
        /// </summary>
        /// <value>
        /// <see cref="MCRefComponentManager"/> instance of referencs in dao config.
        /// </value>
        public MCRefComponentManager MCRefComponentManager
        {
            get
            {
                return this.refComponentManager;
            }
        }
        #endregion

        #endregion Properties

        #endregion Members

        #region IAddIn Members 继承自 IAddIn 的成员

        /// <summary>
        /// Object build method implemented by object system.
        /// </summary>
        /// <param name="addInType"> AddIn type.</param>
        /// <param name="buildError"> The error message describes inner-exception in method.</param>
        /// <returns>
        /// True:succeed ;
        /// False:Component Build fail.
        /// </returns>
        public virtual bool Build(IAddInType addInType,ref string buildError)
        {
            // Any exception, including a missing CommandName or an EnableToolTip text that is not
            // a bool, ends as false with buildError holding the component information and the
            // message.
            try
            {
                //如果构形错误信息
                buildError = string.Empty;
                //获取xml节点信息
                XmlElement e = addInType.Element;
                //组件名称
                string tmpCommandName = e.GetAttribute("CommandName");
                //EnableToolTip
                string tmpEnableToolTip = e.GetAttribute("EnableToolTip");
                //check validity.
                if (!string.IsNullOrWhiteSpace(tmpCommandName))
                {
                    //赋予属性组件名称
                    this.CommandName = tmpCommandName;
                }
                else
                {
                    //抛出异常
                    throw new Exception(Properties.Resources.Exception_AppointNameIsNull);
                }

                //check validity.
                if (!string.IsNullOrWhiteSpace(tmpEnableToolTip))
                {
                    //set attribute
                    this.EnableToolTip = (bool)Convert.ChangeType(tmpEnableToolTip,typeof(bool));                   
                } 
               
                //child build
                this.refComponentManager.Build(addInType.Element);

                //调用子类初始化函数
                this.Initialize();

                //成功构建组件返回True
                return true;
            }
            catch (Exception ex)
            {
                //获取组件构形错误信息
                buildError = this.Information() + ex.Message;
            }
            //构建组件失败返回Flase
            return false;
        }

        /// <summary>
        /// Return some information about current component.
        /// </summary>
        /// <returns>component information string.</returns>
        protected string Information()
        {
            //组件描述
            string infoString = string.Concat(
                "Component Information:", Environment.NewLine
                , "Type:" , this.GetType(), Environment.NewLine
                , "Component Name:" ,this.CommandName, Environment.NewLine
                , "String:", this.ToString(), Environment.NewLine
                , "Assembly:", this.GetType().Assembly.FullName);

            // Prefixed to build error messages so the failing component can be found by type, name
            // and assembly.
            return infoString;
        }

        #endregion

        #region CanExecuteChanged Members

        /// <summary>
        /// Evented raised when conditions for executing the command occur.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Subscribers go to the WPF requery event, so every bound control re-queries
                // CanExecute whenever the command manager suggests it, not only when this command
                // changes.
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        protected void OnRaiseCanExecuteChanged()
        {
            this.InvalidateRequerySuggested();
        }

        public void InvalidateRequerySuggested()
        {
            // InvalidateRequerySuggested must run on the UI thread; port changes can arrive from
            // other threads, so the call is marshalled through the application.
            System.Action invalidateRequerySuggested = () =>
            {
                CommandManager.InvalidateRequerySuggested();
            };
            MCRuntime.Instance.Application.BeginCall(invalidateRequerySuggested, null);
        }

        #endregion

        #region IMCBitPortBindCommand Members 继承自 IMCBitPortBindCommand 的成员

        /// <summary>
        /// 开关量端口
        /// </summary>
        private IMCBitPort bitPort;

        /// <summary>
        /// Gets or sets the digital output.
        /// </summary>
        /// <value>
        /// The digital output.
        /// </value> 
        public IMCBitPort BitPort
        {
            get
            {
                return this.bitPort;
            }
            set
            {
                // Reassigning the same port is ignored so the weak listener is not registered
                // twice.
                if (this.bitPort == value)
                {
                    return;
                }
                // The old port is unhooked before the new one is hooked, so only the current
                // port's Value changes reach ReceiveWeakEvent.
                if (this.bitPort != null && this.bitPort is INotifyPropertyChanged)
                {
                    PropertyChangedEventManager.RemoveListener(
                        (INotifyPropertyChanged)this.bitPort, this, "Value");
                }
                if (value is INotifyPropertyChanged)
                {
                    // A weak listener keeps the port from holding this command alive; ports
                    // without change notification are stored but never trigger a requery.
                    PropertyChangedEventManager.AddListener(
                        (INotifyPropertyChanged)value, this, "Value");
                }
                this.bitPort = value;
            }
        }
        #endregion

        #region IWeakEventListener Members 继承自 IWeakEventListener 的成员

        /// <summary>
        /// Called when [change].
        /// </summary>
        /// <param name="managerType">Type of the manager.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returning false for other managers tells WPF the event was not handled.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                this.OnRaiseCanExecuteChanged();
                return true;
            }
            return false;
        }
        #endregion      
    }//Class End
}
///Namespace End
