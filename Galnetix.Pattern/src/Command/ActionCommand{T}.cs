namespace Galnetix.Pattern.Command
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// The action command class with parameters, it's used to complete the commands.
    /// </summary>
    /// <typeparam name="T">
    /// Commond parameters type.
    /// </typeparam>
    public class ActionCommand<T> : ICommand
    {
        /// <summary>
        /// The execute action field.
        /// </summary>
        private readonly Action<T> executeAction;

        /// <summary>
        /// The can execute action field.
        /// </summary>
        private readonly Func<T, bool> canExecuteAction;

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCommand{T}"/> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        public ActionCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCommand{T}"/> class.
        /// </summary>
        /// <param name="executeAction">The execute action.</param>
        /// <param name="canExecuteAction">The can execute action.</param>
        public ActionCommand(Action<T> executeAction, Func<T, bool> canExecuteAction)
        {
            // A null executeAction is accepted here and fails only when Execute runs with a
            // passing check.
            this.executeAction = executeAction;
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
            // With no predicate no cast happens here, so a mismatched parameter only fails in
            // Execute.
            if (this.canExecuteAction == null)
            {
                return true;
            }

            // The parameter is cast to T. With T as int, a string "5" throws InvalidCastException
            // and null gives default(T), 0.
            return this.canExecuteAction(parameter == null ? default(T) : (T)parameter);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                // The cast is repeated for the action, and a parameter that passed the predicate
                // casts the same way.
                this.executeAction(parameter == null ? default(T) : (T)parameter);
            }
        }

        /// <summary>
        /// Notifies the can execute changed.
        /// </summary>
        public void NotifyCanExecuteChanged()
        {
            // Never raised automatically. Call this after anything the predicate reads changes, so
            // bound controls query CanExecute again.
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
