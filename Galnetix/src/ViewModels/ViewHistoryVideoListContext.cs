/*
 * Shows the locally stored viewing history instead of loading from the server. VideoList reads
 * straight from the StorageService singleton, and each read re-checks the empty and login state.
 * The constructor subscribes to the storage's VideoList change notifications, so the same check
 * runs when the stored list changes. Deleting all asks for confirmation and clears local storage.
 */
using System.Windows;
using System.Windows.Input;
using Galnetix.Services;
using Galnetix.Online;
using Galnetix.Pattern.Command;
using System.Collections.ObjectModel;
using Galnetix.Models;

namespace Galnetix.ViewModels
{
    public class ViewHistoryVideoListContext : UserProfileContextBase
    {
        public ViewHistoryVideoListContext()
        {
            // The handler is attached to the singleton for this instance's lifetime. It reacts
            // only to changes of the VideoList property.
            StorageService.GetInstance().PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "VideoList")
                {
                    CheckVideoCount();
                }
            };
        }
        /// <summary>
        /// Only the getter is overridden. Every read runs CheckVideoCount before returning the
        /// shared stored list.
        /// </summary>
        public override ObservableCollection<VideoItem> VideoList
        {
            get
            {
                CheckVideoCount();
                return StorageService.GetInstance().VideoList;
            }
        }

        public ICommand DeleteAllCommand { get; set; }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.LoadVideoCommand = new ActionCommand(LoadVideoCommandMethod);
            this.DeleteAllCommand = new ActionCommand(DeleteAllCommandMethod);
        }

        private void LoadVideoCommandMethod()
        {
        }

        /// <summary>
        /// Clearing goes to storage, not to a local copy. The storage's VideoList notification then
        /// triggers CheckVideoCount.
        /// </summary>
        private void DeleteAllCommandMethod()
        {
            MessageBoxResult result = MessageBox.Show(AppResources.TiShiYu27, "", MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK) return;
            //将本地视频列表清空
            StorageService.GetInstance().Clear();
        }

        /// <summary>
        /// Clears any previous error first. For a logged-out user, an empty store shows the
        /// TiShiYu30 message. Otherwise every stored item's context menu is enabled. A logged-in
        /// user gets no further changes.
        /// </summary>
        private void CheckVideoCount()
        {
            if (ErrorHandler.HasError)
            {
                ErrorHandler.Reset();
            }

            if (!UserLoginSession.CheckIsUserLogin())
            {
                if (StorageService.GetInstance().VideoList.Count == 0)
                {
                    ErrorHandler.Reset();
                    ErrorHandler.HasError = true;
                    ErrorHandler.ErrorTitle = AppResources.TiShiYu30;
                }
                else
                {
                    // The singleton is looked up on each pass, so the loop follows the current
                    // stored list.
                    for (int i = 0; i < StorageService.GetInstance().VideoList.Count; i++)
                    {
                        StorageService.GetInstance().VideoList[i].ShowSownContextMenu = true;
                    }
                }
            }
        }

        /// <summary>
        /// The empty override means clearing this context never empties the shared stored history.
        /// </summary>
        public override void CleanData()
        {
        }
    }
}
