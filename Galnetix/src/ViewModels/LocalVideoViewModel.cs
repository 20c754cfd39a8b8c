/*
 * Backs the local video page with playback lists that mirror collections held by the
 * StorageService singleton. The constructor subscribes to the singleton's PropertyChanged so that
 * replaced lists are copied in. The list properties fall back to storage collections on first
 * read, and both count properties recount storage on every get. GetPlayTimeCommand writes a played
 * duration, taken from BeginTime and EndTime, into the matching entries of the complete list.
 * SaveTomstoneLocalPage empties both context lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    public class LocalVideoViewModel:ViewModel
    {
         
        //初始化  
        public LocalVideoViewModel()
        {
            
            
            // Two handlers filter by property name: a new CompleteVideoList is copied into
            // CompleteContext.VideoList, and a new LocalVideo into VideoList. Each assignment
            // raises its change notice through the setter.
            StorageService.GetInstance().PropertyChanged += ((s, e) =>
                                                                 {
                                                                     if (e.PropertyName == "CompleteVideoList")
                                                                     {
                                                                         CompleteContext.VideoList = StorageService.GetInstance().CompleteVideoList;
                                                                     }
                                                                 });
            StorageService.GetInstance().PropertyChanged += ((s, e) =>
                                                                 {
                                                                     if (e.PropertyName == "LocalVideo")
                                                                     {
                                                                         VideoList = StorageService.GetInstance().LocalVideo;
                                                                     }
                                                                 });
        }
 
        private int pivotIndex;

        /// <summary>
        /// pivot当前选项
        /// </summary>
        public int PivotIndex
        {
            get
            {
                return pivotIndex;
            }
            set
            {
                pivotIndex = value;
                NotifyPropertyChanged("PivotIndex");
            }
        }
        /// <summary>
        /// Content List
        /// </summary>
         private ObservableCollection<LocalVideoList> videoList;

         /// <summary>
         /// 视频列表
         /// </summary>
         public ObservableCollection<LocalVideoList> VideoList
         {
             get
             {
                 // On first read the field is filled from the storage's CompleteVideoList, while
                 // the constructor's handler later assigns LocalVideo. Which collection VideoList
                 // shows therefore depends on whether a LocalVideo change has been seen.
                 if (videoList == null)
                 {
                     videoList = StorageService.GetInstance().CompleteVideoList;
                     return videoList;
                 }
                 
                 return videoList;
             }
             set
             {
                 videoList = value;
                 NotifyPropertyChanged("VideoList");
             }
         }
         /// <summary>
         /// 全部播放历史视频列表
         /// </summary>
         private LocalVideoListContext completeContext;

         /// <summary>
         /// 全部播放历史视频列表
         /// </summary>
         public LocalVideoListContext CompleteContext
         {
             get
             {
                 if (completeContext == null)
                 {
                     completeContext = new LocalVideoListContext();
                 }
                 return completeContext;
             }
             set
             {
                 completeContext = value;
                 NotifyPropertyChanged("CompleteContext");
             }
         }

         /// <summary>
         /// 今日播放历史视频
         /// </summary>
         private NowLocalVideoListContext nowLocalContext;
         /// <summary>
         /// 今日播放历史视频
         /// </summary>
         public NowLocalVideoListContext NowLocalContext
         {
             get
             {
                 if (nowLocalContext == null)
                 {
                     nowLocalContext = new NowLocalVideoListContext();
                 }
                 return nowLocalContext;
             }
             set
             {
                 nowLocalContext = value;
                 NotifyPropertyChanged("NowLocalContext");
             }
         }
         
         private int videoListCount;
         /// <summary>
         /// 视频总数
         /// </summary>
         public int VideoListCount
         {
             get
             {
                 // The getter always recounts the storage's LocalVideo. A value written through
                 // the setter only raises the change notice and is replaced on the next read.
                 videoListCount = StorageService.GetInstance().LocalVideo.Count;
                 return videoListCount;
             }
             set
             {
                 videoListCount = value;
                 NotifyPropertyChanged("VideoListCount");
             }
         }

         private int completeContextCount;

         public int CompleteContextCount
         {
             get
             {
                 // Same pattern, counting the storage's CompleteVideoList.
                 completeContextCount = StorageService.GetInstance().CompleteVideoList.Count;
                 return completeContextCount;
             }
             set
             {
                 completeContextCount = value;
                 NotifyPropertyChanged("CompleteContextCount");
             }
         }
         /// <summary>
         /// 保存从播放器页面该视频的播放状态返回
         /// </summary>
         public string LocalVideoId { get; set; }

         /// <summary>
         /// 当前播放视频的开始时间
         /// </summary>
         public DateTime BeginTime { get; set; }

         /// <summary>
         /// 当前播放视频的退出历史时间
         /// </summary>
         public DateTime EndTime { get; set; }
        #region Command

        /// <summary>
        /// 页面加载
        /// </summary>
        public ICommand PageLoadedCommand { get; set; }

        /// <summary>
        /// 从播放器返回LocalVideoPageView时获取该视频的播放状态
        /// </summary>
        public ICommand GetPlayTimeCommand { get; set; }
        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
            GetPlayTimeCommand = new ActionCommand(GetPlayTimeCommandMethod);
        }
        #endregion

        #region Methods
        private void PageLoadedCommandMethod()
        {
            
        }

        /// <summary>
        /// 从播放器返回LocalVideoPageView时获取该视频的播放状态
        /// </summary>
        private void GetPlayTimeCommandMethod()
        {
            // Runs only with a non-empty complete list and a LocalVideoId that is neither null nor
            // empty.
            if (CompleteContext.VideoList.Count>0&&LocalVideoId!=""&&LocalVideoId!=null)
            {
                for (int i = 0; i < CompleteContext.VideoList.Count; i++)
                {
                    // The loop does not stop at the first match, so every entry with this VideoId
                    // gets the same duration.
                    if (CompleteContext.VideoList[i].VideoId==LocalVideoId)
                    {
                    // Converting both DateTimes to tick TimeSpans and taking Duration gives the
                    // absolute gap, whichever time is later. Example: BeginTime 10:00:00 and
                    // EndTime 10:05:30 on the same day give 00:05:30, and the first eight
                    // characters of its text are 00:05:30. A gap of a day or more renders as
                    // d.hh:mm:ss, so those eight characters start with the day count.
                    TimeSpan beginSpan= new TimeSpan(BeginTime.Ticks);
                    TimeSpan endSpan = new TimeSpan(EndTime.Ticks);
                    TimeSpan playedSpan = beginSpan.Subtract(endSpan).Duration();
                        CompleteContext.VideoList[i].PlayedVideoTime = playedSpan.ToString().Substring(0, 8);
                    }
                }
            }
        }

        
        #endregion

       
        /// <summary>
        /// 在tombstone时 清空今日播放历史视频列表和全部播放历史视频列表，并更新视频数量
        /// </summary>
        public void SaveTomstoneLocalPage()
        { 
            // A context list that was never replaced is the same collection object the storage
            // service returned, so Clear empties that collection too. The count setters then raise
            // change notices, though their getters still read storage counts.
            NowLocalContext.VideoList.Clear();
            CompleteContext.VideoList.Clear();
            VideoListCount = NowLocalContext.VideoList.Count;
            CompleteContextCount = CompleteContext.VideoList.Count;
        }
    }
}
