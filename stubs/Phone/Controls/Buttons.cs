// Stand-in for Silverlight's buttons: ButtonBase (a tap clicks: Click, then its Command with
// CommandParameter), Button, HyperlinkButton, and the ToggleButton/CheckBox pair whose click flips
// IsChecked.
namespace System.Windows.Controls.Primitives
{
    using System.Windows.Input;

    public class ButtonBase : ContentControl
    {
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public event RoutedEventHandler Click;

        /// <summary>
        /// A click (the host calls it when the user taps): raises Click, then runs Command with
        /// CommandParameter when it can execute. A disabled button does nothing.
        /// </summary>
        internal void PerformClick()
        {
            if (!IsEnabled)
            {
                return;
            }

            OnClick();
        }

        /// <summary>A tap on the button clicks it.</summary>
        internal override bool OnTapped()
        {
            PerformClick();
            return true;
        }

        protected virtual void OnClick()
        {
            var handler = Click;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }

            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnChanged("IsChecked");
            }
        }

        /// <summary>A click flips the check before raising Click.</summary>
        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Controls.Primitives;

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }
}
