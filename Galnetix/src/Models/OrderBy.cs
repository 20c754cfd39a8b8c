namespace Galnetix.Models
{
    /// <summary>
    /// The order of a ranking, sent as the ob parameter. The channel lists send the same numbers
    /// (2 most viewed, 3 most commented).
    /// </summary>
    public enum OrderBy
    {
        PlayCount = 2,      //播放榜
        CommentCount = 3,   //评论榜
        FavoriteCount = 4   //收藏榜
    }
}
