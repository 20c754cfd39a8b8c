/*
 * Event arguments naming a VideoId, the comment Content and a CommentTempId; NewCommentResultArgs
 * repeats these three and adds a State.
 */
using System;

namespace Galnetix.Online.EventArguments
{
    public class NewCommentArgs : EventArgs
    {
        public string VideoId { get; set; }

        public string Content { get; set; }

        public string CommentTempId { get; set; }
    }
}
