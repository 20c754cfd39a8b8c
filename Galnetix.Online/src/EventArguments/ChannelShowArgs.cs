using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 频道剧集参数
    /// </summary>
    public class ChannelShowArgs : EventArgs
    {
        /// <summary>
        /// 频道Id
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 第几页
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int OrderBy { get; set; }

        /// <summary>
        /// 筛选
        /// </summary>
        public string Filter { get; set; }
    }
}
