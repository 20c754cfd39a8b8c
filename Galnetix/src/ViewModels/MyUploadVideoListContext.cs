/*
 * Runs the user's uploaded-videos list. Its commands page through uploads 12 at a time, fetch only
 * the total, delete one or all loaded items, and open the upload page. Page loads use the base
 * class helpers, which raise busy, merge new items into VideoList, set Total and hide load-more
 * once every item is loaded. A successful delete sends the ids as one comma-joined string, filters
 * them out of VideoList, lowers the session's upload count and removes each id from
 * StorageService.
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
    /// Uploaded-videos list. It also decides whether the user may open the upload page.
    /// </summary>
    public class MyUploadVideoListContext : UserProfileContextBase
    {
        /// <summary>
        /// Page counter that only grows in this class; its value is the page number of the next
        /// load request.
        /// </summary>
        public int Offset;

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.LoadVideoCommand = new ActionCommand(LoadVideoCommandMethod);
            this.UploadCommandCommand = new ActionCommand(UploadCommandCommandMethod);
            this.GetTotalCommand = new ActionCommand(GetTotalCommandMethod);
            // DeleteCommand is the base property that item_MyVideoDelete runs after confirmation,
            // so setting it here is what makes the per-item delete menu act.
            this.DeleteCommand = new ActionCommand<string>(DeleteCommandMethod);
            this.DeleteAllCommand = new ActionCommand(DeleteAllCommandMethod);
        }

        private void LoadVideoCommandMethod()
        {
            // The counter goes up before each request, so the first load asks for Offset 1, at 12
            // items per page.
            Offset = Offset + 1;
            UploadVideoArgs args = new UploadVideoArgs();
            args.PageSize = 12;
            args.Offset = Offset;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            // The begin helper raises the busy signal and the completion helper frees it before
            // merging results.
            svc.GetUploadVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            svc.GetUploadVideoCompleted += this.LoadVideoCommandMethodCompletedHelper;
            svc.GetUploadVideoAsync(args);
        }

        /// <summary>
        /// Login is checked before the queue limit. The limit message includes MaxUploadCount.
        /// </summary>
        private void UploadCommandCommandMethod()
        {
            if (!UserLoginSession.CheckIsUserLogin())
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu29);
                return;
            }
            if (!ViewModelLocator.UploadVideoPage.CheckIsAbleToUpload())
            {
                InteractionService.ShowMessageBox(string.Format("上传队列最多有 {0} 个视频。", ViewModelLocator.UploadVideoPage.MaxUploadCount));
                return;
            }
            // Navigation happens only after both the login check and the queue check pass.
            InteractionService.NavigatePage(Pages.UploadVideoPage);
        }

        /// <summary>
        /// A one-item page is requested only to read Total.
        /// </summary>
        private void GetTotalCommandMethod()
        {
            UploadVideoArgs args = new UploadVideoArgs();
            args.PageSize = 1;
            args.Offset = 1;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            svc.GetUploadVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            // Completion goes to the total-only helper, so the single returned item is never
            // merged into VideoList.
            svc.GetUploadVideoCompleted += this.GetTotalCommandMethodCompletedHelper;
            svc.GetUploadVideoAsync(args);
        }

        private void DeleteAllCommandMethod()
        {
            MessageBoxResult result = MessageBox.Show(AppResources.TiShiYu27, "", MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK) return;
            // Only the loaded items are joined into the comma-separated list.
            string vids = string.Join(",", this.VideoList.Select(item => item.VideoId));
            // Bulk delete reuses the single-item path; an empty VideoList joins to "", which
            // DeleteCommandMethod ignores without a request.
            this.DeleteCommand.Execute(vids);
        }

        private void DeleteCommandMethod(string videoIdList)
        {
            // A null or empty id list sends no request.
            if (!string.IsNullOrEmpty(videoIdList))
            {
                AddOrRemoveVideoArgs args = new AddOrRemoveVideoArgs();
                args.VideoId = videoIdList;
                GalnetixService svc = new GalnetixService();
                // Busy is raised when the request begins and freed first thing in the completion
                // handler.
                svc.DeleteUploadVideoBegin += ((sender, e) =>
                {
                    this.RequestBusySignal();
                });

                svc.DeleteUploadVideoCompleted += ((sender, e) =>
                {
                    this.RequestFreeSignal();
                    // With no response or state, a generic error is shown and the list and counts
                    // stay unchanged.
                    if (e == null || e.State == null)
                    {
                        this.ErrorHandler.Reset();
                        this.ErrorHandler.HasError = true;
                        this.ErrorHandler.ErrorTitle = AppResources.TiShiYu4;
                        return;
                    }
                    // A failed state shows the server's Description as the error detail and leaves
                    // the list untouched.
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
                        
                            // The ids are removed locally and the upload count drops by their
                            // number, floored at 0.
                            string[] videoIds = videoIdList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // RemoveEmptyEntries drops blanks, so "a1,,b2" yields two ids; with
                            // UploadVideoCount 3 the new count is 1.
                            this.VideoList = new ObservableCollection<VideoItem>(this.VideoList.Where(
                                item => !videoIds.Contains(item.VideoId)));
                            int count = ViewModelLocator.MainPage.UserSession.UploadVideoCount - (videoIds.Length);
                            ViewModelLocator.MainPage.UserSession.UploadVideoCount = count > 0 ? count : 0;

                            // When the user is logged in, each deleted id is also removed from
                            // StorageService.
                            if (Galnetix.Online.UserLoginSession.CheckIsUserLogin())
                            {
                                // The loop runs once per split id, so two ids mean two Delete
                                // calls.
                                for (int index = 0; index < videoIds.Count(); index++)
                                {
                                    Galnetix.Services.StorageService.GetInstance().Delete(videoIds[index]);
                                }
                            }
                        }
                    
                    // Only the success path reaches this point, so any error left from an earlier
                    // request is cleared once the delete works.
                    if (this.ErrorHandler.HasError)
                    {
                        this.ErrorHandler.Reset();
                    }
                    return;
                });
                svc.DeleteUploadVideoAsync(args);
            }
        }

        protected void GetTotalCommandMethodCompletedHelper(object sender, VideoItemResultArgs e)
        {
            this.RequestFreeSignal();
            // Total is set for the bindings; the session's UploadVideoCount is then updated on the
            // UI thread through the dispatcher.
            this.Total = e.Total;
            // Reads e.Total directly inside the dispatcher callback.
            Deployment.Current.Dispatcher.BeginInvoke(() => { ViewModelLocator.MainPage.UserSession.UploadVideoCount = e.Total; });
        }

        public ICommand DeleteAllCommand { get; set; }

        public ICommand UploadCommandCommand { get; set; }

        public ICommand GetTotalCommand { get; set; }

        /// <summary>
        /// Returning true makes the base class add a delete menu entry and the confirmation handler
        /// to each loaded item.
        /// </summary>
        protected override bool ShowDelete
        {
            get { return true; }
        }
    }
}
