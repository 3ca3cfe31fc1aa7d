using System.Windows.Input;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Command Wrapper
    /// </summary>
    public class CommandShell : CommandModel
    {
        #region Member
        //Store a command in instance
        private ICommand command = null;
        #endregion

        #region Properties
        /// <summary>
        /// Get Set the name of command in commandManager.
        /// </summary>
        public string CommandName { get; set; }

        //Wrap a command
        protected ICommand Command
        {
            get
            {
                // The lookup is retried on each access until it finds a command; once found, it is
                // cached for good, even if CommandName changes later.
                if (command == null && !string.IsNullOrWhiteSpace(this.CommandName))
                {
                    command = MCRuntime.Instance.DataManager.Commands.GetCommand(CommandName) as ICommand;
                }
                return command;
            }
        } 
        #endregion
        public override bool CanExecute(object parameter)
        {
            return this.Command != null && this.Command.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            // Throws if the name did not resolve to a command, because no CanExecute check is made
            // here.
            this.Command.Execute(parameter);
        }
    }
}
