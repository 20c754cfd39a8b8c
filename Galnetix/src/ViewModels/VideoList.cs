/*
 * Two small view models that each hold one playback list, borrowing a collection from the
 * StorageService singleton on first read. LocalVideoListContext uses CompleteVideoList and
 * NowLocalVideoListContext uses LocalVideo. Assigning a list replaces the borrowed one and raises
 * a change notice for VideoList.
 */
using System.Collections.ObjectModel;
using Galnetix.Models;
using Galnetix.Pattern;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    public class LocalVideoListContext : ViewModel
    {
          private ObservableCollection<LocalVideoList> videoList;
        /// <summary>
        /// 视频列表
        /// </summary>
        public ObservableCollection<LocalVideoList> VideoList
        {
            get
            {
                // If storage returns null, the field stays null and every read asks storage again
                // until a collection appears.
                if (videoList == null)
                {
                    videoList = StorageService.GetInstance().CompleteVideoList;
                    return videoList;
                }

                return videoList;
            }
            set
            {
                videoList = value;
                NotifyPropertyChanged(() => VideoList);
            }
        }
    }

    public class NowLocalVideoListContext : ViewModel
    {
        private ObservableCollection<LocalVideoList> videoList;

        /// <summary>
        /// 视频列表
        /// </summary>
        public ObservableCollection<LocalVideoList> VideoList
        {
            get
            {
                if (videoList == null)
                {
                    videoList = StorageService.GetInstance().LocalVideo;
                    return videoList;
                }

                return videoList;
            }
            set
            {
                videoList = value;
                NotifyPropertyChanged(() => VideoList);
            }
        }
    }
}
