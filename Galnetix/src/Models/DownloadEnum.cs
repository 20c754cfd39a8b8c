namespace Galnetix.Models
{
    /// <summary>
    /// 下载 状态；类
    /// </summary>
    public enum DownLoadStatus
    {
        Wait,  //等待
        Down,  //正在下载
        Pause,//停止
        Complete //完成
    }

    /// <summary>
    /// Unknown is the default (0), so an unset source reads as Unknown.
    /// </summary>
    public enum PageSource
    {
        /// <summary>
        /// 可能来自收藏，下载等
        /// </summary>
        Unknown,
        DetailPage,
    }

    /// <summary>
    /// 信息列表里的分类
    /// </summary>
    public enum InfoType
    {
        PlayCount,      //播放记录
        Text            //文字提示
    }

}
