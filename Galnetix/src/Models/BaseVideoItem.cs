/*
 * Holds two video items side by side, a VideoItem and a SecondVideoItem. Each is created empty
 * along with the holder, so neither property is null unless a caller assigns null. The setters
 * swap in the caller's instance rather than copying it.
 */
namespace Galnetix.Models
{
    ///<summary>
    /// 自定义另外一个视频，用于Vip模式下播放所要的参数
    ///</summary>
    public class BaseVideoItem
    {
        private VideoItem firstItem=new VideoItem();
        ///<summary>
        /// 第一个视频
        ///</summary>
        public VideoItem FirstItem
        {
            get { return firstItem; }
            set { firstItem = value; }
        }

        private SecondVideoItem secondItem = new SecondVideoItem();
        /// <summary>
        /// 第二个视频(当前为-->频道视频个人中心视频->频道专辑视频->相关视频)
        /// </summary>
        public SecondVideoItem SecondItem
        {
            get { return secondItem; }
            set { secondItem = value; }
        }

        

    }
}
