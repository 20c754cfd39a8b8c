/*
 * Drives a detail page that shows either a single video or a multi-episode show. The choice is
 * made on each call by IsShow, from the navigation arguments' channel and show ids and, for
 * channel 96, from an episode count fetched first. Page load clears all state and stores the
 * arguments. Setting PivotIndex then fires a PropertyChanged handler that loads, on demand, the
 * detail, the related or episode list, or the comments for the selected pivot. Each load creates
 * its own GalnetixService, raises the busy signal in its Begin handler and frees it in its
 * Completed handler, which maps the results into bound properties and collections. Voting,
 * favouriting, commenting, playing, sharing and queueing a local download all act on the current
 * arguments, and the tombstone methods copy page state through isolated application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Net;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Tasks;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// Page-wide view model. Its lists are replaced rather than cleared when the page resets, so a
    /// binding must follow the property, not a collection captured earlier.
    /// </summary>
    public class DetailPageViewModel : ViewModel
    {
        /// <summary>
        /// Arguments of the current navigation, stored by PageLoadedCommandMethod or
        /// PageLoadedTombstoneCommandMethod. Almost every loader, command and completion handler
        /// reads its ids, so one of those methods must have stored a non-null value first. The ids
        /// are also rewritten later: ClearPageDataCommandMethod blanks them, DetailPageUpdateHelper
        /// refills them, and GetShowDetailsCompletedHelper points VideoId at an episode.
        /// </summary>
        private DetailPageArgs navigateParam;
        /// <summary>
        /// Option of the last vote sent. EvaluateVideoCompletedHelper switches on this field, not
        /// on its own arguments, to decide which counter to raise and which history to save.
        /// </summary>
        private EvaluateOptions evaluateOption;
        private bool isEvaluated;
        private int pivotIndex;
        private string pivotRelatedTitle;
        private string title;
        private bool isVisilibityPlayButton;
        private VideoDetail videoDetail;
        private ShowDetail showDetail;
        private bool canLoadVideo;
        private bool canLoadComments;
        private bool showLoadCommentsCommand;
        private string reputation;
        private ObservableCollection<VideoItem> videoList;
        private ObservableCollection<VideoItem> showVideoList;
        private bool loadVideoCommandVisible;
        /// <summary>
        /// Episode count stored by svc_GetShowVideosCompletedCount. IsShow and the pivot title
        /// check it so that channel 96 with exactly one episode is handled as a plain video.
        /// </summary>
        private int total;
        private ErrorControlHandler errorHandlerRelatedVideos;
        private ErrorControlHandler errorHandlerComments;
        private int commentTotal;
        private ObservableCollection<CommentItem> commentList;
        /// <summary>
        /// CommentListFirstLoaded is raised after the first page of comments and after each locally
        /// added pending comment. CommentListLoaded is raised after later pages. Both are raised
        /// only when a handler is attached.
        /// </summary>
        public event EventHandler CommentListFirstLoaded;
        public event EventHandler CommentListLoaded;

        public bool IsEvaluated {
            get {
                return this.isEvaluated;
            }
            set {
                this.isEvaluated = value;
                base.NotifyPropertyChanged("IsEvaluated");
            }
        }

        public int PivotIndex {
            get {
                return this.pivotIndex;
            }
            set {
                this.pivotIndex = value;
                base.NotifyPropertyChanged("PivotIndex");
            }
        }

        /// <summary>
        /// Falls back to the related title whenever unset or empty, so the header always has text
        /// even before a page load picks one. The fallback is written without a change
        /// notification.
        /// </summary>
        public string PivotRelatedTitle {
            get {
                if (string.IsNullOrEmpty(this.pivotRelatedTitle))
                {
                    this.pivotRelatedTitle = "相关";
                }
                return this.pivotRelatedTitle;
            }
            set {
                this.pivotRelatedTitle = value;
                base.NotifyPropertyChanged(() => this.PivotRelatedTitle);
            }
        }

        public string Title {
            get {
                return this.title;
            }
            set {
                this.title = value;
                base.NotifyPropertyChanged(() => this.Title);
            }
        }

        public bool IsVisilibityPlayButton {
            get {
                return this.isVisilibityPlayButton;
            }
            set {
                this.isVisilibityPlayButton = value;
                base.NotifyPropertyChanged("IsVisilibityPlayButton");
            }
        }

        /// <summary>
        /// Created on first read, so bindings and ClearPageDataCommandMethod can set its members
        /// without a null check. GetShowDetailsCompletedHelper replaces it with the ShowDetail
        /// instance.
        /// </summary>
        public VideoDetail VideoDetail {
            get {
                if (this.videoDetail == null)
                {
                    this.videoDetail = new VideoDetail();
                }
                return this.videoDetail;
            }
            set {
                this.videoDetail = value;
                base.NotifyPropertyChanged(() => this.VideoDetail);
            }
        }

        /// <summary>
        /// ClearPageDataCommandMethod assigns null here. The next read then returns a fresh, empty
        /// instance, so show fields never survive a page reset.
        /// </summary>
        public ShowDetail ShowDetail {
            get {
                if (this.showDetail == null)
                {
                    this.showDetail = new ShowDetail();
                }
                return this.showDetail;
            }
            set {
                this.showDetail = value;
                base.NotifyPropertyChanged(() => this.ShowDetail);
            }
        }

        public bool CanLoadVideo {
            get {
                return this.canLoadVideo;
            }
            set {
                this.canLoadVideo = value;
                base.NotifyPropertyChanged("CanLoadVideo");
            }
        }

        public bool CanLoadComments {
            get {
                return this.canLoadComments;
            }
            set {
                this.canLoadComments = value;
                base.NotifyPropertyChanged("CanLoadComments");
            }
        }

        public bool ShowLoadCommentsCommand {
            get {
                return this.showLoadCommentsCommand;
            }
            set {
                this.showLoadCommentsCommand = value;
                base.NotifyPropertyChanged("ShowLoadCommentsCommand");
            }
        }

        public string Reputation {
            get {
                return this.reputation;
            }
            set {
                this.reputation = value;
                base.NotifyPropertyChanged("Reputation");
            }
        }

        /// <summary>
        /// The lazy getter and the replacing setter let ClearPageDataCommandMethod swap in new
        /// collections while RestoreTomstoneDetail puts saved ones back.
        /// </summary>
        public ObservableCollection<VideoItem> VideoList {
            get {
                if (this.videoList == null)
                {
                    this.videoList = new ObservableCollection<VideoItem>();
                }
                return this.videoList;
            }
            set {
                this.videoList = value;
                base.NotifyPropertyChanged(() => this.VideoList);
            }
        }

        public ObservableCollection<VideoItem> ShowVideoList {
            get {
                if (this.showVideoList == null)
                {
                    this.showVideoList = new ObservableCollection<VideoItem>();
                }
                return this.showVideoList;
            }
            set {
                this.showVideoList = value;
                base.NotifyPropertyChanged(() => this.ShowVideoList);
            }
        }

        public bool LoadVideoCommandVisible {
            get {
                return this.loadVideoCommandVisible;
            }
            set {
                this.loadVideoCommandVisible = value;
                base.NotifyPropertyChanged("LoadVideoCommandVisible");
            }
        }

        public int Total {
            get {
                return this.total;
            }
            set {
                this.total = value;
                base.NotifyPropertyChanged("Total");
            }
        }

        /// <summary>
        /// Error state bound to the related and episode pivot. Both list handlers write into it,
        /// and a successful page resets it.
        /// </summary>
        public ErrorControlHandler ErrorHandlerRelatedVideos {
            get {
                if (this.errorHandlerRelatedVideos == null)
                {
                    this.errorHandlerRelatedVideos = new ErrorControlHandler();
                }
                return this.errorHandlerRelatedVideos;
            }
            set {
                this.errorHandlerRelatedVideos = value;
                base.NotifyPropertyChanged(() => this.ErrorHandlerRelatedVideos);
            }
        }

        public ErrorControlHandler ErrorHandlerComments {
            get {
                if (this.errorHandlerComments == null)
                {
                    this.errorHandlerComments = new ErrorControlHandler();
                }
                return this.errorHandlerComments;
            }
            set {
                this.errorHandlerComments = value;
                base.NotifyPropertyChanged(() => this.ErrorHandlerComments);
            }
        }

        /// <summary>
        /// The setter also notifies CommentMessage, because that text is built from this count for
        /// plain videos.
        /// </summary>
        public int CommentTotal {
            get {
                return this.commentTotal;
            }
            set {
                this.commentTotal = value;
                base.NotifyPropertyChanged("CommentTotal");
                base.NotifyPropertyChanged("CommentMessage");
            }
        }

        /// <summary>
        /// For shows, the count comes from ShowDetail.TotalComment, so changes to CommentTotal do
        /// not alter the text. Otherwise it is the resource prefix followed by CommentTotal, for
        /// example the prefix then 12 after twelve comments.
        /// </summary>
        public string CommentMessage {
            get {
                if (this.IsShow)
                {
                    return string.Format(AppResources.TiShiYu56 + "{0}", this.ShowDetail.TotalComment);
                }
                return string.Format(AppResources.TiShiYu56 + "{0}", this.CommentTotal);
            }
        }

        /// <summary>
        /// True when the channel id is 96, 97, 85 or 100, or when a show id is present. There are
        /// two exceptions, both handled as single videos: channel 96 with a Total of exactly 1, and
        /// channel 95 with a show id. Examples: channel 96 with Total 3 gives true and with Total 1
        /// gives false. Channel 95 with an empty show id fails the outer test and gives false.
        /// Channel 12 with show id "x" gives true.
        /// </summary>
        public bool IsShow {
            get {
                if (navigateParam.ChannelId == "96" || navigateParam.ChannelId == "97" || navigateParam.ChannelId == "85" || navigateParam.ChannelId == "100" || navigateParam.ShowId != "")
                {
                    // Reachable only when a show id is present, because 95 is not one of the
                    // channel ids in the outer test.
                    if (navigateParam.ChannelId == "95")
                    {
                        return false;
                    }
                    if (navigateParam.ChannelId == "96" && this.Total == 1)
                    {
                        return false;
                    }
                    // Every case that reaches this return yields true.
                    return !(navigateParam.ShowId != "") || true;
                }
                return false;
            }
        }

        public ObservableCollection<CommentItem> CommentList {
            get {
                if (this.commentList == null)
                {
                    this.commentList = new ObservableCollection<CommentItem>();
                }
                return this.commentList;
            }
            set {
                this.commentList = value;
                base.NotifyPropertyChanged(() => this.CommentList);
            }
        }

        /// <summary>
        /// Bound from the page. RegisterCommands assigns each of these to a wrapper around a
        /// private method below.
        /// </summary>
        public ICommand PageLoadedCommand { get; set; }

        public ICommand LoadVideoDetailCommand { get; set; }

        public ICommand LoadVideoCommand { get; set; }

        public ICommand LoadCommentsCommand { get; set; }

        public ICommand PlayVideoCommand { get; set; }

        public ICommand EvaluateVideoCommand { get; set; }

        public ICommand ClearPageDataCommand { get; set; }

        public ICommand AddFavoriteCommand { get; set; }

        public ICommand NewCommentCommand { get; set; }

        public ICommand ShareToSinaCommand { get; set; }

        public ICommand GetShowsCount { get; set; }

        public ICommand DownLoadVideoCommand { get; set; }

        /// <summary>
        /// Starts with the play button visible. The view model subscribes to its own
        /// PropertyChanged so that each PivotIndex assignment runs PivotPanelChanged. Because the
        /// setter notifies unconditionally, assigning the same index again also runs it.
        /// </summary>
        public DetailPageViewModel() {
            isVisilibityPlayButton = true;
            PropertyChanged += (object s, PropertyChangedEventArgs e) => {
                if (e.PropertyName == "PivotIndex")
                {
                    this.PivotPanelChanged();
                }
                return;
            };
            // Outside the designer the constructor stops here. The title and the ten sample
            // comments below only fill design-time previews.
            if (!base.IsInDesignMode)
            {
                return;
            }
            this.Title = "视频标题";
            this.PivotRelatedTitle = "Related";
            for (int i = 0; i < 10; i++)
            {
                // Sample comments numbered 0 to 9. Every one except the first is flagged as the
                // user's own, so both comment styles appear in the designer.
                this.CommentList.Add(new CommentItem {
                    Content = i + "评论内容评论内容评论内容评论内容评论内容评论内容评论内容评论内容评论内容评论内容",
                    Name = i + "示例用户",
                    Time = DateTime.Now.ToString(),
                    IsMyComment = (i > 0)
                });
            }
        }

        public override void Cleanup() {
            base.Cleanup();
        }

        /// <summary>
        /// Wires each command to its handler. EvaluateVideoCommand receives the vote option and
        /// NewCommentCommand the comment text as their parameters. The other commands take no
        /// parameter.
        /// </summary>
        protected override void RegisterCommands() {
            base.RegisterCommands();
            this.PageLoadedCommand = new ActionCommand(this.PageLoadedCommandMethod);
            this.LoadVideoDetailCommand = new ActionCommand(this.LoadVideoDetailCommandMethod);
            this.LoadVideoCommand = new ActionCommand(this.LoadRelatedVideosCommandMethod);
            this.LoadCommentsCommand = new ActionCommand(this.LoadCommentsCommandMethod);
            this.PlayVideoCommand = new ActionCommand(this.PlayVideoCommandMethod);
            this.EvaluateVideoCommand = new ActionCommand<EvaluateOptions>(this.EvaluateVideoCommandMethod);
            this.ClearPageDataCommand = new ActionCommand(this.ClearPageDataCommandMethod);
            this.AddFavoriteCommand = new ActionCommand(this.AddFavoriteCommandMethod);
            this.NewCommentCommand = new ActionCommand<string>(this.NewCommentCommandMethod);
            this.ShareToSinaCommand = new ActionCommand(this.ShareToSinaCommandMethod);
            this.GetShowsCount = new ActionCommand(this.GetShowsCountMethod);
            this.DownLoadVideoCommand = new ActionCommand(this.DownLoadVideoMethod);
        }

        private void IsVisiblyCommentCommandMethod() {
        }

        /// <summary>
        /// Resets all page state before reading the new arguments. A missing NavigateParam, or one
        /// of another type, leaves the page empty with navigateParam null, and nothing else runs.
        /// </summary>
        private void PageLoadedCommandMethod() {
            this.ClearPageDataCommandMethod();
            this.navigateParam = (base.NavigateParam as DetailPageArgs);
            if (this.navigateParam == null)
            {
                return;
            }
            // Assigning 0 runs PivotPanelChanged through the constructor's handler. Because the
            // reset just blanked VideoDetail.ID, that starts the detail load, or the count request
            // for channel 96.
            this.PivotIndex = 0;
            this.ShowLoadCommentsCommand = true;
            // Channel 97, or any show id, gets the episode title. The exceptions are channel 95,
            // and channel 96 with a Total of 0 or 1, which get the related title. Every other
            // case, such as channel 96 without a show id, also gets the related title.
            if (this.navigateParam.ChannelId == "97" || this.navigateParam.ShowId != "")
            {
                if (this.navigateParam.ChannelId == "95")
                {
                    this.PivotRelatedTitle = "相关";
                }
                else if (this.navigateParam.ChannelId == "96" && this.Total == 1)
                {
                    this.PivotRelatedTitle = "相关";
                }
                else if (this.navigateParam.ChannelId == "96" && this.Total == 0)
                {
                    this.PivotRelatedTitle = "相关";
                }
                else
                {
                    this.PivotRelatedTitle = "剧集";
                }
            }
            else
            {
                this.PivotRelatedTitle = "相关";
            }
            // The play button is hidden for channels 97, 85 and 100. GetShowDetailsCompletedHelper
            // hides it again for every show load, whatever the channel.
            if (this.navigateParam.ChannelId == "97" || this.navigateParam.ChannelId == "85" || this.navigateParam.ChannelId == "100")
            {
                this.IsVisilibityPlayButton = false;
            }
            else
            {
                this.IsVisilibityPlayButton = true;
            }
        }

        /// <summary>
        /// Same reset and argument read as PageLoadedCommandMethod, with three differences. It
        /// leaves PivotIndex alone so RestoreTomstoneDetail can set it. It picks the pivot title
        /// without consulting Total. It does not touch the play button.
        /// </summary>
        public void PageLoadedTombstoneCommandMethod() {
            this.ClearPageDataCommandMethod();
            this.navigateParam = (base.NavigateParam as DetailPageArgs);
            if (this.navigateParam == null)
            {
                return;
            }
            this.ShowLoadCommentsCommand = true;
            if (this.navigateParam.ChannelId == "97" || this.navigateParam.ShowId != "")
            {
                if (this.navigateParam.ChannelId == "95")
                {
                    this.PivotRelatedTitle = "相关";
                }
                else
                {
                    this.PivotRelatedTitle = "剧集";
                }
            }
            else
            {
                this.PivotRelatedTitle = "相关";
            }
        }

        /// <summary>
        /// Nothing is requested when both the show id and the video id are empty. The show request
        /// needs IsShow plus a channel or show id. Every other case falls through to the
        /// single-video request, including DetailPageUpdateHelper's case, where the channel and
        /// show ids are blank.
        /// </summary>
        private void LoadVideoDetailCommandMethod() {
            if (string.IsNullOrEmpty(this.navigateParam.ShowId) && string.IsNullOrEmpty(this.navigateParam.VideoId))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.navigateParam.ChannelId) || !string.IsNullOrEmpty(this.navigateParam.ShowId))
            {
                if (this.IsShow)
                {
                    this.LoadShowDetailHelper();
                    return;
                }
            }
            this.LoadVideoDetailHelper();
        }

        /// <summary>
        /// Shows the load-more command before requesting, and the completed handler hides it again
        /// if the page comes back short. The branching mirrors LoadVideoDetailCommandMethod:
        /// episodes for shows, related videos otherwise.
        /// </summary>
        private void LoadRelatedVideosCommandMethod() {
            this.LoadVideoCommandVisible = true;
            if (string.IsNullOrEmpty(this.navigateParam.ShowId) && string.IsNullOrEmpty(this.navigateParam.VideoId))
            {
                return;
            }
            if (!string.IsNullOrEmpty(this.navigateParam.ChannelId) || !string.IsNullOrEmpty(this.navigateParam.ShowId))
            {
                if (this.IsShow)
                {
                    this.LoadRelatedForShowsHelper();
                    return;
                }
            }
            this.LoadRelatedForVideosHelper();
        }

        /// <summary>
        /// Requests the next page of comments after those already shown, for the current video id.
        /// </summary>
        private void LoadCommentsCommandMethod() {
            CommentArgs args = new CommentArgs {
                VideoId = this.navigateParam.VideoId,
                PageSize = ViewModelLocator.MaxLoadNumber
            };
            // The offset is a page number derived from the list size. With a page size of 20, 0
            // comments give 1 and 40 give 3. With 25 comments, for example after posting pending
            // ones, integer division still gives 2.
            args.Offset = this.CommentList.Count / args.PageSize + 1;
            // Each call uses its own service instance, whose Begin and Completed events route back
            // to the helpers below.
            GalnetixService svc = new GalnetixService();
            svc.GetCommentsBegin += GetCommentsBeginHelper;
            svc.GetCommentsCompleted += GetCommentsCompletedHelper;
            svc.GetCommentsAsync(args);
        }

        /// <summary>
        /// Returns the page to its empty state. ShowDetail is dropped. VideoDetail is blanked in
        /// place, with its reputation reset to "0.0", and one VideoDetail notification refreshes
        /// all its bindings. IsEvaluated, Title and CommentTotal are reset as well.
        /// </summary>
        private void ClearPageDataCommandMethod() {
            this.ShowDetail = null;
            this.Reputation = "";
            this.VideoDetail.Description = string.Empty;
            this.VideoDetail.ImageHDSource = string.Empty;
            this.VideoDetail.InfoType = InfoType.Text;
            this.VideoDetail.InfoValue = string.Empty;
            this.VideoDetail.PublishDate = new DateTime();
            this.VideoDetail.TotalDown = 0;
            this.VideoDetail.TotalFavorites = 0;
            this.VideoDetail.TotalUp = 0;
            this.VideoDetail.ID = string.Empty;
            this.VideoDetail.Title = string.Empty;
            this.VideoDetail.Reputation = "0.0";
            this.IsEvaluated = false;
            this.NotifyPropertyChanged(() => this.VideoDetail);
            this.Title = string.Empty;
            this.CommentTotal = 0;
            // Blanks the stored ids and title too, so IsShow and the loaders see empty ids until
            // new arguments are stored. DetailPageUpdateHelper relies on this, refilling only the
            // video id and the title.
            if (this.navigateParam != null)
            {
                this.navigateParam.ChannelId = string.Empty;
                this.navigateParam.ShowId = string.Empty;
                this.navigateParam.VideoId = string.Empty;
                this.navigateParam.VideoTitle = string.Empty;
            }
            // Each list is swapped for a new empty collection before the old one is cleared. The
            // view is rebound to the empty collection, and the old collection is emptied
            // afterwards.
            if (this.ShowVideoList.Count > 0)
            {
                ObservableCollection<VideoItem> showVideos = this.ShowVideoList;
                this.ShowVideoList = new ObservableCollection<VideoItem>();
                showVideos.Clear();
                showVideos = null;
            }
            ObservableCollection<VideoItem> videos = this.VideoList;
            ObservableCollection<CommentItem> comments = this.CommentList;
            this.VideoList = new ObservableCollection<VideoItem>();
            this.CommentList = new ObservableCollection<CommentItem>();
            comments.Clear();
            videos.Clear();
        }

        /// <summary>
        /// Acts only once a detail has loaded, that is, when VideoDetail.ID is non-empty. It plays
        /// navigateParam.VideoId, which for a show is the episode chosen by
        /// GetShowDetailsCompletedHelper. The play callback frees the busy signal. Any exception
        /// raised here is caught and discarded, so no message appears.
        /// </summary>
        private void PlayVideoCommandMethod() {
            try
            {
                if (!string.IsNullOrEmpty(VideoDetail.ID))
                {
                    RequestBusySignal();
                    InteractionService.PlayVideoAsync(navigateParam.VideoId, delegate {
                        RequestFreeSignal();
                    });
                    // Records a history entry whose reputation is cut to its first three
                    // characters. For example, "7.85" becomes "7.8" and "9" stays "9". The page's
                    // Reputation is updated to the same text.
                    VideoItem history = new VideoItem {
                        VideoId = this.navigateParam.VideoId,
                        Title = this.VideoDetail.Title
                    };
                    if (this.VideoDetail.Reputation.ToString().Length >= 3)
                    {
                        history.Reputation = this.VideoDetail.Reputation.ToString().Substring(0, 3);
                    }
                    else
                    {
                        history.Reputation = this.VideoDetail.Reputation.ToString();
                    }
                    this.Reputation = history.Reputation;
                    history.ThumbnailUrl = this.VideoDetail.ImageHDSource;
                    history.InfoValue = this.VideoDetail.PlayCount;
                    StorageService.GetInstance().SaveData(history);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A video already voted up or down in the local history is refused with a message before
        /// any request is sent. The message depends on the earlier vote, not on the new option.
        /// </summary>
        private void EvaluateVideoCommandMethod(EvaluateOptions option) {
            if (StorageService.GetInstance().UpHistoryExists(VideoDetail.ID))
            {
                InteractionService.ShowMessageBox("您已经顶过");
                return;
            }
            if (StorageService.GetInstance().DownHistoryExists(VideoDetail.ID))
            {
                InteractionService.ShowMessageBox("您已经踩过");
                return;
            }
            // Stored in the field so EvaluateVideoCompletedHelper can tell which counter and which
            // history to update.
            this.evaluateOption = option;
            EvaluateVideoArgs args = new EvaluateVideoArgs {
                EvaluateOption = this.evaluateOption,
                VideoId = this.navigateParam.VideoId
            };
            GalnetixService svc = new GalnetixService();
            svc.EvaluateVideoBegin += EvaluateVideoBeginHelper;
            svc.EvaluateVideoCompleted += EvaluateVideoCompletedHelper;
            svc.EvaluateVideoAsync(args);
        }

        /// <summary>
        /// Sends the current video id. AddFavoriteVideoCompletedHelper reports success and each
        /// failure code.
        /// </summary>
        private void AddFavoriteCommandMethod() {
            AddOrRemoveVideoArgs args = new AddOrRemoveVideoArgs {
                VideoId = this.navigateParam.VideoId
            };
            GalnetixService svc = new GalnetixService();
            svc.AddFavoriteVideoBegin += AddFavoriteVideoBeginHelper;
            svc.AddFavoriteVideoCompleted += AddFavoriteVideoCompletedHelper;
            svc.AddFavoriteVideoAsync(args);
        }

        /// <summary>
        /// Checks in order: non-blank text, a loaded detail, then a logged-in user. The first check
        /// that fails shows its resource message, and nothing is sent.
        /// </summary>
        private void NewCommentCommandMethod(string content) {
            if (string.IsNullOrWhiteSpace(content))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu13);
                return;
            }
            if (string.IsNullOrEmpty(VideoDetail.ID))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu12);
                return;
            }
            if (!UserLoginSession.CheckIsUserLogin())
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu11);
                return;
            }
            NewCommentArgs args = new NewCommentArgs {
                VideoId = this.navigateParam.VideoId,
                Content = content
            };
            // Each pending comment gets an id of its own, also with the stored UUID present, so the
            // completion handler updates the item its reply belongs to.
            if (IsolatedStorageSettings.ApplicationSettings.Contains("UUID"))
            {
                args.CommentTempId = IsolatedStorageSettings.ApplicationSettings["UUID"].ToString() + Guid.NewGuid().ToString();
            }
            else
            {
                args.CommentTempId = Guid.NewGuid().ToString();
            }
            // The request is sent before the pending item is added. The item shows a grey status
            // message and carries the temporary id, which NewCommentCompletedHelper uses to find
            // it again.
            GalnetixService svc = new GalnetixService();
            svc.NewCommentBegin += NewCommentBeginHelper;
            svc.NewCommentCompleted += NewCommentCompletedHelper;
            svc.NewCommentAsync(args);
            CommentItem comment = new CommentItem {
                Content = args.Content,
                Name = AppResources.TiShiYu8,
                Time = AppResources.TiShiYu9,
                IsMyComment = true,
                ErrorMessage = AppResources.TiShiYu10,
                ErrorMessageColor = new SolidColorBrush(Colors.LightGray),
                CommentId = args.CommentTempId
            };
            this.CommentList.Add(comment);
            // Raises the same event as the first comment page, so the view treats the new pending
            // item like a fresh list.
            if (CommentListFirstLoaded != null)
            {
                CommentListFirstLoaded(this, null);
            }
        }

        /// <summary>
        /// Opens the browser on a share page. Its query carries the video id, the HTML-encoded
        /// title and the HD image address.
        /// </summary>
        private void ShareToSinaCommandMethod() {
            new WebBrowserTask {
                Uri = new Uri(string.Format("http://v.t.sina.com.cn/share/share.php?appkey=YOUR_SINA_APP_KEY&url=http://v.video.example/v_show/id_{0}.html&title={1}&ralateUid=YOUR_SINA_UID&source=VideoSite&sourceUrl=http%3A%2F%2Fwww.video.example%2F&content=utf8&pic={2}", this.navigateParam.VideoId, HttpUtility.HtmlEncode(this.navigateParam.VideoTitle), this.VideoDetail.ImageHDSource))
            }.Show();
        }

        /// <summary>
        /// Queues the current video for local download as a waiting entry at progress 0 of 100. Any
        /// exception along the way is caught and discarded.
        /// </summary>
        private void DownLoadVideoMethod() {
            try
            {
                if (this.navigateParam.VideoId != "")
                {
                    LocalVideoList local = new LocalVideoList {
                        VideoId = this.navigateParam.VideoId,
                        VideoTitle = this.navigateParam.VideoTitle,
                        MaxVideoProcess = 100,
                        VideoProcess = 0,
                        Status = DownLoadStatus.Wait,
                        PlayVideoTime = "等待缓存",
                        Begin = true
                    };
                    // Shows take their duration from ShowDetail.ShowLength. Plain videos reuse the
                    // text already built in VideoDetail.InfoValue.
                    if (IsShow)
                    {
                        // The TimeSpan text always starts with hh:mm:ss, and the first eight
                        // characters keep just that. For example, 2730.5 seconds gives
                        // "00:45:30.5000000", which becomes "00:45:30".
                        local.VideoTime = TimeSpan.FromSeconds(ShowDetail.ShowLength).ToString().Substring(0, 8);
                    }
                    else
                    {
                        local.VideoTime = VideoDetail.InfoValue;
                    }
                    local.ImageUrl = VideoDetail.ImageHDSource;
                    // Any empty field abandons the request without a message. This happens, for
                    // example, while the detail has not yet loaded its image address.
                    if (local.VideoId == "" || local.ImageUrl == "" || local.VideoTitle == "" || local.VideoTime == "")
                    {
                        return;
                    }
                    // An id already in the completed list, compared case-insensitively, gets a
                    // message on the UI thread and stops. The pending list is then checked the
                    // same way.
                    LocalVideoList finish = ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.FirstOrDefault((LocalVideoList item) => {
                        return item.VideoId.Equals(local.VideoId, StringComparison.CurrentCultureIgnoreCase);
                    });
                    if (finish != null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(delegate {
                            InteractionService.ShowMessageBox("该视频已缓存完成，请到本地视频观看。");
                        });
                        return;
                    }
                    LocalVideoList unfinish = ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.FirstOrDefault((LocalVideoList item) => {
                        return item.VideoId.Equals(local.VideoId, StringComparison.CurrentCultureIgnoreCase);
                    });
                    if (unfinish != null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(delegate {
                            InteractionService.ShowMessageBox("该视频已经在缓存列表中");
                        });
                        return;
                    }
                    // After saving, the local video count is refreshed on the UI thread. Any
                    // pending entry whose id equals the current video id then has its
                    // begin-download command run with that id.
                    StorageService.GetInstance().SaveDataLocal(local);
                    Deployment.Current.Dispatcher.BeginInvoke(delegate {
                        ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                    });
                    if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
                    {
                        for (int i = 0; i < ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count; i++)
                        {
                            if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].VideoId == this.navigateParam.VideoId)
                            {
                                ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].BeginDowndLoadCommand.Execute(this.navigateParam.VideoId);
                            }
                        }
                    }
                }
                else
                {
                    // Without a video id the user is told directly through MessageBox, and nothing
                    // is queued.
                    MessageBox.Show("没有获取到视频ID，无法获取缓存地址，暂不能缓存至本地");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads a pivot's data only while it is still empty, so revisiting a pivot does not reload
        /// it. Pivot 0 loads while VideoDetail.ID is empty. For channel 96 it first asks for the
        /// episode count, whose handler then loads the detail. Pivot 1 loads when both video lists
        /// are empty, and pivot 2 when no comment is listed. Any other index does nothing.
        /// </summary>
        protected virtual void PivotPanelChanged() {
            switch (this.PivotIndex)
            {
                case 0:
                {
                    if (string.IsNullOrEmpty(VideoDetail.ID))
                    {
                        if (this.navigateParam.ChannelId == "96")
                        {
                            GetShowsCountMethod();
                        }
                        else
                        {
                            LoadVideoDetailCommand.Execute(null);
                        }
                    }
                    return;
                }
                case 1:
                {
                    if (VideoList.Count == 0 && ShowVideoList.Count == 0)
                    {
                        LoadVideoCommand.Execute(null);
                    }
                    return;
                }
                case 2:
                {
                    if (CommentList.Count == 0)
                    {
                        LoadCommentsCommand.Execute(null);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Runs when a listed item asks to be shown on this page. After the reset, the arguments
        /// hold only the new video id and title, so IsShow is false and the video path is taken.
        /// Setting PivotIndex to 0 then starts the detail load.
        /// </summary>
        private void DetailPageUpdateHelper(object sender, DetailPageUpdateArgs e) {
            this.ClearPageDataCommandMethod();
            this.navigateParam.VideoId = e.VideoId;
            this.navigateParam.VideoTitle = e.VideoTitle;
            this.PivotIndex = 0;
        }

        /// <summary>
        /// Shows the navigation title at once. GetVideoDetailsCompletedHelper later replaces it
        /// with the server's title.
        /// </summary>
        private void LoadVideoDetailHelper() {
            this.Title = this.navigateParam.VideoTitle;
            VideoDetailArgs args = new VideoDetailArgs {
                VideoId = this.navigateParam.VideoId
            };
            GalnetixService svc = new GalnetixService();
            svc.GetVideoDetailsBegin += GetVideoDetailsBeginHelper;
            svc.GetVideoDetailsCompleted += GetVideoDetailsCompletedHelper;
            svc.GetVideoDetailsAsync(args);
        }

        /// <summary>
        /// Requests the show by its show id and shows the navigation title until
        /// GetShowDetailsCompletedHelper replaces it.
        /// </summary>
        private void LoadShowDetailHelper() {
            this.Title = this.navigateParam.VideoTitle;
            ShowDetailArgs args = new ShowDetailArgs {
                ShowId = this.navigateParam.ShowId
            };
            GalnetixService svc = new GalnetixService();
            svc.GetShowDetailsBegin += GetShowDetailsBeginHelper;
            svc.GetShowDetailsCompleted += GetShowDetailsCompletedHelper;
            svc.GetShowDetailsAsync(args);
        }

        /// <summary>
        /// Uses the same paging rule as comments, counted over VideoList and sent as Offset.
        /// </summary>
        private void LoadRelatedForVideosHelper() {
            RelatedVideoArgs args = new RelatedVideoArgs {
                VideoId = this.navigateParam.VideoId,
                PageSize = ViewModelLocator.MaxLoadNumber
            };
            args.Offset = this.VideoList.Count / args.PageSize + 1;
            GalnetixService svc = new GalnetixService();
            svc.GetRelatedVideosBegin += GetRelatedVideosBeginHelper;
            svc.GetRelatedVideosCompleted += GetRelatedVideosCompletedHelper;
            svc.GetRelatedVideosAsync(args);
        }

        /// <summary>
        /// Pages over ShowVideoList, sending the page number as PageIndex. For example, 20 episodes
        /// loaded with a page size of 20 request page 2.
        /// </summary>
        private void LoadRelatedForShowsHelper() {
            ShowVideoArgs args = new ShowVideoArgs {
                ShowId = this.navigateParam.ShowId,
                PageSize = ViewModelLocator.MaxLoadNumber
            };
            args.PageIndex = this.ShowVideoList.Count / args.PageSize + 1;
            GalnetixService svc = new GalnetixService();
            svc.GetShowVideosBegin += GetShowVideosBeginHelper;
            svc.GetShowVideosCompleted += GetShowVideosCompletedHelper;
            svc.GetShowVideosAsync(args);
        }

        /// <summary>
        /// Requests only the episode count for the show. svc_GetShowVideosCompletedCount then uses
        /// the result to decide whether the page treats the item as a show. The page index here is
        /// computed from VideoList, not from ShowVideoList.
        /// </summary>
        private void GetShowsCountMethod() {
            ShowVideoArgs args = new ShowVideoArgs {
                ShowId = this.navigateParam.ShowId,
                PageSize = ViewModelLocator.MaxLoadNumber
            };
            args.PageIndex = this.VideoList.Count / args.PageSize + 1;
            GalnetixService svc = new GalnetixService();
            svc.GetShowVideosBeginCount += svc_GetShowVideosBeginCount;
            svc.GetShowVideosCompletedCount += svc_GetShowVideosCompletedCount;
            svc.GetShowVideosAsyncCount(args);
        }

        /// <summary>
        /// Stores the count, then for channel 96 picks the pivot title and loads the detail. Total
        /// 1 gives the related title, and because IsShow is then false, a single-video load. Total
        /// 3 gives the episode title and a show load. Total 0, or any other channel, loads nothing
        /// here.
        /// </summary>
        private void svc_GetShowVideosCompletedCount(object sender, VideoItemResultArgs e) {
            this.RequestFreeSignal();
            this.Total = e.Total;
            if (this.navigateParam.ChannelId == "96" && this.Total == 1)
            {
                this.PivotRelatedTitle = "相关";
                this.LoadVideoDetailCommand.Execute(null);
            }
            if (this.navigateParam.ChannelId == "96" && this.Total > 1)
            {
                this.PivotRelatedTitle = "剧集";
                this.LoadVideoDetailCommand.Execute(null);
            }
        }

        private void svc_GetShowVideosBeginCount(object sender, ShowVideoArgs e) {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Raises the busy signal, which the matching completed handler frees.
        /// </summary>
        private void GetVideoDetailsBeginHelper(object sender, VideoDetailArgs e) {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Error handling: missing arguments or state, a failed request (split by the disconnect
        /// code), or an empty result each show one message and leave the blanked detail in place.
        /// Otherwise only the first result is used, and the whole mapping is inside a catch that
        /// discards exceptions.
        /// </summary>
        private void GetVideoDetailsCompletedHelper(object sender, VideoItemResultArgs<VideoDetailResult> e) {
            this.RequestFreeSignal();
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (!e.State.Success)
            {
                if (e.State.Code != (int)ErrorCode.Disconnect)
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu7 + Environment.NewLine);
                    return;
                }
                InteractionService.ShowMessageBox(AppResources.TiShiYu6);
                return;
            }
            if (e.Results == null || e.Results.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu5);
                return;
            }
            try
            {
                this.VideoDetail.Description = e.Results[0].Description;
                this.VideoDetail.ImageHDSource = e.Results[0].ImageHDSource;
                this.VideoDetail.PublishDate = e.Results[0].PublishDate;
                this.VideoDetail.Duration = e.Results[0].Duration;
                this.VideoDetail.TotalDown = e.Results[0].TotalDown;
                this.VideoDetail.TotalFavorites = e.Results[0].TotalFavorites;
                this.VideoDetail.TotalUp = e.Results[0].TotalUp;
                this.VideoDetail.ID = e.Results[0].ID;
                this.VideoDetail.Title = e.Results[0].Title;
                this.VideoDetail.InfoType = InfoType.Text;
                // The duration in seconds becomes TimeSpan text. For example, 125 becomes
                // "00:02:05".
                this.VideoDetail.InfoValue = TimeSpan.FromSeconds(e.Results[0].Duration).ToString();
                // The reputation is cut to three characters of its current-culture text, which
                // truncates rather than rounds. For example, 3.14159 gives "3.1", 10.5 gives "10."
                // and 9 stays "9".
                double rep = e.Results[0].Reputation;
                if (rep.ToString().Length >= 3)
                {
                    this.VideoDetail.Reputation = e.Results[0].Reputation.ToString().Substring(0, 3);
                }
                else
                {
                    this.VideoDetail.Reputation = e.Results[0].Reputation.ToString();
                }
                this.Reputation = this.VideoDetail.Reputation;
                this.VideoDetail.PlayCount = e.Results[0].PlayCount;
                // Notified once, after every field is set, so the view reads a complete detail.
                // The server title then replaces the navigation title.
                base.NotifyPropertyChanged("VideoDetail");
                this.Title = this.VideoDetail.Title;
            }
            catch
            {
            }
        }

        private void EvaluateVideoBeginHelper(object sender, EvaluateVideoArgs e) {
            this.RequestBusySignal();
        }

        /// <summary>
        /// On failure, both branches show the same message and nothing is stored. On success, the
        /// matching counter is raised locally without a refetch. The vote is also saved to local
        /// history, so EvaluateVideoCommandMethod refuses a second vote, and IsEvaluated becomes
        /// true.
        /// </summary>
        private void EvaluateVideoCompletedHelper(object sender, VideoItemResultArgs<object> e) {
            this.RequestFreeSignal();
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (!e.State.Success)
            {
                if (e.State.Code != (int)ErrorCode.Disconnect)
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu3);
                }
                else
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu3);
                }
                return;
            }
            switch (this.evaluateOption)
            {
                case EvaluateOptions.Up:
                {
                    this.VideoDetail.TotalUp++;
                    break;
                }
                case EvaluateOptions.Down:
                {
                    this.VideoDetail.TotalDown++;
                    break;
                }
            }
            this.NotifyPropertyChanged(() => this.VideoDetail);
            if (this.evaluateOption == EvaluateOptions.Up)
            {
                StorageService.GetInstance().UpHistorySave(VideoDetail.ID);
                this.IsEvaluated = true;
                InteractionService.ShowMessageBox("顶成功");
            }
            if (this.evaluateOption != EvaluateOptions.Down)
            {
                return;
            }
            StorageService.GetInstance().DownHistorySave(VideoDetail.ID);
            this.IsEvaluated = true;
            InteractionService.ShowMessageBox("踩成功");
        }

        /// <summary>
        /// CanLoadVideo stays false while a page is in flight. The completed handler sets it back
        /// to true before any other check.
        /// </summary>
        private void GetRelatedVideosBeginHelper(object sender, RelatedVideoArgs e) {
            this.RequestBusySignal();
            this.CanLoadVideo = false;
        }

        /// <summary>
        /// Errors go to ErrorHandlerRelatedVideos instead of a message box. A failed request offers
        /// a retry that reruns LoadVideoCommand. An empty first page shows the no-results error
        /// with its own retry. A missing state shows an error without a retry.
        /// </summary>
        private void GetRelatedVideosCompletedHelper(object sender, VideoItemResultArgs e) {
            this.RequestFreeSignal();
            this.CanLoadVideo = true;
            if (e == null || e.State == null)
            {
                this.ErrorHandlerRelatedVideos.Reset();
                this.ErrorHandlerRelatedVideos.HasError = true;
                this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (!e.State.Success)
            {
                if (e.State.Code != (int)ErrorCode.Disconnect)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu15;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu16;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                }
                else
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu15;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu16;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                }
                return;
            }
            // Empty results on a later page fall through with nothing added, which hides the
            // load-more command below.
            if (e.Results == null || e.Results.Length <= 0)
            {
                if (this.VideoList.Count == 0)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu17;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu18;
                    this.ErrorHandlerRelatedVideos.ErrorDetail = AppResources.TiShiYu19;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                    return;
                }
            }
            // Counted before adding, so a page that adds nothing can be detected.
            int videosCountStart = this.VideoList.Count;
            int added = 0;
            try
            {
                // A null result array on a later page becomes an empty one, so the loop and the
                // checks below still run.
                VideoItemResult[] results = e.Results ?? new VideoItemResult[0];
                for (int i = 0; i < results.Length; i++)
                {
                    VideoItemResult result = results[i];
                    VideoItem item = new VideoItem();
                    // Each item subscribes to DetailPageUpdateHelper, so choosing it reloads this
                    // page for that video instead of opening a new one.
                    item.DetailPageUpdate += new EventHandler<DetailPageUpdateArgs>(this.DetailPageUpdateHelper);
                    item.Duration = result.Duration;
                    item.InfoValue = result.PlayCount;
                    item.Reputation = result.Reputation.ToString();
                    item.ThumbnailUrl = result.ThumbnailUrl;
                    item.Title = result.Title;
                    item.VideoId = result.VideoId;
                    item.InfoType = InfoType.PlayCount;
                    item.PageSource = PageSource.DetailPage;
                    // Items whose video id is already listed are skipped, so overlapping pages do
                    // not duplicate entries.
                    if (this.VideoList.Where((VideoItem x) => {
                        return x.VideoId == item.VideoId;
                    }).Count() == 0)
                    {
                        this.VideoList.Add(item);
                        added++;
                    }
                }
                // The load-more command is hidden when the page was short, when fewer than a full
                // page were new, or when nothing was added. Example with a page size of 20: 20
                // results, of which 3 were already listed, add 17 and hide it.
                if (results.Length < ViewModelLocator.MaxLoadNumber || added < ViewModelLocator.MaxLoadNumber || videosCountStart == this.VideoList.Count)
                {
                    this.LoadVideoCommandVisible = false;
                }
                // A successful page clears any earlier error shown in the pivot.
                if (this.ErrorHandlerRelatedVideos.HasError)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                }
            }
            catch
            {
            }
        }

        private void GetShowVideosBeginHelper(object sender, ShowVideoArgs e) {
            this.RequestBusySignal();
            this.CanLoadVideo = false;
        }

        /// <summary>
        /// Same flow as GetRelatedVideosCompletedHelper, but over ShowVideoList. The
        /// empty-first-page error needs both lists empty, and items get a truncated reputation and
        /// episode-style titles.
        /// </summary>
        private void GetShowVideosCompletedHelper(object sender, VideoItemResultArgs e) {
            this.RequestFreeSignal();
            this.CanLoadVideo = true;
            if (e == null || e.State == null)
            {
                this.ErrorHandlerRelatedVideos.Reset();
                this.ErrorHandlerRelatedVideos.HasError = true;
                this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (!e.State.Success)
            {
                if (e.State.Code != (int)ErrorCode.Disconnect)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu15;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu16;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                }
                else
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu15;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu16;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                }
                return;
            }
            if (e.Results == null || e.Results.Length <= 0)
            {
                if (this.VideoList.Count == 0 && this.ShowVideoList.Count == 0)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                    this.ErrorHandlerRelatedVideos.HasError = true;
                    this.ErrorHandlerRelatedVideos.ErrorTitle = AppResources.TiShiYu17;
                    this.ErrorHandlerRelatedVideos.ShowReDoCommand = true;
                    this.ErrorHandlerRelatedVideos.ReDoCommandTitle = AppResources.TiShiYu18;
                    this.ErrorHandlerRelatedVideos.ErrorDetail = AppResources.TiShiYu19;
                    this.ErrorHandlerRelatedVideos.ReDoCommand = new ActionCommand(delegate {
                        this.LoadVideoCommand.Execute(null);
                    });
                    return;
                }
            }
            int videosCountStart = this.ShowVideoList.Count;
            int added = 0;
            try
            {
                VideoItemResult[] results = e.Results ?? new VideoItemResult[0];
                for (int i = 0; i < results.Length; i++)
                {
                    VideoItemResult result = results[i];
                    VideoItem item = new VideoItem();
                    item.DetailPageUpdate += new EventHandler<DetailPageUpdateArgs>(this.DetailPageUpdateHelper);
                    item.Duration = result.Duration;
                    item.InfoValue = result.PlayCount;
                    double rep = result.Reputation;
                    if (rep.ToString().Length >= 3)
                    {
                        item.Reputation = result.Reputation.ToString().Substring(0, 3);
                    }
                    else
                    {
                        item.Reputation = result.Reputation.ToString();
                    }
                    item.ThumbnailUrl = result.ThumbnailUrl;
                    // A non-empty stage value replaces the title. Channels 97 and 100 wrap it as
                    // 第{0}集, so stage "12" gives "第12集". Channel 85 shows it as is. For other
                    // channels, the category text picks the raw or the wrapped form, and any other
                    // category keeps the server title.
                    if (result.Videostage != "")
                    {
                        if (this.navigateParam.ChannelId == "97" || this.navigateParam.ChannelId == "100")
                        {
                            item.Title = "第" + result.Videostage + "集";
                        }
                        else if (this.navigateParam.ChannelId == "85")
                        {
                            item.Title = result.Videostage;
                        }
                        else if (result.Cats == "综艺")
                        {
                            item.Title = result.Videostage;
                        }
                        else if (result.Cats == "电视剧")
                        {
                            item.Title = "第" + result.Videostage + "集";
                        }
                        else
                        {
                            item.Title = result.Title;
                        }
                    }
                    else
                    {
                        item.Title = result.Title;
                    }
                    item.VideoId = result.VideoId;
                    item.InfoType = InfoType.PlayCount;
                    item.PageSource = PageSource.DetailPage;
                    if (this.ShowVideoList.Where((VideoItem x) => {
                        return x.VideoId == item.VideoId;
                    }).Count() == 0)
                    {
                        this.ShowVideoList.Add(item);
                        added++;
                    }
                }
                if (results.Length < ViewModelLocator.MaxLoadNumber || added < ViewModelLocator.MaxLoadNumber || videosCountStart == this.ShowVideoList.Count)
                {
                    this.LoadVideoCommandVisible = false;
                }
                if (this.ErrorHandlerRelatedVideos.HasError)
                {
                    this.ErrorHandlerRelatedVideos.Reset();
                }
            }
            catch
            {
            }
        }

        private void GetCommentsBeginHelper(object sender, CommentArgs e) {
            this.RequestBusySignal();
            this.CanLoadComments = false;
        }

        /// <summary>
        /// Clears any earlier comment error first. A missing or failed response returns silently
        /// with the list unchanged. A null result array hides the load-more command.
        /// </summary>
        private void GetCommentsCompletedHelper(object sender, VideoItemResultArgs<CommentResult> e) {
            this.RequestFreeSignal();
            this.CanLoadComments = true;
            if (this.ErrorHandlerComments.HasError)
            {
                this.ErrorHandlerComments.Reset();
            }
            if (e == null || e.State == null)
            {
                return;
            }
            if (!e.State.Success)
            {
                return;
            }
            if (e.Results == null)
            {
                this.ShowLoadCommentsCommand = false;
                return;
            }
            int commentsCountStart = this.CommentList.Count;
            string userName = UserLoginSession.GetUserName();
            try
            {
                CommentResult[] commentResults = e.Results;
                for (int i = 0; i < commentResults.Length; i++)
                {
                    CommentResult commentResult = commentResults[i];
                    // The total is taken from the first result while CommentTotal is 0. After that
                    // it changes only through the reset or a posted comment.
                    if (this.CommentTotal == 0)
                    {
                        this.CommentTotal = commentResult.CommentTotal;
                    }
                    // Comments whose author name equals the logged-in user's name, ignoring case,
                    // are shown under the own-name resource and flagged as the user's.
                    CommentItem commentItem = new CommentItem {
                        CommentId = commentResult.CommentId,
                        Content = commentResult.Content,
                        Name = (string.Equals(commentResult.Name, userName, StringComparison.CurrentCultureIgnoreCase) ? AppResources.TiShiYu8 : commentResult.Name),
                        CommentSource = commentResult.CommentSource,
                        Time = commentResult.Time,
                        UserId = commentResult.UserId,
                        IsMyComment = string.Equals(commentResult.Name, userName, StringComparison.CurrentCultureIgnoreCase)
                    };
                    // Comment ids already listed are skipped. Each new comment is inserted at the
                    // top, so results A, B, C end up above the earlier items in the order C, B, A.
                    int currentCommitedComments = this.CommentList.Where((CommentItem x) => {
                        return x.CommentId == commentItem.CommentId;
                    }).Count();
                    if (currentCommitedComments == 0)
                    {
                        this.CommentList.Insert(0, commentItem);
                    }
                }
                // Hides the load-more command once the shown count equals the total, for example
                // 35 shown of 35.
                if (this.CommentTotal == this.CommentList.Count)
                {
                    this.ShowLoadCommentsCommand = false;
                }
                // Still empty after a successful page means the video has no comments, which is
                // shown as an error title in the comment pivot.
                if (this.CommentList.Count == 0)
                {
                    this.ErrorHandlerComments.Reset();
                    this.ErrorHandlerComments.HasError = true;
                    this.ErrorHandlerComments.ErrorTitle = AppResources.TiShiYu20;
                }
                // The first page raises CommentListFirstLoaded and later pages raise
                // CommentListLoaded, each only when a handler is attached.
                if (commentsCountStart == 0)
                {
                    if (this.CommentListFirstLoaded != null)
                    {
                        this.CommentListFirstLoaded(this, null);
                    }
                }
                else if (this.CommentListLoaded != null)
                {
                    this.CommentListLoaded(this, null);
                }
            }
            catch
            {
            }
        }

        private void AddFavoriteVideoBeginHelper(object sender, AddOrRemoveVideoArgs e) {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Maps failure codes to messages. Code -2 and code -4 each have their own message, and
        /// every other code, listed or not, shows the generic one. Success raises the main page's
        /// favourite count by one locally, without refetching.
        /// </summary>
        private void AddFavoriteVideoCompletedHelper(object sender, VideoItemResultArgs<object> e) {
            this.RequestFreeSignal();
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (!e.State.Success)
            {
                switch (e.State.Code)
                {
                    case -7:
                    case -6:
                    case -5:
                    {
                        InteractionService.ShowMessageBox(AppResources.TiShiYu21);
                        break;
                    }
                    case -4:
                    {
                        InteractionService.ShowMessageBox(AppResources.TiShiYu23);
                        break;
                    }
                    case -3:
                    case -1:
                    {
                        InteractionService.ShowMessageBox(AppResources.TiShiYu21);
                        break;
                    }
                    case -2:
                    {
                        InteractionService.ShowMessageBox(AppResources.TiShiYu22);
                        break;
                    }
                    default:
                    {
                        InteractionService.ShowMessageBox(AppResources.TiShiYu21);
                        break;
                    }
                }
                return;
            }
            ++ViewModelLocator.MainPage.UserSession.FavoriteVideoCount;
            InteractionService.ShowMessageBox(AppResources.TiShiYu1);
        }

        private void NewCommentBeginHelper(object sender, NewCommentArgs e) {
            this.RequestBusySignal();
        }

        private void NewCommentCompletedHelper(object sender, NewCommentResultArgs e) {
            this.RequestFreeSignal();
            // A reply without its temporary id cannot be matched to a pending item, so it only
            // shows the generic message.
            if (e == null || e.State == null || string.IsNullOrEmpty(e.CommentTempId))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            // Finds the pending item by the temporary id echoed in the reply, ignoring case. A
            // reply that matches no listed item, for example after the page was cleared, changes
            // nothing.
            var matches = this.CommentList.Where((CommentItem x) => {
                return string.Equals(x.CommentId, e.CommentTempId, StringComparison.CurrentCultureIgnoreCase);
            }).ToList();
            if (matches.Count() > 0)
            {
                // On success the status message is cleared and CommentTotal rises by one, which
                // also refreshes CommentMessage. On failure the server's description is shown in
                // orange, and the item stays listed.
                if (e.State.Success)
                {
                    var item = matches[0];
                    item.ErrorMessage = string.Empty;
                    this.CommentTotal++;
                }
                else
                {
                    var item = matches[0];
                    item.ErrorMessage = e.State.Description;
                    item.ErrorMessageColor = new SolidColorBrush(Colors.Orange);
                }
            }
        }

        private void GetShowDetailsBeginHelper(object sender, ShowDetailArgs e) {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Hides the play button before any result check, so even a failed show load leaves it
        /// hidden. Error handling matches GetVideoDetailsCompletedHelper, and exceptions in the
        /// mapping are caught and discarded.
        /// </summary>
        private void GetShowDetailsCompletedHelper(object sender, VideoItemResultArgs<ShowDetailResult> e) {
            this.RequestFreeSignal();
            this.IsVisilibityPlayButton = false;
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (!e.State.Success)
            {
                if (e.State.Code != (int)ErrorCode.Disconnect)
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu7);
                }
                else
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu6);
                }
                return;
            }
            if (e.Results == null || e.Results.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu5);
                return;
            }
            try
            {
                this.ShowDetail.Description = "       " + e.Results[0].Description;
                this.ShowDetail.ImageHDSource = e.Results[0].ImageHDSource.Replace("/0", "/1");
                this.ShowDetail.PublishDate = e.Results[0].CreateTime;
                this.ShowDetail.TotalDown = e.Results[0].TotalDown;
                this.ShowDetail.TotalFavorites = e.Results[0].TotalFavorites;
                this.ShowDetail.TotalUp = e.Results[0].TotalUp;
                this.ShowDetail.ID = e.Results[0].ID;
                this.ShowDetail.Title = e.Results[0].Title;
                this.ShowDetail.ShowLength = e.Results[0].ShowLength;
                // Reputation is truncated to three characters, as for videos. For example, 8.76
                // gives "8.7".
                double repShow = e.Results[0].Reputation;
                if (repShow.ToString().Length >= 3)
                {
                    this.ShowDetail.Reputation = e.Results[0].Reputation.ToString().Substring(0, 3);
                }
                else
                {
                    this.ShowDetail.Reputation = e.Results[0].Reputation.ToString();
                }
                this.Reputation = this.ShowDetail.Reputation.ToString();
                this.ShowDetail.PlayCount =  e.Results[0].PlayCount;
                this.ShowDetail.FirstVideoId = e.Results[0].FirstVideoId;
                this.ShowDetail.LastVideoId = e.Results[0].LastVideoId;
                // Points the navigation video id at an episode, so play, comments, voting, sharing
                // and download act on it. The first episode is used when known. For channel 85 a
                // known last episode overrides it.
                if (this.ShowDetail.FirstVideoId != "")
                {
                    this.navigateParam.VideoId = this.ShowDetail.FirstVideoId;
                }
                if (this.navigateParam.ChannelId == "85" && this.ShowDetail.LastVideoId != "")
                {
                    this.navigateParam.VideoId = this.ShowDetail.LastVideoId;
                }
                this.ShowDetail.EpisodeTotalNumber = e.Results[0].EpisodeTotalNumber;
                this.ShowDetail.LastEpisodeNumber = e.Results[0].LastEpisodeNumber;
                this.ShowDetail.TotalComment = e.Results[0].ShowTotalComment;
                this.ShowDetail.InfoType = InfoType.Text;
                // When the total and latest episode numbers match, for example "24" and "24", the
                // text reads "24 集全". Otherwise, channel 85 shows 更新到 followed by the latest
                // number, and other channels show 更新至第 n 集.
                if (this.ShowDetail.EpisodeTotalNumber == this.ShowDetail.LastEpisodeNumber)
                {
                    if (this.ShowDetail.EpisodeTotalNumber == "1")
                    {
                        this.ShowDetail.InfoValue = string.Format("{0} 集全", this.ShowDetail.EpisodeTotalNumber);
                    }
                    else
                    {
                        this.ShowDetail.InfoValue = string.Format("{0} 集全", this.ShowDetail.EpisodeTotalNumber);
                    }
                }
                else if (this.navigateParam.ChannelId == "85")
                {
                    this.ShowDetail.InfoValue = string.Format("更新到 {0}", this.ShowDetail.LastEpisodeNumber);
                }
                else
                {
                    this.ShowDetail.InfoValue = string.Format("更新至第 {0} 集", this.ShowDetail.LastEpisodeNumber);
                }
                // Assigning the show detail as VideoDetail lets bindings, the ID check in
                // PlayVideoCommandMethod and tombstone saving use one object. VideoDetail.ID then
                // holds the show id.
                this.VideoDetail = this.ShowDetail;
                this.Title = this.ShowDetail.Title;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies page state into application settings. Text values are written only when not
        /// empty, and lists only when they have items. The load flags and the pivot index are
        /// always written, and they are read from ViewModelLocator.DetailPage rather than from this
        /// instance.
        /// </summary>
        public void SaveTombstoneDetail() {
            if (this.Title != "")
            {
                IsolatedStorageSettings.ApplicationSettings["DetailTitle"] = this.Title;
            }
            if (this.VideoDetail.ImageHDSource != "")
            {
                IsolatedStorageSettings.ApplicationSettings["DetailImageUrl"] = this.VideoDetail.ImageHDSource;
            }
            if (this.VideoDetail.Description != "")
            {
                IsolatedStorageSettings.ApplicationSettings["DetailVideoDetail"] = this.VideoDetail.Description;
            }
            if (this.VideoDetail.Reputation != "")
            {
                IsolatedStorageSettings.ApplicationSettings["DetailReputation"] = this.VideoDetail.Reputation;
            }
            if (this.VideoList.Count > 0)
            {
                IsolatedStorageSettings.ApplicationSettings["DetailVideoList"] = this.VideoList;
            }
            if (this.ShowVideoList.Count > 0)
            {
                IsolatedStorageSettings.ApplicationSettings["DetailShowList"] = this.ShowVideoList;
            }
            // These three keys are written on every save, so after any save a restore finds them.
            IsolatedStorageSettings.ApplicationSettings["DetailVisible"] = ViewModelLocator.DetailPage.CanLoadVideo;
            IsolatedStorageSettings.ApplicationSettings["DetailCommandVisible"] = ViewModelLocator.DetailPage.LoadVideoCommandVisible;
            IsolatedStorageSettings.ApplicationSettings["DetailPivot"] = ViewModelLocator.DetailPage.PivotIndex;
        }

        /// <summary>
        /// Reads each saved key into ViewModelLocator.DetailPage. Text and list keys are removed
        /// after reading, so they are restored at most once. The flag and pivot keys stay in
        /// settings. DetailCommandVisible is read only when DetailVisible exists, since a save
        /// writes both together.
        /// </summary>
        public void RestoreTomstoneDetail() {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailTitle"))
            {
                ViewModelLocator.DetailPage.Title = IsolatedStorageSettings.ApplicationSettings["DetailTitle"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailTitle");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailImageUrl"))
            {
                ViewModelLocator.DetailPage.VideoDetail.ImageHDSource = IsolatedStorageSettings.ApplicationSettings["DetailImageUrl"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailImageUrl");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailVideoDetail"))
            {
                ViewModelLocator.DetailPage.VideoDetail.Description = IsolatedStorageSettings.ApplicationSettings["DetailVideoDetail"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailVideoDetail");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailReputation"))
            {
                ViewModelLocator.DetailPage.VideoDetail.Reputation = IsolatedStorageSettings.ApplicationSettings["DetailReputation"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailReputation");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailVideoList"))
            {
                ViewModelLocator.DetailPage.VideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["DetailVideoList"];
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailVideoList");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailShowList"))
            {
                ViewModelLocator.DetailPage.ShowVideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["DetailShowList"];
                IsolatedStorageSettings.ApplicationSettings.Remove("DetailShowList");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailVisible"))
            {
                ViewModelLocator.DetailPage.CanLoadVideo = (bool)IsolatedStorageSettings.ApplicationSettings["DetailVisible"];
                ViewModelLocator.DetailPage.LoadVideoCommandVisible = (bool)IsolatedStorageSettings.ApplicationSettings["DetailCommandVisible"];
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("DetailPivot"))
            {
                // Setting the pivot runs PivotPanelChanged, which loads that pivot's data only
                // while it is still empty, so restored lists are kept.
                ViewModelLocator.DetailPage.PivotIndex = (int)IsolatedStorageSettings.ApplicationSettings["DetailPivot"];
            }
        }
    }
}
