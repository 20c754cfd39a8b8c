/*
 * Code-behind for the local video page. Its pivot shows completed videos at index 0 and the
 * current local list at index 1. Returning by back navigation stamps EndTime and queues
 * GetPlayTimeCommand; after tombstoning it also reloads both lists and their counts from
 * StorageService. The application bar button deletes every item in the selected tab along with its
 * VideoId.mp4 file in isolated storage. The back key asks for confirmation while the StartStatus
 * state is true.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Galnetix.ViewModels;
using Galnetix.Services;
using Galnetix.Models;

namespace Galnetix.Views
{
	public partial class LocalVideoPageView : PhoneApplicationPage
	{
		public LocalVideoPageView()
		{
			InitializeComponent();
		}

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The static counter is reset to zero every time this page is shown, whatever the
            // navigation mode.
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);

            if (e.NavigationMode == NavigationMode.Back)
            {
                // EndTime is set before the queued command runs, so GetPlayTimeCommand sees the
                // new value.
                ViewModelLocator.LocalVideoPage.EndTime = DateTime.Now;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                           ViewModelLocator.LocalVideoPage.GetPlayTimeCommand.Execute(null);
                    });
                // The restore is queued after the play-time command. The flag is cleared
                // unconditionally, so a restore happens at most once per tombstone.
                if (App.IsTombstoneLocalVideo)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            RestoneLocalPage();
                        });
                }
                App.IsTombstoneLocalVideo = false;
            }
           
        }

        private void RestoneLocalPage()
        {
            // The lists are taken from StorageService. The counts are snapshots taken at this
            // moment.
            ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList = StorageService.GetInstance().LocalVideo;
            ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
            ViewModelLocator.LocalVideoPage.CompleteContext.VideoList = StorageService.GetInstance().CompleteVideoList;
            ViewModelLocator.LocalVideoPage.CompleteContextCount = StorageService.GetInstance().CompleteVideoList.Count;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            MessageBoxResult result = InteractionService.ShowMessageBox("确定要删除所有列表项么?", "", MessageBoxButton.OKCancel);
            // Only an explicit Cancel stops the deletion.
            if (result == MessageBoxResult.Cancel)
                return;
            // Tab 0 clears the completed list. It deletes only files that exist, then clears the
            // list and queues resetting its count and the main page's local video count to zero.
            if (this.pivot.SelectedIndex == 0 && ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.Count > 0)
            {
                using (var userStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    for (int i = 0; i < ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.Count; i++)
                    {
                        if (userStore.FileExists(ViewModelLocator.LocalVideoPage.CompleteContext.VideoList[i].VideoId + ".mp4"))
                        {
                            userStore.DeleteFile(ViewModelLocator.LocalVideoPage.CompleteContext.VideoList[i].VideoId + ".mp4");
                        }
                    }
                }
                ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.Clear();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.LocalVideoPage.CompleteContextCount = 0;
                    });
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.MainPage.UserSession.LocalVideoCount = 0;
                });
            }
            if (this.pivot.SelectedIndex == 1)
            {

                if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
                {
                    // If any item is still downloading, the whole deletion is refused and nothing
                    // is removed.
                    LocalVideoList videoList = ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.FirstOrDefault(item => item.Status == DownLoadStatus.Down);
                    if (videoList != null)
                    {
                        MessageBox.Show("当前有正在缓存的视频，请暂停后再删除");
                        return;
                    }
                }

                if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
                {
                    
                    using (var userStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {


                        // Files are named by VideoId plus .mp4. Missing files are skipped.
                        for (int i = 0; i < ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count; i++)
                        {
                            if (userStore.FileExists(ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].VideoId + ".mp4"))
                            {
                                userStore.DeleteFile(ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].VideoId + ".mp4");
                            }
                        }
                    }
                }
                // The list is cleared even when it was already empty. The count reset is queued on
                // the dispatcher.
                ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Clear();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.LocalVideoPage.VideoListCount = 0;
                    });
                
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Confirmation applies only while StartStatus is stored and true. A stored false value
            // skips both branches, so the base handler is not called.
            if (PhoneApplicationService.Current.State.ContainsKey("StartStatus"))
            {
                if ((bool)PhoneApplicationService.Current.State["StartStatus"])
                {
                    // Navigation is cancelled first, so both Cancel and an exception from the
                    // message box keep the page open.
                    e.Cancel = true;
                    try
                    {
                        if (MessageBox.Show("是否确认退出优酷?", "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            return;
                        // Confirming allows the back navigation and removes StartStatus, so the
                        // prompt is not shown again.
                        e.Cancel = false;
                        PhoneApplicationService.Current.State.Remove("StartStatus");
                    }
                    catch
                    {
                        e.Cancel = true;
                    }
                }
            }
            else
                base.OnBackKeyPress(e);

        }


	}
}
