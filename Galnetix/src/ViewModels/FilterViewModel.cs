/*
 * Drives the filtered list page. The page passes query values in through FilterPageViewModelArgs.
 * On the first page load the view model sets the channel and filter names and, if nothing is
 * loaded yet, asks its VideoListContext to load the list. The context's IsBusy changes are
 * mirrored as this view model's busy signals. SaveTombstoneFilter and RestoreTomstoneFilter carry
 * the names, both lists and the page count through IsolatedStorageSettings across tombstoning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Models;
using Galnetix.Services;
using System.IO.IsolatedStorage;
namespace Galnetix.ViewModels
{
    /// <summary>
    /// IsFirstLoadVideo is set by the page and cleared by PageLoadedCommandMethod, so the
    /// first-load work runs once each time it is set.
    /// </summary>
    public class FilterPageViewModelArgs
    {
        public bool IsFirstLoadVideo { get; set; }
        public string ChannelId { get; set; }
        public string Filter { get; set; }
        public string Value { get; set; }
    }
    public class FilterViewModel : ViewModel
    {
        public string ChannelId
        {
            get { return channelId; }
            set
            {
                channelId = value;
                this.NotifyPropertyChanged("ChannelId");
            }
        }
        public string FilterName
        {
            get { return filterName; }
            set
            {
                filterName = value;
                this.NotifyPropertyChanged("FilterName");
            }
        }
        public string ChannelName
        {
            get { return channelName; }
            set
            {
                channelName = value;
                this.NotifyPropertyChanged("ChannelName");
            }
        }
        private string channelName;
        private string channelId;
        private string filterName;
        public FilterViewModel()
        {
            // Reading ContextFilter here creates the context, so the contextFilter field is
            // already set when the commands use it directly.
            this.ContextFilter.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsBusy")
                {
                    if (this.ContextFilter.IsBusy)
                        this.RequestBusySignal();
                    else
                        this.RequestFreeSignal();
                }
            };
        }
        private VideoListContext contextFilter;
        /// <summary>
        /// Created lazily on first read. The setter raises a change notification, but lazy creation
        /// does not.
        /// </summary>
        public VideoListContext ContextFilter
        {
            get
            {
                if (contextFilter == null)
                {
                    contextFilter = new VideoListContext();
                }
                return contextFilter;
            }
            set
            {
                contextFilter = value;
                this.NotifyPropertyChanged(() => ContextFilter);
            }
        }

        public ICommand PageLoadedCommand { get; set; }
        public ICommand ClearPageDataCommand { get; set; }
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.PageLoadedCommand = new ActionCommand(this.PageLoadedCommandMethod);
            this.ClearPageDataCommand = new ActionCommand(this.ClearPageDataCommandMethod);
        }
        private void PageLoadedCommandMethod()
        {
            // Returns without doing anything when no FilterPageViewModelArgs has been supplied.
            FilterPageViewModelArgs args = this.NavigateParam as FilterPageViewModelArgs;
            if (args == null)
                return;
            if (args.IsFirstLoadVideo)
            {
                // Assigns the backing field, so no ChannelId change notification is raised.
                channelId = args.ChannelId;
                args.IsFirstLoadVideo = false;
                // Known channel ids map to fixed display names. Any other id leaves ChannelName at
                // its previous value.
                if (channelId == "97")
                    // 电视剧
                    this.ChannelName = "电视剧";
                if (channelId == "96")
                    this.ChannelName = "电影";
                if (channelId == "85")
                    this.ChannelName = "综艺";
                if (channelId == "100")
                    this.ChannelName = "动漫";
                if (channelId == "95")
                    this.ChannelName = "音乐";

                this.FilterName = args.Value;

                // Loads only when both lists are empty, so lists restored by RestoreTomstoneFilter
                // are shown without a new request.
                if (this.contextFilter.VideoListForShow.Count == 0 && this.contextFilter.MusicListForShow.Count == 0)
                {
                    VideoListContextArgs videoListContextArgs = new VideoListContextArgs();
                    videoListContextArgs.ChannelId = args.ChannelId;
                    videoListContextArgs.Filter = args.Filter;
                    videoListContextArgs.Values = args.Value;
                    // This order value matches the OderBy value set when restoring from tombstone.
                    videoListContextArgs.OrderBy = 100;
                    this.contextFilter.LoadVideoCommand.Execute(videoListContextArgs);
                   
                }
            }
        }

        private void ClearPageDataCommandMethod()
        {
            this.ContextFilter.ClearVideoList();
        }

        /// <summary>
        /// Each value is written only when present. The page count is written only when a list has
        /// items, so on restore the count always accompanies the lists it belongs to.
        /// </summary>
        public void SaveTombstoneFilter()
        {
            if (!string.IsNullOrEmpty(this.ChannelName))
                IsolatedStorageSettings.ApplicationSettings["FilterChannelName"] = ViewModelLocator.FilterPage.ChannelName;
            if (!string.IsNullOrEmpty(this.FilterName))
                IsolatedStorageSettings.ApplicationSettings["FilterFilterName"] = ViewModelLocator.FilterPage.FilterName;
            if (this.ContextFilter.VideoListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["FilterListForShow"] = ViewModelLocator.FilterPage.ContextFilter.VideoListForShow;
            if (this.ContextFilter.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["FilterListForMusic"] = ViewModelLocator.FilterPage.ContextFilter.MusicListForShow;
            if(this.ContextFilter.VideoListForShow.Count > 0 || this.ContextFilter.MusicListForShow.Count > 0)
                IsolatedStorageSettings.ApplicationSettings["ContextFilter4"] = ViewModelLocator.FilterPage.ContextFilter.PageCount3;
        }

        /// <summary>
        /// Each key is removed after reading, so a saved state is restored at most once.
        /// </summary>
        public void RestoreTomstoneFilter()
        {
            if (IsolatedStorageSettings.ApplicationSettings.Contains("FilterChannelName"))
            {
                ViewModelLocator.FilterPage.ChannelName = IsolatedStorageSettings.ApplicationSettings["FilterChannelName"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("FilterChannelName");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("FilterFilterName"))
            {
                ViewModelLocator.FilterPage.FilterName = IsolatedStorageSettings.ApplicationSettings["FilterFilterName"].ToString();
                IsolatedStorageSettings.ApplicationSettings.Remove("FilterFilterName");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("FilterListForShow"))
            {
                ViewModelLocator.FilterPage.ContextFilter.VideoListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["FilterListForShow"];
                IsolatedStorageSettings.ApplicationSettings.Remove("FilterListForShow");
            }
            if (IsolatedStorageSettings.ApplicationSettings.Contains("FilterListForMusic"))
            {
                ViewModelLocator.FilterPage.ContextFilter.MusicListForShow = (ObservableCollection<BaseVideoItem>)IsolatedStorageSettings.ApplicationSettings["FilterListForMusic"];
                IsolatedStorageSettings.ApplicationSettings.Remove("FilterListForMusic");
            }
            // The page count is read only when a list is non-empty. The cast expects the int that
            // SaveTombstoneFilter stored under ContextFilter4.
            if (ViewModelLocator.FilterPage.ContextFilter.VideoListForShow.Count > 0 || ViewModelLocator.FilterPage.ContextFilter.MusicListForShow.Count > 0)
            {
                ViewModelLocator.FilterPage.ContextFilter.PageCount3 = (int)IsolatedStorageSettings.ApplicationSettings["ContextFilter4"];
                ViewModelLocator.FilterPage.ContextFilter.OderBy = 100;
                IsolatedStorageSettings.ApplicationSettings.Remove("ContextFilter4");
            }
        }
    }
}
