using System;
using System.IO;
using System.Threading;

namespace Galnetix.Online.EventArguments
{
    /// <summary>
    /// 上传视频数据. Not the same as UploadVideoArgs, the query for the list of my uploads.
    /// </summary>
    public class VideoUploadArgs : EventArgs
    {
        public Stream VideoStream { get; set; }

        /// <summary>
        /// The upload waits while this event is unset.
        /// </summary>
        public ManualResetEvent PauseEvent { get; set; }

        public string title { get; set; }

        public string memo { get; set; }

        public string tags { get; set; }

        public int catIds { get; set; }
    }

    /// <summary>
    /// 上传结果. Also the record an interrupted upload resumes from.
    /// </summary>
    public class VideoUploadResult : EventArgs
    {
        public ResultState State { get; set; }

        public ManualResetEvent PauseEvent { get; set; }

        public Stream VideoStream { get; set; }

        public string FileMD5Value { get; set; }

        public string SuperUploadServerName { get; set; }

        public string Sid { get; set; }

        public string UploadFileID { get; set; }

        public string VideoPKResult { get; set; }

        /// <summary>
        /// Set once the upload server has created the task for UploadFileID.
        /// </summary>
        public bool UploadTaskAllocated { get; set; }
    }

    /// <summary>
    /// 上传进度
    /// </summary>
    public class UploadVideoProgressChangedArgs : EventArgs
    {
        /// <summary>
        /// 0 to 100.
        /// </summary>
        public double Percent { get; set; }
    }
}
