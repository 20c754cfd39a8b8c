/*
 * Plain data carriers for video results, show paging requests and show details, plus a two-way
 * rating choice.
 */
namespace Galnetix.Online.EventArguments
{
    using System;

    /// <summary>
    /// Describes a playable video address together with its numeric length and size fields.
    /// </summary>
    public class VideoPlayUrlResult
    {
        public int Seconds { get; set; }
        public int Size { get; set; }
        public string VideoUrl { get; set; }
    }

    /// <summary>
    /// Two-valued rating direction.
    /// </summary>
    public enum EvaluateOptions { Up, Down }

    /// <summary>
    /// Event payload naming a show and the page of its videos to fetch, by zero- or one-based index
    /// as the consumer decides.
    /// </summary>
    public class ShowVideoArgs : EventArgs
    {
        public string ShowId { get; set; }
        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }

    /// <summary>
    /// Adds episode counts, first and last video ids, creation time, comment total and length to
    /// the shared detail fields.
    /// </summary>
    public class ShowDetailResult : DetailResult
    {
        public string LastEpisodeNumber { get; set; }
        public string EpisodeTotalNumber { get; set; }
        public string LastVideoId { get; set; }
        public string FirstVideoId { get; set; }
        public DateTime CreateTime { get; set; }
        public int ShowTotalComment { get; set; }
        public double ShowLength { get; set; }
    }

}
