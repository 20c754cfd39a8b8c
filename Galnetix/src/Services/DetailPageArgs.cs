namespace Galnetix.Services
{
    /// <summary>
    /// 页面跳转，传递参数
    /// </summary>
    public class DetailPageArgs
    {
        /// <summary>
        /// 连续剧id(只有当vid为空时才有效)
        /// </summary>
        public string ShowId { get; set; }

        /// <summary>
        /// 上一个页面频道ID
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 视频id(不传时，传showid，将播放该连续剧的第一集视频)
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 视频的名称
        /// </summary>
        public string VideoTitle { get; set; }
    }
}
