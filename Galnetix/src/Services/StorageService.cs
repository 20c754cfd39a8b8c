/*
 * Keeps the app's persistent data in IsolatedStorageSettings.ApplicationSettings through one
 * shared instance from GetInstance. That data covers view history, cached and completed local
 * videos, the channel list, the upload and download id lists, counters and a tips flag. The three
 * collections load lazily from settings on their first read. Each Save method checks VideoId
 * ignoring case, updates the in-memory collection, writes it back under its key and raises
 * PropertyChanged. The scalar properties read settings on every access and fall back to a default
 * when their key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using Galnetix.Pattern;
using Galnetix.Models;

namespace Galnetix.Services
{
    public class StorageService
    {
        /// <summary>
        /// These are settings keys. Each stored value must have the type its reader casts to, or
        /// the direct casts below throw InvalidCastException.
        /// </summary>
        private const string KEY_VIEWHISTORY = "F4F023F9-CB13-4F12-98FD-FC958A1B23D4";
        private const string KEY_CHANNELLIST = "3FE21B4B-0B0F-41CC-AE58-F303EC79EE04";

        private const string KEY_MYFAVORITECOUNT = "19424FE5-C34A-416F-9928-5951D34FD72F";
        private const string KEY_MYUPLOADCOUNT = "F4C3AA77-ED3F-463F-8BBC-B8DC30AF7425";
        private const string KEY_UPHISTORY = "84A0B227-F37F-406A-BBFD-4CF5EB2D193D";
        private const string KEY_DOWNHISTORY = "84A0B227-F37F-406A-BBFD-4CF5EB2D193E";
        private const string KEY_SHOWUPLOADTIPS = "6D180015-F7C5-47C0-BF07-1BA955BBFB9C";
        /// <summary>
        /// The last three keys are plain names, and KEY_LOCALVIDEO is also the property name sent
        /// in LocalVideo's change notification.
        /// </summary>
        private const string KEY_PLAYHISTORYCOUNT = "PlayHistoryCount";
        private const string KEY_LOCALVIDEO = "LocalVideo";
        private const string KEY_COMPLETELOCALVIDEO = "CompleteLocalVideo";
        /// <summary>
        /// This is the upper bound on VideoList that SaveData enforces, dropping entries past this
        /// count from the end.
        /// </summary>
        private const int MAX_VIEWHISTORYVIDEO_COUNT = 30;
        /// <summary>
        /// GetInstance sets this once and reuses it for the life of the process.
        /// </summary>
        private static StorageService instance = null;
        /// <summary>
        /// The three lazy collection getters share this lock, so their first loads run one at a
        /// time.
        /// </summary>
        private static object locker = new object();
        
        #region 属性
        public event PropertyChangedEventHandler PropertyChanged;

        // 记录视频点播,历史收藏记录
        private ObservableCollection<VideoItem> videoList;
        public ObservableCollection<VideoItem> VideoList
        {
            get
            {
                // This is double-checked creation: the outer test skips the lock once the list
                // exists, and the inner test stops a thread that waited on the lock from replacing
                // a list that is already loaded.
                if (null == videoList)
                {
                    lock (locker)
                    {
                        if (null == videoList)
                        {
                            videoList = new ObservableCollection<VideoItem>();

                            // A stored history replaces the empty list just made. With no key the
                            // list starts empty and reaches settings only when SaveData runs.
                            if (AppSetting.Contains(KEY_VIEWHISTORY))
                                videoList = (ObservableCollection<VideoItem>)AppSetting[KEY_VIEWHISTORY];
                        }
                    }
                }

                return videoList;
            }
            private set
            {
                videoList = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VideoList"));
                }
            }
        }

        // 记录本地视频的信息
        private ObservableCollection<LocalVideoList> localVideoList;
        public ObservableCollection<LocalVideoList> LocalVideo
        {
            get
            {
                if (null == localVideoList)
                {
                    lock (locker)
                    {
                        if (null == localVideoList)
                        {
                            localVideoList = new ObservableCollection<LocalVideoList>();
                        }

                        // When the key exists, the stored collection replaces the empty one made
                        // above; otherwise the new empty collection is kept.
                        if (AppSetting.Contains(KEY_LOCALVIDEO))
                            localVideoList = (ObservableCollection<LocalVideoList>)AppSetting[KEY_LOCALVIDEO];
                    }
                }

                return localVideoList;
            }
            // Only the field changes and listeners are notified; this setter writes nothing to
            // settings.
            set
            {
                localVideoList = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(KEY_LOCALVIDEO));
                }
            }
        }

        private ObservableCollection<LocalVideoList> completeVideoList;
        public ObservableCollection<LocalVideoList> CompleteVideoList
        {
            get
            {
                if (null == completeVideoList)
                {
                    lock (locker)
                    {
                        if (null == completeVideoList)
                        {
                            completeVideoList = new ObservableCollection<LocalVideoList>();
                        }

                        // When the key exists, the stored collection replaces the empty one made
                        // above.
                        if (AppSetting.Contains(KEY_COMPLETELOCALVIDEO))
                            completeVideoList = (ObservableCollection<LocalVideoList>)AppSetting[KEY_COMPLETELOCALVIDEO];
                    }
                }

                return completeVideoList;
            }
            set
            {
                completeVideoList = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CompleteVideoList"));
                }
            }
        }

        /// <summary>
        /// The getter returns 0 until a value is first stored. The setter ignores negative values,
        /// so the stored count never drops below 0; MyFavoriteCount and MyUploadCount follow the
        /// same rule.
        /// </summary>
        public int MyPlayHistoryCount
        {
            get
            {
                if (AppSetting.Contains(KEY_PLAYHISTORYCOUNT))
                    return (int)AppSetting[KEY_PLAYHISTORYCOUNT];

                return 0;
            }
            set
            {
                if (value >= 0)
                    AppSetting[KEY_PLAYHISTORYCOUNT] = value;
            }
        }

        public int MyFavoriteCount
        {
            get
            {
                if (AppSetting.Contains(KEY_MYFAVORITECOUNT))
                    return (int)AppSetting[KEY_MYFAVORITECOUNT];

                return 0;
            }
            set
            {
                if (value >= 0)
                    AppSetting[KEY_MYFAVORITECOUNT] = value;
            }
        }

        /// <summary>
        /// This defaults to true while nothing is stored.
        /// </summary>
        public bool ShowUploadTips
        {
            get
            {
                if (AppSetting.Contains(KEY_SHOWUPLOADTIPS))
                    return (bool)AppSetting[KEY_SHOWUPLOADTIPS];

                return true;
            }
            set
            {
                AppSetting[KEY_SHOWUPLOADTIPS] = value;
            }
        }

        public int MyUploadCount
        {
            get
            {
                if (AppSetting.Contains(KEY_MYUPLOADCOUNT))
                    return (int)AppSetting[KEY_MYUPLOADCOUNT];

                return 0;
            }
            set
            {
                if (value >= 0)
                    AppSetting[KEY_MYUPLOADCOUNT] = value;
            }
        }

        /// <summary>
        /// 在WP7程序的生命周期内永久不变的话
        /// 将使用Guid生成一个字符串作为ID
        /// </summary>
        public static string PhoneApplicationId
        {
            get
            {
                if (!IsolatedStorageSettings.ApplicationSettings.Contains("PhoneApplicationId"))
                {
                    IsolatedStorageSettings.ApplicationSettings["PhoneApplicationId"] = Guid.NewGuid().ToString();
                }

                return IsolatedStorageSettings.ApplicationSettings["PhoneApplicationId"].ToString();
            }
        }
        
        /// <summary>
        /// This is a shortcut to the app-wide settings store that every instance member reads and
        /// writes. The static PhoneApplicationId cannot use it and goes to ApplicationSettings
        /// directly.
        /// </summary>
        IsolatedStorageSettings AppSetting
        {
            get
            {
                return IsolatedStorageSettings.ApplicationSettings;
            }
        }
        
        #endregion 属性

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to obtain an instance.
        /// </summary>
        private StorageService() { }

        public static StorageService GetInstance()
        {
            // The instance is created on the first call, and that same instance is returned on
            // every later call.
            if (instance == null)
                instance = new StorageService();

            return instance;
        }

        /// <summary>
        /// Returns true only when the id is in the stored upload list. List.Contains compares
        /// strings exactly, unlike the case-insensitive VideoId matches used for the collections.
        /// </summary>
        public bool UpHistoryExists(string videoId)
        {
            if (AppSetting.Contains(KEY_UPHISTORY))
            {
                List<string> lis = AppSetting[KEY_UPHISTORY] as List<string>;
                return lis.Contains(videoId);
            }

            return false;
        }

        public bool DownHistoryExists(string videoId)
        {
            if (AppSetting.Contains(KEY_DOWNHISTORY))
            {
                List<string> lis = AppSetting[KEY_DOWNHISTORY] as List<string>;
                return lis.Contains(videoId);
            }

            return false;
        }

        /// <summary>
        /// Appends without checking for duplicates, so saving an id twice stores it twice. The list
        /// is always written back, which also stores a newly made list under its key.
        /// </summary>
        public void UpHistorySave(string videoId)
        {
            List<string> lis = null;

            if (AppSetting.Contains(KEY_UPHISTORY))
            {
                lis = AppSetting[KEY_UPHISTORY] as List<string>;
            }

            if (null == lis)
                lis = new List<string>();

            lis.Add(videoId);

            AppSetting[KEY_UPHISTORY] = lis;
        }

        /// <summary>
        /// Works the same as UpHistorySave, but for the download list.
        /// </summary>
        public void DownHistorySave(string videoId)
        {
            List<string> lis = null;

            if (AppSetting.Contains(KEY_DOWNHISTORY))
            {
                lis = AppSetting[KEY_DOWNHISTORY] as List<string>;
            }

            if (null == lis)
                lis = new List<string>();

            lis.Add(videoId);

            AppSetting[KEY_DOWNHISTORY] = lis;
        }

        /// <summary>
        /// Replaces any stored channel list, or adds the key on the first save.
        /// </summary>
        public void SaveChannelList(ObservableCollection<ChannelItem> items)
        {
            if (AppSetting.Contains(KEY_CHANNELLIST))
                AppSetting[KEY_CHANNELLIST] = items;
            else
                AppSetting.Add(KEY_CHANNELLIST, items);
        }

        /// <summary>
        /// Returns null, not an empty collection, when no channel list has ever been saved.
        /// </summary>
        public ObservableCollection<ChannelItem> GetChannelList()
        {
            if (AppSetting.Contains(KEY_CHANNELLIST))
                return (ObservableCollection<ChannelItem>)AppSetting[KEY_CHANNELLIST];
            else
                return null;
        }

        /// <summary>
        /// Adds a video to the cached list unless one with the same VideoId, ignoring case, is
        /// already there. In that case a message box is queued on the UI thread through the
        /// dispatcher and nothing changes.
        /// </summary>
        public void SaveDataLocal(LocalVideoList _videoItem)
        {
            LocalVideoList existItem = LocalVideo.FirstOrDefault(delegate(LocalVideoList item)
            {
                return item.VideoId.Equals(_videoItem.VideoId, StringComparison.OrdinalIgnoreCase);
            });

            if (existItem != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    InteractionService.ShowMessageBox("该视频已经在缓存列表中");
                });
                return;
            }

            LocalVideo.Add(_videoItem);

            // Adding the key with null and then assigning through the indexer stores the same
            // collection whether or not the key existed.
            if (!AppSetting.Contains(KEY_LOCALVIDEO))
                AppSetting.Add(KEY_LOCALVIDEO, null);

            AppSetting[KEY_LOCALVIDEO] = LocalVideo;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(KEY_LOCALVIDEO));
            }
        }

        /// <summary>
        /// Follows the same steps as SaveDataLocal, but against the completed list and its key.
        /// </summary>
        public void SaveCompleteDataLocal(LocalVideoList _videoItem)
        {
            LocalVideoList existItem = CompleteVideoList.FirstOrDefault(delegate(LocalVideoList item)
            {
                return item.VideoId.Equals(_videoItem.VideoId, StringComparison.OrdinalIgnoreCase);
            });

            if (existItem != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    InteractionService.ShowMessageBox("该视频已经在缓存列表中");
                });
                return;
            }

            CompleteVideoList.Add(_videoItem);

            if (!AppSetting.Contains(KEY_COMPLETELOCALVIDEO))
                AppSetting.Add(KEY_COMPLETELOCALVIDEO, null);

            AppSetting[KEY_COMPLETELOCALVIDEO] = CompleteVideoList;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("CompleteVideoList"));
            }
        }

        /// <summary>
        /// Moves a watched video to the top of the history. With 30 items and the id already at
        /// index 5, removal leaves 29 and the insert brings it back to 30, so nothing is trimmed.
        /// With a new id, the insert gives 31 and RemoveAt(30) drops the last entry.
        /// </summary>
        public void SaveData(VideoItem _videoItem)
        {
            VideoItem existItem = VideoList.FirstOrDefault(delegate(VideoItem item)
            {
                return item.VideoId.Equals(_videoItem.VideoId, StringComparison.OrdinalIgnoreCase);
            });

            if (existItem != null)
            {
                VideoList.Remove(existItem);
            }

            // The item inserted is Clone's result, not the caller's object, and that result gets
            // ShowDeleteContextMenu set to true.
            VideoItem tempVideItem = _videoItem.Clone();
            tempVideItem.ShowDeleteContextMenu = true;

            VideoList.Insert(0, tempVideItem);

            while (VideoList.Count > MAX_VIEWHISTORYVIDEO_COUNT)
            {
                VideoList.RemoveAt(MAX_VIEWHISTORYVIDEO_COUNT);
            }

            if (!AppSetting.Contains(KEY_VIEWHISTORY))
                AppSetting.Add(KEY_VIEWHISTORY, null);

            // This writes the backing field, which is non-null here because VideoList was read
            // above.
            AppSetting[KEY_VIEWHISTORY] = videoList;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("VideoList"));
            }
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        /// <param name="videoId">视频Id</param>
        /// <returns>视频Id为空返回false,否则返回true</returns>
        public bool Delete(string videoId)
        {
            // A blank or whitespace id returns false. Any other id returns true, whether or not a
            // match was found and removed.
            if (string.IsNullOrWhiteSpace(videoId))
                return false;

            VideoItem existItem = VideoList.FirstOrDefault(delegate(VideoItem item)
            {
                return item.VideoId.Equals(videoId, StringComparison.OrdinalIgnoreCase);
            });

            if (existItem != null)
            {
                // Only the in-memory list changes here; no settings key is written.
                VideoList.Remove(existItem);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VideoList"));
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the stored history key before emptying the list. SaveData adds the key back on
        /// its next call.
        /// </summary>
        public void Clear()
        {
            AppSetting.Remove(KEY_VIEWHISTORY);

            VideoList.Clear();

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("VideoList"));
            }
        }
    }
}
