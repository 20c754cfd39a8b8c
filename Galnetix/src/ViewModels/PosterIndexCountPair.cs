/*
 * A plain pair of integers, Index and Count, with no behavior.
 */
namespace Galnetix.ViewModels
{
    public class PosterIndexCountPair
    {
        public int Index { get; set; }

        public int Count { get; set; }
    }
}
