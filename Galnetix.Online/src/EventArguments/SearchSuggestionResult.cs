/*
 * Holds one suggested search word together with an integer Count.
 */
namespace Galnetix.Online.EventArguments
{
    public class SearchSuggestionResult
    {
        public string SuggestWord { get; set; }
        public int Count { get; set; }
    }
}
