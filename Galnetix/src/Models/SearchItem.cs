using System.Windows.Input;

namespace Galnetix.Models
{
    /// <summary>
    /// One keyword in the search panel's list; tapping it runs SearchCommand with SearchWord.
    /// </summary>
    public class SearchItem
    {
        public string SearchWord { get; set; }

        public ICommand SearchCommand { get; set; }
    }
}
