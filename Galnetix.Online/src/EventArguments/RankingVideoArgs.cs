using System;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 视频排行参数. Kept in IsolatedStorageSettings on tombstoning, so it stays a plain class
    /// with a public parameterless constructor and get/set properties.
    /// </summary>
    public class RankingVideoArgs : EventArgs
    {
        public string Fields { get; set; }

        /// <summary>
        /// A 1-based page number.
        /// </summary>
        public int Offset { get; set; }

        public int PageSize { get; set; }

        public int OrderBy { get; set; }

        /// <summary>
        /// "today", "week" or "month".
        /// </summary>
        public string Period { get; set; }
    }
}
