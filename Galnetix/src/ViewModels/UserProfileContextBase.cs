/*
 * Holds the state and result handling shared by the user-profile video lists: the bound video
 * collection, the reported total, a lazily created error handler, and a flag that hides the load
 * button. Subclasses assign LoadVideoCommand, and optionally DeleteCommand, in RegisterCommands.
 * They point their service events at the begin and completed helpers here. The completed helper
 * turns failures into error-panel state with a retry that re-runs LoadVideoCommand. It merges new
 * results into VideoList by video ID and hides the load button once the list size reaches the
 * server total.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Galnetix.Pattern;
using Galnetix.Services;
using Galnetix.Online;
using Galnetix.Models;
using Galnetix.Services;
using Galnetix.Pattern.Command;
using System.Linq;
using Galnetix.Online.EventArguments;

namespace Galnetix.ViewModels
{
    public abstract class UserProfileContextBase : ViewModel
    {
        #region LoadVideoCommandVisible
        /// <summary>
        /// Starts true. It is set to false only by the completion helper, when the item count
        /// equals the reported total.
        /// </summary>
        private bool loadVideoCommandVisible = true;
        public bool LoadVideoCommandVisible
        {
            get
            {
                return loadVideoCommandVisible;
            }
            private set
            {
                loadVideoCommandVisible = value;
                NotifyPropertyChanged("LoadVideoCommandVisible");
            }
        }
        #endregion

        #region ErrorHandler
        private ErrorControlHandler errorHandler;
        /// <summary>
        /// Created on first read, so subclasses can set error fields without a null check.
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
        #endregion

        #region Total
        private int total;
        public int Total
        {
            get { return total; }
            set
            {
                total = value;
                NotifyPropertyChanged("Total");
            }
        }
        #endregion

        /// <summary>
        /// When true, the completion helper gives each new item a delete menu and attaches
        /// item_MyVideoDelete.
        /// </summary>
        protected virtual bool ShowDelete { get { return false; } }

        #region VideoList
        private ObservableCollection<Models.VideoItem> videoList;
        /// <summary>
        /// Created empty on first read. It is virtual so a subclass can return a collection kept
        /// elsewhere.
        /// </summary>
        public virtual ObservableCollection<Models.VideoItem> VideoList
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
                NotifyPropertyChanged(() => VideoList);
            }
        }
        #endregion


        /// <summary>
        /// Design mode only: ten placeholder items are added so the layout has data to show in the
        /// designer.
        /// </summary>
        public UserProfileContextBase()
        {
            if (IsInDesignMode)
            {
                for (int i = 0; i < 10; i++)
                {
                    this.VideoList.Add(new Models.VideoItem() { Title = "设计状态标题设计状态标题设计状态标题设计状态标题", Reputation = "5.7" });
                }
            }
        }

        public ICommand LoadVideoCommand { get; set; }

        protected void LoadVideoCommandMethodBeginHelper(object sender, EventArgs e)
        {
            this.RequestBusySignal();
        }

        /// <summary>
        /// Handles one page of results. It frees the busy signal and clears any old error. It then
        /// sets an error state, shows the empty message, or merges the items.
        /// </summary>
        protected void LoadVideoCommandMethodCompletedHelper(object sender, VideoItemResultArgs e)
        {
            this.RequestFreeSignal();

            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }

            // A missing reply or state stops processing with the generic TiShiYu4 title, and no
            // retry is offered.
            if (e == null || e.State == null)
            {
                ErrorHandler.Reset();
                ErrorHandler.HasError = true;
                ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                return;
            }
            if (e.State.Success == false)
            {
                // A disconnect and any other failure code differ only in title. Both offer a retry
                // that calls LoadVideoCommand again.
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        ErrorHandler.Reset();
                        ErrorHandler.HasError = true;
                        ErrorHandler.ErrorTitle = AppResources.TiShiYu5;
                        ErrorHandler.ShowReDoCommand = true;
                        ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandler.ReDoCommand = new ActionCommand(() => { this.LoadVideoCommand.Execute(null); });
                        break;
                    default:
                        ErrorHandler.Reset();
                        ErrorHandler.HasError = true;
                        ErrorHandler.ErrorTitle = AppResources.TiShiYu24;
                        ErrorHandler.ShowReDoCommand = true;
                        ErrorHandler.ReDoCommandTitle = AppResources.TiShiYu16;
                        ErrorHandler.ReDoCommand = new ActionCommand(() => { this.LoadVideoCommand.Execute(null); });
                        break;
                }
                return;
            }
            else
            {
                // The total is taken only from a successful reply. It is later compared with the
                // list size to decide whether more pages remain.
                this.Total = e.Total;
            }
            try
            {
                if (e.Results == null || e.Results.Length == 0)
                {
                    ErrorHandler.Reset();
                    // An empty reply shows the empty message only when this list and the upload
                    // page's list are both empty.
                    if (this.VideoList.Count == 0 && ViewModelLocator.UploadVideoPage.VideoList.Count==0)
                    {
                        ErrorHandler.HasError = true;
                        ErrorHandler.ErrorTitle = AppResources.TiShiYu25;
                    }
                    return;
                }

                foreach (var result in e.Results)
                {

                    // Items whose VideoId is already present are skipped, so reloading the same
                    // page does not add duplicates.
                    var videoItem = this.VideoList.FirstOrDefault(item => item.VideoId == result.VideoId);
                    if (videoItem == null)
                    {
                        var video = new Models.VideoItem();
                        video.Duration = result.Duration;
                        video.InfoValue = result.PlayCount;

                        // Reputation is shown as at most its first three characters: "4.567"
                        // becomes "4.5", while "9" stays "9".
                        if (result.Reputation.ToString().Length >= 3)
                        {
                            video.Reputation = result.Reputation.ToString().Substring(0, 3);
                        }
                        else
                        {
                            video.Reputation = result.Reputation.ToString();
                        }

                        video.ThumbnailUrl = result.ThumbnailUrl;
                        video.ShowSownContextMenu = true;
                        video.Title = result.Title;
                        video.VideoId = result.VideoId;
                        video.InfoType = InfoType.PlayCount;
                        if (ShowDelete)
                        {
                            video.ShowDeleteContextMenu = true;
                            video.MyVideoDelete += new EventHandler<MyVideoDeleteArgs>(item_MyVideoDelete);
                        }

                        this.VideoList.Add(video);
                    }
                }
                this.RequestFreeSignal();
                // When the item count matches e.Total, for example 24 of 24, the load button is
                // hidden.
                if (this.VideoList.Count() == e.Total)
                {
                    this.LoadVideoCommandVisible = false;
                    this.RequestFreeSignal();
                }
                NotifyPropertyChanged(() => VideoList);
            }
            catch
            {
                // Any exception while building items ends the handler here, which skips the error
                // reset below.
                return;
            }
            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }
        }

        /// <summary>
        /// Asks for confirmation, then passes this item's ID to DeleteCommand. The null check means
        /// a subclass that never assigns DeleteCommand ignores the request.
        /// </summary>
        void item_MyVideoDelete(object sender, MyVideoDeleteArgs e)
        {
            if (InteractionService.ShowMessageBox(AppResources.TiShiYu26, "",
                MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                if (this.DeleteCommand != null)
                {
                    this.DeleteCommand.Execute(e.VideoId);
                }
        }

        /// <summary>
        /// Assigns a new empty collection first, so bindings receive the change notification. The
        /// old instance is cleared afterwards.
        /// </summary>
        public virtual void CleanData()
        {
            if (this.VideoList != null && this.VideoList.Count > 0)
            {
                ObservableCollection<Galnetix.Models.VideoItem> tempVideoList = this.VideoList;
                this.VideoList = new ObservableCollection<VideoItem>();
                tempVideoList.Clear();
                tempVideoList = null;
            }
        }




        #region DeleteCommand
        public ICommand DeleteCommand { get; set; }
        #endregion
    }
}
