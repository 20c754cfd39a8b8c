/*
 * Runs a record-then-upload flow. Each recorded video and its .jpg snapshot are kept in isolated
 * storage under a name built from a file index and a revision number. NotifyRecordedOK opens the
 * video and shows the snapshot. The upload command checks the form, hands the open stream to a new
 * UploadingItem, queues it and resets the form for the next index. QueryNextUpdate starts at most
 * one Ready item per call, and each item reports success, failure, pause or delete back through
 * ViewModelLocator.UploadVideoPage. A count of items not yet closed is kept below MaxUploadCount,
 * and a static counter shared by all items limits automatic retries.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// ViewModel for UploadVideoPage.
    /// </summary>
    public class UploadVideoPageViewModel : ViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the UploadVideoPageViewModel class.
        /// </summary>
        public UploadVideoPageViewModel()
        {
        }

        #endregion

        #region Private property

        private string _title = string.Empty;
        private string _tags = string.Empty;

        #endregion

        #region Public property

        /// <summary>
        /// Raises a change notification on each set. UploadVideoCommandMethod asks for at least two
        /// characters after trimming, and RequestUploadNewFile clears the value for the next video.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Follows the same rules as Title: it needs a trimmed length of at least two before an
        /// upload is queued, and it is cleared afterwards.
        /// </summary>
        public string Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
                NotifyPropertyChanged("Tags");
            }
        }

        /// <summary>
        /// CheckIsAbleToUpload compares the count of items not yet closed with this fixed value of
        /// three.
        /// </summary>
        public int MaxUploadCount
        {
            get { return 3; }
        }

        /// <summary>
        /// The getter returns the captured frame only after NotifyRecordedOK has set _recordedVideo
        /// and a frame exists; otherwise it returns the shared placeholder. The setter stores only
        /// the captured frame, so assigning null brings the placeholder back.
        /// </summary>
        public BitmapImage RecordVideoImage
        {
            get
            {
                if (_recordedVideo && _screenCaptured != null)
                {
                    return _screenCaptured;
                }
                else
                    return _recordImage;
            }
            set
            {
                _screenCaptured = value;
                NotifyPropertyChanged("RecordVideoImage");
            }
        }
        /// <summary>
        /// Swallows any failure, so a file that cannot be checked or deleted does not stop the
        /// cleanup loops in ReleaseVideoFile from moving on to the next name.
        /// </summary>
        private void TryCleanFiles(IsolatedStorageFile isf, string fileName)
        {
            try
            {
                if (isf.FileExists(fileName))
                    isf.DeleteFile(fileName);
            }
            catch { }
        }
        /// <summary>
        /// First closes the video stream still held for the next upload. With cleanFully false,
        /// only the current index is cleaned and the form goes back to the not-recorded state,
        /// ready for a new recording. With true, files of every index used so far are deleted. A
        /// stream already given to an UploadingItem is not touched, because _fileUpload is set to
        /// null when that item is built.
        /// </summary>
        public void ReleaseVideoFile(bool cleanFully)
        {
            if (_fileUpload != null)
            {
                _fileUpload.Close();
                _fileUpload = null;
            }
            if (cleanFully)
            {
                // Raised before the loop so the revision in use is also deleted, and so the next
                // recording gets a new name. With _revisionPlus at 2 this removes MyVideo{n}0 to
                // MyVideo{n}2 and their .jpg files, for every index from 0 to _fileIndex; an
                // earlier index that reached a higher revision is covered by _revisionMax.
                _revisionPlus++;
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                for (int index = 0; index <= _fileIndex; index++)
                {
                    for (int i = 0; i < Math.Max(_revisionMax, _revisionPlus); i++)
                    {
                        string fileName = string.Format("MyVideo{0}{1}.mp4", index, i);
                        TryCleanFiles(isf, fileName);
                        TryCleanFiles(isf, fileName + ".jpg");
                    }
                }
            }
            else
            {
                _recordedVideo = false;
                _revisionPlus++;
                RecordVideoImage = null;
                // The setter ignores the value and only raises the notification, so the bound text
                // is read again from _recordedVideo, which is now false.
                RecordVideoText = string.Empty;
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                // Example: with _revisionPlus at 1, the raise gives 2 and this loop deletes
                // revisions 0 and 1 of the current index, including the recording just dropped.
                // GetUploadFileName now names revision 2 for the next recording.
                for (int i = 0; i < _revisionPlus; i++)
                {
                    string fileName = string.Format("MyVideo{0}{1}.mp4", _fileIndex, i);
                    TryCleanFiles(isf, fileName);
                    TryCleanFiles(isf, fileName + ".jpg");
                }
            }
        }
        /// <summary>
        /// Expects the recorder to have written both the video under GetUploadFileName and its
        /// snapshot under the same name plus .jpg; if either is missing, nothing changes. Otherwise
        /// it marks the video as recorded, shows the snapshot, and keeps the video open for reading
        /// in _fileUpload until it is handed to an upload or released.
        /// </summary>
        public void NotifyRecordedOK()
        {
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            string uploadFileName = GetUploadFileName();
            string captureFileName = uploadFileName + ".jpg";
            if (isf.FileExists(uploadFileName) && isf.FileExists(captureFileName))
            {
                _recordedVideo = true;
                BitmapImage bi = new BitmapImage();
                byte[] content = null;
                // The whole snapshot is copied into memory, so the file is closed before the image
                // decodes from the copy.
                using (var captureStream = new IsolatedStorageFileStream(captureFileName, FileMode.Open, FileAccess.Read, isf))
                {
                    content = new byte[captureStream.Length];
                    captureStream.Read(content, 0, (int)captureStream.Length);
                }
                MemoryStream ms = new MemoryStream(content);
                bi.SetSource(ms);
                RecordVideoImage = bi;
                RecordVideoText = string.Empty;
                // A stream from an earlier call is closed before being replaced, so repeated
                // notifications do not leave handles open.
                if (_fileUpload != null)
                    _fileUpload.Close();
                _fileUpload = new IsolatedStorageFileStream(uploadFileName, FileMode.Open, FileAccess.Read, isf);
            }
        }

        /// <summary>
        /// The getter picks one of two resource strings from _recordedVideo, so the text follows
        /// the recording state without a field of its own.
        /// </summary>
        public string RecordVideoText
        {
            get
            {
                return _recordedVideo ? AppResources.MyUploadTitle16 : AppResources.MyUploadTitle15;
            }
            set
            {
                NotifyPropertyChanged("RecordVideoText");
            }
        }
        /// <summary>
        /// Called after the open stream has moved to an UploadingItem. It moves to the next file
        /// index and resets the form. _revisionMax keeps one more than the highest revision used,
        /// so a full cleanup still reaches old indices. For example, leaving index 0 at revision 2
        /// makes it at least 3, and ReleaseVideoFile(true) then covers revisions 0 to 2 for every
        /// index.
        /// </summary>
        private void RequestUploadNewFile()
        {
            // Each call adds 1 (1 % 3 is 1), so the index runs 0, 1, 2, 3 and on.
            _fileIndex += 1 % MaxUploadCount;
            // Counts items queued and not yet closed; UploadOK lowers it again.
            _uploadCount++;
            _revisionMax = Math.Max(_revisionMax, _revisionPlus + 1);
            _revisionPlus = 0;
            _recordedVideo = false;
            RecordVideoImage = null;
            RecordVideoText = string.Empty;
            Title = string.Empty;
            Tags = string.Empty;
            // Setting ChannelList to null makes the next read reload from storage and select the
            // default channel again.
            ChannelList = null;
        }
        /// <summary>
        /// Names follow MyVideo{index}{revision}.mp4 with no separator. For example, index 1 at
        /// revision 0 gives MyVideo10.mp4, and its snapshot is MyVideo10.mp4.jpg.
        /// </summary>
        public string GetUploadFileName()
        {
            return string.Format("MyVideo{0}{1}.mp4", _fileIndex, _revisionPlus);
        }
        /// <summary>
        /// True while fewer than three items are queued, running, paused or failed without being
        /// closed. A failed item still counts until it succeeds or is deleted.
        /// </summary>
        public bool CheckIsAbleToUpload()
        {
            return _uploadCount < MaxUploadCount;
        }
        /// <summary>
        /// Open read stream of the recorded video waiting to be uploaded. The view model owns it
        /// until UploadVideoCommandMethod hands it over and sets this field to null.
        /// </summary>
        private IsolatedStorageFileStream _fileUpload = null;
        private bool _recordedVideo = false;
        /// <summary>
        /// Static, so one placeholder image is shared by all instances.
        /// </summary>
        private static BitmapImage _recordImage = new BitmapImage(new Uri("/Misc/Images/MainPage/MostViewed.png", UriKind.Relative));
        /// <summary>
        /// Revision of the current index. Each dropped recording raises it, so the next file gets a
        /// new name.
        /// </summary>
        private int _revisionPlus = 0;
        /// <summary>
        /// Highest revision count reached by earlier indices; see RequestUploadNewFile.
        /// </summary>
        private int _revisionMax = 0;
        public BitmapImage _screenCaptured = null;
        private int _fileIndex = 0;
        private int _uploadCount = 0;
        /// <summary>
        /// The item QueryNextUpdate last started, or null when none is current. UploadOK and
        /// QueryNextUpdate clear it.
        /// </summary>
        private UploadingItem currentUploading;

        private ChannelItem _catItem = null;

        /// <summary>
        /// Selected channel, required before an upload. Its ChannelId must be integer text, such as
        /// "92", because the upload arguments parse it with int.Parse.
        /// </summary>
        public ChannelItem CatItem
        {
            get
            {
                return _catItem;
            }
            set
            {
                _catItem = value;
                NotifyPropertyChanged("CatItem");
            }
        }

        private ObservableCollection<ChannelItem> _channelList;
        public ObservableCollection<ChannelItem> ChannelList
        {
            get
            {
                #region Read from isolated storage

                // Loaded from StorageService only on the first read after a reset. With no stored
                // channels, a single channel with id "92" is made and selected. Otherwise the
                // stored channel with id "92" is selected if present, and CatItem is left as it
                // was if not. _catItem is written directly, so no CatItem notification is raised
                // here.
                if (_channelList == null)
                {
                    ObservableCollection<ChannelItem> tempChannelList = StorageService.GetInstance().GetChannelList();
                    if (tempChannelList == null || tempChannelList.Count == 0)
                    {
                        _catItem = new ChannelItem()
                        {
                            ChannelId = "92",
                            ChannelName = "原创",
                            ImageSource = "/Misc/Images/ChannelIcon/92.png",
                        };
                        tempChannelList = new ObservableCollection<ChannelItem>() { _catItem };
                    }
                    else
                    {
                        for (int i = 0; i < tempChannelList.Count; i++)
                        {
                            if (tempChannelList[i].ChannelId == "92")
                            {
                                _catItem = tempChannelList[i];
                                break;
                            }
                        }
                    }

                    _channelList = tempChannelList;
                }
                return _channelList;

                #endregion
            }
            set
            {
                _channelList = value;
                NotifyPropertyChanged("ChannelList");
            }
        }

        private ObservableCollection<UploadingItem> _videoList;
        /// <summary>
        /// Created empty on the first read, so callers never see null. It holds queued, running,
        /// paused and failed items in display order, and QueryNextUpdate moves each started item to
        /// the top.
        /// </summary>
        public virtual ObservableCollection<UploadingItem> VideoList
        {
            get
            {
                if (_videoList == null)
                {
                    _videoList = new ObservableCollection<UploadingItem>();
                }
                return _videoList;
            }
            set
            {
                _videoList = value;
                NotifyPropertyChanged(() => VideoList);
            }
        }

        #endregion

        #region Public command

        public ICommand PageLoadedCommand { get; set; }

        public ICommand RecordVideoCommand { get; set; }

        public ICommand UploadVideoCommand { get; set; }

        public ICommand RegisterSubmitCommand { get; set; }

        public ICommand RegisterCancelCommand { get; set; }

        #endregion

        /// <summary>
        /// Called on success and on delete. The Closed check makes a second call return early, so
        /// the upload count is lowered once per item. It then closes the item's video stream, frees
        /// the current slot if this item held it, and asks for the next Ready item.
        /// </summary>
        public void UploadOK(UploadingItem okItem)
        {
            if (okItem == null || okItem.TheUploadStatus == UploadStatus.Closed)
                return;
            okItem.TheUploadStatus = UploadStatus.Closed;
            if (okItem.UploadInfo != null && okItem.UploadInfo.VideoStream != null)
            {
                okItem.UploadInfo.VideoStream.Close();
                okItem.UploadInfo.VideoStream = null;
            }
            if (currentUploading == okItem)
                currentUploading = null;
            _uploadCount--;
            QueryNextUpdate(okItem);
        }
        /// <summary>
        /// Starts the first Ready item in list order, but only when no item is current or the
        /// caller is the current one. Example: while A uploads and B is Ready, a call from B does
        /// nothing, while a call from A, made when A is paused, starts B.
        /// </summary>
        public void QueryNextUpdate(UploadingItem okItem)
        {
            if (okItem == null)
                return;
            if (currentUploading == null || okItem == currentUploading)
            {
                foreach (var item in VideoList)
                {
                    if (item.TheUploadStatus == UploadStatus.Ready)
                    {
                        // The shared retry counter starts again at 0 for each newly started item.
                        _fGiveARetry = 0;
                        item.UploadNow();
                        // The collection is changed inside the foreach, which works only because
                        // the method returns straight after. Moving the item to index 0 puts the
                        // running upload at the top of the list.
                        VideoList.Remove(item);
                        VideoList.Insert(0, item);
                        currentUploading = item;
                        return;
                    }
                }
                // With no Ready item, nothing is current, so the next call from any item can start
                // one.
                currentUploading = null;
            }
        }
        #region Override methods
        /// <summary>
        /// Wires the page-loaded, record and upload commands to their methods after the base
        /// registration.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            PageLoadedCommand = new ActionCommand(
                new Action(PageLoadedCommandMethod));
            RecordVideoCommand = new ActionCommand(new Action(RecordVideoCommandMethod));
            UploadVideoCommand = new ActionCommand(new Action(UploadVideoCommandMethod));
        }

        /// <summary>
        /// Deletes every stored recording and closes the pending stream, signals the static
        /// ExitApplicationEvent on SuperUploadServerConnector, and then runs the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            this.ReleaseVideoFile(true);
            SuperUploadServerConnector.ExitApplicationEvent.Set();
            base.Cleanup();
        }
        #endregion

        #region Method stubs

        /// <summary>
        /// Any navigation failure is swallowed, so the command does not throw to the page.
        /// </summary>
        private void RecordVideoCommandMethod()
        {
            try
            {
                InteractionService.NavigatePage(Pages.RecordVideoPage);
            }
            catch
            {
            }
        }

        private void PageLoadedCommandMethod()
        {
        }

        /// <summary>
        /// Checks, in this order, the upload limit, the title, the tags, the channel, and a
        /// recorded video with a non-empty stream. The first failing check shows its message and
        /// stops. When all pass, it builds an item that uses the current image as its thumbnail,
        /// gives it the open stream, queues it, resets the form and goes back.
        /// </summary>
        private void UploadVideoCommandMethod()
        {
            if (!CheckIsAbleToUpload())
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu51);
                return;
            }
            string title = this.Title.Trim();
            if (title.Length < 2)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu52);
                return;
            }
            string tags = this.Tags.Trim();
            if (tags.Length < 2)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu53);
                return;
            }
            if (CatItem == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu54);
                return;
            }
            if (!_recordedVideo || _fileUpload == null || _fileUpload.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu55);
                return;
            }
            this.RequestBusySignal();
            UploadingItem uploadItem = new UploadingItem()
            {
                Title = title,
                ThumbnailUrl = this.RecordVideoImage,
                ShowDeleteContextMenu = true,
                ShowPinToStartMent = false,
                ShowSownContextMenu = true,
            };
            uploadItem.UploadInfo = new VideoUploadArgs()
            {
                VideoStream = _fileUpload,
                title = title,
                tags = tags,
                catIds = int.Parse(CatItem.ChannelId),
            };
            // Ownership of the stream moves to the item here. Without this, ReleaseVideoFile or a
            // later NotifyRecordedOK would close the stream the upload reads.
            _fileUpload = null;
            VideoList.Add(uploadItem);
            // Starts the item at once when no upload is current; otherwise it waits as Ready.
            QueryNextUpdate(uploadItem);
            // Runs after the item has taken RecordVideoImage as its thumbnail, because it sets the
            // image back to the placeholder.
            RequestUploadNewFile();
            InteractionService.NavigatePageGoBack();
            this.RequestFreeSignal();
        }

        /// <summary>
        /// Empties the queue and deletes all stored recordings of every index.
        /// </summary>
        public void CleanUpload()
        {
            VideoList.Clear();
            this.ReleaseVideoFile(true);
        }


        #endregion

        #region 函数

        /// <summary>
        /// Resets the shared retry counter when the page is left.
        /// </summary>
        public void NotifyNavigatedAway(NavigationEventArgs e)
        {
            _fGiveARetry = 0;
        }
        #endregion
        /// <summary>
        /// Backed by a static field, so the value is shared by all instances. UploadingItem reads
        /// and raises it through ViewModelLocator.UploadVideoPage.
        /// </summary>
        public int GiveARetry
        {
            get { return _fGiveARetry; }
            set { _fGiveARetry = value; }
        }
        private static int _fGiveARetry = 0;
        /// <summary>
        /// Upload status enumeration
        /// </summary>
        public enum UploadStatus
        {
            /// <summary>
            /// Ready is 0 and the default. Only Ready items are picked by QueryNextUpdate, and
            /// Closed marks an item that finished or was deleted.
            /// </summary>
            Ready = 0, Pause, Uploading, Closed, Failed,
        }

        /// <summary>
        /// Uploading item class.
        /// </summary>
        public class UploadingItem : INotifyPropertyChanged
        {
            // Video upload status indicator.
            public UploadStatus TheUploadStatus = UploadStatus.Ready;
            /// <summary>
            /// Set once the service reports success, just before UploadOK closes the item.
            /// </summary>
            public bool IsUploadSuccessful = false;
            /// <summary>
            /// True from UploadNow until the completed handler runs. It lets UploadNow tell a
            /// paused upload that is still running from one that must be started again.
            /// </summary>
            private bool _serviceStarted = false;
            /// <summary>
            /// Arguments for a fresh upload, including the video stream; UploadOK closes that
            /// stream and sets it to null.
            /// </summary>
            public VideoUploadArgs UploadInfo;
            /// <summary>
            /// Last result from the service. When it carries an UploadFileID, UploadNow resumes
            /// from it instead of starting again.
            /// </summary>
            public VideoUploadResult ProgressRecorded;
            /// <summary>
            /// Video ID.
            /// </summary>
            public string VideoId { get; set; }

            /// <summary>
            /// Show ID.
            /// </summary>
            public string ShowId { get; set; }

            /// <summary>
            /// Channel ID.
            /// </summary>
            public string ChannelId { get; set; }

            /// <summary>
            /// Video title.
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// Thumbnail URL.
            /// </summary>
            public BitmapImage ThumbnailUrl { get; set; }

            public double Reputation { get; set; }

            /// <summary>
            /// Duration.
            /// </summary>
            public string Duration { get; set; }
            
            private string _infoValue = string.Empty;
            /// <summary>
            /// Status text to show while uploading. Progress updates write it, and UploadNow copies
            /// it back into InfoValue on start or resume.
            /// </summary>
            private string _backupInfo = AppResources.TiShiYu44;
            /// <summary>
            /// Upload status text.
            /// </summary>
            public string InfoValue
            {
                get { return this._infoValue; }
                // Raises PropertyChanged on every set, even when the value is the same.
                set
                {
                    this._infoValue = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("InfoValue"));
                    }
                }
            }

            /// <summary>
            /// Show delete context menu.
            /// </summary>
            public bool ShowDeleteContextMenu { get; set; }

            /// <summary>
            /// Hide play context menu.
            /// </summary>
            public bool HidePlayContextMenu { get; set; }

            /// <summary>
            /// Show pin to start menu.
            /// </summary>
            public bool ShowPinToStartMent { get; set; }

            /// <summary>
            /// Show sown context menu.
            /// </summary>
            public bool ShowSownContextMenu { get; set; }

            /// <summary>
            /// Info Type.
            /// </summary>
            public InfoType InfoType { get; set; }

            /// <summary>
            /// Page source.
            /// </summary>
            public PageSource PageSource { get; set; }
            
            /// <summary>
            /// Play command.
            /// </summary>
            public ICommand PlayCommand { get; private set; }

            /// <summary>
            /// Detail command.
            /// </summary>
            public ICommand DetailCommand { get; private set; }

            public ICommand DeleteCommand { get; set; }


            /// <summary>
            /// Only the status decides the text. For Closed and Failed the text is left as it is,
            /// so messages set in UploadVideoCompletedHelper stay visible.
            /// </summary>
            public void UpdateInfoText(string extraInfo)
            {
                switch (TheUploadStatus)
                {
                    case UploadStatus.Ready:
                        this.InfoValue = AppResources.TiShiYu45;
                        break;
                    case UploadStatus.Pause:
                        this.InfoValue = AppResources.TiShiYu46;
                        break;
                    case UploadStatus.Uploading:
                        this.InfoValue = AppResources.TiShiYu44;
                        break;
                }
            }
            /// <summary>
            /// Starts signalled; Reset pauses and Set releases. New uploads get it through
            /// UploadInfo.PauseEvent.
            /// </summary>
            private System.Threading.ManualResetEvent _pauseEvent = new System.Threading.ManualResetEvent(true);
            /// <summary>
            /// Constructor.
            /// </summary>
            public UploadingItem()
            {
                // The status is Ready, so a fresh item shows the Ready text at once.
                this.HidePlayContextMenu = true;

                this.InfoType = InfoType.Text;
                TheUploadStatus = UploadStatus.Ready;
                UpdateInfoText(string.Empty);
                this.DetailCommand = new ActionCommand(new Action(DetailCommandMethod));
                this.PlayCommand = new ActionCommand(new Action(PlayCommandMethod));
                this.DeleteCommand = new ActionCommand(new Action(DeleteCommandMethod));
            }

            /// <summary>
            /// Bound to the item's delete command. It takes the item out of the list, closes it
            /// through UploadOK, and lowers the upload count.
            /// </summary>
            private void DeleteCommandMethod()
            {
                // The item is removed before UploadOK so that QueryNextUpdate cannot pick it
                // again. A paused upload is let go, so its closed stream ends it.
                ViewModelLocator.UploadVideoPage.VideoList.Remove(this);
                ViewModelLocator.UploadVideoPage.UploadOK(this);
                _pauseEvent.Set();
            }

            /// <summary>
            /// Cycles the status on each tap. Ready goes to Pause, Pause and Failed go back to
            /// Ready and ask the queue, and Uploading goes to Pause. A Closed item is ignored.
            /// </summary>
            private void DetailCommandMethod()
            {
                switch (TheUploadStatus)
                {
                    case UploadStatus.Ready:
                        TheUploadStatus = UploadStatus.Pause;
                        UpdateInfoText(string.Empty);
                        _pauseEvent.Reset();
                        break;
                    // Resuming only makes the item Ready. It starts when QueryNextUpdate picks it,
                    // and UploadNow then releases _pauseEvent.
                    case UploadStatus.Pause:
                        TheUploadStatus = UploadStatus.Ready;
                        UpdateInfoText(string.Empty);
                        ViewModelLocator.UploadVideoPage.QueryNextUpdate(this);
                        break;
                    case UploadStatus.Uploading:
                        // Pausing a running item keeps its progress text in _backupInfo. Because
                        // the item is current, QueryNextUpdate then starts the next Ready item.
                        TheUploadStatus = UploadStatus.Pause;
                        _pauseEvent.Reset();
                        _backupInfo = InfoValue;
                        UpdateInfoText(string.Empty);
                        ViewModelLocator.UploadVideoPage.QueryNextUpdate(this);
                        break;
                    case UploadStatus.Failed:
                        TheUploadStatus = UploadStatus.Ready;
                        UpdateInfoText(string.Empty);
                        ViewModelLocator.UploadVideoPage.QueryNextUpdate(this);
                        break;
                }
            }

            private void PlayCommandMethod()
            {
            }

            /// <summary>
            /// Clone.
            /// </summary>
            public UploadingItem Clone()
            {
                // MemberwiseClone is shallow, so the clone shares UploadInfo, its stream,
                // ProgressRecorded and _pauseEvent with the original.
                return this.MemberwiseClone() as UploadingItem;
            }


            /// <summary>
            /// Handles the service result. On failure, codes -4 and -6 show their own messages,
            /// with -6 adding the service description. Any other code retries while the shared
            /// counter is below 2, so a started item gets at most two automatic retries before the
            /// failure text. A failed item then lets the queue start the next Ready item. On
            /// success it marks the item and closes it through UploadOK.
            /// </summary>
            void UploadVideoCompletedHelper(object sender, VideoUploadResult e)
            {
                _serviceStarted = false;
                this.ProgressRecorded = e;
                if (!e.State.Success)
                {
                    // A deleted item (Closed) has lost its stream, so it is not tried again.
                    if (TheUploadStatus == UploadStatus.Closed)
                        return;
                    // Saves the current progress text, so a later restart shows it again.
                    _backupInfo = this.InfoValue;
                    switch (e.State.Code)
                    {
                        case -4:
                            InfoValue = AppResources.TiShiYu47;
                            break;
                        case -6:
                            InfoValue = AppResources.TiShiYu48 + e.State.Description;
                            break;
                        default:
                            if (ViewModelLocator.UploadVideoPage.GiveARetry < 2)
                            {
                                ViewModelLocator.UploadVideoPage.GiveARetry++;
                                // UploadNow resumes from the result just stored in
                                // ProgressRecorded when it holds an UploadFileID; otherwise it
                                // starts over.
                                UploadNow();
                                return;
                            }
                            InfoValue = AppResources.TiShiYu49;
                            break;
                    }
                    TheUploadStatus = UploadStatus.Failed;
                    ViewModelLocator.UploadVideoPage.QueryNextUpdate(this);
                    return;
                }
                InfoValue = AppResources.TiShiYu31;
                IsUploadSuccessful = true;
                ViewModelLocator.UploadVideoPage.UploadOK(this);
            }
            /// <summary>
            /// Called by QueryNextUpdate and by the retry path. It does nothing when there are no
            /// upload arguments.
            /// </summary>
            public void UploadNow()
            {
                if (this.UploadInfo == null)
                {
                    return;
                }
                TheUploadStatus = UploadStatus.Uploading;
                InfoValue = _backupInfo;
                // WaitOne(0) returns false when the item was paused, and Set releases it. If the
                // earlier service has not yet completed, releasing it is enough and no second
                // service is made; if it has completed, a new one starts below.
                if (!_pauseEvent.WaitOne(0))
                {
                    _pauseEvent.Set();
                    if (_serviceStarted)
                        return;
                }
                // A new service is made for each start, and both handlers are attached to it.
                GalnetixService galnetixService = new GalnetixService();
                galnetixService.UploadVideoProgressChanged += new EventHandler<UploadVideoProgressChangedArgs>(UploadVideoProgressChangedHelper);
                galnetixService.UploadVideoCompleted += new EventHandler<VideoUploadResult>(UploadVideoCompletedHelper);
                // Resume from the recorded progress if there is one.
                if (ProgressRecorded != null && !string.IsNullOrEmpty(ProgressRecorded.UploadFileID))
                {
                    galnetixService.ResumeUploadVideoAsync(ProgressRecorded);
                }
                else // Start a new upload.
                {
                    // The pause event is attached only for a fresh upload, through the upload
                    // arguments.
                    UploadInfo.PauseEvent = _pauseEvent;
                    galnetixService.UploadVideoAsync(UploadInfo);
                }
                _serviceStarted = true;
            }

            /// <summary>
            /// Up to 10 percent shows the plain uploading text; above that it shows the prefix with
            /// the whole percent, so 42.7 gives 42%. While the item is paused only _backupInfo
            /// changes, so the paused text stays until UploadNow restores it.
            /// </summary>
            private void UploadVideoProgressChangedHelper(object sender, UploadVideoProgressChangedArgs e)
            {
                if (e.Percent <= 10)
                    _backupInfo = AppResources.TiShiYu44;
                else
                    _backupInfo = string.Format(AppResources.TiShiYu50 + "{0}%", (int)e.Percent);
                if (TheUploadStatus == UploadStatus.Uploading)
                    InfoValue = _backupInfo;
            }

            #region Event
            /// <summary>
            /// Raised only by the InfoValue setter.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion
        }
    }
}
