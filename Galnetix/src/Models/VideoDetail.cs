using System;

namespace Galnetix.Models
{
    /// <summary>
    /// What the detail page shows of one video. The view models change these fields in place and
    /// then raise the change notice of the property that holds the whole object.
    /// </summary>
    public class VideoDetail
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ImageHDSource { get; set; }

        public InfoType InfoType { get; set; }

        /// <summary>
        /// The text shown beside the image: the duration of a video, the episode state of a show.
        /// </summary>
        public string InfoValue { get; set; }

        public DateTime PublishDate { get; set; }

        public int TotalUp { get; set; }

        public int TotalDown { get; set; }

        public int TotalFavorites { get; set; }

        /// <summary>
        /// The rating as shown, cut to at most three characters, e.g. "7.5".
        /// </summary>
        public string Reputation { get; set; }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public double Duration { get; set; }

        public string PlayCount { get; set; }
    }

    /// <summary>
    /// What the detail and show pages show of a show (a series): a video detail plus its episodes.
    /// </summary>
    public class ShowDetail : VideoDetail
    {
        /// <summary>
        /// Episode numbers are kept as the server's text.
        /// </summary>
        public string EpisodeTotalNumber { get; set; }

        public string LastEpisodeNumber { get; set; }

        public string FirstVideoId { get; set; }

        public string LastVideoId { get; set; }

        public int TotalComment { get; set; }

        /// <summary>
        /// Length of an episode in seconds.
        /// </summary>
        public double ShowLength { get; set; }
    }
}
