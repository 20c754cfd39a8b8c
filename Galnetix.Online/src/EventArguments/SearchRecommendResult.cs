/*
 * Holds one recommended search word together with its integer weight.
 */
namespace Galnetix.Online.EventArguments
{
    public class SearchRecommendResult
    {
        public string RecommendWord { get; set; }
        public int Weight { get; set; }
    }
}
