/*
 * Backs the app's main pivot page: it exposes bindable lists of latest videos, slideshow posters,
 * channels and search words, plus commands that load them or open other pages. Most loads follow
 * one pattern: a command creates a fresh GalnetixService, attaches a Begin handler that raises the
 * busy signal and a Completed handler that clears it, checks State and Results, then fills an
 * ObservableCollection. PageLoadedCommand drives the first load and fetches only lists that are
 * still empty. Poster loading starts a timer that advances the slideshow on the UI dispatcher, and
 * Cleanup disposes it. At runtime the constructor also wires change handlers that keep the shared
 * UserSession counters current.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Galnetix.Online.EventArguments;
using Galnetix.Online;
using Galnetix.Services;
using Galnetix.Models;
using System.Windows.Threading;
using System.Threading;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Phone.Tasks;
namespace Galnetix.ViewModels
{
    /// <summary>
    /// The collection properties below are created lazily on first read, so bindings and the load
    /// helpers can add to them without null checks; assigning a whole new collection raises a
    /// change notification, while Add and Clear on the existing one rely on ObservableCollection's
    /// own events.
    /// </summary>
    public class MainPageViewModel : ViewModel
    {
        private string title;
        /// <summary>
        /// 获取或设置Pivot的标题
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

        private bool canLoadVideo;
        /// <summary>
        /// 获取或设置一个值,表示当前是否可以加载新的视频,防止重复加载
        /// </summary>
        public bool CanLoadVideo
        {
            get { return canLoadVideo; }
            // LoadVideoMethodBeginHelper sets this to false when a latest-video request starts,
            // and LoadVideoMethodCompletedHelper sets it back to true before any result checks, so
            // it returns to true whatever the response.
            set { canLoadVideo = value; NotifyPropertyChanged("CanLoadVideo"); }
        }

        private ErrorControlHandler errorHandlerLoadRecommendVideo;
        /// <summary>
        /// The getter builds a default handler on first read, so a binding to this property never
        /// receives null.
        /// </summary>
        public ErrorControlHandler ErrorHandlerLoadRecommendVideo
        {
            get
            {
                if (errorHandlerLoadRecommendVideo == null)
                {
                    errorHandlerLoadRecommendVideo = new ErrorControlHandler();
                }
                return errorHandlerLoadRecommendVideo;
            }
            set
            {
                errorHandlerLoadRecommendVideo = value;
                NotifyPropertyChanged(() => ErrorHandlerLoadRecommendVideo);
            }
        }


        private ErrorControlHandler errorHandlerLoadChannels;
        /// <summary>
        /// GetChannelListCompletedHelper fills this with the error title and retry command after a
        /// failed channel load, and resets it after a successful one.
        /// </summary>
        public ErrorControlHandler ErrorHandlerLoadChannels
        {
            get
            {
                if (errorHandlerLoadChannels == null)
                {
                    errorHandlerLoadChannels = new ErrorControlHandler();
                }
                return errorHandlerLoadChannels;
            }
            set
            {
                errorHandlerLoadChannels = value;
                NotifyPropertyChanged(() =>ErrorHandlerLoadChannels);
            }
        }


        /// <summary>
        /// 获取一个值，指示用户是否登录,
        /// 如果未登录，则显示登录字样，
        /// 否则显示用户退出
        /// </summary>
        public string LoginLogoutText
        {
            get
            {
                bool isLogin = UserLoginSession.CheckIsUserLogin();
                if (isLogin)
                {
                    return "用户退出";
                }
                else
                {
                    return "登录/注册";
                }
            }
            // The assigned value is discarded; the setter only raises the notification so bindings
            // read the getter again and pick up the current login state, which is why
            // LoginLogoutCommandMethod assigns null here.
            set
            {
                NotifyPropertyChanged("LoginLogoutText");
            }
        }


        /// <summary>
        /// The getter reads the name from UserLoginSession on each call, and like LoginLogoutText
        /// the setter ignores its value and only raises the notification.
        /// </summary>
        public string UserNameText
        {
            get
            {
                return UserLoginSession.GetUserName();
            }
            set
            {
                NotifyPropertyChanged("UserNameText");
            }
        }


        private UserSession userSession;

        /// <summary>
        /// On first read the session is created with IsUserLogin taken from UserLoginSession; later
        /// login changes reach it only through explicit assignments such as the one in
        /// LoginLogoutCommandMethod.
        /// </summary>
        public UserSession UserSession
        {
            get
            {
                if (userSession == null)
                {
                    userSession = new UserSession();
                    userSession.IsUserLogin =UserLoginSession.CheckIsUserLogin();
                }
                return userSession;
            }
            set
            {
                userSession = value;
                NotifyPropertyChanged("UserSession");
            }
        }



        private ObservableCollection<PosterItem> hotTodayList;
        /// <summary>
        /// 获取或设置视频集合
        /// </summary>
        public ObservableCollection<PosterItem> HotTodayList
        {
            get
            {
                if (hotTodayList == null)
                {
                    hotTodayList = new ObservableCollection<PosterItem>();
                }
                return hotTodayList;
            }
            set
            {
                hotTodayList = value;
                NotifyPropertyChanged(() => HotTodayList);
            }
        }

        private bool loadVideoCommandVisible;
        /// <summary>
        /// 加载更多的命令状态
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

        private ObservableCollection<ChannelItem> channelList;
        /// <summary>
        /// 获取或设置视频分类集合
        /// </summary>
        public ObservableCollection<ChannelItem> ChannelList
        {
            get
            {
                if (channelList == null)
                {
                    channelList = new ObservableCollection<ChannelItem>();
                }
                return channelList;
            }
            set
            {
                channelList = value;
                NotifyPropertyChanged(() => ChannelList);
            }
        }

        private ObservableCollection<SearchItem> searchWordList;
        /// <summary>
        /// 搜索关键词列表
        /// </summary>
        public ObservableCollection<SearchItem> SearchWordList
        {
            get
            {
                if (searchWordList == null)
                {
                    searchWordList = new ObservableCollection<SearchItem>();
                }
                return searchWordList;
            }
            set
            {
                searchWordList = value;
                NotifyPropertyChanged(() => SearchWordList);
            }
        }

        /// <summary>
        /// 获取幻灯片中当前索引所对应的视频项,
        /// 如果索引超过边界，则返回空值
        /// </summary>
        public PosterItem CurrentPoster
        {
            // Returns null instead of throwing when the index is outside the poster list, for
            // example -1 after CurrentPosterIndex was set on an empty list.
            get
            {
                if (this.CurrentPosterIndex < 0)
                {
                    return null;
                }
                if (this.CurrentPosterIndex >= this.PosterList.Count)
                {
                    return null;
                }
                return this.PosterList[this.CurrentPosterIndex];
            }
        }

        private PosterIndexCountPair posterIndexCount;
        /// <summary>
        /// The same pair instance is mutated by the CurrentPosterIndex setter, so this setter
        /// raises no notification; the notification comes from the CurrentPosterIndex setter after
        /// it updates Index and Count.
        /// </summary>
        public PosterIndexCountPair PosterIndexCount
        {
            get
            {
                if (posterIndexCount == null)
                {
                    posterIndexCount = new PosterIndexCountPair();
                }
                return posterIndexCount;
            }
            set
            {
                posterIndexCount = value;
            }
        }

        private ObservableCollection<PosterItem> posterList;
        /// <summary>
        /// 幻灯片的海报列表
        /// </summary>
        public ObservableCollection<PosterItem> PosterList
        {
            get
            {
                if (posterList == null)
                {
                    posterList = new ObservableCollection<PosterItem>();
                }
                return posterList;
            }
            set
            {
                posterList = value;
                NotifyPropertyChanged(() => PosterList);
            }
        }

        private int currentPosterIndex;
        /// <summary>
        /// 获取或设置当前幻灯片的索引
        /// </summary>
        public int CurrentPosterIndex
        {
            get { return currentPosterIndex; }
            // The index wraps around in both directions: with 10 posters, setting -1 stores 9 and
            // setting 10 stores 0, so the previous and next commands cycle through the slideshow.
            // With an empty list, -1 stores Count - 1 = -1 and any other value stores 0.
            set
            {
                if (value < 0)
                {
                    currentPosterIndex = this.PosterList.Count - 1;
                }
                else if (value >= this.PosterList.Count)
                {
                    currentPosterIndex = 0;
                }
                else
                {
                    currentPosterIndex = value;
                }

                // Index and Count are written before the notifications so that bindings re-reading
                // PosterIndexCount and CurrentPoster see the new index.
                this.PosterIndexCount.Index = currentPosterIndex;
                this.PosterIndexCount.Count = PosterList.Count;
                NotifyPropertyChanged(() => PosterIndexCount);
                NotifyPropertyChanged(() => CurrentPoster);
                NotifyPropertyChanged("CurrentPosterIndex");
            }
        }

        /// <summary>
        /// Thread-pool timer created in GetPostersCompletedHelper that advances the slideshow; it
        /// is disposed when posters are reloaded and in Cleanup.
        /// </summary>
        private Timer posterTimer;
        /// <summary>
        /// 临时命令
        /// </summary>
        public ICommand TEMPCOMMAND { get; set; }

        /// <summary>
        /// 主面板切换的命令
        /// </summary>
        public ICommand ContainerPanelChangedCommand { get; set; }

        /// <summary>
        /// 更多一页的命令
        /// </summary>
        public ICommand LoadVideoCommand { get; set; }

        /// <summary>
        /// 获取节目Channel分类列表
        /// </summary>
        public ICommand LoadChannelListCommand { get; set; }

        /// <summary>
        /// 页面加载完成的命令
        /// 0：进行更多的Vidoe加载
        /// 1: 读取视频分类Channel
        /// </summary>
        public ICommand PageLoadedCommand { get; set; }

        /// <summary>
        /// 进行搜索关键词的命令
        /// </summary>
        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// 搜索关键词建议
        /// </summary>
        public ICommand SearchSuggestionCommand { get; set; }

        /// <summary>
        /// 搜索关键词推荐
        /// </summary>
        public ICommand SearchRecommendCommand { get; set; }
        /// <summary>
        /// 打开排行榜
        /// </summary>
        public ICommand RankingCommand { get; set; }

        public ICommand GoToDetailPageCommand { get; set; }
        /// <summary>
        /// 获取海报的命令
        /// </summary>
        public ICommand GetPostersCommand { get; set; }

        /// <summary>
        /// 变更检索索引的命令
        /// </summary>
        public ICommand ChangePosterIndexCommand { get; set; }

        /// <summary>
        /// 获取播放地址
        /// </summary>
        public ICommand PlayVideoCommand { get; set; }

        /// <summary>
        /// 获取或设置进行登录/退出的命令
        /// </summary>
        public ICommand LoginLogoutCommand { get; set; }


        /// <summary>
        /// 获取或设置进入个人档案的命令
        /// </summary>
        public ICommand GoToUserProfileCommand { get; set; }

      /// <summary>
      /// 获取离线视频命令
      /// </summary>
        public ICommand GoToLocalVideoCommand { get; set; }

        /// <summary>
        /// Holds the poster chosen in GoToDetailPageCommandMethod until
        /// GetVideoDetailsCompletedHelper builds the detail page address from it.
        /// </summary>
        public PosterItem selectedPoster = new PosterItem();

        /// <summary>
        /// 初始化MainPageViewModel的实例
        /// </summary>
        public MainPageViewModel()
        {
            // At design time only sample data is created; no service calls are made and no
            // handlers are attached.
            if (IsInDesignMode)
            {
                CreateDesignModeData();
            }
            else
            {
                CreateRuntimeData();
            }
        }
        #region 登录退出
        /// <summary>
        /// When the user is logged in, the method asks for confirmation, then logs out and clears
        /// the upload and profile view models. Otherwise it opens the login page and leaves a
        /// callback there that refreshes this page's texts.
        /// </summary>
        private void LoginLogoutCommandMethod()
        {

            bool isLogin = UserLoginSession.CheckIsUserLogin();
            if (isLogin)
            {
                // Any answer other than OK, including Cancel, leaves the user logged in and
                // changes nothing.
                if (MessageBoxResult.OK != InteractionService.ShowMessageBox(AppResources.TiShiYu70,
                    AppResources.TiShiYu69,
                    MessageBoxButton.OKCancel))
                {
                    return;
                }
                UserLoginSession.UserLogout();
                // Assigning null only makes the two text properties re-read UserLoginSession,
                // which now reports logged out.
                LoginLogoutText = null;
                UserNameText = null;
                ViewModelLocator.UploadVideoPage.CleanUpload();
                ViewModelLocator.UserProfilePage.ClearUserProfile();
                this.UserSession.IsUserLogin = false;
            }
            else
            {
                // The login page receives this action as its navigation parameter, so the two
                // texts on this page can be refreshed after a login there.
                ViewModelLocator.UserLoginPage.NavigateParam = new Action(() =>
                {
                    LoginLogoutText = null;
                    UserNameText = null;
                });
                InteractionService.NavigatePage(Pages.UserLoginPage);
            }
        }
        #endregion


        /// <summary>
        /// 清除资源
        /// </summary>
        public override void Cleanup()
        {
            // The timer is disposed before base.Cleanup, so no further ticks dispatch
            // ChangePosterIndexCommand to this view model.
            if (posterTimer != null)
            {
                posterTimer.Dispose();
            }
            base.Cleanup();
        }


        /// <summary>
        /// 注册当前ViewModel的命令
        /// </summary>
        protected override void RegisterCommands()
        {
            // Every command property is assigned here; until this runs, the command properties are
            // null and methods such as PageLoadedCommandMethod that call Execute on them would
            // throw.
            base.RegisterCommands();
            TEMPCOMMAND = new ActionCommand(TEMPCOMMANDMETHOD);
            LoadVideoCommand = new ActionCommand(LoadVideoMethod);
            LoadChannelListCommand = new ActionCommand(LoadChannelListMethod);
            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
            ContainerPanelChangedCommand = new ActionCommand<int>(ContainerPanelChangedCommandMethod);
            SearchCommand = new ActionCommand<string>(SearchCommandMethod);
            SearchSuggestionCommand = new ActionCommand<string>(SearchSuggestionCommandMethod);
            SearchRecommendCommand = new ActionCommand(SearchRecommendCommandMethod);
            RankingCommand = new ActionCommand<string>(RankingCommandMethod);
            ChangePosterIndexCommand = new ActionCommand<string>(ChangePosterIndexCommandMethod);
            GetPostersCommand = new ActionCommand(GetPostersCommandMethod);
            GoToDetailPageCommand = new ActionCommand<PosterItem>(GoToDetailPageCommandMethod);
            LoginLogoutCommand = new ActionCommand(LoginLogoutCommandMethod);
            GoToUserProfileCommand = new ActionCommand<string>(GoToUserProfileCommandMethod);
            GoToLocalVideoCommand = new ActionCommand(GoToLocalVideoCommandMethod);

        }

        /// <summary>
        /// 在运行时创建MainPageViewModel的数据
        /// </summary>
        private void CreateRuntimeData()
        {
            Title = "飞视 - 世界都在看";


            // Each time the storage service reports a changed VideoList or CompleteVideoList, the
            // matching UserSession counter is set to that list's current Count.
            StorageService.GetInstance().PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "VideoList")
                    {
                        UserSession.ViewHistoryVideoCount = StorageService.GetInstance().VideoList.Count;
                    }
                };

            StorageService.GetInstance().PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "CompleteVideoList")
                    {
                        UserSession.LocalVideoCount = StorageService.GetInstance().CompleteVideoList.Count;
                    }
                };




            // The favourite, upload and play-history view models of the profile page each report a
            // new Total here, which is copied into the matching UserSession counter.
            ViewModelLocator.UserProfilePage.MyFavorite.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "Total")
                    {
                        this.UserSession.FavoriteVideoCount = ViewModelLocator.UserProfilePage.MyFavorite.Total;
                    }
                };
            ViewModelLocator.UserProfilePage.MyUpload.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "Total")
                    {
                        this.UserSession.UploadVideoCount = ViewModelLocator.UserProfilePage.MyUpload.Total;
                    }
                };
            ViewModelLocator.UserProfilePage.MyPlayHistory.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "Total")
                    {
                        this.UserSession.PlayHistoryCount = ViewModelLocator.UserProfilePage.MyPlayHistory.Total;
                    }
                };


            // The total commands run only after all handlers above are attached, so the Total
            // changes they cause are copied into UserSession; a logged-out user gets no totals
            // loaded here.
            if (this.UserSession.IsUserLogin)
            {
                ViewModelLocator.UserProfilePage.MyFavorite.GetTotalCommand.Execute(null);
                ViewModelLocator.UserProfilePage.MyUpload.GetTotalCommand.Execute(null);
                ViewModelLocator.UserProfilePage.MyPlayHistory.GetTotalCommand.Execute(null);
            }
        }

        /// <summary>
        /// 在设计时创建MainPageViewModel的数据
        /// </summary>
        private void CreateDesignModeData()
        {
            Title = "飞视 - 世界都在看";
            // Keeps the designer showing the busy state alongside the sample lists.
            RequestBusySignal();

            // HOT TODAY LIST
            for (int i = 0; i < 3; i++)
            {
                // With an int argument the 00 format pads to two digits, so i = 0 gives
                // /Misc/DesignMisc/00.png; the channel samples below pass strings, which the 00
                // format leaves as they are, so "01" gives 01.png.
                HotTodayList.Add(new PosterItem()
            {
                    ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", i),
                    VideoTitle = "Design Video Title " + i,
                    PlayView = (10000 + i).ToString()
                });
            }


            // CHANNEL LIST
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 2.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "01"),
                ChannelName = "电视剧",
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 3.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "02"),
                ChannelName = "电影"
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 4.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "03"),
                ChannelName = "综艺"
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 5.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "04"),
                ChannelName = "动漫"
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 6.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "05"),
                ChannelName = "音乐"
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 7.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "06"),
                ChannelName = "资讯"
            });
            ChannelList.Add(new ChannelItem()
          {
              ChannelId = 8.ToString(),
              ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "00"),
              ChannelName = "娱乐"
          });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 9.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "00"),
                ChannelName = "原创"
            });

            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 10.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "00"),
                ChannelName = "体育"
            });
            ChannelList.Add(new ChannelItem()
            {
                ChannelId = 11.ToString(),
                ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", "00"),
                ChannelName = "汽车"
            });

            // SEARCH WORD LIST
            for (int i = 0; i < 10; i++)
            {
                SearchWordList.Add(new SearchItem()
                {
                    SearchWord = "Search Word " + i
                });
            }
            // POSTER LIST
            for (int i = 0; i < 10; i++)
            {
                PosterList.Add(new PosterItem
                {
                    ImageSource = string.Format("/Misc/DesignMisc/{0:00}.png", i),
                    TId = "TID" + i,
                    Type = "TYPE" + i,
                    VideoId = "VID" + i,
                    VideoTitle = string.Format("/Misc/DesignMisc/{0:00}.png", i)
                });
            }

            // Setting index 0 also fills PosterIndexCount and raises CurrentPoster, so the
            // designer shows the first sample poster.
            if (PosterList.Count > 0)
            {
                this.CurrentPosterIndex = 0;
            }
        }

        /// <summary>
        /// 临时命令的处理
        /// </summary>
        private void TEMPCOMMANDMETHOD()
        {
            InteractionService.ShowMessageBox(AppResources.TiShiYu61);
        }

        /// <summary>
        /// pivot的Header行变换时调用,通过参数判断加载的是哪个Pivot,3:搜索
        /// </summary>
        /// <param name="panelIndex"></param>
        private void ContainerPanelChangedCommandMethod(int panelIndex)
        {
            // Only the panel with index 3 triggers work; selecting any other panel does nothing.
            switch (panelIndex)
            {
                // 获取推荐库的命令
                case 3:
                    OnSearchPanelLoaded();
                    break;
            }
        }

        #region Search Panel 搜索相关的接口方法
        /// <summary>
        /// 搜索关键词
        /// </summary>
        /// <param name="searchWord"></param>
        private void SearchCommandMethod(string searchWord)
        {
            // Null, empty and whitespace-only input shows a message and does not navigate.
            if (string.IsNullOrWhiteSpace(searchWord))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu62);
            }
            else
            {
                // The search page gets the word together with DoSearch = true as its navigation
                // parameter, set before navigating so it is in place when that page opens.
                ViewModelLocator.SearchPage.NavigateParam = new SearchPageViewModelArgs
                {
                    DoSearch = true,
                    Argument = searchWord
                };
                InteractionService.NavigatePage(Pages.SearchPage);
            }
        }

        /// <summary>
        /// 搜索建议
        /// 通过用户输入的文本，进行联想搜索建议
        /// </summary>
        /// <param name="searchWord"></param>
        private void SearchSuggestionCommandMethod(string searchWord)
        {
            // Each call creates its own service and handlers; the results replace the whole
            // SearchWordList in GetSearchSuggestionCompletedHelper.
            GalnetixService service = new GalnetixService();
            service.GetSearchSuggestionBegin += GetSearchSuggestionBeginHelper;
            service.GetSearchSuggestionCompleted += GetSearchSuggestionCompletedHelper;
            service.GetSearchSuggestionAsync(new SearchSuggestionArgs
            {
                SearchWord = searchWord
            });
        }

        /// <summary>
        /// 搜索推荐
        /// </summary>
        private void SearchRecommendCommandMethod()
        {
            // The recommend request passes null arguments; its results also replace
            // SearchWordList.
            GalnetixService service = new GalnetixService();
            service.GetSearchRecommendBegin += GetSearchRecommendBeginHelper;
            service.GetSearchRecommendCompleted += GetSearchRecommendCompletedHelper;
            service.GetSearchRecommendAsync(null);
        }

        /// <summary>
        /// 加载MainPage页
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            #region 获取最新20条记录
            // The latest-video load runs only while the list is empty, so returning to the page
            // does not fetch again; the load-more button is made visible before the request
            // starts.
            if (HotTodayList.Count == 0)
            {
                LoadVideoCommandVisible = true;
                LoadVideoCommand.Execute(null);
            }
            #endregion
            #region 获取节目回看的海报
            // Posters are fetched only when none are loaded, which also avoids starting a second
            // slideshow timer on a revisit.
            if (PosterList.Count == 0)
            {
                GetPostersCommand.Execute(null);
            }
            #endregion
            #region 获取节目分类
            if (ChannelList.Count == 0)
            {
                // A saved channel list from StorageService is used directly; only a null or empty
                // saved list triggers a request to the service.
                var list = StorageService.GetInstance().GetChannelList();
                if (list == null || list.Count == 0)
                {
                    LoadChannelListCommand.Execute(null);
                }
                else
                {
                    ChannelList = list;
                }
            }
            #endregion
        }
        #endregion

        #region Ranking Panel
        /// <summary>
        /// 导航到Ranking页面
        /// </summary>
        private void RankingCommandMethod(string pivotInfo)
        {
            RankingPageViewModelArgs arg = new RankingPageViewModelArgs();
            // The parameter must be an integer string; int.Parse throws on anything else,
            // including null, before any navigation happens.
            arg.PivotIndex = int.Parse(pivotInfo);
            arg.IsFirstLoadVideo = true;
            ViewModelLocator.RankingPage.NavigateParam = arg;
            InteractionService.NavigatePage(Pages.RankingPage);
        }
        #endregion

        /// <summary>
        /// 当搜索面板加载完成时会调用
        /// 主要用来获取搜索推荐的关键词列表
        /// </summary>
        private void OnSearchPanelLoaded()
        {
            // Recommendations are fetched only when the list is empty, so words already shown,
            // whether recommendations or suggestions, are kept.
            if (SearchWordList.Count > 0)
            {
                return;
            }
            SearchRecommendCommand.Execute(null);
        }

        private void GoToDetailPageCommandMethod(PosterItem item)
        {
            try
            {

                selectedPoster = new PosterItem();
                // selectedPoster carries the chosen poster over to GetVideoDetailsCompletedHelper, which
                // has no other way to reach it.
                selectedPoster = item;
                // Posters of type "video" need a detail lookup first to obtain their ShowId; any
                // other type opens the detail page at once using the poster's own TId as ShowId.
                if (item.Type == "video")
                {
                    VideoDetailArgs videodetailargs = new VideoDetailArgs { VideoId = item.VideoId };
                    GalnetixService servicevideodetail = new GalnetixService();
                    servicevideodetail.GetVideoDetailsBegin += GetVideoDetailsBeginHelper;
                    servicevideodetail.GetVideoDetailsCompleted += GetVideoDetailsCompletedHelper;
                    servicevideodetail.GetVideoDetailsAsync(videodetailargs);

                }
                else
                {
                    // Only the title is escaped with Uri.EscapeDataString; VideoId and TId go into
                    // the query as they are, and ChannelId is sent with an empty value.
                    InteractionService.NavigatePage(new Uri("/Views/DetailPageView.xaml" + "?VideoId=" + item.VideoId + "&Title=" + Uri.EscapeDataString(item.VideoTitle) + "&ShowId=" + item.TId + "&ChannelId=", UriKind.Relative));

                }
            }
            catch
            {

            }
        }
        private void GetVideoDetailsBeginHelper(object sender, VideoDetailArgs e)
        {

            // Paired with RequestFreeSignal at the start of GetVideoDetailsCompletedHelper.
            RequestBusySignal();
        }
        private void GetVideoDetailsCompletedHelper(object sender, VideoItemResultArgs<VideoDetailResult> e)
        {
            // The busy signal is cleared first, so it ends on both the navigation and the
            // message-box path.
            RequestFreeSignal();
            try
            {
                // The ShowId from the first detail result overwrites the poster's TId before the
                // address is built, so the detail page receives the ShowId from the lookup.
                selectedPoster.TId = e.Results[0].ShowId;
                InteractionService.NavigatePage(new Uri("/Views/DetailPageView.xaml" + "?VideoId=" + selectedPoster.VideoId + "&Title=" + Uri.EscapeDataString(selectedPoster.VideoTitle) + "&ShowId=" + selectedPoster.TId + "&ChannelId=", UriKind.Relative));

            }
            catch
            {
                // A failed lookup, or one with no results, leaves nothing to open.
                InteractionService.ShowMessageBox("无法获取视频详情");
            }


        }
        #region 推广热映影视剧
        /// <summary>
        /// 变更轮播图的索引，通过传入的参数
        /// previous：进行变量的自减--前移
        /// next：进行变量的自增--后移
        /// 其他值：不变
        /// </summary>
        /// <param name="mode"></param>
        private void ChangePosterIndexCommandMethod(string mode)
        {
            // Matching is case-insensitive, so "Next" and "NEXT" also advance; any other word
            // leaves the index unchanged, and a null mode throws in ToLower.
            switch (mode.ToLower())
            {
                case "previous":
                    this.CurrentPosterIndex--;
                    break;
                case "next":
                    this.CurrentPosterIndex++;
                    break;
            }
        }
        /// <summary>
        /// 获取海报的命令
        /// </summary>
        private void GetPostersCommandMethod()
        {
            // A new service is created for each request with default PosterArgs;
            // GetPostersCompletedHelper appends the results to PosterList.
            PosterArgs posterargs = new PosterArgs();
            GalnetixService servicePoster = new GalnetixService();
            servicePoster.GetPostersBegin += GetPostersBeginHelper;
            servicePoster.GetPostersCompleted += GetPostersCompletedHelper;
            servicePoster.GetPostersAsync(posterargs);
        }
        #endregion

        /// <summary>
        /// 进入个人档案的命令
        /// </summary>
        /// <param name="pivotInfo"></param>
        private void GoToUserProfileCommandMethod(string pivotInfo)
        {
            UserProfilePageViewModelArgs arg = new UserProfilePageViewModelArgs();
            // As in RankingCommandMethod, the parameter must be an integer string or int.Parse
            // throws before navigation.
            arg.PivotIndex = int.Parse(pivotInfo);
            arg.IsFirstLoadVideo = true;
            ViewModelLocator.UserProfilePage.NavigateParam = arg;
            InteractionService.NavigatePage(Pages.UserProfilePage);
        }
        #region 离线视频管理
     /// <summary>
       /// 进入离线视频列表管理的命令
     /// </summary>
        private void GoToLocalVideoCommandMethod()
        {
            InteractionService.NavigatePage(Pages.LocalVideoPageView);
        }
        #endregion

        private void PosterTimerHelper(object state)
        {
            // The timer callback runs on a thread-pool thread, while the index change raises
            // property notifications for bound controls, so the step is queued onto the UI
            // dispatcher.
            Deployment.Current
                .Dispatcher
                .BeginInvoke(() =>
                {
                    ChangePosterIndexCommand.Execute("next");
                });
        }

        /// <summary>
        /// 加载最新视频
        /// 通过调用接口获取20条最新的视频后，综合最新加载的视频以及之前加载的所有视频，共20
        /// </summary>
        private void LoadVideoMethod()
        {
            // A request is sent only while the list is empty; once any videos are loaded, running
            // the command again does nothing.
            if (HotTodayList.Count == 0)
            {
                GalnetixService service = new GalnetixService();
                service.GetNewPostersBegin += LoadVideoMethodBeginHelper;
                service.GetNewPostersCompleted += LoadVideoMethodCompletedHelper;
                service.GetNewPostersAsync();
            }


        }

        /// <summary>
        /// 一次只加载20个最新的视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadVideoMethodBeginHelper(object sender, EventArgs e)
        {
            // Paired with LoadVideoMethodCompletedHelper, which clears the busy signal and allows
            // loading again.
            RequestBusySignal();
            CanLoadVideo = false;
        }

        /// <summary>
        /// 一次性加载20条记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoadVideoMethodCompletedHelper(object sender, VideoItemResultArgs<PosterResultItems> e)
        {
            // The busy signal and CanLoadVideo are restored before the null, failure and empty
            // checks, so every early return still leaves the page usable.
            RequestFreeSignal();
            CanLoadVideo = true;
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
                return;
            }
            // countBefore and added feed the button-visibility test below; added counts only
            // videos that were actually appended.
            int countBefore = HotTodayList.Count;
            int added = 0;
            int blockStart = 0;
            try
            {
                #region 一次只添加20多个，按20个计算
                if (blockStart < e.Results.Count())
                {
                    // Only whole blocks of 20 results are visited: 45 results give 45 / 20 = 2
                    // blocks and 19 results give none.
                    for (int block = 0; block < e.Results.Count() / 20; block++)
                    {
                        // Within each block the loop reads the four entries from blockStart to
                        // blockStart + 3; with two blocks these are indices 0–3 and 20–23.
                        for (int index = blockStart; index < blockStart + 4; index++)
                        {
                            #region add
                            PosterItem video = new PosterItem();
                            video.VideoId = e.Results[index].VideoId;
                            video.Type = e.Results[index].Type;
                            video.PlayView = e.Results[index].PlayView;
                            video.TId = e.Results[index].TId;
                            video.ImageSource = e.Results[index].ImageSource;
                            video.VideoTitle = e.Results[index].VideoTitle;
                            video.VideoId = e.Results[index].VideoId;
                            // Videos already in the list, matched by VideoId, are not added again.
                            // added counts only the videos that were actually added.
                            int count = HotTodayList.Where(x => x.VideoId == video.VideoId).Count();
                            if (count == 0)
                            {
                                HotTodayList.Add(video);
                                added = added + 1;
                            }
                            #endregion
                        }
                        // Moves blockStart to the first index of the next block of 20.
                        blockStart = blockStart + 20;
                    }
                }
                #region 控制最新视频显示按钮
                // The load-more button is hidden when the response holds fewer than MaxLoadNumber
                // results, when fewer than MaxLoadNumber videos were added, or when nothing new
                // was added, as when every fetched VideoId was already in the list.
                if (e.Results.Length < ViewModelLocator.MaxLoadNumber || added < ViewModelLocator.MaxLoadNumber || countBefore == HotTodayList.Count)
                {
                    LoadVideoCommandVisible = false;
                }
                #endregion
            }
            catch
            {

            }
            #endregion
        }
        /// <summary>
        /// 获取整个视频库的分类
        /// </summary>
        private void LoadChannelListMethod()
        {
            GalnetixService service = new GalnetixService();
            service.GetChannelListBegin += GetChannelListBeginHelper;
            service.GetChannelListCompleted += GetChannelListCompletedHelper;
            service.GetChannelListAsync();
        }

        #region 获取分类列表的辅助函数
        private void GetChannelListBeginHelper(object sender, EventArgs e)
        {
            RequestBusySignal();
        }

        private void GetChannelListCompletedHelper(object sender, VideoItemResultArgs<ChannelItemResult> e)
        {
            RequestFreeSignal();
            // A missing response or state shows the TiShiYu4 title with no retry command; the
            // failure and empty cases below also offer a retry that re-runs
            // LoadChannelListCommand.
            if (e == null || e.State == null)
            {
                ErrorHandlerLoadChannels.Reset();
                ErrorHandlerLoadChannels.HasError = true;
                ErrorHandlerLoadChannels.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (!e.State.Success)
            {
                // Both branches set the same title, retry title and retry command, so a disconnect
                // is shown the same way as any other failure code.
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        ErrorHandlerLoadChannels.Reset();
                        ErrorHandlerLoadChannels.HasError = true;
                        ErrorHandlerLoadChannels.ErrorTitle = AppResources.TiShiYu5;
                        ErrorHandlerLoadChannels.ShowReDoCommand = true;
                        ErrorHandlerLoadChannels.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandlerLoadChannels.ReDoCommand = new ActionCommand(() => { this.LoadChannelListCommand.Execute(null); });
                        break;
                    default:
                        ErrorHandlerLoadChannels.Reset();
                        ErrorHandlerLoadChannels.HasError = true;
                        ErrorHandlerLoadChannels.ErrorTitle = AppResources.TiShiYu5;
                        ErrorHandlerLoadChannels.ShowReDoCommand = true;
                        ErrorHandlerLoadChannels.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandlerLoadChannels.ReDoCommand = new ActionCommand(() => { this.LoadChannelListCommand.Execute(null); });
                        break;
                }
                return;
            }
            // An empty channel array is treated as an error with its own title, not as an empty
            // successful result.
            if (e.Results == null || e.Results.Length == 0)
            {
                ErrorHandlerLoadChannels.Reset();
                ErrorHandlerLoadChannels.HasError = true;
                ErrorHandlerLoadChannels.ErrorTitle = AppResources.TiShiYu63;
                ErrorHandlerLoadChannels.ShowReDoCommand = true;
                ErrorHandlerLoadChannels.ReDoCommandTitle = AppResources.TiShiYu16;
                ErrorHandlerLoadChannels.ReDoCommand = new ActionCommand(() => { this.LoadChannelListCommand.Execute(null); });
                return;
            }
            try
            {
                foreach (var channel in e.Results)
                {
                    // Channels whose ID is "87", "84" or "106" are skipped and never added to
                    // ChannelList.
                    if (channel.ChannelId.Equals("87") || channel.ChannelId.Equals("84") || channel.ChannelId.Equals("106"))
                    {

                    }
                    else
                    {
                        ChannelItem item = new ChannelItem();
                        item.ChannelId = channel.ChannelId;
                        item.ChannelName = channel.ChannelName;
                        // The icon path is built from the channel ID, so channel 3 maps to
                        // /Misc/Images/ChannelIcon/3.png.
                        item.ImageSource = string.Format("/Misc/Images/ChannelIcon/{0}.png", channel.ChannelId);
                        ChannelList.Add(item);
                    }
                }
                // The whole list is saved after the loop, so the next PageLoadedCommandMethod can
                // use the stored copy without a request.
                StorageService.GetInstance().SaveChannelList(ChannelList);
                // Clears an error left by an earlier failed attempt, such as one retried through
                // the redo command.
                if (ErrorHandlerLoadChannels.HasError)
                {
                    ErrorHandlerLoadChannels.Reset();
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 获取播放地址的辅助函数
        private void GetVideoPlayUrlsBeginHelper(object sender, VideoPlayUrlArgs e)
        {
            RequestBusySignal();
        }

        private void GetVideoPlayUrlsCompletedHelper(object sender, VideoItemResultArgs<VideoPlayUrlResult> e)
        {
            RequestFreeSignal();
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (!e.State.Success)
            {
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu39);
                        break;
                    default:
                        string message = AppResources.TiShiYu7 + Environment.NewLine;
                        InteractionService.ShowMessageBox(message);
                        break;
                }
                return;
            }
            if (e.Results == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu64);
                return;
            }

            MediaPlayerLauncher launcher = new MediaPlayerLauncher();
            launcher.Media = new Uri(e.Results[0].VideoUrl, UriKind.RelativeOrAbsolute);
            launcher.Location = MediaLocationType.Data;
            launcher.Controls = MediaPlaybackControls.All;
            launcher.Orientation = MediaPlayerOrientation.Landscape;
            launcher.Show();
        }
        #endregion

        #region 获取推荐搜索关键词接口
        private void GetSearchRecommendBeginHelper(object sender, EventArgs e)
        {
            RequestBusySignal();
        }

        private void GetSearchRecommendCompletedHelper(object sender, VideoItemResultArgs<SearchRecommendResult> e)
        {
            RequestFreeSignal();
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
                return;
            }
            // The list is cleared only after all three checks pass, so a failed request keeps the
            // words already shown.
            this.SearchWordList.Clear();
            try
            {
                foreach (var recommend in e.Results)
                {
                    // Each word carries its own command bound to SearchCommandMethod, so tapping
                    // it runs a search for that word.
                    SearchWordList.Add(new SearchItem
                    {
                        SearchWord = recommend.RecommendWord,
                        SearchCommand = new ActionCommand<string>(SearchCommandMethod)
                    });
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 搜索建议
        private void GetSearchSuggestionBeginHelper(object sender, SearchSuggestionArgs e)
        {
            RequestBusySignal();
        }

        private void GetSearchSuggestionCompletedHelper(object sender, VideoItemResultArgs<SearchSuggestionResult> e)
        {
            RequestFreeSignal();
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
                return;
            }
            // Suggestions replace the current list, including any recommendations, only after the
            // checks pass.
            this.SearchWordList.Clear();
            try
            {
                foreach (var suggestion in e.Results)
                {
                    SearchWordList.Add(new SearchItem
                    {
                        SearchWord = suggestion.SuggestWord,
                        SearchCommand = new ActionCommand<string>(SearchCommandMethod)
                    });
                }
            }
            catch
            {

            }
        }
        #endregion

        #region 获取海报的辅助函数
        private void GetPostersBeginHelper(object sender, PosterArgs e)
        {
            RequestBusySignal();
        }
        private void GetPostersCompletedHelper(object sender, VideoItemResultArgs<PosterResult> e)
        {
            RequestFreeSignal();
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
                return;
            }
            try
            {
                // Posters are appended, not replaced; repeated successful loads add to the
                // existing list.
                foreach (var Poster in e.Results)
                {
                    PosterItem item = new PosterItem();
                    item.ImageSource = Poster.ImageSource;
                    item.TId = Poster.TId;
                    item.Type = Poster.Type;
                    item.VideoId = Poster.VideoId;
                    item.VideoTitle = Poster.VideoTitle;
                    PosterList.Add(item);
                }
                // When at least one poster exists, the index is reset to 0 and a new timer is
                // started; an empty result starts no timer.
                if (PosterList.Count > 0)
                {
                    this.CurrentPosterIndex = 0;
                    if (posterTimer != null)
                    {
                        // The old timer is disposed first, so only one timer advances the
                        // slideshow.
                        posterTimer.Dispose();
                    }
                    // Due time 0 makes the first tick fire at once and then every 4000 ms; the
                    // first tick moves index 0 to 1, and with 10 posters the tick after index 9
                    // wraps back to 0.
                    posterTimer = new Timer(PosterTimerHelper, null, 0, 4 * 1000);
                }
            }
            catch
            {

            }
        }

        #endregion

    }
}
