using System;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 评论参数
    /// </summary>
    public class CommentArgs : EventArgs
    {
        public string VideoId { get; set; }

        /// <summary>
        /// A 1-based page number.
        /// </summary>
        public int Offset { get; set; }

        public int PageSize { get; set; }
    }

    /// <summary>
    /// 相关视频参数
    /// </summary>
    public class RelatedVideoArgs : EventArgs
    {
        public string VideoId { get; set; }

        /// <summary>
        /// A 1-based page number.
        /// </summary>
        public int Offset { get; set; }

        public int PageSize { get; set; }
    }

    /// <summary>
    /// 播放地址参数
    /// </summary>
    public class VideoPlayUrlArgs : EventArgs
    {
        public string VideoId { get; set; }
    }
}
