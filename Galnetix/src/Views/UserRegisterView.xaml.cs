/*
 * Code-behind for the registration page, where registration goes ahead only once the agreement
 * check box is ticked; otherwise the agreement popup opens. Accepting in the popup ticks the box
 * but does not submit, so the user must press register again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using Galnetix.ViewModels;

namespace Galnetix.Views
{
    public partial class UserRegisterView : PhoneApplicationPage
    {
        public UserRegisterView()
        {
            InitializeComponent();
        }

        private void RegisterCommit_Click(object sender, EventArgs e)
        {
            // An unchecked box and an indeterminate (null) box both count as not accepted.
            if (!acceptConventionCheckBox.IsChecked.GetValueOrDefault() || !acceptConventionCheckBox.IsChecked.HasValue)
            {
                EULAPopup.IsOpen = true;
                return;
            }
            RegAction();
        }

        private void RegAction()
        {
            UserLoginPageViewModel context = DataContext as UserLoginPageViewModel;
            if (null == context)
                return;

            // Pushes the current text into the bound properties so the view model sees it before
            // the command runs.
            EmailTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            nickNameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // ContentPanel is passed as the command parameter.
            context.RegisterSubmitCommand.Execute(ContentPanel);
        }

        private void RegisterCancel_Click(object sender, EventArgs e)
        {
            UserLoginPageViewModel context = DataContext as UserLoginPageViewModel;
            if (null == context)
                return;

            context.RegisterCancelCommand.Execute(null);
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            EULAPopup.IsOpen = false;
            acceptConventionCheckBox.IsChecked = true;
        }

        private void licensingHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            EULAPopup.IsOpen = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EULAPopup.IsOpen = false;
        }
    }
}
