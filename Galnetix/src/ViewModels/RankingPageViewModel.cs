/*
 * Drives a ranking page with three tabs (most played, most commented, most favorited). Each tab is
 * backed by its own RankingVideoListContext, which pages ranking videos from GalnetixService into
 * an observable list and reports failures through an ErrorControlHandler. RankingPageViewModel
 * picks the context from PivotIndex, sets its period and sort order, and fires its load command.
 * On a tab switch it does so only when the list is empty; on a period change it clears the list
 * first. Each context's busy state is relayed to the page's own busy signal. Lists, load flags and
 * request args can be saved to and restored from isolated storage application settings.
 */
using Galnetix.Online.EventArguments;
using Galnetix.Models;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Galnetix.Pattern;
using Galnetix.Services;
using Galnetix.Online;
using System;
using Galnetix.Pattern.Command;
using System.Windows.Input;
using System.ComponentModel;

namespace Galnetix.ViewModels
{   
    /// <summary>
    /// A single ranking list: its request arguments, the items fetched so far, whether another
    /// request may start, and an error panel. LoadVideoCommand asks for the next page, and the
    /// completion handler either appends the results or fills the error panel.
    /// </summary>
    public class RankingVideoListContext : ViewModel
    {
        #region 字段与属性
        RankingVideoArgs args;
        /// <summary>
        /// Created on first read, so Args is never null. The period, sort order, page size and
        /// offset of the next request are all written into this one object before each request.
        /// </summary>
        public RankingVideoArgs Args
        {
            get 
            {
                if (args == null)
                {
                    args = new RankingVideoArgs();
                }
                return args;
            }
            set { args = value; }
        }

        /// <summary>
        /// 表示当前Context中的列表是否可以请求数据
        /// </summary>
        bool canLoadVideo;
        /// <summary>
        /// Cleared when a request begins. It is set again when the request stored in loading
        /// completes, whether that request succeeded or failed.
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

        ObservableCollection<VideoItem> videoList;
        /// <summary>
        /// Created on first read. Replacing the whole collection, as CleanData and the tombstone
        /// restore do, raises a VideoList notification. Add and Clear notify through the collection
        /// itself.
        /// </summary>
        public ObservableCollection<VideoItem> VideoList
        {
            get
            {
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

        ErrorControlHandler errorHandler;
        /// <summary>
        /// Created on first read so that bindings to the error panel always have an object to bind
        /// to.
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
                NotifyPropertyChanged(() => ErrorHandler);
            }
        }

        /// <summary>
        /// Assigned in RegisterCommands. CheckToFireLoadVideoCommand and the retry commands built
        /// below run it through Execute(null).
        /// </summary>
        public ICommand LoadVideoCommand { get; set; }

        /// <summary>
        /// The service of the ranking request started last. A reply from an earlier one (another
        /// period, or the tab chosen again before its reply) is dropped. The search list asks
        /// through its own command and leaves this null.
        /// </summary>
        GalnetixService loading;
        #endregion

        #region 构造函数
        /// <summary>
        /// At design time only, the list is filled with ten sample items. At run time the list
        /// starts empty and is filled through LoadVideoCommand.
        /// </summary>
        public RankingVideoListContext()
        { 
            if (IsInDesignMode)
            {
                for (int i = 0; i < 10; i++)
                {
                    VideoList.Add(new VideoItem() { Title = "设计状态标题设计状态标题设计状态标题设计状态标题", Reputation = "5.7" });

                }
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// The base registration runs first, and then LoadVideoCommand is bound to
        /// LoadVideoCommandMethod.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            LoadVideoCommand = new ActionCommand(LoadVideoCommandMethod);
        }

        #region IsComplete and IsNotComplete
        private void LoadVideoCommandMethod()
        {
            Args.PageSize = ViewModelLocator.MaxLoadNumber;
            // Offset is a 1-based page number derived from the items already loaded. With a page
            // size of 20 and 40 items, 40 / 20 + 1 = 3 asks for the third page. With 45 items,
            // integer division still gives 3. An empty list gives page 1.
            Args.Offset = VideoList.Count / Args.PageSize + 1;

            // Each request gets its own service instance. Recording it in loading lets the
            // completion handler ignore replies from any earlier request.
            GalnetixService server = new GalnetixService();
            loading = server;
            server.GetRankingVideoBegin += LoadVideoCommandMethodBeginHelper;
            server.GetRankingVideoCompleted += LoadVideoCommandMethodCompletedHelper;
            server.GetRankingVideoAsync(Args);
        }

        /// <summary>
        /// Runs when the request starts. It raises the busy signal, which the page view model
        /// relays, and sets CanLoadVideo to false until a reply arrives.
        /// </summary>
        private void LoadVideoCommandMethodBeginHelper(object sender, RankingVideoArgs e)
        {
            RequestBusySignal();
            CanLoadVideo = false;
        }

        protected void LoadVideoCommandMethodCompletedHelper(object sender, VideoItemResultArgs e)
        {
            // The busy signal is released before the stale-reply check, so a reply that is dropped
            // below still ends the busy state.
            RequestFreeSignal();
            // Only the reply from the service stored in loading is processed. While loading is
            // null, a reply from any sender is accepted.
            if (loading != null && sender != loading)
            {
                return;
            }

            CanLoadVideo = true;

            // With no result or no state at all, only an error title is shown, with no retry
            // action.
            if (e == null || e.State == null)
            {
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                return;
            }

            // The disconnect case and every other failure code show the same title plus a retry
            // button. Its command re-runs LoadVideoCommand, which recomputes the offset from the
            // current list.
            if (!e.State.Success)
            {
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        ErrorHandler.Reset();
                        ErrorHandler.HasError = true;
                        ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                        ErrorHandler.ShowReDoCommand = true;
                        ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                        break;
                    case (int)ErrorCode.Other:
                    default:
                        ErrorHandler.Reset();
                        ErrorHandler.HasError = true;
                        ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                        ErrorHandler.ShowReDoCommand = true;
                        ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                        break;
                }
                return;
            }

            // An empty page counts as an error only when nothing has been loaded yet. If items are
            // already present, an empty array adds nothing, and a null Results throws inside the
            // loop and ends in the catch block.
            if (e.Results == null || e.Results.Length == 0)
            {
                if (VideoList.Count == 0)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                    ErrorHandler.ShowReDoCommand = true;
                    ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                    ErrorHandler.ReDoCommand = new ActionCommand(() => { LoadVideoCommand.Execute(null); });
                    return;
                }
            }

            try
            {
                foreach (var item in e.Results)
                {
                    var m = new VideoItem();
                    m.Duration = item.Duration;
                    m.InfoValue = item.PlayCount;
                    // Reputation is cut to its first three characters: a value whose text is
                    // "5.6789" becomes "5.6", while a two-character text such as "10" is kept
                    // whole.
                    if (item.Reputation.ToString().Length >= 3)
                    {
                        m.Reputation = item.Reputation.ToString().Substring(0, 3);
                    }
                    else
                    {
                        m.Reputation = item.Reputation.ToString();
                    }
                    m.ThumbnailUrl = item.ThumbnailUrl;
                    m.Title = item.Title;
                    m.VideoId = item.VideoId;
                    // Every item shows its play count as the info value, whatever ordering the
                    // ranking used.
                    m.InfoType = InfoType.PlayCount;
                    // Adding to the live collection updates the bound list one item at a time.
                    VideoList.Add(m);
                }
                RequestFreeSignal();
            }
            catch
            {
                // A failure while mapping keeps the items added so far and returns early, so any
                // error panel that is showing stays visible.
                RequestFreeSignal();
                return;
            }


            // After a successful page, any error panel left over from an earlier failure is
            // cleared.
            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }
        }
        #endregion

        /// <summary>
        /// Bindings are first moved to a fresh empty collection through the VideoList notification,
        /// and only then is the old collection emptied. An already empty list is left alone and
        /// raises no notification.
        /// </summary>
        public void CleanData()
        {
            if (VideoList != null && VideoList.Count > 0)
            {
                var clearVideoList = VideoList;
                VideoList = new ObservableCollection<VideoItem>();
                clearVideoList.Clear();
            }
        }
        #endregion
    }

    /// <summary>
    /// Navigation parameter read on page load. IsFirstLoadVideo asks for the lists to be reset, and
    /// PivotIndex picks the tab to show.
    /// </summary>
    public class RankingPageViewModelArgs
    {
        public bool IsFirstLoadVideo { get; set; }
        public int PivotIndex { get; set; }
    }
    public class RankingPageViewModel : ViewModel
    {
        #region 字段与属性

        /// <summary>
        /// Pivot页的索引
        /// </summary>
        int pivotIndex;
        /// <summary>
        /// The setter notifies even when the value is unchanged. ViewModelPropertyChangedHelper
        /// turns that notification into a today-ranking load for the selected tab if its list is
        /// empty.
        /// </summary>
        public int PivotIndex
        {
            get { return pivotIndex; }
            set 
            {
                pivotIndex = value;
                NotifyPropertyChanged("PivotIndex");
            }
        }

        RankingVideoListContext contextMostViewed;        
        /// <summary>
        /// Each of the three contexts is created on first read. The constructor reads all of them
        /// to subscribe, so they exist from construction onward.
        /// </summary>
        public RankingVideoListContext ContextMostViewed
        {
            get 
            {
                if(contextMostViewed==null)
                {
                    contextMostViewed=new RankingVideoListContext();
                }
                return contextMostViewed;
            }
            set 
            {
                contextMostViewed=value;
                NotifyPropertyChanged(()=>ContextMostViewed);
            }
        }

        RankingVideoListContext contextMostComment;
        public RankingVideoListContext ContextMostComment
        {
            get
            {
                if (contextMostComment == null)
                {
                    contextMostComment = new RankingVideoListContext();
                }
                return contextMostComment;
            }
            set
            {
                contextMostComment = value;
                NotifyPropertyChanged(() => ContextMostComment);
            }
        }

        RankingVideoListContext contextCollected;
        public RankingVideoListContext ContextCollected
        {
            get
            {
                if (contextCollected == null)
                {
                    contextCollected = new RankingVideoListContext();
                }
                return contextCollected;
            }
            set
            {
                contextCollected = value;
                NotifyPropertyChanged(() => ContextCollected);
            }
        }

        public ICommand PageLoadedCommand { get; set; }
        public ICommand SelectPeriodCommand { get; set; }

        #endregion

        #region 构造函数
        /// <summary>
        /// Subscribes to this view model's own property changes and relays each context's IsBusy
        /// changes to the page's busy signal. These handlers attach to the context instances that
        /// exist at this point; a context assigned later through a setter gets none.
        /// </summary>
        public RankingPageViewModel()
        {
            PropertyChanged += ViewModelPropertyChangedHelper;
            ContextMostViewed.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (ContextMostViewed.IsBusy)
                            RequestBusySignal();
                        else
                            RequestFreeSignal();
                    }
                };
            ContextMostComment.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (ContextMostComment.IsBusy)
                            RequestBusySignal();
                        else
                            RequestFreeSignal();
                    }
                };
            ContextCollected.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (ContextCollected.IsBusy)
                            RequestBusySignal();
                        else
                            RequestFreeSignal();
                    }
                };
        }
        #endregion

        #region 方法

        /// <summary>
        /// SelectPeriodCommand receives the period name as its string command parameter.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
            SelectPeriodCommand = new ActionCommand<string>(SelectPeriodCommandMethod);

        }
        #region 通过ViewModel内部状态值更新UI External

        /// <summary>
        /// ViewModel中属性值的更改事件
        /// </summary>
        private void ViewModelPropertyChangedHelper(object sender, PropertyChangedEventArgs e)
        {
            // Any change of tab loads the today ranking for that tab, but only if its list is
            // empty. A list already loaded with another period is kept as it is.
            if (e.PropertyName == "PivotIndex")
            {
                ContainerPanelChanged("today", false);
            }
        }
        #endregion
        #region IsComplete and IsNotComplete

        /// <summary>
        /// RankingView.Loaded事件
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            // NavigateParam must be a RankingPageViewModelArgs. Anything else, including null,
            // leaves the page unchanged.
            var args = NavigateParam as RankingPageViewModelArgs;
            if (args == null)
            {
                return;
            }

            // This runs only on the first load. All three lists are emptied, and the flag is
            // cleared on the shared args object so a later Loaded event does not empty them again.
            // Setting PivotIndex then triggers the load for that tab.
            if (args.IsFirstLoadVideo)
            {
                CleanData();
                args.IsFirstLoadVideo = false;
                PivotIndex = args.PivotIndex;
            }
        }

        /// <summary>
        /// 当载入数据时对应的Pivot Item需要执行的请求数据
        /// </summary>
        private void ContainerPanelChanged(string period, bool reloadMode)
        {
            // Indexes 0, 1 and 2 map to play count, comment count and favorite count ordering. Any
            // other index requests nothing.
            switch (PivotIndex)
            {
                //播放榜
                case 0:
                    CheckToFireLoadVideoCommand(ContextMostViewed, period, reloadMode, (int)OrderBy.PlayCount);
                    break;
                //评论榜
                case 1:
                    CheckToFireLoadVideoCommand(ContextMostComment, period, reloadMode, (int)OrderBy.CommentCount);
                    break;
                //顶
                case 2:
                    CheckToFireLoadVideoCommand(ContextCollected, period, reloadMode, (int)OrderBy.FavoriteCount);
                    break;
            }
        }

        /// <summary>
        /// 判断加载数据的时间类型，数据量
        /// </summary>
        private void CheckToFireLoadVideoCommand(RankingVideoListContext context, string period, bool reloadMode, int orderBy)
        {
            // An empty list is always loaded with the given period. A filled list is reloaded only
            // in reload mode, and it is cleared first, so the offset computed in
            // LoadVideoCommandMethod starts again at page 1 (0 / size + 1).
            if (context.VideoList.Count == 0)
            {
                context.Args.Period = period;
                context.Args.OrderBy = orderBy;
                context.LoadVideoCommand.Execute(null);
            }
            else if (reloadMode)
            {
                context.VideoList.Clear();
                context.Args.Period = period;
                context.Args.OrderBy = orderBy;
                context.LoadVideoCommand.Execute(null);
            }
        }

        /// <summary>
        /// ValueList1控件, 週榜，月榜 or 日榜按键按下时事件
        /// </summary>
        private void SelectPeriodCommandMethod(string period)
        {
            // Matching ignores letter case, and an unknown period falls back to today. Every
            // choice reloads the current tab and discards its items.
            switch (period.ToLower())
            {
                case "today":
                    ContainerPanelChanged("today", true);
                    break;
                case "week":
                    ContainerPanelChanged("week", true);
                    break;
                case "month":
                    ContainerPanelChanged("month", true);
                    break;
                default:
                    ContainerPanelChanged("today", true);
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Empties all three lists through each context's own CleanData, so each list is swapped
        /// for a new collection.
        /// </summary>
        public void CleanData()
        {
            ContextCollected.CleanData();
            ContextMostViewed.CleanData();
            ContextMostComment.CleanData();
        }

        #region 墓碑方法
        /// <summary>
        /// 回收前进行墓碑保护
        /// </summary>
        public void SaveTombstoneRanking()
        {
            // An empty list writes no entry, so on restore that context keeps whatever list it has
            // at that moment.
            if (ContextMostViewed.VideoList.Count > 0)
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingView"] = ContextMostViewed.VideoList;
            }
            if (ContextMostComment.VideoList.Count > 0)
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingComment"] = ContextMostComment.VideoList;
            }
            if (ContextCollected.VideoList.Count > 0)
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCollected"] = ContextCollected.VideoList;
            }
            // Load flags and request args are saved for all three tabs whether or not their lists
            // are empty, under the same keys that RestoreTombstoneRanking reads.
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisable"] = ContextMostViewed.CanLoadVideo;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisableArgs"] = ContextMostViewed.Args;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisable"] = ContextMostComment.CanLoadVideo;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisableArgs"] = ContextMostComment.Args;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisable"] = ContextCollected.CanLoadVideo;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisableArgs"] = ContextCollected.Args;
        }
        /// <summary>
        /// 返回时恢复状态
        /// </summary>
        public void RestoreTombstoneRanking()
        {
            // Each saved entry is applied to the contexts of the RankingPage held by
            // ViewModelLocator, not necessarily to this instance. Each entry is removed once read,
            // so it is applied only once.
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingView"))
            {
                ViewModelLocator.RankingPage.ContextMostViewed.VideoList = (System.Collections.ObjectModel.ObservableCollection<Galnetix.Models.VideoItem>)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingView"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingView");
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingComment"))
            {
                ViewModelLocator.RankingPage.ContextMostComment.VideoList = (System.Collections.ObjectModel.ObservableCollection<Galnetix.Models.VideoItem>)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingComment"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingComment");
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingCollected"))
            {
                ViewModelLocator.RankingPage.ContextCollected.VideoList = (System.Collections.ObjectModel.ObservableCollection<Galnetix.Models.VideoItem>)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCollected"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingCollected");
            }

            // Flags and args are restored only when the key exists and holds a non-null value. The
            // casts expect the types that SaveTombstoneRanking wrote.
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingMostVisable") &&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisable"]!=null)
            {
                ViewModelLocator.RankingPage.ContextMostViewed.CanLoadVideo = (bool)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisable"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingMostVisable");
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingMostVisableArgs") &&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisableArgs"] != null)
            {
                ViewModelLocator.RankingPage.ContextMostViewed.Args = (RankingVideoArgs)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingMostVisableArgs"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingMostVisableArgs");
            }

            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingCommentVisable")&&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisable"] != null)
            {
                ViewModelLocator.RankingPage.ContextMostComment.CanLoadVideo = (bool)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisable"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingCommentVisable");
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingCommentVisableArgs") &&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisableArgs"] != null)
            {
                ViewModelLocator.RankingPage.ContextMostComment.Args = (RankingVideoArgs)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingCommentVisableArgs"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingCommentVisableArgs");
            }

            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingContextVisable")&&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisable"] != null)
            {
                ViewModelLocator.RankingPage.ContextCollected.CanLoadVideo = (bool)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisable"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingContextVisable");
            }
            if (System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains("RankingContextVisableArgs") &&
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisableArgs"] != null)
            {
                ViewModelLocator.RankingPage.ContextCollected.Args = (RankingVideoArgs)System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["RankingContextVisableArgs"];
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Remove("RankingContextVisableArgs");
            }
        }
        #endregion

        #endregion
    }
}
