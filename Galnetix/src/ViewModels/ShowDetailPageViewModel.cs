/*
 * Drives the show detail page. PageLoadedCommand stores the DetailPageArgs navigation parameter,
 * clears the previous show and sets PivotIndex to 0. A PropertyChanged handler added in the
 * constructor turns each PivotIndex change into PivotPanelChanged, which loads the show details
 * for pivot 0, or the first page of the video list for pivot 1, while they are still empty. Each
 * request builds its own GalnetixService with a Begin handler that raises the busy signal and a
 * Completed handler that frees it and copies results into ShowDetail or VideoList, or fills
 * ErrorHandlerRelatedVideos. The load methods read navigateParam, so a page load with a
 * DetailPageArgs parameter has to come first. PlayVideoCommand fetches details for the first or
 * the latest episode, saves the item through StorageService and starts playback.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// 剧集播放页面的视图模型
    /// </summary>
    public class ShowDetailPageViewModel : ViewModel
    {
        #region 字段
        /// <summary>
        /// Set only by PageLoadedCommandMethod. LoadShowDetailCommandMethod,
        /// LoadRelatedForShowsHelper and GetShowDetailsCompletedHelper dereference it, so they
        /// depend on a page load having stored a DetailPageArgs.
        /// </summary>
        private DetailPageArgs navigateParam;
        private int pivotIndex;
        private string pivotRelatedTitle;
        private string title;
        private ShowDetail showDetail;
        /// <summary>
        /// False while a related-videos request is in flight, from its Begin handler until its
        /// Completed handler runs.
        /// </summary>
        private bool canLoadVideo;
        /// <summary>
        /// 该值用于加载评论的样式设置
        /// </summary>
        private bool showLoadCommentsCommand;
        private ObservableCollection<VideoItem> videoList;
        /// <summary>
        /// Set true by LoadRelatedVideosCommandMethod. Set false by GetShowVideosCompletedHelper
        /// once a page is short, adds too few new items, or cannot be read.
        /// </summary>
        private bool loadVideoCommandVisible;
        private ErrorControlHandler errorHandlerRelatedVideos;
        private ErrorControlHandler errorHandlerComments;
        #endregion

        #region 属性
        /// <summary>
        /// 当前透视面板索引
        /// </summary>
        public int PivotIndex
        {
            get { return pivotIndex; }
            set
            {
                pivotIndex = value;
                // Notifies even when the value is unchanged, so assigning 0 again in
                // PageLoadedCommandMethod still reaches PivotPanelChanged through the
                // constructor's handler.
                NotifyPropertyChanged("PivotIndex");
            }
        }

        /// <summary>
        /// 透视面板相关标题
        /// </summary>
        public string PivotRelatedTitle
        {
            get
            {
                // Null or empty text, including a value explicitly set to "", reads back as "相关".
                if (string.IsNullOrEmpty(pivotRelatedTitle))
                {
                    pivotRelatedTitle = "相关";
                }
                return pivotRelatedTitle;
            }
            set
            {
                pivotRelatedTitle = value;
                NotifyPropertyChanged(() => PivotRelatedTitle);
            }
        }

        /// <summary>
        /// 显示标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyPropertyChanged(() => Title);
            }
        }
        /// <summary>
        /// 剧集详情对象
        /// </summary>
        public ShowDetail ShowDetail
        {
            get
            {
                // Created on first read so that ClearPageDataCommandMethod, PivotPanelChanged and
                // PlayVideoCommandMethod can use its members without a null check; replacing it
                // through the setter notifies the view.
                if (showDetail == null)
                {
                    showDetail = new ShowDetail();
                }
                return showDetail;
            }
            set
            {
                showDetail = value;
                NotifyPropertyChanged(() => ShowDetail);
            }
        }

        /// <summary>
        /// 可以加载相关剧集
        /// </summary>
        public bool CanLoadVideo
        {
            get { return canLoadVideo; }
            set
            {
                canLoadVideo = value;
                NotifyPropertyChanged("CanLoadVideo");
            }
        }

        /// <summary>
        /// 可以加载评论
        /// </summary>
        public bool ShowLoadCommentsCommand
        {
            get { return showLoadCommentsCommand; }
            set
            {
                showLoadCommentsCommand = value;
                NotifyPropertyChanged("ShowLoadCommentsCommand");
            }
        }

        /// <summary>
        /// 相关剧集的集合
        /// </summary>
        public ObservableCollection<VideoItem> VideoList
        {
            get
            {
                // Also created on first read. LoadRelatedForShowsHelper derives the page index
                // from its Count, so an empty list means page 1.
                if (videoList == null)
                {
                    videoList = new ObservableCollection<VideoItem>();
                }
                return videoList;
            }
            set
            {
                videoList = value;
                NotifyPropertyChanged(() => VideoList);
            }
        }

        /// <summary>
        /// 加载相关剧集按钮可见性
        /// </summary>
        public bool LoadVideoCommandVisible
        {
            get { return loadVideoCommandVisible; }
            set
            {
                loadVideoCommandVisible = value;
                NotifyPropertyChanged("LoadVideoCommandVisible");
            }
        }

        /// <summary>
        /// 相关视频加载状态数据
        /// </summary>
        public ErrorControlHandler ErrorHandlerRelatedVideos
        {
            get
            {
                // Created on first read so the Completed handler can call Reset and set HasError
                // without a null check.
                if (errorHandlerRelatedVideos == null)
                {
                    errorHandlerRelatedVideos = new ErrorControlHandler();
                }
                return errorHandlerRelatedVideos;
            }
            set
            {
                errorHandlerRelatedVideos = value;
                NotifyPropertyChanged(() => ErrorHandlerRelatedVideos);
            }
        }

        /// <summary>
        /// 评论加载状态数据
        /// </summary>
        public ErrorControlHandler ErrorHandlerComments
        {
            get
            {
                if (errorHandlerComments == null)
                {
                    errorHandlerComments = new ErrorControlHandler();
                }
                return errorHandlerComments;
            }
            set
            {
                errorHandlerComments = value;
                NotifyPropertyChanged(() => ErrorHandlerComments);
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 页面加载命令
        /// </summary>
        public ICommand PageLoadedCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 加载剧集详情命令
        /// </summary>
        public ICommand LoadShowDetailCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 加载相关剧集命令
        /// </summary>
        public ICommand LoadVideoCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 播放视频命令
        /// </summary>
        public ICommand PlayVideoCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 清空页面数据
        /// </summary>
        public ICommand ClearPageDataCommand
        {
            get;
            set;
        }

        #endregion

        #region 方法
        public ShowDetailPageViewModel()
        {
            // Design-time sample text only. At run time Title starts null and PivotRelatedTitle
            // falls back to "相关".
            if (IsInDesignMode)
            {
                Title = "视频标题";
                PivotRelatedTitle = "Related";
            }
            // The view model listens to its own PropertyChanged, so any PivotIndex assignment,
            // whether from a binding or from PageLoadedCommandMethod, runs PivotPanelChanged.
            PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "PivotIndex")
                {
                    PivotPanelChanged();
                }
            };
        }
        public override void Cleanup()
        {
            base.Cleanup();
        }
        #region 重写父类方法
        /// <summary>
        /// PivotPanelChanged and the retry commands call LoadShowDetailCommand and LoadVideoCommand
        /// through these properties, so they have to be assigned before PivotIndex first changes.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
            LoadShowDetailCommand = new ActionCommand(LoadShowDetailCommandMethod);
            LoadVideoCommand = new ActionCommand(LoadRelatedVideosCommandMethod);
            PlayVideoCommand = new ActionCommand(PlayVideoCommandMethod);
            ClearPageDataCommand = new ActionCommand(ClearPageDataCommandMethod);
        }
        #endregion

        #region 命令内部方法

        /// <summary>
        /// 页面加载命令
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            // A null or differently typed parameter sets navigateParam to null and returns before
            // any clearing, leaving the page data as it was.
            navigateParam = NavigateParam as DetailPageArgs;
            if (navigateParam == null)
            {
                return;
            }
            // Clearing must come before PivotIndex = 0. It empties ShowDetail.ID and VideoList, so
            // PivotPanelChanged sees an empty ID and loads the new show's details, and pivot 1
            // will fetch page 1 again.
            ClearPageDataCommandMethod();
            PivotIndex = 0;
            ShowLoadCommentsCommand = true;
            // Channel "97" titles the second pivot "剧集"; every other channel sets it back to "相关",
            // so a title from an earlier show does not carry over.
            if (navigateParam.ChannelId == "97")
            {
                //导航参数不为空则表示，为剧集并且来自剧集页面导航
                PivotRelatedTitle = "剧集";
            }
            else
            {
                PivotRelatedTitle = "相关";
            }
        }
        /// <summary>
        /// 加载剧集详情命令
        /// </summary>
        private void LoadShowDetailCommandMethod()
        {
            // Shows the title from the navigation parameter at once; GetShowDetailsCompletedHelper
            // later replaces it with the title returned by the service.
            Title = navigateParam.VideoTitle;

            ShowDetailArgs showDetailArgs = new ShowDetailArgs();
            showDetailArgs.ShowId = navigateParam.ShowId;

            // A new service is created per request, and both handlers are attached before
            // GetShowDetailsAsync so the events raised by that call reach them.
            GalnetixService service = new GalnetixService();
            service.GetShowDetailsBegin += new EventHandler<ShowDetailArgs>(GetShowDetailsBeginHelper);
            service.GetShowDetailsCompleted += new EventHandler<VideoItemResultArgs<ShowDetailResult>>(GetShowDetailsCompletedHelper);
            service.GetShowDetailsAsync(showDetailArgs);
        }

        /// <summary>
        /// 加载相关剧集命令
        /// </summary>
        private void LoadRelatedVideosCommandMethod()
        {
            // Shows the load-more control before requesting; the Completed handler hides it again
            // when no further page is expected.
            LoadVideoCommandVisible = true;
            LoadRelatedForShowsHelper();
        }

        /// <summary>
        /// 清空页面数据
        /// </summary>
        private void ClearPageDataCommandMethod()
        {
            // Resets the existing ShowDetail in place, so its ID becomes empty and pivot 0
            // reloads. EpisodeTotalNumber, LastEpisodeNumber, FirstVideoId, LastVideoId and
            // PlayCount are not touched here and keep their values until new details are copied
            // in.
            ShowDetail.Description = string.Empty;
            ShowDetail.ImageHDSource = string.Empty;
            ShowDetail.InfoType = InfoType.Text;
            ShowDetail.InfoValue = string.Empty;
            ShowDetail.PublishDate = new DateTime();
            ShowDetail.TotalDown = 0;
            ShowDetail.TotalFavorites = 0;
            ShowDetail.TotalUp = 0;
            ShowDetail.ID = string.Empty;
            ShowDetail.Title = string.Empty;
            ShowDetail.Reputation = "0.0";
            ShowDetail.TotalComment = 0;
            // Raised by hand because the ShowDetail instance itself did not change.
            NotifyPropertyChanged(() => ShowDetail);
            this.Title = string.Empty;
            //重新创建ObservableList集合对象，然后删除旧的集合项
            var temp = this.VideoList;
            // With a new empty collection, VideoList.Count is 0 again, so the next related request
            // asks for page 1 and PivotPanelChanged treats pivot 1 as not loaded.
            VideoList = new ObservableCollection<VideoItem>();
            temp.Clear();
        }
        /// <summary>
        /// 播放视频命令
        /// </summary>
        private void PlayVideoCommandMethod()
        {
            // Both handlers are lambdas attached to this one service instance; the request itself
            // is sent only at the end, after the video id is chosen.
            GalnetixService service = new GalnetixService();
            service.GetVideoDetailsBegin += new EventHandler<VideoDetailArgs>((object sender, VideoDetailArgs e) =>
            {
                RequestBusySignal();
            });
            service.GetVideoDetailsCompleted += new EventHandler<VideoItemResultArgs<VideoDetailResult>>((object sender, VideoItemResultArgs<VideoDetailResult> e) =>
            {
                RequestFreeSignal();

                // A null argument or state gets a generic message. A failure with
                // ErrorCode.Disconnect gets a network message, and any other failure shows its
                // code and description.
                if (e == null || e.State == null)
                {
                    InteractionService.ShowMessageBox("发生未知错误!");
                    return;
                }
                if (!e.State.Success)
                {
                    var currentCode = e.State.Code;
                    if (currentCode == (int)ErrorCode.Disconnect)
                    {
                        InteractionService.ShowMessageBox("无法加载视频详情，请检查您的网络设置");
                    }
                    else
                    {
                        InteractionService.ShowMessageBox(string.Concat("加载视频失败", Environment.NewLine
                            , "代码：", e.State.Code, Environment.NewLine,
                            "原因：", e.State.Description));
                    }
                    return;
                }
                // Only the first result is used; a null or empty array stops here.
                if (e.Results == null || e.Results.Length == 0)
                {
                    InteractionService.ShowMessageBox("无法获取视频详情");
                    return;
                }
                try
                {
                    VideoItem video = new VideoItem();
                    video.ThumbnailUrl = e.Results[0].ImageHDSource;
                    video.VideoId = e.Results[0].ID;
                    video.Title = e.Results[0].Title;
                    // Keeps the first three characters of the reputation text, e.g. 8.75 becomes
                    // "8.7"; shorter text such as "9" is kept whole.
                    video.Reputation = e.Results[0].Reputation.ToString().Substring(0, Math.Min(3, e.Results[0].Reputation.ToString().Length));
                    video.InfoValue = e.Results[0].PlayCount;
                    // The item is stored through StorageService before playback starts.
                    StorageService.GetInstance().SaveData(video);
                    // A second busy signal covers playback start-up and is freed only by the
                    // callback passed to PlayVideoAsync.
                    RequestBusySignal();
                    string videoId = video.VideoId;
                    Action actionCompleted = () =>
                    {
                        RequestFreeSignal();
                    };
                    InteractionService.PlayVideoAsync(videoId, actionCompleted);

                }
                catch
                {
                    // Any exception while building the item, saving it or starting playback ends
                    // here with the generic message.
                    InteractionService.ShowMessageBox("发生未知错误!");
                }
            });

            string videoId2Play;
            // A finished show, where the total episode count equals the last episode number, plays
            // from its first video. A show still updating plays its latest video: for example, a
            // total of 40 with a last episode of 12 selects LastVideoId. Both values come from the
            // details last copied into ShowDetail.
            if (ShowDetail.EpisodeTotalNumber == ShowDetail.LastEpisodeNumber)
            {
                videoId2Play = ShowDetail.FirstVideoId;
            }
            else
            {
                videoId2Play = ShowDetail.LastVideoId;
            }
            service.GetVideoDetailsAsync(new VideoDetailArgs()
            {
                VideoId = videoId2Play
            });
        }
        #endregion
        #region 方法逻辑
        /// <summary>
        /// 透视面板更改处理
        /// </summary>
        private void PivotPanelChanged()
        {
            // Pivot 0 fetches details only while ShowDetail.ID is empty, and pivot 1 fetches only
            // while VideoList is empty, so returning to a loaded pivot sends no request. Any other
            // index does nothing.
            switch (PivotIndex)
            {
                case 0:
                    {
                        if (string.IsNullOrEmpty(ShowDetail.ID))
                        {
                            LoadShowDetailCommand.Execute(null);
                        }
                    }
                    break;
                case 1:
                    {
                        if (VideoList.Count == 0)
                        {
                            LoadVideoCommand.Execute(null);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 加载剧集相关视频
        /// </summary>
        private void LoadRelatedForShowsHelper()
        {
            ShowVideoArgs videoArgs = new ShowVideoArgs();
            // navigateParam must already have been set by a page load.
            videoArgs.ShowId = this.navigateParam.ShowId;
            videoArgs.PageSize = ViewModelLocator.MaxLoadNumber;
            // Integer division picks the next page from what is already loaded, so MaxLoadNumber
            // must be nonzero. With a page size of 20, 40 loaded items request page 3, while 25
            // request page 2 again; the Completed handler drops that page's repeats by VideoId.
            videoArgs.PageIndex = (this.VideoList.Count / videoArgs.PageSize) + 1;

            GalnetixService service = new GalnetixService();
            service.GetShowVideosBegin += new EventHandler<ShowVideoArgs>(GetShowVideosBeginHelper);
            service.GetShowVideosCompleted += new EventHandler<VideoItemResultArgs>(GetShowVideosCompletedHelper);
            service.GetShowVideosAsync(videoArgs);
        }
        #endregion
        #region 响应服务相关部分
        /// <summary>
        /// 请求节目详情-开始时
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">开始事件参数</param>
        private void GetShowDetailsBeginHelper(object sender, ShowDetailArgs e)
        {
            RequestBusySignal();
        }
        /// <summary>
        /// 请求节目详情-完成时
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">完成事件参数</param>
        private void GetShowDetailsCompletedHelper(object sender, VideoItemResultArgs<ShowDetailResult> e)
        {
            // The busy signal is freed before any check, so every return path below releases it.
            RequestFreeSignal();
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox("发生未知错误!");
                return;
            }
            if (!e.State.Success)
            {
                var currentCode = e.State.Code;
                if (currentCode == (int)ErrorCode.Disconnect)
                {
                    InteractionService.ShowMessageBox("无法加载视频详情，请检查您的网络设置");
                }
                else
                {
                    InteractionService.ShowMessageBox("加载视频失败" + Environment.NewLine
                        + "代码：" + e.State.Code + Environment.NewLine +
                        "原因：" + e.State.Description);
                }
                return;
            }
            if (e.Results == null || e.Results.Length == 0)
            {
                InteractionService.ShowMessageBox("无法获取视频详情");
                return;
            }
            // Any exception while copying is caught and ignored with no message, leaving
            // ShowDetail partly filled and Title unchanged.
            try
            {
                ShowDetail.Description = e.Results[0].Description;
                ShowDetail.ImageHDSource = e.Results[0].ImageHDSource;
                ShowDetail.PublishDate = e.Results[0].CreateTime;
                ShowDetail.TotalDown = e.Results[0].TotalDown;
                ShowDetail.TotalFavorites = e.Results[0].TotalFavorites;
                ShowDetail.TotalUp = e.Results[0].TotalUp;
                ShowDetail.ID = e.Results[0].ID;
                ShowDetail.Title = e.Results[0].Title;
                double reputation = e.Results[0].Reputation;
                // Keeps the first three characters of the reputation text under the current
                // culture: 6.38 gives "6.3", and 7.0, whose text is "7", is kept whole.
                if (reputation.ToString().Length >= 3)
                {
                    ShowDetail.Reputation = e.Results[0].Reputation.ToString().Substring(0, 3);
                }
                else
                {
                    ShowDetail.Reputation = e.Results[0].Reputation.ToString();
                }

                ShowDetail.PlayCount = e.Results[0].PlayCount;
                ShowDetail.FirstVideoId = e.Results[0].FirstVideoId;
                ShowDetail.LastVideoId = e.Results[0].LastVideoId;
                ShowDetail.EpisodeTotalNumber = e.Results[0].EpisodeTotalNumber;
                ShowDetail.LastEpisodeNumber = e.Results[0].LastEpisodeNumber;
                ShowDetail.TotalComment = e.Results[0].ShowTotalComment;
                ShowDetail.InfoType = InfoType.Text;
                // A finished show reads, for example, "30 集全" for 30 of 30 episodes. Otherwise
                // channel "85" uses "更新到 {0}" and every other channel uses "更新至第 {0} 集", both
                // filled with the last episode number.
                if (ShowDetail.EpisodeTotalNumber == ShowDetail.LastEpisodeNumber)
                {
                    ShowDetail.InfoValue = string.Format("{0} 集全", ShowDetail.EpisodeTotalNumber);
                }
                else
                {
                    if (navigateParam.ChannelId == "85")
                    {
                        ShowDetail.InfoValue = string.Format("更新到 {0}", ShowDetail.LastEpisodeNumber);
                    }
                    else
                    {
                        ShowDetail.InfoValue = string.Format("更新至第 {0} 集", ShowDetail.LastEpisodeNumber);
                    }
                }
                // Notified by hand because the fields were changed on the existing instance.
                base.NotifyPropertyChanged("ShowDetail");
                this.Title = ShowDetail.Title;
            }
            catch 
            { }
        }

        /// <summary>
        /// 请求节目相关视频-开始时
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">开始事件参数</param>
        private void GetShowVideosBeginHelper(object sender, ShowVideoArgs e)
        {
            RequestBusySignal();
            // Stays false until GetShowVideosCompletedHelper sets it back to true.
            CanLoadVideo = false;

        }
        /// <summary>
        /// 请求节目相关视频-完成时
        /// </summary>
        /// <param name="sender">原始事件发送者</param>
        /// <param name="e">完成事件参数</param>
        private void GetShowVideosCompletedHelper(object sender, VideoItemResultArgs e)
        {

            RequestFreeSignal();
            // Re-enabled before the result is checked, so further requests are possible after an
            // error as well.
            CanLoadVideo = true;
            if (e == null || e.State == null)
            {
                // Reset clears the previous panel before these fields are set; a null result gets
                // no retry command.
                ErrorHandlerRelatedVideos.Reset();
                ErrorHandlerRelatedVideos.HasError = true;
                ErrorHandlerRelatedVideos.ErrorTitle = "发生未知错误";
                return;
            }
            if (!e.State.Success)
            {
                var currentCode = e.State.Code;
                // Both branches build the same retry panel. Its command runs LoadVideoCommand,
                // which shows the load-more control and asks again for the page derived from the
                // current count.
                if (currentCode == (int)ErrorCode.Disconnect)
                {
                    ErrorHandlerRelatedVideos.Reset();
                    ErrorHandlerRelatedVideos.HasError = true;
                    ErrorHandlerRelatedVideos.ErrorTitle = "无法加载相关剧集";
                    ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    ErrorHandlerRelatedVideos.ReDoCommandTitle = "重新加载";
                    ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(() =>
                    {
                        LoadVideoCommand.Execute(null);
                    });
                }
                else
                {
                    ErrorHandlerRelatedVideos.Reset();
                    ErrorHandlerRelatedVideos.HasError = true;
                    ErrorHandlerRelatedVideos.ErrorTitle = "无法加载相关剧集";
                    ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    ErrorHandlerRelatedVideos.ReDoCommandTitle = "重新加载";
                    ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(() =>
                    {
                        LoadVideoCommand.Execute(null);
                    });
                }
                return;
            }
            // An empty first page shows a "not found" panel with a retry. An empty later page
            // falls through, adds nothing and, since loadNumber stays 0, hides the load-more
            // control.
            if (e.Results == null || e.Results.Length == 0)
            {
                //如果结果为空，一般情况下第一页没有加载到数据，则不会再显示加载按钮
                if (VideoList.Count == 0)
                {
                    ErrorHandlerRelatedVideos.Reset();
                    ErrorHandlerRelatedVideos.HasError = true;
                    ErrorHandlerRelatedVideos.ErrorTitle = "找不到相关剧集";
                    ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    ErrorHandlerRelatedVideos.ReDoCommandTitle = "重新查找";
                    ErrorHandlerRelatedVideos.ErrorDetail = "可能该视频暂时没有相关视频";
                    ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(() =>
                    {
                        LoadVideoCommand.Execute(null);
                    });
                    return;
                }
            }
            // The count before this page, compared afterwards to tell whether anything was added.
            int previousReloadNumber = VideoList.Count;
            int loadNumber = 0;
            try
            {
                foreach (var item in e.Results)
                {
                    VideoItem video = new VideoItem();
                    video.Duration = item.Duration;
                    video.InfoValue = item.PlayCount;
                    // Same three-character trim of the reputation text as for a played video.
                    video.Reputation = item.Reputation.ToString().Substring(0, Math.Min(3, item.Reputation.ToString().Length));
                    video.ThumbnailUrl = item.ThumbnailUrl;
                    video.Title = item.Title;
                    video.VideoId = item.VideoId;
                    video.InfoType = InfoType.PlayCount;
                    //检查是否已经添加，如果x.VideoId相等（bool表达式）的数量大于0，则已经添加
                    if (VideoList.Where(x => x.VideoId == video.VideoId).Count() == 0)
                    {
                        // Items whose VideoId is already listed are skipped, so loadNumber counts
                        // only new items.
                        VideoList.Add(video);
                        //记录已加载的视频数量
                        loadNumber++;
                    }
                }

                //如果加载到的结果小于每页加载数量，或者加载到的结果都是重复的，就隐藏加载按钮
                if (e.Results.Length < ViewModelLocator.MaxLoadNumber || loadNumber < ViewModelLocator.MaxLoadNumber || previousReloadNumber == VideoList.Count)
                {
                    // With a MaxLoadNumber of 20, a full page of 20 holding 3 repeats adds 17, so
                    // loadNumber is below 20 and the control is hidden. A full page of 20 new
                    // items keeps it visible.
                    LoadVideoCommandVisible = false;
                }
            }
            catch 
            {
                // A page that cannot be read, such as null results, ends the list.
                LoadVideoCommandVisible = false;
                // Returning here skips the reset below, so an earlier error panel stays as it was.
                return;
            }
            // A successful page clears an error panel left by an earlier failure, for example
            // after its retry command has succeeded.
            if (this.ErrorHandlerRelatedVideos.HasError)
            {
                this.ErrorHandlerRelatedVideos.Reset();
            }
        }
        #endregion
        #endregion
    }
}
