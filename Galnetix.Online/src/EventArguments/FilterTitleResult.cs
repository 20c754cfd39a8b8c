/*
 * Describes one filter heading: its Title, a Cat string and an integer ValueCount.
 */
namespace Galnetix.Online.EventArguments
{
    public class FilterTitleResult
    {
        public string Title { get; set; }
        public string Cat { get; set; }
        public int ValueCount { get; set; }
    }
}
