/*
 * Event arguments that repeat the three NewCommentArgs fields and add a ResultState State.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class NewCommentResultArgs:EventArgs
    {
        public string VideoId { get; set; }

        public string Content { get; set; }

        public string CommentTempId { get; set; }
        public ResultState State { get; set; }
    }
}
