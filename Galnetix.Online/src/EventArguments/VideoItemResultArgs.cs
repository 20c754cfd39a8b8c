using System;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// The result of one web-API call: its state, then a page of items (Results), or for the
    /// filter call one aggregate item (Result), and the server's total count.
    /// </summary>
    public class VideoItemResultArgs<T> : EventArgs
    {
        public ResultState State { get; set; }

        public T[] Results { get; set; }

        public T Result { get; set; }

        public int Total { get; set; }
    }

    /// <summary>
    /// The result of a call that answers a list of videos.
    /// </summary>
    public class VideoItemResultArgs : VideoItemResultArgs<VideoItemResult>
    {
    }

    /// <summary>
    /// The outcome of a call. Code: -1 the request could not start, -2 a transport error, -3 any
    /// other error (parsing included); other values are the server's code or call-specific.
    /// </summary>
    public class ResultState
    {
        public int Code { get; set; }

        public bool Success { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Play-URL call only: "200" on success, else the server's code text, or "-999".
        /// </summary>
        public string PlayCode { get; set; }
    }
}
