/*
 * Forwards search box input to the MainPageViewModel in the DataContext. An emptied box runs the
 * recommendation command, other text runs the suggestion command on each change, and Enter runs
 * the search command. With any other DataContext, the handlers do nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Galnetix.ViewModels;

namespace Galnetix.Views.Controls
{
    public partial class SearchPanel : UserControl
    {
        public SearchPanel()
        {
            InitializeComponent();
        }

        private void TextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler detaches itself while the commands run and reattaches at the end, so
            // text changes made meanwhile do not re-enter it.
            TextBoxSearch.TextChanged -= TextBoxSearch_TextChanged;

            var context = DataContext as MainPageViewModel;
            if (context != null)
            {
                if (string.IsNullOrEmpty(TextBoxSearch.Text))
                {
                    context.SearchRecommendCommand.Execute(null);
                }
                else
                {
                    context.SearchSuggestionCommand.Execute(TextBoxSearch.Text);
                }
            }

            TextBoxSearch.TextChanged += TextBoxSearch_TextChanged;
        }

        private void TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var context = DataContext as MainPageViewModel;
                if (context != null)
                {
                    context.SearchCommand.Execute(TextBoxSearch.Text);
                }
            }
        }
    }
}
