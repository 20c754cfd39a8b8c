namespace Galnetix.Pattern.Command
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Reflection;
    using System.Linq;

    /// <summary>
    /// The execute command action.
    /// </summary>
    public class ExecuteCommand : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// The Command dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(string), typeof(ExecuteCommand), null);

        /// <summary>
        /// The CommandParameter dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExecuteCommand), null);

        /// <summary>
        /// Gets or sets the Command dependency property.
        /// </summary>
        public string Command
        {
            get
            {
                return (string)GetValue(CommandProperty);
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Command Param dependency property.
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }

            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// The invoke method.
        /// </summary>
        /// <param name="parameter">
        /// The parameter passed to method, but its value is assigned from event.
        /// </param>
        protected override void Invoke(object parameter)
        {
            // The trigger can fire while detached, and then there is no element to read a data
            // context from.
            if (AssociatedObject == null)
            {
                return;
            }

            ICommand command = null;
            // The data context is read on every invoke, so a view model swapped in later is the
            // one used.
            var viewModel = AssociatedObject.DataContext;
            if (viewModel == null)
            {
                return;
            }

            // Only public instance properties are searched, and the first command-typed one whose
            // name matches Command exactly is used.
            foreach (PropertyInfo property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A null or unmatched Command name finds nothing, and then the action does
                // nothing.
                if (IsCommandProperty(property) && string.Equals(property.Name, this.Command, StringComparison.Ordinal))
                {
                    command = (ICommand)property.GetValue(viewModel, null);
                    break;
                }
            }

            // The trigger's own parameter is ignored, and CommandParameter goes to both the check
            // and the call.
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Checks if the property is of a command type.
        /// </summary>
        /// <param name="property">
        /// The property to be checked.
        /// </param>
        /// <returns>
        /// True - the property is the instance of ICommand, false - otherwise.
        /// </returns>
        private static bool IsCommandProperty(PropertyInfo property)
        {
            // True for properties typed as ICommand and for any type that implements it, such as
            // ActionCommand.
            return typeof(ICommand).IsAssignableFrom(property.PropertyType);
        }
    }
}
