using System;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 用户注册参数
    /// </summary>
    public class UserRegArgs : EventArgs
    {
        /// <summary>
        /// 昵称
        /// </summary>
        public string puid { get; set; }

        public string email { get; set; }

        /// <summary>
        /// 密码 (plain text)
        /// </summary>
        public string pwd { get; set; }
    }

    /// <summary>
    /// 用户注册结果
    /// </summary>
    public class UserRegResult : EventArgs
    {
        public ResultState State { get; set; }

        public string u { get; set; }

        public string k { get; set; }

        public string v { get; set; }
    }
}
