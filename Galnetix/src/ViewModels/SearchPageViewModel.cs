using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern.Command;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// Navigation parameter for the search page. DoSearch is used up on the first Loaded event, so
    /// coming back from a result keeps the list.
    /// </summary>
    public class SearchPageViewModelArgs
    {
        public bool DoSearch { get; set; }
        public string Argument { get; set; }
    }

    /// <summary>
    /// Search results page. The list, its error display, the paging rule and the handling of each
    /// reply are those of a ranking list; only the request differs. Load-more stays visible while
    /// the replies come back full.
    /// </summary>
    public class SearchPageViewModel : RankingVideoListContext
    {
        #region 字段与属性
        string searchWord;
        /// <summary>
        /// 搜索词
        /// </summary>
        public string SearchWord
        {
            get { return searchWord; }
            set
            {
                searchWord = value;
                NotifyPropertyChanged("SearchWord");
            }
        }

        bool loadVideoCommandVisible;
        public bool LoadVideoCommandVisible
        {
            get { return loadVideoCommandVisible; }
            set
            {
                loadVideoCommandVisible = value;
                NotifyPropertyChanged("LoadVideoCommandVisible");
            }
        }

        public ICommand PageLoadedCommand { get; set; }
        #endregion

        #region 方法
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            LoadVideoCommand = new ActionCommand(SearchVideoCommandMethod);
            PageLoadedCommand = new ActionCommand(PageLoadedCommandMethod);
        }

        /// <summary>
        /// SearchPageView.Loaded事件: only a new search clears the list and asks for page 1.
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            var args = NavigateParam as SearchPageViewModelArgs;
            if (args == null || !args.DoSearch)
            {
                return;
            }
            args.DoSearch = false;
            CleanDataCommandMethod();
            SearchWord = args.Argument;
            LoadVideoCommand.Execute(null);
        }

        /// <summary>
        /// Requests the page after those already loaded: PageOffset is a page number, so with
        /// PageSize 20 and 40 items shown it is 3.
        /// </summary>
        private void SearchVideoCommandMethod()
        {
            SearchArgs args = new SearchArgs();
            args.SearchWord = SearchWord;
            args.PageSize = ViewModelLocator.MaxLoadNumber;
            args.PageOffset = VideoList.Count / args.PageSize + 1;

            GalnetixService server = new GalnetixService();
            server.SearchVideoBegin += SearchVideoBeginHelper;
            server.SearchVideoCompleted += LoadVideoCommandMethodCompletedHelper;
            server.SearchVideoCompleted += SearchVideoCompletedHelper;
            server.SearchVideoAsnyc(args);
        }

        private void SearchVideoBeginHelper(object sender, SearchArgs e)
        {
            RequestBusySignal();
            CanLoadVideo = false;
        }

        /// <summary>
        /// Runs after the list has taken the page. A short page is the last one; a failure leaves
        /// load-more as it was, the error display offering the retry. A word that finds nothing
        /// is no failure: it gets the channel lists' notice instead of the ranking list's retry.
        /// </summary>
        private void SearchVideoCompletedHelper(object sender, VideoItemResultArgs e)
        {
            if (e != null && e.State != null && e.State.Success)
            {
                LoadVideoCommandVisible = e.Results != null && e.Results.Length >= ViewModelLocator.MaxLoadNumber;
                if (VideoList.Count == 0)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = "暂无相关结果";
                }
            }
        }

        public void CleanDataCommandMethod()
        {
            CleanData();
            ErrorHandler.Reset();
            LoadVideoCommandVisible = false;
        }

        #region 墓碑方法
        /// <summary>
        /// 回收前进行墓碑保护. The word is kept so that load-more can go on after a restore.
        /// </summary>
        public void SaveTombstoneSearch()
        {
            if (VideoList.Count > 0)
            {
                IsolatedStorageSettings.ApplicationSettings["SearchVideoList"] = VideoList;
            }
            IsolatedStorageSettings.ApplicationSettings["SearchWord"] = SearchWord;
            IsolatedStorageSettings.ApplicationSettings["SearchCommandVisable"] = LoadVideoCommandVisible;
        }

        /// <summary>
        /// 返回时恢复状态. Each key is removed once read, so a saved state restores only once.
        /// </summary>
        public void RestoreTombstoneSearch()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("SearchVideoList"))
            {
                VideoList = (ObservableCollection<VideoItem>)IsolatedStorageSettings.ApplicationSettings["SearchVideoList"];
                IsolatedStorageSettings.ApplicationSettings.Remove("SearchVideoList");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("SearchWord"))
            {
                SearchWord = (string)IsolatedStorageSettings.ApplicationSettings["SearchWord"];
                IsolatedStorageSettings.ApplicationSettings.Remove("SearchWord");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("SearchCommandVisable"))
            {
                LoadVideoCommandVisible = (bool)IsolatedStorageSettings.ApplicationSettings["SearchCommandVisable"];
                IsolatedStorageSettings.ApplicationSettings.Remove("SearchCommandVisable");
            }
        }
        #endregion
        #endregion
    }
}
