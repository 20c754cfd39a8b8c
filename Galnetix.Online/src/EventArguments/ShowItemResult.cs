namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 频道剧集列表项
    /// </summary>
    public class ShowItemResult
    {
        public string ShowId { get; set; }
        public string ShowName { get; set; }
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// Set only when the item has a vertical thumbnail.
        /// </summary>
        public string Vthumburl { get; set; }
        public string PlayCount { get; set; }
        public double Reputation { get; set; }
        public double ShowLength { get; set; }

        /// <summary>
        /// Episode numbers are strings here, as in ShowDetailResult.
        /// </summary>
        public string LastEpisodeNumber { get; set; }
        public string EpisodeTotalNumber { get; set; }
        public string LastVideoId { get; set; }
        public string FirstVideoId { get; set; }
    }
}
