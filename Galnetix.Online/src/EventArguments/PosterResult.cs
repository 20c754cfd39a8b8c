using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 推荐结果类
    /// </summary>
    public class PosterResult
    {
        /// <summary>
        /// 频道Id
        /// </summary>
        public string TId { get; set; }

        /// <summary>
        /// 频道类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageSource { get; set; }

        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 视频标题
        /// </summary>
        public string VideoTitle { get; set; }
    }

    /// <summary>
    /// 推荐项类
    /// </summary>
    public class PosterResultItems
    {
        /// <summary>
        /// 频道Id
        /// </summary>
        public string TId { get; set; }

        /// <summary>
        /// 频道类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageSource { get; set; }

        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 视频标题
        /// </summary>
        public string VideoTitle { get; set; }

        /// <summary>
        /// 播放量
        /// </summary>
        public string PlayView { get; set; }
    }
}
