/*
 * Holds one comment as plain data; every property is a settable string except the integer
 * CommentTotal, and nothing is validated.
 */
namespace Galnetix.Online.EventArguments
{
    public class CommentResult
    {
        public string CommentId { get; set; }   
        public string Content { get; set; }

        public string Name { get; set; }

        public string Time { get; set; }

        public string UserId { get; set; }
		public string CommentSource { get; set; }
		public int CommentTotal { get; set; }
    }
}
