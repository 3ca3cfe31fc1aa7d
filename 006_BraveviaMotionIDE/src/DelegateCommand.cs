/*
 * Wraps a caller-supplied action and an optional predicate as a WPF ICommand. Execute runs the
 * action only after CanExecute agrees, and throws otherwise. CanExecute falls back to true when no
 * predicate was given. Change notification is handed to CommandManager.RequerySuggested, so bound
 * controls re-query this command whenever WPF suggests a requery or InvalidateRequerySuggested is
 * called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 松散耦合的命令类
    /// </summary>
    public class DelegateCommand : ICommand
    {
        #region readonly and static fields

        private readonly Predicate<object> canExecutePredicate;
        private readonly Action<object> executionAction;

        #endregion

        /// <summary>
        /// 创建松散耦合的命令
        /// </summary>
        /// <param name="execute">响应命令时代表执行的方法</param>
        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// 创建松散耦合的命令
        /// </summary>
        /// <param name="execute">响应命令时代表执行的方法</param>
        /// <param name="canExecute">测试该命令是否一个可以执行的方法</param>
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // The action is mandatory. The predicate may be null, which makes the command always
            // executable.
            if (execute == null)
            {
                throw new ArgumentNullException(string.Format(Resources.Exception_ObjectIsNull, "execute"));
            }

            this.executionAction = execute;
            this.canExecutePredicate = canExecute;
        }

        /// <summary>
        /// 当改变影响命令是否应执行的时候出现。
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to the global RequerySuggested event rather than stored here,
            // so this command never raises the event itself. WPF holds these handlers only by weak
            // reference.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// 通过调用 System.Windows.Input.DelegateCommand 构造函数来定义目标。如果 System.Windows.Input.DelegateCommand.CanExecute(System.Object) 构造函数没有引用方法则返回 true。
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // With no predicate the parameter is never inspected, so any value, including null,
            // yields true.
            return canExecutePredicate == null || canExecutePredicate(parameter);
        }

        /// <summary>
        /// 通过调用属于该对象的委托执行System.Windows.Input.DelegateCommand.Execute(System.Object)
        /// </summary>
        /// <param name="parameter">
        /// 此命令使用的数据。如果此命令不需要传递数据，则该对象可以设置为 null。
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="System.Windows.Input.ICommand required signature")]
        public void Execute(object parameter)
        {
            // This guards direct callers as well as bound controls. Calling Execute while the
            // predicate returns false throws instead of running the action.
            if (!this.CanExecute(parameter))
            {
                throw new InvalidOperationException(Resources.Excption_CommandExecuteError);
            }
            this.executionAction(parameter);
        }

        /// <summary>
        /// 请求执行
        /// </summary>
        public void InvalidateRequerySuggested()
        {
            // Because the event is global, this triggers a requery for every command in the
            // application, not only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
