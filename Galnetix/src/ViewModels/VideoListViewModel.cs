/*
 * Loads a channel's content one page at a time from GalnetixService and exposes it as bindable
 * lists. LoadVideoCommand runs LoadVideoCommandMethod. That method stores the request parameters
 * in fields and then chooses a path. Five fixed channel ids take the shows request, which lays
 * results out two per row. Every other id takes the plain video request, which fills a flat list.
 * Each path creates a service, attaches begin and completed handlers and starts an async call. The
 * begin handler marks the view busy. The completed handler releases it and then either fills
 * ErrorHandler, with a retry command on failures, or appends new items while skipping duplicate
 * VideoIds and updating the View More flag. ClearVideoList empties all lists and counters so the
 * next load starts again from page 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using Galnetix.Pattern;
using System.Windows.Input;
using Galnetix.Services;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Models;
using Galnetix.Pattern.Command;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// Command parameter for LoadVideoCommand. LoadVideoCommandMethod copies all four values into
    /// the context's fields. The shows request joins Filter and Values with a colon.
    /// </summary>
    public class VideoListContextArgs
    {
        public string ChannelId { get; set; }

        public int OrderBy { get; set; }

        public string Filter { get; set; }

        public string Values { get; set; }
    }

    /// <summary>
    /// The fields hold the last request's parameters. A retry passes a null parameter, so it
    /// repeats the previous channel, order, filter and values.
    /// </summary>
    public class VideoListContext : ViewModel
    {

        string channelId;
        /// <summary>
        /// Sort order. In the shows path it also selects which of the four page counters advances.
        /// </summary>
        int oderBy;
        string filter;
        string values;
        bool loadVideoCommandVisible = true;
        /// <summary>
        /// Page counters for the shows path, one per sort order: 2, 3, 1 and 100, in field order.
        /// The videos path does not use them and derives its page from VideoList.Count instead.
        /// </summary>
        int pageCount;
        int pageCount1;
        int pageCount2;
        int pageCount3;
        /// <summary>
        /// Number of duplicate video results the videos path has dropped. It is added to
        /// VideoList.Count when the next page index is computed, and ClearVideoList resets it to 0.
        /// </summary>
        int skippedCount;
        /// <summary>
        /// Set false by the begin handlers and true again when a request completes, whatever the
        /// outcome.
        /// </summary>
        Boolean canLoadVideo;
        /// <summary>
        /// Rows of two items each for channels 97, 96, 85 and 100. musicListForShow uses the same
        /// row layout for channel 95.
        /// </summary>
        ObservableCollection<BaseVideoItem> videoListForShow;
        ObservableCollection<BaseVideoItem> musicListForShow;

        /// <summary>
        /// Flat list filled only by the videos path, one VideoItem per accepted result.
        /// </summary>
        ObservableCollection<Models.VideoItem> videoList;
        ErrorControlHandler errorHandler;

        /// <summary>
        /// The setters raise change notifications, but LoadVideoCommandMethod writes the backing
        /// fields of ChannelId, OderBy, Filter and Values directly. A command-driven change
        /// therefore raises no notification for these four.
        /// </summary>
        public string ChannelId
        {
            get
            {
                return channelId;
            }
            set
            {
                channelId = value;
                this.NotifyPropertyChanged("ChannelId");
            }
        }

        public int OderBy
        {
            get
            {
                return oderBy;
            }
            set
            {
                oderBy = value;
                this.NotifyPropertyChanged("OderBy");
            }
        }

        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                filter = value;
                this.NotifyPropertyChanged("Filter");
            }
        }

        public string Values
        {
            get
            {
                return values;
            }
            set
            {
                values = value;
                this.NotifyPropertyChanged("Values");
            }
        }

        /// <summary>
        /// Starts true so View More shows before the first page. The load handlers change it, and
        /// ClearVideoList sets it true again for the next list.
        /// </summary>
        public Boolean LoadVideoCommandVisible
        {
            get
            {
                return loadVideoCommandVisible;
            }
            private set
            {
                loadVideoCommandVisible = value;
                this.NotifyPropertyChanged("LoadVideoCommandVisible");
            }
        }

        /// <summary>
        /// Counter for OrderBy 2 in the shows path. It holds the number of pages requested so far,
        /// including one still in flight.
        /// </summary>
        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                pageCount = value;
                this.NotifyPropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// Counter for OrderBy 3 in the shows path, kept separately from the other sort orders.
        /// </summary>
        public int PageCount1
        {
            get
            {
                return pageCount1;
            }
            set
            {
                pageCount1 = value;
                this.NotifyPropertyChanged("PageCount1");
            }
        }

        /// <summary>
        /// Counter for OrderBy 1 in the shows path.
        /// </summary>
        public int PageCount2
        {
            get
            {
                return pageCount2;
            }
            set
            {
                pageCount2 = value;
                this.NotifyPropertyChanged("PageCount2");
            }
        }

        /// <summary>
        /// Counter for OrderBy 100 in the shows path.
        /// </summary>
        public int PageCount3
        {
            get
            {
                return pageCount3;
            }
            set
            {
                pageCount3 = value;
                this.NotifyPropertyChanged("PageCount3");
            }
        }

        /// <summary>
        /// Lets the view tell whether a request is in flight: false from the begin event until the
        /// completed handler runs.
        /// </summary>
        public Boolean CanLoadVideo
        {
            get
            {
                return canLoadVideo;
            }
            set
            {
                canLoadVideo = value;
                this.NotifyPropertyChanged("CanLoadVideo");
            }
        }

        /// <summary>
        /// Created on first read, so bindings and Count checks through the property never get null.
        /// The setter swaps in a whole new collection and notifies, which ClearVideoList relies on.
        /// </summary>
        public ObservableCollection<BaseVideoItem> VideoListForShow
        {
            get
            {
                if (videoListForShow == null)
                {
                    videoListForShow = new ObservableCollection<BaseVideoItem>();
                }
                return videoListForShow;
            }
            set
            {
                videoListForShow = value;
                this.NotifyPropertyChanged(() => this.VideoListForShow);
            }
        }

        public ObservableCollection<BaseVideoItem> MusicListForShow
        {
            get
            {
                if (musicListForShow == null)
                {
                    musicListForShow = new ObservableCollection<BaseVideoItem>();
                }
                return musicListForShow;
            }
            set
            {
                musicListForShow = value;
                this.NotifyPropertyChanged(() => this.MusicListForShow);
            }
        }



        /// <summary>
        /// Created on first read. The design-time constructor and the videos path both fill it
        /// through this property.
        /// </summary>
        public ObservableCollection<Models.VideoItem> VideoList
        {
            get
            {
                if (videoList == null)
                {
                    videoList = new ObservableCollection<Models.VideoItem>();
                }
                return videoList;
            }
            set
            {
                videoList = value;
                this.NotifyPropertyChanged(() => this.VideoList);
            }
        }

        /// <summary>
        /// Created on first read. The load handlers reset it and fill in the title, retry command
        /// and loading image for the view.
        /// </summary>
        public ErrorControlHandler ErrorHandler
        {
            get
            {
                if (errorHandler == null)
                {
                    errorHandler = new ErrorControlHandler();
                }
                return errorHandler;
            }
            set
            {
                errorHandler = value;
                this.NotifyPropertyChanged(() => this.ErrorHandler);
            }
        }

        #region 命令
        /// <summary>
        /// Created in RegisterCommands. It accepts a VideoListContextArgs or null, and null reloads
        /// with the stored parameters.
        /// </summary>
        public ICommand LoadVideoCommand { get; set; }
        #endregion

        #region 构造

        /// <summary>
        /// At design time, adds ten sample items to VideoList for the designer. At run time nothing
        /// loads until LoadVideoCommand runs.
        /// </summary>
        public VideoListContext()
        {
            if (base.IsInDesignMode)
            {
                //在设计状态下的代码调试
                for (int i = 0; i < 10; i++)
                {
                    VideoList.Add(
                        new VideoItem { Title = "设计状态标题设计状态标题设计状态标题设计状态标题", Reputation = "5.7" }
                        );
                }
            }
        }

        #endregion

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            // The command parameter is typed as VideoListContextArgs, so callers pass that type or
            // null.
            LoadVideoCommand = new ActionCommand<VideoListContextArgs>(LoadVideoCommandMethod);
        }

        /// <summary>
        /// Entry point for every load, including the retry commands set on ErrorHandler. It clears
        /// the error flag first so an old error does not stay visible while the new request runs.
        /// </summary>
        void LoadVideoCommandMethod(VideoListContextArgs e)
        {
            ErrorHandler.HasError = false;
            // A null argument keeps the stored channel, order, filter and values. The retry
            // commands depend on this when they execute with null.
            if (e != null)
            {
                this.channelId = e.ChannelId;
                this.oderBy = e.OrderBy;
                this.filter = e.Filter;
                this.values = e.Values;
            }

            // Channel ids served by the shows request. Any other id, including null, goes to the
            // plain video request.
            List<string> showItemChannelIdList = new List<string>();
            showItemChannelIdList.Add("97");
            showItemChannelIdList.Add("96");
            showItemChannelIdList.Add("85");
            showItemChannelIdList.Add("100");
            showItemChannelIdList.Add("95");

            if (showItemChannelIdList.Contains(this.channelId))
            {
                LoadVideoCommandMethodForShows();
            }
            else
            {
                LoadVideoCommandMethodForVideos();
            }
        }

        /// <summary>
        /// Clears all three lists, the page counters, skippedCount and the View More flag. Each
        /// non-empty collection is first replaced by a new empty one through its setter, which
        /// notifies bindings, and only then is the old instance cleared. Empty collections are left
        /// as they are.
        /// </summary>
        public void ClearVideoList()
        {
            if (VideoList.Count > 0)
            {
                ObservableCollection<Models.VideoItem> _tempVideoList = VideoList;
                VideoList = new ObservableCollection<VideoItem>();
                _tempVideoList.Clear();
                _tempVideoList = null;
            }
            if (VideoListForShow.Count > 0)
            {
                ObservableCollection<BaseVideoItem> _tempVideoList = VideoListForShow;
                VideoListForShow = new ObservableCollection<BaseVideoItem>();
                _tempVideoList.Clear();
                _tempVideoList = null;
            }
            if (MusicListForShow.Count > 0)
            {
                ObservableCollection<BaseVideoItem> _tempVideoList = MusicListForShow;
                MusicListForShow = new ObservableCollection<BaseVideoItem>();
                _tempVideoList.Clear();
                _tempVideoList = null;
            }

            // With the counters at 0, the next shows request asks for page 1 in every sort order.
            // The videos path also restarts at page 1, because VideoList.Count and skippedCount
            // are both 0.
            this.PageCount = 0;
            this.PageCount1 = 0;
            this.PageCount2 = 0;
            this.PageCount3 = 0;
            this.skippedCount = 0;
            this.LoadVideoCommandVisible = true;
        }

        #region LoadVideo命令
        /// <summary>
        /// Builds the paged video request from the stored fields. Its completed handler appends to
        /// VideoList and never replaces the list.
        /// </summary>
        void LoadVideoCommandMethodForVideos()
        {
            ChannelVideoArgs args = new ChannelVideoArgs();
            args.ChannelId = channelId;
            args.OrderBy = oderBy;
            // MaxLoadNumber is the page size and also the divisor of the page index below, so a
            // zero value would throw.
            args.PageSize = ViewModelLocator.MaxLoadNumber;
            // PageIndex is 1-based and comes from what is already listed, counting the duplicates
            // skipped. With PageSize 20 and 45 items loaded, 45 / 20 + 1 = 3 by integer division.
            // Clearing VideoList restarts at page 1.
            args.PageIndex = (VideoList.Count + skippedCount) / args.PageSize + 1;//从添加的记录总数除以每一页显示的数等于将要调到的页索引。

            // A new service is created for each request. Its handlers are attached before
            // GetChannelVideosAsync runs, so events raised during or after the call reach them.
            GalnetixService cs = new GalnetixService();
            cs.GetChannelVideosBegin += new EventHandler<ChannelVideoArgs>(LoadVideoCommandMethodForVideosBeginHelper);
            cs.GetChannelVideosCompleted += new EventHandler<VideoItemResultArgs>(LoadVideoCommandMethodForVideosCompletedHelper);
            cs.GetChannelVideosAsync(args);
        }

        /// <summary>
        /// Marks the view busy and disables loading until the completed handler turns it back on.
        /// </summary>
        void LoadVideoCommandMethodForVideosBeginHelper(object sender, ChannelVideoArgs e)
        {
            RequestBusySignal();
            CanLoadVideo = false;
        }

        /// <summary>
        /// Handles every outcome of the video request. The busy signal and CanLoadVideo are
        /// restored before any other step, so they reset even on the paths that return early.
        /// </summary>
        void LoadVideoCommandMethodForVideosCompletedHelper(object sender, VideoItemResultArgs e)
        {
            RequestFreeSignal();
            CanLoadVideo = true;

            // A missing response or state shows a message with no retry command.
            if (e == null || e.State == null)
            {
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (!e.State.Success)
            {
                // Code -911 sends the request again at once, without showing an error. Nothing was
                // added, so the recomputed page index asks for the same page.
                if (e.State.Code == -911)
                {
                    LoadVideoCommandMethodForVideos();
                    return;
                }
                // A disconnect shows the error with the loading image and a retry command. The
                // retry executes LoadVideoCommand with null, so the stored channel and order are
                // reused.
                if (e.State.Code == (int)ErrorCode.Disconnect)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                    ErrorHandler.ShowReDoCommand = true;
                    ErrorHandler.LoadImageVisible = true;
                    ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                    ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                    return;
                }
                // Any other failure gets the same message and retry as a disconnect, but without
                // the loading image.
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                ErrorHandler.ShowReDoCommand = true;
                ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                return;
            }
            // An empty page is reported as "no results" only while the list is still empty.
            // Otherwise the code falls through to the append step.
            if (e.Results == null || e.Results.Length == 0)
            {
                if (VideoList.Count == 0)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = "暂无相关结果";
                    return;
                }
            }
            // Data has arrived, so any error left from an earlier attempt is cleared.
            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }
            // An exception while mapping ends the loop. Items added before it stay in the list,
            // and LoadVideoCommandVisible keeps its old value.
            try
            {
                foreach (VideoItemResult result in e.Results)
                {
                    VideoItem item = new VideoItem();
                    item.Duration = result.Duration;
                    // Reputation keeps only its first three characters, so 4.567 becomes "4.5".
                    // Values of three characters or fewer are kept whole.
                    if (result.Reputation.ToString().Length > 3)
                    {
                        item.Reputation = result.Reputation.ToString().Substring(0, 3);
                    }
                    else
                    {
                        item.Reputation = result.Reputation.ToString();
                    }
                    item.ThumbnailUrl = result.ThumbnailUrl;
                    item.Title = result.Title;
                    item.VideoId = result.VideoId;
                    item.ChannelId = channelId;
                    item.ShowPinToStartMent= false;

                    item.InfoType = InfoType.Text;
                    // Duration is a count of seconds held as a string and is shown as a time span.
                    // For example, "125" becomes "00:02:05". A value that cannot be parsed throws
                    // and ends the loop through the catch.
                    item.InfoValue = System.TimeSpan.FromSeconds(double.Parse(result.Duration)).ToString();
                    // Items whose VideoId is already listed are skipped, so overlapping pages show
                    // no duplicates; they are counted, so the next page index still moves on.
                    int listCount = VideoList.Where(x => x.VideoId == item.VideoId).Count();
                    if (listCount == 0)
                    {
                        VideoList.Add(item);
                    }
                    else
                    {
                        skippedCount++;
                    }
                }
                // Hides View More once VideoList holds as many items as the server's Total. For
                // example, Total 45 with 45 items listed hides it.
                LoadVideoCommandVisible = !(VideoList.Count == e.Total);//设置是否显示View More按钮
            }
            catch
            {

            }
        }
        #endregion

        #region LoadShow命令
        /// <summary>
        /// Builds the paged shows request. Filter and Values are joined with a colon: "area" and
        /// "1" give "area:1", and two null parts give ":".
        /// </summary>
        void LoadVideoCommandMethodForShows()
        {
            ChannelShowArgs args = new ChannelShowArgs();
            args.ChannelId = channelId;
            args.OrderBy = oderBy;
            args.Filter = filter + ":" + values;
            args.PageSize = ViewModelLocator.MaxLoadNumber;
            // Each sort order keeps its own page counter: 2 uses PageCount, 3 uses PageCount1, 1
            // uses PageCount2 and 100 uses PageCount3. Switching order leaves the other counters
            // untouched. Any other OrderBy leaves PageIndex at its default. The counter advances
            // when the request is sent, before any result arrives, and goes back if it fails.
            if (args.OrderBy == 2)
            {
                args.PageIndex = PageCount + 1;
                PageCount = PageCount + 1;
            }
            if (args.OrderBy == 3)
            {
                args.PageIndex = PageCount1 + 1;
                PageCount1 = PageCount1 + 1;
            }
            if (args.OrderBy == 1)
            {
                args.PageIndex = PageCount2 + 1;
                PageCount2 = PageCount2 + 1;
            }
            if (args.OrderBy == 100)
            {
                args.PageIndex = PageCount3 + 1;
                PageCount3 = PageCount3 + 1;
            }

            // A new service is created for each request, with its handlers attached before
            // GetChannelShowsAsync is called.
            GalnetixService cs = new GalnetixService();
            cs.GetChannelShowsBegin += new EventHandler<ChannelShowArgs>(LoadVideoCommandMethodForShowsBeginHelper);
            cs.GetChannelShowsCompleted += new EventHandler<VideoItemResultArgs<ShowItemResult>>(LoadVideoCommandMethodForShowsCompletedHelper);
            cs.GetChannelShowsAsync(args);
        }

        /// <summary>
        /// Marks the view busy and disables loading until the completed handler runs.
        /// </summary>
        void LoadVideoCommandMethodForShowsBeginHelper(object sender, ChannelShowArgs e)
        {
            RequestBusySignal();
            CanLoadVideo = false;
        }

        /// <summary>
        /// Handles every outcome of the shows request and lays results out two per row, as
        /// FirstItem and SecondItem. Channel 95 goes into MusicListForShow, and channels 97, 96, 85
        /// and 100 go into VideoListForShow.
        /// </summary>
        void LoadVideoCommandMethodForShowsCompletedHelper(object sender, VideoItemResultArgs<ShowItemResult> e)
        {
            RequestFreeSignal();
            CanLoadVideo = true;

            // A missing response or state shows a message with no retry. The page counter is not
            // rolled back on this path.
            if (e == null || e.State == null)
            {
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (!e.State.Success)
            {
                // The page counter advanced when the request was sent; it goes back, so the
                // retry asks for the failed page again.
                if (oderBy == 2)
                {
                    PageCount = PageCount - 1;
                }
                if (oderBy == 3)
                {
                    PageCount1 = PageCount1 - 1;
                }
                if (oderBy == 1)
                {
                    PageCount2 = PageCount2 - 1;
                }
                if (oderBy == 100)
                {
                    PageCount3 = PageCount3 - 1;
                }
                // Code -911 sends the request again at once. The counter was just rolled back, so
                // the new request asks for the same page number.
                if (e.State.Code == -911)
                {
                    LoadVideoCommandMethodForShows();
                    return;
                }
                // A disconnect shows the retry command and loading image. The retry executes
                // LoadVideoCommand with null, which reuses the stored parameters.
                if (e.State.Code == (int)ErrorCode.Disconnect)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                    ErrorHandler.ShowReDoCommand = true;
                    ErrorHandler.LoadImageVisible = true;
                    ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                    ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                    return;
                }
                // Any other failure gets the same retry as a disconnect, without the loading
                // image.
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                ErrorHandler.ShowReDoCommand = true;
                ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                return;
            }
            if (e.Results == null || e.Results.Length == 0)
            {
                // "No results" is shown only when all three lists are empty. An empty later page
                // leaves what is already listed.
                if ((VideoList.Count == 0) && (MusicListForShow.Count == 0) && (VideoListForShow.Count == 0))
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = "暂无相关结果";
                    return;
                }
            }
            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }
            try
            {
                // Channel 95 builds rows for MusicListForShow, and every other show channel takes
                // the else branch.
                if (channelId == "95")//音乐
                {
                    try
                    {
                        // Row count before this page. After the loop it is compared with the new
                        // count to tell whether any row was added.
                        int currentCount = musicListForShow.Count;

                        // Steps by two: result i fills FirstItem and result i + 1 fills
                        // SecondItem. Five results give the rows (0,1), (2,3) and (4), and the
                        // last row's SecondItem stays as constructed.
                        for (int i = 0; i < e.Results.Count(); i = i + 2)
                        {
                            BaseVideoItem item = new BaseVideoItem();
                            // Reputation keeps its first three characters, so "8.25" shows as
                            // "8.2".
                            if (e.Results[i].Reputation.ToString().Length >= 3)
                            {
                                item.FirstItem.Reputation = e.Results[i].Reputation.ToString().Substring(0, 3);
                            }
                            else
                            {
                                item.FirstItem.Reputation = e.Results[i].Reputation.ToString();
                            }
                            item.FirstItem.ThumbnailUrl = e.Results[i].ThumbnailUrl;
                            if (channelId == "95")
                            {
                                // Names longer than 10 characters are cut to 8 characters plus
                                // "...". A 12-character name therefore becomes 11 characters,
                                // while names of 9 or 10 characters are kept whole.
                                if (e.Results[i].ShowName.Length > 10)
                                {
                                    item.FirstItem.Title = e.Results[i].ShowName.Substring(0, 8) + "...";
                                }
                                else
                                {
                                    item.FirstItem.Title = e.Results[i].ShowName;
                                }
                            }
                            // VideoId takes the show's last video. It is also the key for the
                            // duplicate check further down.
                            item.FirstItem.VideoId = e.Results[i].LastVideoId;
                            item.FirstItem.ShowId = e.Results[i].ShowId;
                            item.FirstItem.ChannelId = channelId;

                            if (channelId == "97" || channelId == "85" || channelId == "100")
                            {
                                item.FirstItem.HidePlayContextMenu = true;
                                item.FirstItem.ShowPinToStartMent = true;
                            }
                            else
                            {
                                item.FirstItem.ShowPinToStartMent = false;
                            }

                            // Channel 95 items show a play count instead of a duration.
                            if (channelId == "95")
                            {
                                item.FirstItem.InfoType = InfoType.PlayCount;
                                item.FirstItem.InfoValue = e.Results[i].PlayCount;
                            }

                            // SecondItem is filled only when a partner result exists. With an odd
                            // count, the last row holds one item.
                            if ((i + 1) < e.Results.Count())
                            {
                                if (e.Results[i + 1].Reputation.ToString().Length >= 3)
                                {
                                    item.SecondItem.Reputation = e.Results[i + 1].Reputation.ToString().Substring(0, 3);
                                }
                                else
                                {
                                    item.SecondItem.Reputation = e.Results[i + 1].Reputation.ToString();
                                }
                                item.SecondItem.ThumbnailUrl = e.Results[i + 1].ThumbnailUrl;
                                if (channelId == "95")
                                {
                                    if (e.Results[i + 1].ShowName.Length > 10)
                                    {
                                        item.SecondItem.Title = e.Results[i + 1].ShowName.Substring(0, 8) + "...";
                                    }
                                    else
                                    {
                                        item.SecondItem.Title = e.Results[i + 1].ShowName;
                                    }
                                }
                                item.SecondItem.VideoId = e.Results[i + 1].LastVideoId;
                                item.SecondItem.ShowId = e.Results[i + 1].ShowId;
                                item.SecondItem.ChannelId = channelId;

                                if (channelId == "97" || channelId == "85" || channelId == "100")
                                {
                                    item.SecondItem.HidePlayContextMenu = true;
                                    item.SecondItem.ShowPinToStartMent = true;
                                }
                                else
                                {
                                    item.SecondItem.ShowPinToStartMent = false;
                                }

                                if (channelId == "95")
                                {
                                    item.SecondItem.InfoType = InfoType.PlayCount;
                                    item.SecondItem.InfoValue = e.Results[i + 1].PlayCount;
                                }
                            }

                            if (channelId == "95")//音乐
                            {
                                // A row is added only if its first VideoId matches no existing
                                // row's first VideoId and its second matches no existing row's
                                // second. Each slot is compared only with the same slot.
                                int firstItemMatches = MusicListForShow.Where(x => x.FirstItem.VideoId == item.FirstItem.VideoId).Count();
                                int secondItemMatches = MusicListForShow.Where(x => x.SecondItem.VideoId == item.SecondItem.VideoId).Count();
                                if (secondItemMatches == 0 && firstItemMatches == 0)
                                {
                                    MusicListForShow.Add(item);

                                }
                            }

                        }

                        if (channelId == "95")//音乐
                        {
                            // A page that added no new row hides View More. For channel 95 this is
                            // the only end-of-list test, since Total is not checked here.
                            if (currentCount == MusicListForShow.Count)
                            {
                                LoadVideoCommandVisible = false;
                            }
                        }
                        RequestFreeSignal();
                    }
                    catch
                    {
                        // If building rows fails, the handler returns. Rows already added stay,
                        // and View More keeps its old value.
                        return;
                    }
                }
                else
                {
                    // Row count before this page, used after the loop as the end-of-list test for
                    // channels 97, 96, 85 and 100.
                    int currentCount = videoListForShow.Count;
                    for (int i = 0; i < e.Results.Count(); i = i + 2)
                    {
                        BaseVideoItem item = new BaseVideoItem();
                        if (e.Results[i].Reputation.ToString().Length >= 3)
                        {
                            item.FirstItem.Reputation = e.Results[i].Reputation.ToString().Substring(0, 3);
                        }
                        else
                        {
                            item.FirstItem.Reputation = e.Results[i].Reputation.ToString();
                        }
                        item.FirstItem.ThumbnailUrl = e.Results[i].ThumbnailUrl;

                        if (channelId == "97" || channelId == "96" || channelId == "85" || channelId == "100")
                        {
                            item.FirstItem.Vthumburl = e.Results[i].Vthumburl;
                        }

                        if (channelId == "95")
                        {
                            if (e.Results[i].ShowName.Length > 10)
                            {
                                item.FirstItem.Title = e.Results[i].ShowName.Substring(0, 8) + "...";
                            }
                            else
                            {
                                item.FirstItem.Title = e.Results[i].ShowName;
                            }
                        }
                        else
                        {
                            // Titles are kept whole here. Only the channel-95 rule shortens long
                            // names.
                            item.FirstItem.Title = e.Results[i].ShowName;
                        }
                        item.FirstItem.VideoId = e.Results[i].LastVideoId;
                        item.FirstItem.ShowId = e.Results[i].ShowId;
                        item.FirstItem.ChannelId = channelId;

                        if (channelId == "97" || channelId == "85" || channelId == "100")
                        {
                            item.FirstItem.HidePlayContextMenu = true;
                            item.FirstItem.ShowPinToStartMent = true;
                        }
                        else
                        {
                            item.FirstItem.ShowPinToStartMent = false;
                        }

                        // Channels 97, 85 and 100 show episode progress. When the last episode
                        // equals the total, as in 24 of 24, the label reads "24 集全" and VideoId
                        // switches to the first video, which also changes the duplicate-check key.
                        // Otherwise, for episode 12, channel 85 shows "更新至 12" and the others show
                        // "更新至第 12 集".
                        if (channelId == "97" || channelId == "85" || channelId == "100")
                        {
                            item.FirstItem.InfoType = InfoType.Text;
                            if (e.Results[i].EpisodeTotalNumber == e.Results[i].LastEpisodeNumber)
                            {
                                item.FirstItem.InfoValue = string.Format("{0} 集全", e.Results[i].EpisodeTotalNumber);
                                item.FirstItem.VideoId = e.Results[i].FirstVideoId;
                            }
                            else if (channelId == "85")
                            {
                                item.FirstItem.InfoValue = string.Format("更新至 {0}", e.Results[i].LastEpisodeNumber);
                            }
                            else
                            {
                                item.FirstItem.InfoValue = string.Format("更新至第 {0} 集", e.Results[i].LastEpisodeNumber);
                            }
                        }
                        else if (channelId == "96")
                        {
                            // Channel 96 shows the fixed label "正片" and keeps the play menu
                            // visible.
                            item.FirstItem.HidePlayContextMenu = false;
                            item.FirstItem.InfoType = InfoType.Text;
                            item.FirstItem.InfoValue = "正片";
                        }
                        else if (channelId == "95")
                        {
                            item.FirstItem.InfoType = InfoType.PlayCount;
                            item.FirstItem.InfoValue = e.Results[i].PlayCount;
                        }
                        else
                        {
                            // The fallback shows ShowLength seconds as a time span, so 5400 gives
                            // "01:30:00".
                            item.FirstItem.InfoType = InfoType.Text;
                            item.FirstItem.InfoValue = System.TimeSpan.FromSeconds(e.Results[i].ShowLength).ToString();
                        }

                        // The second slot applies the same rules to result i + 1, when that result
                        // exists.
                        if ((i + 1) < e.Results.Count())
                        {
                            if (e.Results[i + 1].Reputation.ToString().Length >= 3)
                            {
                                item.SecondItem.Reputation = e.Results[i + 1].Reputation.ToString().Substring(0, 3);
                            }
                            else
                            {
                                item.SecondItem.Reputation = e.Results[i + 1].Reputation.ToString();
                            }
                            item.SecondItem.ThumbnailUrl = e.Results[i + 1].ThumbnailUrl;
                            if (channelId == "97" || channelId == "96" || channelId == "85" || channelId == "100")
                            {
                                item.SecondItem.Vthumburl = e.Results[i + 1].Vthumburl;
                            }

                            if (channelId == "95")
                            {
                                if (e.Results[i + 1].ShowName.Length > 10)
                                {
                                    item.SecondItem.Title = e.Results[i + 1].ShowName.Substring(0, 8) + "...";
                                }
                                else
                                {
                                    item.SecondItem.Title = e.Results[i + 1].ShowName;
                                }
                            }
                            else
                            {
                                item.SecondItem.Title = e.Results[i + 1].ShowName;
                            }
                            item.SecondItem.VideoId = e.Results[i + 1].LastVideoId;
                            item.SecondItem.ShowId = e.Results[i + 1].ShowId;
                            item.SecondItem.ChannelId = channelId;

                            if (channelId == "97" || channelId == "85" || channelId == "100")
                            {
                                item.SecondItem.HidePlayContextMenu = true;
                                item.SecondItem.ShowPinToStartMent = true;
                            }
                            else
                            {
                                item.SecondItem.ShowPinToStartMent = false;
                            }

                            if (channelId == "97" || channelId == "85" || channelId == "100")
                            {
                                item.SecondItem.InfoType = InfoType.Text;
                                if (e.Results[i + 1].EpisodeTotalNumber == e.Results[i + 1].LastEpisodeNumber)
                                {
                                    item.SecondItem.InfoValue = string.Format("{0} 集全", e.Results[i + 1].EpisodeTotalNumber);
                                    item.SecondItem.VideoId = e.Results[i + 1].FirstVideoId;
                                }
                                else if (channelId == "85")
                                {
                                    item.SecondItem.InfoValue = string.Format("更新至 {0}", e.Results[i + 1].LastEpisodeNumber);
                                }
                                else
                                {
                                    item.SecondItem.InfoValue = string.Format("更新至第 {0} 集", e.Results[i + 1].LastEpisodeNumber);
                                }
                            }
                            else if (channelId == "96")
                            {
                                item.SecondItem.HidePlayContextMenu = false;
                                item.SecondItem.InfoType = InfoType.Text;
                                item.SecondItem.InfoValue = "正片";
                            }
                            else if (channelId == "95")
                            {
                                item.SecondItem.InfoType = InfoType.PlayCount;
                                item.SecondItem.InfoValue = e.Results[i + 1].PlayCount;
                            }
                            else
                            {
                                item.SecondItem.InfoType = InfoType.Text;
                                item.SecondItem.InfoValue = System.TimeSpan.FromSeconds(e.Results[i + 1].ShowLength).ToString();
                            }
                        }

                            // Duplicate check for the four show channels, comparing each slot only
                            // with the same slot of existing rows, as in the music branch.
                            if (channelId == "97" || channelId == "96" || channelId == "85" || channelId == "100")//出品、动漫、热播
                            {
                                int firstItemMatches = VideoListForShow.Where(x => x.FirstItem.VideoId == item.FirstItem.VideoId).Count();
                                int secondItemMatches = VideoListForShow.Where(x => x.SecondItem.VideoId == item.SecondItem.VideoId).Count();
                                if (secondItemMatches == 0 && firstItemMatches == 0)
                                {
                                    VideoListForShow.Add(item);

                                }
                            }
                    }

                    if (channelId == "97" || channelId == "96" || channelId == "85" || channelId == "100")
                    {
                        // A page whose rows were all duplicates, or that was empty, hides View
                        // More.
                        if (currentCount == VideoListForShow.Count)
                        {
                            LoadVideoCommandVisible = false;
                        }
                    }
                    else
                    {
                        // Channels outside the four above compare VideoList with the server's
                        // Total.
                        LoadVideoCommandVisible = !(VideoList.Count == e.Total);//设置是否显示View More按钮
                    }
                    RequestFreeSignal();
                }
            }
            catch
            {
            }

        }
        #endregion
    }
}
