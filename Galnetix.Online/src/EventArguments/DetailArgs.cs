using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 视频详情参数
    /// </summary>
    public class VideoDetailArgs : EventArgs
    {
        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }
    }

    /// <summary>
    /// 视频详情类
    /// </summary>
    public class DetailResult
    {
        /// <summary>
        /// 播放数
        /// </summary>
        public string PlayCount { get; set; }

        /// <summary>
        /// 视频地址
        /// </summary>
        public string ImageHDSource { get; set; }

        /// <summary>
        /// 差评人数
        /// </summary>
        public int TotalDown { get; set; }

        /// <summary>
        /// 好评人数
        /// </summary>
        public int TotalUp { get; set; }

        /// <summary>
        /// 收藏数
        /// </summary>
        public int TotalFavorites { get; set; }

        /// <summary>
        /// 视频Id
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        public double Reputation { get; set; }

        /// <summary>
        /// 介绍
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 节目ID
        /// </summary>
        public string ShowId { get; set; }
    }

    /// <summary>
    /// 视频详情类
    /// </summary>
    public class VideoDetailResult : DetailResult
    {
        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime PublishDate { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public double Duration { get; set; }
    }

    /// <summary>
    /// 节目详情参数
    /// </summary>
    public class ShowDetailArgs : EventArgs
    {
        /// <summary>
        /// 节目Id
        /// </summary>
        public string ShowId { get; set; }
    }
}
