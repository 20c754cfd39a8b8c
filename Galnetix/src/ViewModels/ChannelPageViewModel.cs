/*
 * View model for a channel page that shows one channel's videos in a pivot with three ordered
 * lists (latest, most viewed, most commented) and a filter tab. Setting PivotIndex raises a
 * property change that this object handles itself, and the handler loads the matching list or the
 * filter values only while that list is still empty. Filter values come from an asynchronous
 * GalnetixService call, whose Begin and Completed events drive the busy signal, the error panel
 * and the three filter lists. IsBusy changes on the three list contexts are also forwarded as busy
 * and free signals. SaveTombstoneChannel and RestoreTomstoneChannel move the page state to and
 * from IsolatedStorageSettings through ViewModelLocator.ChannelPage, using matching key names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows.Input;

using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Models;
using Galnetix.Online.EventArguments;
using Galnetix.Services;

using System.ComponentModel;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// Holds the channel page state that the view binds to, and exposes page load, clear and filter
    /// fetch as commands created in RegisterCommands.
    /// </summary>
    public class ChannelPageViewModel: ViewModel
    {
        // 频道ID
        private string channelId;
        /// <summary>
        /// Every set raises ChannelId. PageLoadedCommandMethod writes the backing field directly,
        /// so that path raises no change notification.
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
                NotifyPropertyChanged("ChannelId");
            }
        }

        //Pivot 中那个瑞索引
        private int pivotIndex;
        /// <summary>
        /// The setter does not compare against the old value. Every assignment, including the same
        /// index, raises PivotIndex, and PropertyChangedHelper then runs ContainerPanelChanged.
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

        // 保存页面标题
        private string title;
        /// <summary>
        /// Declared with new, so it hides any Title member inherited from ViewModel. Code that
        /// holds the object as a ViewModel reaches the base member, not this field.
        /// </summary>
        public new string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                NotifyPropertyChanged(() => Title);
            }
        }
        /// <summary>
        /// Starts true. PageLoadedCommandMethod sets it to false on the first load of a navigation
        /// argument.
        /// </summary>
        private bool isVisibilityBar = true;
        public bool IsVisibilityBar
        {
            get
            {
                return isVisibilityBar;
            }
            set
            {
                isVisibilityBar = value;
                NotifyPropertyChanged("IsVisibilityBar");
            }
        }
        /// <summary>
        /// Starts true. PageLoadedCommandMethod sets it on each load, true only for channel ids in
        /// its fixed list, which are also given Type "show".
        /// </summary>
        private bool isVisibilityFilter = true;
        public bool IsVisibilityFilter
        {
            get
            {
                return isVisibilityFilter;
            }
            set
            {
                isVisibilityFilter = value;
                NotifyPropertyChanged("IsVisibilityFilter");
            }
        }

        // 保存图片的URL
        private string titleImage;
        /// <summary>
        /// Set on page load to a packaged image path built from the channel id.
        /// </summary>
        public string TitleImage
        {
            get
            {
                return titleImage;
            }
            set
            {
                titleImage = value;
                NotifyPropertyChanged("TitleImage");
            }
        }

        // 最新视频的VideoListContext实例
        private VideoListContext contextLatest;
        /// <summary>
        /// Created lazily on first read, so it is never null. The constructor reads it to attach
        /// the IsBusy forwarding. An instance assigned later through the setter has no such handler
        /// attached.
        /// </summary>
        public VideoListContext ContextLatest
        {
            get
            {
                if (contextLatest == null)
                {
                    contextLatest = new VideoListContext();
                }

                return contextLatest;
            }

            set
            {
                contextLatest = value;
                NotifyPropertyChanged(() => ContextLatest);
            }
        }

        // 热播视频的VideoListContext实例
        private VideoListContext contextMostViewed;
        /// <summary>
        /// Lazily created like ContextLatest. It backs pivot 0 and is loaded with order value 2.
        /// </summary>
        public VideoListContext ContextMostViewed
        {
            get
            {
                if (contextMostViewed == null)
                {
                    contextMostViewed = new VideoListContext();
                }

                return contextMostViewed;
            }

            set
            {
                contextMostViewed = value;
                NotifyPropertyChanged(() => ContextMostViewed);
            }
        }

        // 评论最新的VideoListContext实例
        private VideoListContext contextMostComment;
        /// <summary>
        /// Lazily created like ContextLatest. It backs pivot 1 and is loaded with order value 3.
        /// </summary>
        public VideoListContext ContextMostComment
        {
            get
            {
                if (contextMostComment == null)
                {
                    contextMostComment = new VideoListContext();
                }

                return contextMostComment;
            }

            set
            {
                contextMostComment = value;
                NotifyPropertyChanged(() => ContextMostComment);
            }
        }
        // 类型
        public string Type { get; set; }

        #region 筛选
        /// <summary>
        /// Heading for the first filter group. It is filled from the first title in the filter
        /// result and reset to "" by ClearPageDataCommandMethod.
        /// </summary>
        private string filterTitle1 = "";
        public string FilterTitle1
        {
            get
            {
                return filterTitle1;
            }
            set
            {
                filterTitle1 = value;
                NotifyPropertyChanged("FilterTitle1");
            }
        }
        private string filterTitle2 = "";
        public string FilterTitle2
        {
            get
            {
                return filterTitle2;
            }
            set
            {
                filterTitle2 = value;
                NotifyPropertyChanged("FilterTitle2");
            }
        }
        private string filterTitle3 = "";
        public string FilterTitle3
        {
            get
            {
                return filterTitle3;
            }
            set
            {
                filterTitle3 = value;
                NotifyPropertyChanged("FilterTitle3");
            }
        }

        // 返回的视频项集合，由View绑定
        private ObservableCollection<FilterItem> filterItemList;
        /// <summary>
        /// Values for the first filter group. ContainerPanelChanged uses an empty list as the sign
        /// that filter values still need fetching. Results are appended here and only
        /// ClearPageDataCommandMethod empties it.
        /// </summary>
        public ObservableCollection<FilterItem> FilterItemList
        {
            get
            {
                if (filterItemList == null)
                {
                    filterItemList = new ObservableCollection<FilterItem>();
                }
                return filterItemList;
            }
            set
            {
                filterItemList = value;
                NotifyPropertyChanged("FilterItemList");
            }

        }
        /// <summary>
        /// Values for the second filter group, taken from the slice of the flat value array that
        /// follows the first group's values.
        /// </summary>
        private ObservableCollection<FilterItem> filterItemList1;
        public ObservableCollection<FilterItem> FilterItemList1
        {
            get
            {
                if (filterItemList1 == null)
                {
                    filterItemList1 = new ObservableCollection<FilterItem>();
                }
                return filterItemList1;
            }
            set
            {
                filterItemList1 = value;
                NotifyPropertyChanged("FilterItemList1");
            }

        }
        /// <summary>
        /// Values for the third filter group, taken from the slice after the first two groups'
        /// values.
        /// </summary>
        private ObservableCollection<FilterItem> filterItemList2;
        public ObservableCollection<FilterItem> FilterItemList2
        {
            get
            {
                if (filterItemList2 == null)
                {
                    filterItemList2 = new ObservableCollection<FilterItem>();
                }
                return filterItemList2;
            }
            set
            {
                filterItemList2 = value;
                NotifyPropertyChanged("FilterItemList2");
            }

        }
        #endregion


        // 错误处理程序
        private ErrorControlHandler errorHandler;
        /// <summary>
        /// Lazily created error panel state. svc_GetFilterValuesCompleted resets and fills it, and
        /// its retry command re-runs the filter fetch.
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

        // 命令
        public ICommand PageLoadedCommand { get; set; }
        /// <summary>
        /// Bound by the view. It empties titles, video lists and filter lists.
        /// </summary>
        public ICommand ClearPageDataCommand { get; set; }
        public ICommand GetFilterValueCommand { get; set; }

        /// <summary>
        /// Wires this object's own PivotIndex changes to tab loading and forwards each list
        /// context's IsBusy changes to the page busy signal. Reading the three Context properties
        /// here creates the contexts.
        /// </summary>
        public ChannelPageViewModel()
        {
            // This handler is what makes assigning PivotIndex trigger loading. Without it,
            // changing tabs would not fetch anything.
            this.PropertyChanged += PropertyChangedHelper;
            // Only IsBusy is handled. A true value requests the busy signal and false requests the
            // free signal, one call per change of each context.
            this.ContextLatest.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (this.ContextLatest.IsBusy)
                        {
                            this.RequestBusySignal();
                        }
                        else
                        {
                            this.RequestFreeSignal();
                        }
                    }
                };
            this.ContextMostViewed.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (this.ContextMostViewed.IsBusy)
                        {
                            this.RequestBusySignal();
                        }
                        else
                        {
                            this.RequestFreeSignal();
                        }
                    }
                };
            this.ContextMostComment.PropertyChanged +=
                (s, e) =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        if (this.ContextMostComment.IsBusy)
                        {
                            this.RequestBusySignal();
                        }
                        else
                        {
                            this.RequestFreeSignal();
                        }
                    }
                };
        }

        /// <summary>
        /// Calls the base registration first and then binds the three page commands to their
        /// private methods.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            this.PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
            this.ClearPageDataCommand = new ActionCommand(ClearPageDataCommandMethod);
            this.GetFilterValueCommand = new ActionCommand(GetFilterValueCommandMethod);
        }

        /// <summary>
        /// Reacts only to PivotIndex. All other property notifications from this object are
        /// ignored.
        /// </summary>
        private void PropertyChangedHelper(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PivotIndex")
            {
                ContainerPanelChanged();
            }
        }

        /// <summary>
        /// Builds FilterArgs from the current ChannelId and Type and starts an asynchronous
        /// request. The result arrives in svc_GetFilterValuesCompleted.
        /// </summary>
        private void GetFilterValueCommandMethod()
        {
            Galnetix.Online.EventArguments.FilterArgs args = new Galnetix.Online.EventArguments.FilterArgs();
            args.Cid = this.ChannelId;
            args.Type = this.Type;
            // A new service instance is created on each call, so handlers attached to it do not
            // pile up across calls.
            Galnetix.Online.GalnetixService svc = new Online.GalnetixService();

            // Begin raises the busy signal. Completed clears it before handling the result.
            svc.GetFilterValuesBegin += new EventHandler<FilterArgs>(svc_GetFilterValuesBegin);
            svc.GetFilterValuesCompleted += new EventHandler<Galnetix.Online.EventArguments.VideoItemResultArgs<Galnetix.Online.EventArguments.FilterItemResult>>(svc_GetFilterValuesCompleted);
            svc.GetFilterValuesAsync(args);
        }

        /// <summary>
        /// Handles the filter response in three cases. A missing response or state shows a plain
        /// error. A failed state is handled by error code. A success fills up to three filter
        /// groups.
        /// </summary>
        void svc_GetFilterValuesCompleted(object sender, Galnetix.Online.EventArguments.VideoItemResultArgs<Galnetix.Online.EventArguments.FilterItemResult> e)
        {
            // The free signal is requested first, so each exit path below leaves the page not
            // busy.
            this.RequestFreeSignal();
            // No state means the outcome is unknown, so a fixed error title is shown without a
            // retry command.
            if (e == null || e.State == null)
            {
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
            }
            else
            {
                if (!e.State.Success)
                {
                    switch (e.State.Code)
                    {
                        //token失效，重新访问token
                        case -911:
                            // Code -911 is commented as an expired token. The same request is
                            // started again with no error panel shown.
                            GetFilterValueCommandMethod();
                            break;

                        // A disconnect shows the retry command and also sets LoadImageVisible,
                        // which the default case leaves unset.
                        case (int)ErrorCode.Disconnect:
                            this.ErrorHandler.Reset();
                            this.ErrorHandler.HasError = true;
                            this.ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                            this.ErrorHandler.ShowReDoCommand = true;
                            this.ErrorHandler.LoadImageVisible = true;
                            this.ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                            this.ErrorHandler.ReDoCommand = new ActionCommand(
                                () =>
                                {
                                    this.GetFilterValueCommand.Execute(null);
                                });
                            break;

                        // Any other failure code shows the same retry panel as a disconnect,
                        // without LoadImageVisible.
                        default:
                            this.ErrorHandler.Reset();
                            this.ErrorHandler.HasError = true;
                            this.ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                            this.ErrorHandler.ShowReDoCommand = true;
                            this.ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                            this.ErrorHandler.ReDoCommand = new ActionCommand(
                                () =>
                                {
                                    this.GetFilterValueCommand.Execute(null);
                                });
                            break;
                    }
                }
                else
                {
                    // A successful response with no titles is shown as an error panel with a fixed
                    // message that the channel has no filters.
                    if (e.Result == null || e.Result.Title.Length == 0)
                    {
                        this.ErrorHandler.Reset();
                        this.ErrorHandler.HasError = true;
                        this.ErrorHandler.ErrorTitle = "当前频道暂无筛选";
                    }
                    else
                    {
                        // Clears an earlier error panel, for example one left by a failed attempt
                        // before a retry succeeded.
                        if (this.ErrorHandler.HasError)
                        {
                            this.ErrorHandler.Reset();
                        }
                        // Any exception while reading the result is swallowed. Items added before
                        // the exception stay in the lists.
                        try
                        {
                            // Result.Value is one flat array. Each title's ValueCount says how
                            // many consecutive entries belong to that title, in title order.
                            if (e.Result.Title.Count() > 0)
                            {
                                // Only titles 0, 1 and 2 are read. Any further titles pass through
                                // the loop without effect.
                                for (int i = 0; i < e.Result.Title.Count(); i++)
                                {
                                        // First group: entries 0 to ValueCount-1. For example,
                                        // with counts 3, 4 and 2, this takes Value[0] to Value[2].
                                        if (i == 0)
                                        {
                                            this.FilterTitle1 = e.Result.Title[i].Title;
                                            for (int j = 0; j < e.Result.Title[i].ValueCount; j++)
                                            {
                                                FilterItem filterItem = new FilterItem();
                                                filterItem.Value = e.Result.Value[j].Value;
                                                filterItem.Filter = e.Result.Title[i].Cat;
                                                FilterItemList.Add(filterItem);
                                            }
                                            
                                        }
                                        // Second group starts right after the first. With counts
                                        // 3, 4 and 2, j runs from 3 to 6.
                                        if (i == 1)
                                        {
                                            this.FilterTitle2 = e.Result.Title[i].Title;
                                            for (int j = e.Result.Title[0].ValueCount; j < e.Result.Title[1].ValueCount + e.Result.Title[0].ValueCount; j++)
                                            {
                                                FilterItem filterItem = new FilterItem();
                                                filterItem.Value = e.Result.Value[j].Value;
                                                filterItem.Filter = e.Result.Title[i].Cat;
                                                FilterItemList1.Add(filterItem);
                                            }
                                            
                                        }
                                        // Third group starts after the first two. With counts 3, 4
                                        // and 2, j runs from 7 to 8.
                                        if (i == 2)
                                        {

                                            this.FilterTitle3 = e.Result.Title[i].Title;
                                            for (int j = e.Result.Title[0].ValueCount + e.Result.Title[1].ValueCount; j < e.Result.Title[1].ValueCount + e.Result.Title[0].ValueCount + e.Result.Title[2].ValueCount; j++)
                                            {
                                                FilterItem filterItem = new FilterItem();
                                                filterItem.Value = e.Result.Value[j].Value;
                                                filterItem.Filter = e.Result.Title[i].Cat;
                                                FilterItemList2.Add(filterItem);
                                            }
                                        }
                                    }
                               
                            }
                        }
                        catch { }

                    }
                }
            }
        }
        /// <summary>
        /// Raised when the service starts the filter request.
        /// </summary>
        void svc_GetFilterValuesBegin(object sender, Galnetix.Online.EventArguments.FilterArgs e)
        {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Resets the page to empty so data from a previous channel is not shown. It is also called
        /// at the start of a first load.
        /// </summary>
        private void ClearPageDataCommandMethod()
        {
            // Releases any busy signal left by a request that was running when the page was
            // cleared.
            this.RequestFreeSignal();
            // 设置页面标题
            this.Title = "";

            // 清除视频列表上下文中的视频列表
            ContextLatest.ClearVideoList();
            ContextMostViewed.ClearVideoList();
            ContextMostComment.ClearVideoList();
            FilterTitle1 = "";
            FilterTitle2 = "";
            FilterTitle3 = "";
            FilterItemList.Clear();
            FilterItemList1.Clear();
            FilterItemList2.Clear();
        }

        /// <summary>
        /// Reads ChannelPageViewModelArgs from NavigateParam and does nothing if it is missing or
        /// of another type. It resets and fills the page only on the first load of those args, but
        /// recomputes Type, filter visibility and the title image on every call.
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            ChannelPageViewModelArgs args = this.NavigateParam as ChannelPageViewModelArgs;
            if (args == null)
                return;
            // IsFirstLoadVideo is cleared below, so a later load with the same args object keeps
            // the current lists instead of reloading.
            if (args.IsFirstLoadVideo)
            {
                // Clearing first empties the lists. ContainerPanelChanged, triggered by PivotIndex
                // below, then sees them as empty and fetches fresh data.
                ClearPageDataCommandMethod();
                // 设置页面标题
                this.Title = args.ChannelName;

                // channelId must be set before PivotIndex. Assigning PivotIndex loads a list with
                // this id right away.
                channelId = args.ChannelId;

                this.PivotIndex = args.DefaultPivotIndex;

                args.IsFirstLoadVideo = false;

                IsVisibilityBar = false;
            }
            #region 筛选的TYPE
            // Channel ids in this list use filter type "show" and get a visible filter tab. All
            // others use "video" with the filter hidden.
            List<string> showItemChannelIdList = new List<string>();
            showItemChannelIdList.Add("97");
            showItemChannelIdList.Add("96");
            showItemChannelIdList.Add("85");
            showItemChannelIdList.Add("100");
            showItemChannelIdList.Add("95");
            // Compares against the backing field, which on later loads may have been restored or
            // set elsewhere rather than taken from these args.
            if (showItemChannelIdList.Contains(channelId))
            {
                    Type = "show";
                    IsVisibilityFilter = true;
            }
            else
            {
                    Type = "video";
                    IsVisibilityFilter = false;
            }
            #endregion
            // The image path uses the args id. For example, id "5" gives
            // "/Misc/Images/TitleIcon/5.png".
            this.TitleImage = "/Misc/Images/TitleIcon/" + args.ChannelId + ".png";
        }

        /// <summary>
        /// Maps the selected pivot tab to its data: 0 is most viewed, 1 is most commented, 2 is
        /// latest, and 3 is the filter. Loading starts only if that tab has nothing yet, so
        /// switching back to a filled tab sends no request.
        /// </summary>
        private void ContainerPanelChanged()
        {
            switch (this.PivotIndex)
            {
                // A context counts as empty only when its plain video list, show list and music
                // list all have no items.
                case 0:
                    if (
                        this.ContextMostViewed.VideoListForShow.Count == 0 &&
                        this.ContextMostViewed.VideoList.Count == 0 &&
                        this.ContextMostViewed.MusicListForShow.Count == 0)
                    {
                        CheckToFireLoadVideoCommand(this.ContextMostViewed, 2);
                    }
                    break;
                case 1:
                    if (
                        this.ContextMostComment.VideoListForShow.Count == 0 &&
                        this.ContextMostComment.VideoList.Count == 0 &&
                        this.ContextMostComment.MusicListForShow.Count == 0)
                    {
                        CheckToFireLoadVideoCommand(this.ContextMostComment, 3);
                    }
                    break;
                case 2:
                    if (
                         this.ContextLatest.VideoListForShow.Count == 0 &&
                         this.ContextLatest.VideoList.Count == 0 &&
                         this.ContextLatest.MusicListForShow.Count == 0)
                    {
                        CheckToFireLoadVideoCommand(this.ContextLatest, 1);
                    }
                    break;
                //Filter
                case 3:
                    // Only the first filter group is checked. If it has items, no new filter
                    // request is made for this tab.
                    if (FilterItemList.Count == 0)
                    {
                        this.GetFilterValueCommandMethod();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the context's own load with the current channel id and the given order value, but
        /// only when its plain VideoList is empty.
        /// </summary>
        private void CheckToFireLoadVideoCommand(VideoListContext context, int orderBy)
        {
            if (context.VideoList.Count == 0)
            {
                VideoListContextArgs args = new VideoListContextArgs();
                args.ChannelId = this.channelId;
                args.OrderBy = orderBy;

                context.LoadVideoCommand.Execute(args);
            }
        }

        /// <summary>
        /// 休止時保存資料
        /// </summary>
        public void SaveTombstoneChannel()
        {
            // Writes each part of the page state to application settings only when it has content.
            // Title is written only when non-empty, and the lists only when they have items.
            if (ViewModelLocator.ChannelPage.Title != "")
                IsolatedStorageSettings.ApplicationSettings["ChannelTitle"] = ViewModelLocator.ChannelPage.Title;
            // Keys written here are read back under the same names in RestoreTomstoneChannel, so
            // renaming one side breaks the other.
            if (ContextLatest.VideoList.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelLastest"] = ViewModelLocator.ChannelPage.ContextLatest.VideoList;
            if (ContextLatest.VideoListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelLastestForShow"] = ViewModelLocator.ChannelPage.ContextLatest.VideoListForShow;
            if (ContextLatest.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelLastestForMusic"] = ViewModelLocator.ChannelPage.ContextLatest.MusicListForShow;
            // The page counter is saved when any of the three lists has items. Restore reads it
            // under the same condition and casts it to int, so both conditions must stay matched.
            if (ContextLatest.VideoList.Count > 0 || ContextLatest.VideoListForShow.Count > 0 || ContextLatest.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelLastest5"] =ViewModelLocator.ChannelPage.ContextLatest.PageCount2;
            if (ContextMostViewed.VideoList.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostView"] = ViewModelLocator.ChannelPage.ContextMostViewed.VideoList;
            if (ContextMostViewed.VideoListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostViewForShow"] = ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow;
            if (ContextMostViewed.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostViewForMusic"] = ViewModelLocator.ChannelPage.ContextMostViewed.MusicListForShow;
            // The most-viewed context saves PageCount, while latest saves PageCount2 and
            // most-commented saves PageCount1. Restore writes each back to the same property.
            if (ContextMostViewed.VideoList.Count > 0 || ContextMostViewed.VideoListForShow.Count > 0 || ContextMostViewed.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostView5"] =ViewModelLocator.ChannelPage.ContextMostViewed.PageCount;
            if (ContextMostComment.VideoList.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostComment"] = ViewModelLocator.ChannelPage.ContextMostComment.VideoList;
            if (ContextMostComment.VideoListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostCommentForShow"] = ViewModelLocator.ChannelPage.ContextMostComment.VideoListForShow;
            if (ContextMostComment.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ChannelMostCommentForMusic"] = ViewModelLocator.ChannelPage.ContextMostComment.MusicListForShow;
            if (ContextMostComment.VideoList.Count > 0 || ContextMostComment.VideoListForShow.Count > 0 || ContextMostComment.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ContextMostComment5"] = ViewModelLocator.ChannelPage.ContextMostComment.PageCount1;
            // Channel id, type and pivot index are saved together, and restore reads all three
            // once the id key exists.
            if (channelId != "")
            {
                IsolatedStorageSettings.ApplicationSettings["DetailPageCid"] = ViewModelLocator.ChannelPage.ChannelId;
                IsolatedStorageSettings.ApplicationSettings["DetailPageType"] = ViewModelLocator.ChannelPage.Type;
                IsolatedStorageSettings.ApplicationSettings["DetailPageIndex"] = ViewModelLocator.ChannelPage.PivotIndex;
            }
            // These nine keys are written on every save, with no content check. Each
            // LoadVideoCommandVisible value is restored into CanLoadVideo.
            IsolatedStorageSettings.ApplicationSettings["ChannelLastestMore"] = ViewModelLocator.ChannelPage.ContextLatest.LoadVideoCommandVisible;
            IsolatedStorageSettings.ApplicationSettings["ChannelLastestMoreChannelId"] = ViewModelLocator.ChannelPage.ContextLatest.ChannelId;
            IsolatedStorageSettings.ApplicationSettings["ChannelLastestMoreOderBy"] = ViewModelLocator.ChannelPage.ContextLatest.OderBy;
            IsolatedStorageSettings.ApplicationSettings["ChannelViewMore"] = ViewModelLocator.ChannelPage.ContextMostViewed.LoadVideoCommandVisible;
            IsolatedStorageSettings.ApplicationSettings["ChannelViewMoreChannelId"] = ViewModelLocator.ChannelPage.ContextMostViewed.ChannelId;
            IsolatedStorageSettings.ApplicationSettings["ChannelViewMoreOderBy"] = ViewModelLocator.ChannelPage.ContextMostViewed.OderBy;
            IsolatedStorageSettings.ApplicationSettings["ChannelCommentMore"] = ViewModelLocator.ChannelPage.ContextMostComment.LoadVideoCommandVisible;
            IsolatedStorageSettings.ApplicationSettings["ChannelCommentMoreChannelId"] = ViewModelLocator.ChannelPage.ContextMostComment.ChannelId;
            IsolatedStorageSettings.ApplicationSettings["ChannelCommentMoreOderBy"] = ViewModelLocator.ChannelPage.ContextMostComment.OderBy;
        }

        /// <summary>
        /// 恢復棄置還原頻道資料
        /// </summary>
        public void RestoreTomstoneChannel()
        {

            // Each restored key is removed after it is read, so a second restore does not apply
            // the same data again. The "More" and DetailPage keys are left in place.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelTitle"))
            {
                ViewModelLocator.ChannelPage.Title = IsolatedStorageSettings.ApplicationSettings["ChannelTitle"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelTitle");

            }

            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelLastest"))
            {
                ViewModelLocator.ChannelPage.ContextLatest.VideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelLastest"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelLastest");

            }
            //show、music
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelLastestForShow"))
            {
                ViewModelLocator.ChannelPage.ContextLatest.VideoListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelLastestForShow"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelLastestForShow");

            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelLastestForMusic"))
            {
                ViewModelLocator.ChannelPage.ContextLatest.MusicListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelLastestForMusic"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelLastestForMusic");
            }
            // Mirrors the save condition for "ChannelLastest5", checked against the lists just
            // restored into ContextLatest.
            if (ViewModelLocator.ChannelPage.ContextLatest.VideoList.Count >0 || ViewModelLocator.ChannelPage.ContextLatest.VideoListForShow.Count > 0 || ViewModelLocator.ChannelPage.ContextLatest.MusicListForShow.Count > 0)
            {
                ViewModelLocator.ChannelPage.ContextLatest.PageCount2 = (int)IsolatedStorageSettings.ApplicationSettings["ChannelLastest5"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelLastest5");

            }


            //最热数据读取
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostView"))
            {
                ViewModelLocator.ChannelPage.ContextMostViewed.VideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostView"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostView");

            }
            //show、music
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostViewForShow"))
            {
                ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostViewForShow"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostViewForShow");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostViewForMusic"))
            {
                ViewModelLocator.ChannelPage.ContextMostViewed.MusicListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostViewForMusic"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostViewForMusic");
            }
            if (ViewModelLocator.ChannelPage.ContextMostViewed.VideoList.Count > 0 || ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow.Count > 0 || ViewModelLocator.ChannelPage.ContextMostViewed.MusicListForShow.Count > 0)
            {
                ViewModelLocator.ChannelPage.ContextMostViewed.PageCount = (int)IsolatedStorageSettings.ApplicationSettings["ChannelMostView5"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostView5");

            }

            //评论数据读取
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostComment"))
            {
                ViewModelLocator.ChannelPage.ContextMostComment.VideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostComment"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostComment");
            }
            //show、music
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostCommentForShow"))
            {
                ViewModelLocator.ChannelPage.ContextMostComment.VideoListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostCommentForShow"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostCommentForShow");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelMostCommentForMusic"))
            {
                ViewModelLocator.ChannelPage.ContextMostComment.MusicListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["ChannelMostCommentForMusic"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ChannelMostCommentForMusic");
            }
            if (ViewModelLocator.ChannelPage.ContextMostComment.VideoList.Count > 0 || ViewModelLocator.ChannelPage.ContextMostComment.VideoListForShow.Count > 0 || ViewModelLocator.ChannelPage.ContextMostComment.MusicListForShow.Count > 0)
            {
                ViewModelLocator.ChannelPage.ContextMostComment.PageCount1 = (int)IsolatedStorageSettings.ApplicationSettings["ContextMostComment5"];
                IsolatedStorageSettings.ApplicationSettings.Remove("ContextMostComment5");
            }

            // Restores a context's load-more state only when its saved channel id is non-null. The
            // flag, channel id and order value are then cast back from their stored objects.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelLastestMore"))
            {

                if (IsolatedStorageSettings.ApplicationSettings["ChannelLastestMoreChannelId"] != null)
                {
                    ViewModelLocator.ChannelPage.ContextLatest.CanLoadVideo = (bool)IsolatedStorageSettings.ApplicationSettings["ChannelLastestMore"];
                    ViewModelLocator.ChannelPage.ContextLatest.ChannelId = IsolatedStorageSettings.ApplicationSettings["ChannelLastestMoreChannelId"].ToString();
                    ViewModelLocator.ChannelPage.ContextLatest.OderBy = (int)IsolatedStorageSettings.ApplicationSettings["ChannelLastestMoreOderBy"];
                }
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelViewMore"))
            {

                if (IsolatedStorageSettings.ApplicationSettings["ChannelViewMoreChannelId"] != null)
                {
                    ViewModelLocator.ChannelPage.ContextMostViewed.CanLoadVideo = (bool)IsolatedStorageSettings.ApplicationSettings["ChannelViewMore"];
                    ViewModelLocator.ChannelPage.ContextMostViewed.ChannelId = IsolatedStorageSettings.ApplicationSettings["ChannelViewMoreChannelId"].ToString();
                    ViewModelLocator.ChannelPage.ContextMostViewed.OderBy = (int)IsolatedStorageSettings.ApplicationSettings["ChannelViewMoreOderBy"];
                }
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("ChannelCommentMore"))
            {
                if (IsolatedStorageSettings.ApplicationSettings["ChannelCommentMoreChannelId"] != null)
                {
                    ViewModelLocator.ChannelPage.ContextMostComment.CanLoadVideo = (bool)IsolatedStorageSettings.ApplicationSettings["ChannelCommentMore"];
                    ViewModelLocator.ChannelPage.ContextMostComment.ChannelId = IsolatedStorageSettings.ApplicationSettings["ChannelCommentMoreChannelId"].ToString();
                    ViewModelLocator.ChannelPage.ContextMostComment.OderBy = (int)IsolatedStorageSettings.ApplicationSettings["ChannelCommentMoreOderBy"];
                }
            }
            
            // Restoring PivotIndex raises its change notification, so ContainerPanelChanged runs.
            // It loads the selected tab only if that tab's restored lists are empty.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailPageCid"))
            {
                ViewModelLocator.ChannelPage.ChannelId = IsolatedStorageSettings.ApplicationSettings["DetailPageCid"].ToString();
                ViewModelLocator.ChannelPage.Type = IsolatedStorageSettings.ApplicationSettings["DetailPageType"].ToString();
                ViewModelLocator.ChannelPage.PivotIndex = (int)IsolatedStorageSettings.ApplicationSettings["DetailPageIndex"];
            }
        }
    }
}
