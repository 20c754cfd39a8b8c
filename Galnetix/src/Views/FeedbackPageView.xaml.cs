/*
 * Page where the user writes feedback. It caps the description at the text box's MaxLength, shows
 * a watermark only while the box is unfocused and empty, and sends the submit button's click to
 * FeedbackCommand on the page's view model.
 */
using System;
using Galnetix.ViewModels;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows;
using System.IO.IsolatedStorage;

namespace Galnetix.Views
{
    public partial class FeedbackPageView : PhoneApplicationPage
    {
        private ApplicationBarIconButton submitButton;

        /// <summary>
        /// Takes the first application bar button on first use and caches it in the field.
        /// </summary>
        private ApplicationBarIconButton SubmitButton
        {
            get
            {
                if (submitButton == null)
                {
                    submitButton = (ApplicationBar.Buttons[0] as ApplicationBarIconButton);
                }
                return submitButton;
            }
        }

        public FeedbackPageView()
        {
            InitializeComponent();
        }

        private void Description_TextChanged(object sender, TextChangedEventArgs e)
        {
            int selectionStart = this.Description.SelectionStart;
            // When text reaches MaxLength it is cut back and the caret restored within bounds.
            // With MaxLength 200 and a paste that leaves 210 characters and the caret at 205, the
            // text becomes 200 characters and the caret moves to 200.
            if (this.Description.Text.Length >= this.Description.MaxLength)
            {
                this.Description.Text = this.Description.Text.Substring(0, this.Description.MaxLength);
                this.Description.SelectionStart = ((selectionStart <= this.Description.Text.Length) ? selectionStart : this.Description.Text.Length);
            }
        }

        private void Description_LostFocus(object sender, RoutedEventArgs e)
        {
            this.waterMarkedText.Visibility = (string.IsNullOrEmpty(this.Description.Text) ? Visibility.Visible : Visibility.Collapsed);
        }

        private void Description_GotFocus(object sender, RoutedEventArgs e)
        {
            this.waterMarkedText.Visibility = Visibility.Collapsed;
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Does nothing when DataContext is not a FeedbackViewModel; the command runs with a
            // null parameter.
            FeedbackViewModel viewModel = this.DataContext as FeedbackViewModel;
            if (viewModel != null)
            {
                viewModel.FeedbackCommand.Execute(null);
            }
        }
    }
}
