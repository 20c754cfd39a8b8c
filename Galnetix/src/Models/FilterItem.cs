using System;
using System.Windows.Input;
using Galnetix.Pattern.Command;
using Galnetix.Services;
using Galnetix.ViewModels;

namespace Galnetix.Models
{
    /// <summary>
    /// One value of a channel's filter, e.g. the value "大陆" of the category "area".
    /// </summary>
    public class FilterItem
    {
        public FilterItem()
        {
            this.FilterCommand = new ActionCommand(FilterCommandMethod);
        }

        public string Value { get; set; }

        /// <summary>
        /// The category the value belongs to (the server's cat).
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Opens the filter page with the current channel's shows of this value.
        /// </summary>
        public ICommand FilterCommand { get; private set; }

        private void FilterCommandMethod()
        {
            InteractionService.NavigatePage(new Uri("/Filter.xaml?ChannelId=" + ViewModelLocator.ChannelPage.ChannelId + "&Filter=" + this.Filter + "&Value=" + this.Value, UriKind.Relative));
        }
    }
}
