using System;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 播放历史参数, also the play statistic's.
    /// </summary>
    public class PlayHistoryArgs : EventArgs
    {
        public string Vid { get; set; }

        /// <summary>
        /// "net" or "local".
        /// </summary>
        public string PlayType { get; set; }

        public string PlayCode { get; set; }
    }

    /// <summary>
    /// 播放历史结果: raised when the history request got an answer.
    /// </summary>
    public class PlayHistoryArgsResult : EventArgs
    {
    }
}
