/*
 * Loads the signed-in user's favorite videos one page at a time, reads the favorite total, and
 * removes favorites one at a time or all at once. Each request creates its own GalnetixService and
 * wires its begin and completed events before the async call starts. The begin event raises the
 * busy signal. Page results are merged into VideoList by the shared base-class completion handler.
 * Successful deletions rebuild VideoList and lower the session's FavoriteVideoCount by the number
 * of IDs sent.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern.Command;
using System;
using Galnetix.Services;
namespace Galnetix.ViewModels
{
    /// <summary>
    /// Sets ShowDelete, so each item added by the base loader gets a delete context menu wired to
    /// DeleteCommand.
    /// </summary>
    public class MyFavoriteVideoListContext : UserProfileContextBase
    {
        /// <summary>
        /// Page counter for the load command, incremented before each request: the first load sends
        /// 1, the next sends 2. Nothing in this class resets it.
        /// </summary>
        public int Offset;

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.LoadVideoCommand = new ActionCommand(LoadVideoCommandMethod);
            this.DeleteAllCommand = new ActionCommand(DeleteAllCommandMethod);
            this.DeleteCommand = new ActionCommand<string>(DeleteCommandMethod);
            this.GetTotalCommand = new ActionCommand(GetTotalCommandMethod);
        }

        /// <summary>
        /// Asks for the next page of 12 favorites. The shared base handler then appends only the
        /// IDs not already in VideoList.
        /// </summary>
        private void LoadVideoCommandMethod()
        {
            Offset = Offset + 1;
            FavoriteVideoArgs args = new FavoriteVideoArgs();
            args.PageSize = 12;
            args.Offset = Offset;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            // The handlers are attached before the async call so that the begin and completed
            // events are not missed.
            svc.GetFavoriteVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            svc.GetFavoriteVideoCompleted += this.LoadVideoCommandMethodCompletedHelper;
            svc.GetFavoriteVideoAsync(args);
        }

        /// <summary>
        /// Requests a single item from the first page with the same fields as a normal load. Only
        /// e.Total from the reply is used, so the request stays small.
        /// </summary>
        private void GetTotalCommandMethod()
        {
            FavoriteVideoArgs args = new FavoriteVideoArgs();
            args.PageSize = 1;
            args.Offset = 1;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            svc.GetFavoriteVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            svc.GetFavoriteVideoCompleted += this.GetTotalCommandMethodCompletedHelper;
            svc.GetFavoriteVideoAsync(args);
        }

        /// <summary>
        /// Asks for confirmation, then deletes every video currently in VideoList through
        /// DeleteCommand in one request.
        /// </summary>
        private void DeleteAllCommandMethod()
        {
            MessageBoxResult result = MessageBox.Show(AppResources.TiShiYu27, "", MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK) return;
            // Joins the IDs with commas, for example "a1,b2,c3". An empty list gives "", which
            // DeleteCommand skips.
            string vids = string.Join(",", this.VideoList.Select(item => item.VideoId));
            this.DeleteCommand.Execute(vids);
        }

        /// <summary>
        /// Sends a comma-separated ID list to the server. VideoList and the session count change
        /// only after the server reports success.
        /// </summary>
        private void DeleteCommandMethod(string videoIdList)
        {
            if (!string.IsNullOrEmpty(videoIdList))
            {
                AddOrRemoveVideoArgs args = new AddOrRemoveVideoArgs();
                args.VideoId = videoIdList;
                GalnetixService svc = new GalnetixService();
                svc.RemoveFavoriteVideoBegin += ((sender, e) =>
                {
                    this.RequestBusySignal();
                });

                svc.RemoveFavoriteVideoCompleted += ((sender, e) =>
                {
                    this.RequestFreeSignal();
                    // A missing reply or state gets the generic TiShiYu4 title. An explicit
                    // failure gets TiShiYu28 together with the server's description.
                    if (e == null || e.State == null)
                    {
                        this.ErrorHandler.Reset();
                        this.ErrorHandler.HasError = true;
                        this.ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                        return;
                    }
                    if (e.State.Success == false)
                    {
                        this.ErrorHandler.Reset();
                        this.ErrorHandler.HasError = true;
                        this.ErrorHandler.ErrorTitle = AppResources.TiShiYu28;
                        this.ErrorHandler.ErrorDetail = e.State.Description;
                        return;
                    }
                    else
                    {
                        // Splitting on commas with empty entries dropped means "a1,,b2" removes
                        // two IDs. VideoList is rebuilt without them, and the setter raises the
                        // change notification.
                        string[] videoIds = videoIdList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        this.VideoList = new ObservableCollection<VideoItem>(this.VideoList.Where(
                            item => !videoIds.Contains(item.VideoId)));
                        // The count drops by the number of IDs sent, clamped at zero. A count of 3
                        // with 5 IDs deleted gives -2, which is stored as 0.
                        int count = ViewModelLocator.MainPage.UserSession.FavoriteVideoCount - (videoIds.Length);
                        ViewModelLocator.MainPage.UserSession.FavoriteVideoCount = count > 0 ? count : 0;
                    }

                    if (this.ErrorHandler.HasError)
                    {
                        this.ErrorHandler.Reset();
                    }
                    return;
                });
                svc.RemoveFavoriteVideoAsync(args);
            }
        }

        /// <summary>
        /// Uses only e.Total from the reply. The session count is written through the dispatcher so
        /// the change happens on the UI thread.
        /// </summary>
        protected void GetTotalCommandMethodCompletedHelper(object sender, VideoItemResultArgs e)
        {
            this.RequestFreeSignal();
            this.Total = e.Total;
            Deployment.Current.Dispatcher.BeginInvoke(() => { ViewModelLocator.MainPage.UserSession.FavoriteVideoCount = this.Total; });
        }

        public ICommand DeleteAllCommand { get; set; }

        public ICommand GetTotalCommand { get; set; }

        protected override bool ShowDelete
        {
            get { return true; }
        }
    }
}
