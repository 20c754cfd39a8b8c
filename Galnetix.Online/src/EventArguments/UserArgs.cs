using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 评价视频参数
    /// </summary>
    public class EvaluateVideoArgs : EventArgs
    {
        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 评价选项
        /// </summary>
        public EvaluateOptions EvaluateOption { get; set; }
    }

    /// <summary>
    /// 添加移除收藏参数
    /// </summary>
    public class AddOrRemoveVideoArgs : EventArgs
    {
        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }
    }

    /// <summary>
    /// 用户登录参数
    /// </summary>
    public class UserLoginArgs : EventArgs
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string uname { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string pwd { get; set; }
    }

    /// <summary>
    /// 用户登录结果
    /// </summary>
    public class UserLoginResult : EventArgs
    {
        /// <summary>
        /// 结果状态
        /// </summary>
        public ResultState State { get; set; }

        /// <summary>
        /// 登录 Cookie
        /// </summary>
        public string u { get; set; }

        /// <summary>
        /// 登录密钥
        /// </summary>
        public string k { get; set; }

        /// <summary>
        /// 登录url
        /// </summary>
        public string v { get; set; }

        /// <summary>
        /// 会话Id
        /// </summary>
        public string y { get; set; }
    }
}
