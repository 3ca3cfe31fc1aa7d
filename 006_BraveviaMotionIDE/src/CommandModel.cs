/*
 * Minimal ICommand base: subclasses supply CanExecute and Execute, and CanExecuteChanged is
 * forwarded to WPF's CommandManager.RequerySuggested, so bound controls recheck CanExecute
 * whenever WPF requeries or InvalidateRequerySuggested is called.
 */
using System;
using System.Windows.Input;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Base of commands
    /// </summary>
    public abstract class CommandModel : ICommand
    {
        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// Evented raised when conditions for executing the command occur.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // RequerySuggested holds only weak references to its handlers, so a subscriber
                // must keep its own reference to the delegate.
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
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
