/*
 * Wraps a single filter value string, the element type of FilterItemResult.Value.
 */
namespace Galnetix.Online.EventArguments
{
    public class FilterValueResult
    {
        public string Value { get; set; }
    }
}
