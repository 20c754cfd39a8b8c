namespace Galnetix.Pattern.Command
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// The action command class, it's used to complete the commands.
    /// </summary>
    public class ActionCommand : ICommand
    {
        /// <summary>
        /// The execute action field.
        /// </summary>
        private readonly Action executeAction;

        /// <summary>
        /// The can execute action field.
        /// </summary>
        private readonly Func<bool> canExecuteAction;

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCommand"/> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        public ActionCommand(Action executeAction)
            : this(executeAction, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCommand"/> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        /// <param name="canExecuteAction">The can execute action.</param>
        public ActionCommand(Action executeAction, Func<bool> canExecuteAction)
        {
            this.executeAction = executeAction;
            // A null executeAction is accepted here and fails only when Execute is called.
            this.canExecuteAction = canExecuteAction;
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable, whatever the parameter.
            if (this.canExecuteAction == null)
            {
                return true;
            }

            return this.canExecuteAction();
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            // The check is repeated here, so direct calls skip the action while the predicate is
            // false. Callers that check first evaluate it twice.
            if (CanExecute(parameter))
            {
                // The parameter is never passed on. Use ActionCommand<T> for actions that need it.
                this.executeAction();
            }
        }

        /// <summary>
        /// Notifies the can execute changed.
        /// </summary>
        public void NotifyCanExecuteChanged()
        {
            // Nothing raises CanExecuteChanged automatically. Call this whenever the predicate's
            // inputs change so bound controls query CanExecute again.
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
