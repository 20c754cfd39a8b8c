/*
 * Pairs an array of filter titles with an array of filter values; both arrays stay null until
 * assigned.
 */
namespace Galnetix.Online.EventArguments
{
    public class FilterItemResult
    {
        public FilterTitleResult[] Title { get; set; }
        public FilterValueResult[] Value { get; set; }

    }
}
