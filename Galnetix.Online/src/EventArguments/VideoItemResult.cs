using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 视频列表类
    /// </summary>
    public class VideoItemResult
    {
        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// 评分
        /// </summary>
        public double Reputation { get; set; }

        /// <summary>
        /// 播放数
        /// </summary>
        public string PlayCount { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// 版定类型
        /// </summary>
        public string Videostage { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Cats { get; set; }
    }

    /// <summary>
    /// 频道视频参数
    /// </summary>
    public class ChannelVideoArgs : EventArgs
    {
        /// <summary>
        /// 频道ID
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 第几页
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页显示项数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int OrderBy { get; set; }
    }

    /// <summary>
    /// 上传视频参数
    /// </summary>
    public class UploadVideoArgs : EventArgs
    {
        /// <summary>
        /// 字段
        /// </summary>
        public string Fields { get; set; }

        /// <summary>
        /// 偏移量
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// 每页显示项数
        /// </summary>
        public int PageSize { get; set; }
    }

    /// <summary>
    /// 搜索建议
    /// </summary>
    public class SearchSuggestionArgs : EventArgs
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string SearchWord { get; set; }
    }

    /// <summary>
    /// 频道项结果
    /// </summary>
    public class ChannelItemResult
    {
        /// <summary>
        /// 频道ID
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 频道名
        /// </summary>
        public string ChannelName { get; set; }
    }

    /// <summary>
    /// 搜索参数
    /// </summary>
    public class SearchArgs : EventArgs
    {
        /// <summary>
        /// 搜索词
        /// </summary>
        public string SearchWord { get; set; }

        /// <summary>
        /// 偏移量
        /// </summary>
        public int PageOffset { get; set; }

        /// <summary>
        /// 每次返回结果个数
        /// </summary>
        public int PageSize { get; set; }
    }

    /// <summary>
    /// 筛选参数
    /// </summary>
    public class FilterArgs : EventArgs
    {
        /// <summary>
        /// 返回筛选的类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 筛选条件中指定的该视频所属的类型
        /// </summary>
        public string Cid { get; set; }
    }
}
