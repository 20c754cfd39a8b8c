/*
 * Models one entry in the local video cache and downloads its file into isolated storage as
 * VideoId plus ".mp4", exposing status, progress and context-menu flags to bindings. A start runs
 * DownVideoLogicJudgment first, which checks the network and may ask about cellular data.
 * BeginGetVideoUrl then asks GalnetixService for play URLs, and its handler passes the first URL
 * to DownLoadFileVideo. That method opens the HTTP request (ranged when resuming) and the output
 * file. GetData checks free space and starts a chain of 16 KB asynchronous reads in
 * ReadAsyncCallBack. Status is the shared switch: once it is Pause, the read chain stops at its
 * next callback.
 */
using System;
using System.Net;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using Galnetix.Pattern.Command;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Galnetix.Services;
using Galnetix.ViewModels;
using Galnetix.Online.EventArguments;
using Galnetix.Online;

namespace Galnetix.Models
{
    public class LocalVideoList : INotifyPropertyChanged
    {
        /// <summary>
        /// Output file for the video. DownLoadFileVideo opens it with FileMode.Open to resume or
        /// FileMode.Create for a fresh start, and pause, failure, delete and completion close it.
        /// </summary>
        private IsolatedStorageFileStream streamToWriteTo;
        /// <summary>
        /// 本次连接请求获取的数据大小
        /// </summary>
        private long CurrentRequestSize;
        private string playedVideoTime = "00:00:00";
        /// <summary>
        /// Response body stream, assigned in GetData. It stays null until the first response
        /// arrives, which is why the close paths test it.
        /// </summary>
        private Stream rStream;
        /// <summary>
        /// Application isolated store, used to create, open and delete the video file and to
        /// compare free space with the response length.
        /// </summary>
        private IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
        private string sFileName;
        /// <summary>
        /// Buffer of 16384 bytes reused by every read. The chain keeps one read outstanding, and
        /// each callback writes the bytes out before it issues the next read.
        /// </summary>
        private byte[] data = new byte[1024 * 16];
        /// <summary>
        /// Running byte count: starts at the resume offset on a ranged request, grows with each
        /// write, and is copied into VideoProcess on the dispatcher.
        /// </summary>
        private long sum;//当前获取的数据大小

        /// <summary>
        /// Progress bar shows by default; ContentMenuIsVislibly turns it off once Status reaches
        /// Complete.
        /// </summary>
        private bool processBar = true;

        #region 界面参数
        public string VideoId { get; set; }
        public string VideoTitle { get; set; }
        public string ImageUrl { get; set; }
        public string VideoTime { get; set; }
        /// <summary>
        /// Raises no change notification. Background callbacks read and write it to decide whether
        /// to keep reading, and ContentMenuIsVislibly turns it into the five menu flags.
        /// </summary>
        public DownLoadStatus Status { get; set; }
        public bool ProcessBar
        {
            get { return processBar; }
            set
            {
                processBar = value;
                NotifyPropertyChanged("ProcessBar");
            }
        }
        #endregion

        #region 右键菜单控制
        private bool begin;
        /// <summary>
        /// Begin, Pasue, Continue, Delete and Play are set together by ContentMenuIsVislibly from
        /// Status, so each status shows one fixed set of enabled menu items.
        /// </summary>
        public bool Begin
        {
            get { return begin; }
            set
            {
                begin = value;
                NotifyPropertyChanged("Begin");
            }
        }

        private bool pasue;
        public bool Pasue
        {
            get { return pasue; }
            set
            {
                pasue = value;
                NotifyPropertyChanged("Pasue");
            }
        }

        private bool contin;
        public bool Continue
        {
            get { return contin; }
            set
            {
                contin = value;
                NotifyPropertyChanged("Continue");
            }
        }

        private bool delete;
        public bool Delete
        {
            get { return delete; }
            set
            {
                delete = value;
                NotifyPropertyChanged("Delete");
            }
        }

        private bool play;
        public bool Play
        {
            get { return play; }
            set
            {
                play = value;
                NotifyPropertyChanged("Play");
            }
        }

        #endregion

        #region 下载视频

        /// <summary>
        /// 下载视频播放时间
        /// </summary>
        private string playVideoTime;
        /// <summary>
        /// Status text for the list item: "正在缓存中..." while downloading and "暂停缓存" after a pause or
        /// failure.
        /// </summary>
        public string PlayVideoTime
        {
            get { return playVideoTime; }
            set
            {
                playVideoTime = value;
                NotifyPropertyChanged("PlayVideoTime");
            }
        }

        /// <summary>
        /// Bytes written so far, shown as progress. When it is below MaxVideoProcess, the next
        /// request resumes from this offset.
        /// </summary>
        private long videoProcess;
        /// <summary>
        /// 视频下载进度条
        /// </summary>
        public long VideoProcess
        {
            get { return videoProcess; }
            set
            {
                videoProcess = value;
                NotifyPropertyChanged("VideoProcess");
            }
        }

        /// <summary>
        /// Total byte length, set only from the first non-ranged response. The end-of-stream check
        /// reads the field directly to tell a finished download from a cut-off one.
        /// </summary>
        private long maxVideoProcess;
        /// <summary>
        /// 视频下载最大进度条
        /// </summary>
        public long MaxVideoProcess
        {
            get { return maxVideoProcess; }
            set
            {
                maxVideoProcess = value;
                NotifyPropertyChanged("MaxVideoProcess");
            }
        }

        /// <summary>
        /// 已经播放视频的长度
        /// </summary>
        public string PlayedVideoTime
        {
            get { return playedVideoTime; }
            set
            {
                playedVideoTime = value;
                NotifyPropertyChanged("PlayedVideoTime");
            }
        }

        #endregion
        #region Command
        /// <summary>
        /// Bound to the context menu. The constructor points each command at its private handler,
        /// and ContinueCommand's handler has an empty body.
        /// </summary>
        public ICommand BeginDowndLoadCommand { get; private set; }
        public ICommand PasueCommand { get; private set; }
        public ICommand ContinueCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand PlayCommand { get; private set; }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public LocalVideoList()
        {
            this.BeginDowndLoadCommand = new ActionCommand(BeginDowndLoadCommandMethod);
            this.PasueCommand = new ActionCommand(PasueCommandMethod);
            this.ContinueCommand = new ActionCommand(ContinueCommandMethod);
            this.DeleteCommand = new ActionCommand(DeleteCommandMethod);
            this.PlayCommand = new ActionCommand(PlayCommandMethod);
        }

        /// <summary>
        /// Raises the event on the calling thread, so background callbacks queue their property
        /// updates through Deployment.Current.Dispatcher.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 开始下载视频
        /// </summary>
        void BeginDowndLoadCommandMethod()
        {
            // Every start, including one from PlayLocalVideo, goes through the network check
            // before any URL is requested.
            DownVideoLogicJudgment();
        }

        /// <summary>
        /// 获取视频下载地址
        /// </summary>
        private void BeginGetVideoUrl()
        {
                // Completed items never request a URL again.
                if (Status != DownLoadStatus.Complete)
                {
                    VideoPlayUrlArgs args = new VideoPlayUrlArgs();
                    args.VideoId = VideoId;

                    GalnetixService service = new GalnetixService();
                    // A new service instance is made on each call, and the handler is attached
                    // before the asynchronous call so its completion reaches this item.
                    service.GetVideoPlayUrlsCompleted += new EventHandler<VideoItemResultArgs<VideoPlayUrlResult>>(GetVideoPlayUrlsCompletedHelper);
                    service.GetVideoPlayUrlsAsync(args);
                }
        }

        private void GetVideoPlayUrlsCompletedHelper(object sender, VideoItemResultArgs<VideoPlayUrlResult> e)
        {
            // Each failure branch shows a message, removes this item from the LocalVideo list and
            // refreshes VideoListCount, so a failed start drops the entry entirely.
            if (null == e || null == e.State)
            {
                InteractionService.ShowMessageBox("抱歉，该视频暂不支持缓存功能");
                StorageService.GetInstance().LocalVideo.Remove(this);
                ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                return;
            }
            if (!e.State.Success)
            {
                int errorCode = e.State.Code;
                // A disconnect shows resource TiShiYu65; any other failure code shows TiShiYu57.
                if (errorCode == (int)ErrorCode.Disconnect)
                {
                    InteractionService.ShowMessageBox(AppResources.TiShiYu65);
                    StorageService.GetInstance().LocalVideo.Remove(this);
                    ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                    return;
                }

                InteractionService.ShowMessageBox(AppResources.TiShiYu57);
                StorageService.GetInstance().LocalVideo.Remove(this);
                ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                return;
            }
            else
            {
                if (e.Results == null || e.Results.Length == 0)
                {
                    InteractionService.ShowMessageBox("抱歉，该视频暂不支持缓存功能");
                    StorageService.GetInstance().LocalVideo.Remove(this);
                    ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                    return;
                }

                try
                {
                    // The "added to cache" confirmation appears only for a first start from Wait,
                    // not for a resume from Pause.
                    if (Status == DownLoadStatus.Wait)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => InteractionService.ShowMessageBox("成功将视频加入缓存列表当中"));
                    }
                    // Only the first returned URL is used. An exception while starting the
                    // download is swallowed here, and DownLoadFileVideo handles its own errors by
                    // pausing.
                    DownLoadFileVideo(e.Results[0].VideoUrl);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 暂停视频
        /// </summary>
        void PasueCommandMethod()
        {
            // CloseStream is queued rather than called, so background callbacks can use this too.
            // Status becomes Pause only when the queued call runs.
            Deployment.Current.Dispatcher.BeginInvoke(() => CloseStream());
        }

        /// <summary>
        /// 关闭流
        /// </summary>
        private void CloseStream()
        {
            // Status is set to Pause before the streams close, so a pending read callback stops
            // instead of issuing another read.
            this.Status = DownLoadStatus.Pause;
            // Saving sum into VideoProcess records the resume offset that DownLoadFileVideo
            // compares with MaxVideoProcess next time.
            this.VideoProcess = sum;
            this.PlayVideoTime = "暂停缓存";
            ContentMenuIsVislibly();
            if (this.rStream != null)
                this.rStream.Close();
            if (this.streamToWriteTo != null)
                this.streamToWriteTo.Close();
        }

        /// <summary>
        /// 继续下载视频
        /// </summary>
        void ContinueCommandMethod()
        {
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        void DeleteCommandMethod()
        {
            // Deletes the file named from VideoId and takes the item out of both lists; any
            // running download is stopped first.
            this.TryCleanFiles(this.VideoId + ".mp4");
        }

        /// <summary>
        /// 播放视频
        /// </summary>
        void PlayCommandMethod()
        {
            this.PlayLocalVideo();
        }

        /// <summary>
        /// 播放本地视频
        /// </summary>
        private void PlayLocalVideo()
        {
            // Acts as one tap action: Wait or Pause starts or resumes, Down pauses, and Complete
            // plays the stored file.
            switch (this.Status)
            {
                case DownLoadStatus.Wait:
                    BeginDowndLoadCommandMethod();
                    break;
                case DownLoadStatus.Down:
                    PasueCommandMethod();
                    break;
                case DownLoadStatus.Pause:
                    BeginDowndLoadCommandMethod();
                    break;
                case DownLoadStatus.Complete:
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.FileExists(this.VideoId + ".mp4"))
                        {
                            // The shared counter rises on every play request, but the player opens
                            // only when the counter reaches exactly 1 after the increment. Later
                            // requests do nothing until the counter is reset elsewhere.
                            InteractionService.playVideoCount++;
                            if (InteractionService.playVideoCount == 1)
                            {
                                MediaPlayerLauncher mpl = new MediaPlayerLauncher();
                                // A relative Uri with MediaLocationType.Data makes the player read
                                // the file from the application's isolated storage.
                                mpl.Media = new Uri(this.VideoId + ".mp4", UriKind.Relative);
                                mpl.Location = MediaLocationType.Data;
                                mpl.Controls = MediaPlaybackControls.Pause | MediaPlaybackControls.Stop;
                                mpl.Orientation = MediaPlayerOrientation.Landscape;
                                mpl.Show();

                                Deployment.Current.Dispatcher.BeginInvoke(() => InteractionService.VvPushInterfaceAsync(this.VideoId, "local", "200"));

                                // Records which video started and when, on the local video page
                                // model.
                                ViewModelLocator.LocalVideoPage.LocalVideoId = this.VideoId;
                                ViewModelLocator.LocalVideoPage.BeginTime = DateTime.Now;
                            }
                        }
                    }
                    break;
            }
        }

        #region 下载视频
        /// <summary>
        /// 下载视频
        /// </summary>
        /// <param name="url"></param>
        private void DownLoadFileVideo(string url)
        {
            try
            {
                //修改按钮状态
                this.Status = DownLoadStatus.Down;
                // Status changes at once so later checks see Down. Menu and text updates are
                // queued because this can be reached from non-UI callbacks.
                Deployment.Current.Dispatcher.BeginInvoke(() => this.ContentMenuIsVislibly());
                //显示下载播放时间
                Deployment.Current.Dispatcher.BeginInvoke(() => this.PlayVideoTime = "正在缓存中...");

                //下载视频
                sFileName = this.VideoId + ".mp4";
                //开始建立连接
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(url, UriKind.RelativeOrAbsolute));
                // With buffering off, the response stream yields data as it arrives instead of
                // being held whole in memory before reading.
                req.AllowReadStreamBuffering = false;
                req.Method = "GET";

                //如果因为意外中断导致视频下载不完全
                if (this.VideoProcess < this.MaxVideoProcess)
                {
                    // Resume rule: with MaxVideoProcess 10,000,000 and VideoProcess 3,000,000,
                    // CurrentRequestSize becomes 3,000,000. A fresh item has both at 0 and is left
                    // unchanged.
                    this.CurrentRequestSize = this.VideoProcess;
                }

                // A nonzero offset sends "bytes=3000000-" in the example and reopens the existing
                // file; FileMode.Open throws if the file is gone, which lands in the catch and
                // pauses.
                if (this.CurrentRequestSize != 0)
                {
                    //下载中断，需要重新激活下载,此时是从界面重新激活
                    req.Headers["Range"] = "bytes=" + this.CurrentRequestSize + "-";
                    //与isolatedstoragefile类似，可以用于操作独立存储中的文件
                    streamToWriteTo = new IsolatedStorageFileStream(sFileName, System.IO.FileMode.Open, file);
                }
                else
                {
                    //如果本地已经有该文件，则先进行删除，然后再创建
                    if (file.FileExists(sFileName))
                    {
                        // A fresh download replaces any file left with the same name.
                        file.DeleteFile(sFileName);
                    }
                    streamToWriteTo = new IsolatedStorageFileStream(sFileName, System.IO.FileMode.Create, file);
                }
                // The request itself is passed as the async state so GetData can end the response
                // call.
                req.BeginGetResponse(new AsyncCallback(GetData), req);
            }
            catch
            {
                // Any setup failure leaves the item paused, with progress saved, rather than
                // removed.
                Deployment.Current.Dispatcher.BeginInvoke(() => CloseStream());
            }
        }

        private void GetData(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                // EndGetResponse throws on network or HTTP errors, which sends control to the
                // catch below.
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);
                this.rStream = response.GetResponseStream();

                // On a ranged request, Content-Length is the length of the remaining range, not of
                // the whole file.
                long totalValue = response.ContentLength;
                if (totalValue > file.AvailableFreeSpace)
                {
                    // Both divisions are on longs, so megabytes are truncated before Math.Round.
                    // For 52,428,800 free bytes this shows 50, and a response of 105,357,600 bytes
                    // becomes 100 and is shown as 101M needed.
                    double size = file.AvailableFreeSpace / 1024 / 1024;
                    size = Math.Round(size, 1);
                    double neesize = totalValue / 1024 / 1024;
                    neesize = Math.Round(neesize, 1) + 1;

                    Deployment.Current.Dispatcher.BeginInvoke(() => InteractionService.ShowMessageBox("空间不足!设备剩余空间" + size.ToString() + "M,本视频至少需要" + neesize.ToString() + "M"));

                    // Pausing keeps the item in the list so it can be retried after space is
                    // freed.
                    this.PasueCommandMethod();
                    return;
                }

                //如果因为意外中断导致视频下载不完全
                if (this.VideoProcess < this.MaxVideoProcess)
                {
                    // The offset is recomputed here because VideoProcess may have changed while
                    // the response was pending.
                    this.CurrentRequestSize = this.VideoProcess;
                }

                if (this.CurrentRequestSize != 0)
                {
                    // The file was just opened at position 0, so seeking from Current moves to the
                    // offset. In the example, writing starts at byte 3,000,000, and sum starts
                    // there so progress continues.
                    this.streamToWriteTo.Seek(this.CurrentRequestSize, System.IO.SeekOrigin.Current);
                    this.sum = this.CurrentRequestSize;
                }
                else
                {
                    // The total is set only on a fresh download; a resumed one keeps the original
                    // total, because its Content-Length covers only the rest.
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.MaxVideoProcess = totalValue);
                }

                // A pause requested while the response was pending stops here, before the first
                // read, and closes the new response stream.
                if (this.Status != DownLoadStatus.Pause)
                {
                    rStream.BeginRead(data, 0, data.Length, new AsyncCallback(ReadAsyncCallBack), request);
                }
                else
                {
                    rStream.Close();
                }
            }
            catch
            {
                // Any failure here, including a bad response or a missing output stream, falls
                // back to the paused state with sum recorded as progress.
                this.Status = DownLoadStatus.Pause;
                Deployment.Current.Dispatcher.BeginInvoke(() => this.ContentMenuIsVislibly());
                Deployment.Current.Dispatcher.BeginInvoke(() => this.PlayVideoTime = "暂停缓存");
                Deployment.Current.Dispatcher.BeginInvoke(() => this.VideoProcess = sum);
                this.streamToWriteTo.Close();
                this.streamToWriteTo.Dispose();
                if (this.rStream != null)
                    this.rStream.Close();
            }
        }

        private void ReadAsyncCallBack(IAsyncResult asyncResult)
        {
            try
            {
                // After a pause the callback returns without calling EndRead or issuing another
                // read, which ends the chain.
                if (this.Status != DownLoadStatus.Pause)
                {
                    HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                    // A count of 0 means the response stream has ended.
                    int count = rStream.EndRead(asyncResult);
                    if (count > 0)
                    {
                        this.streamToWriteTo.Write(data, 0, count);
                        this.sum += count;

                        Deployment.Current.Dispatcher.BeginInvoke(() => this.VideoProcess = sum);

                        // Checked again after the write, so a pause that arrives during the write
                        // stops the chain before another read is issued.
                        if (this.Status != DownLoadStatus.Pause)
                        {
                            this.rStream.BeginRead(data, 0, data.Length, new AsyncCallback(ReadAsyncCallBack), request);
                        }
                    }
                    else
                    {
                        // At end of stream, a host-name lookup tests the network. With no
                        // interface, or with fewer bytes than MaxVideoProcess, the item pauses.
                        // For example, 9,800,000 of 10,000,000 bytes pauses at 9,800,000, and the
                        // next start sends "bytes=9800000-".
                        DnsEndPoint pointer = new DnsEndPoint("www.microsoft.com", 80);
                        DeviceNetworkInformation.ResolveHostNameAsync(pointer, new NameResolutionCallback((nrr) =>
                        {
                            NetworkInterfaceInfo info = nrr.NetworkInterface;

                            if (info == null)
                            {
                                PasueCommandMethod();
                                this.streamToWriteTo.Dispose();
                                this.rStream.Dispose();
                                return;
                            }

                            if (sum < maxVideoProcess)
                            {
                                PasueCommandMethod();
                                this.streamToWriteTo.Dispose();
                                this.rStream.Dispose();
                                return;
                            }

                            // Only a full byte count with a live network leads to completion,
                            // which runs on the UI thread.
                            Deployment.Current.Dispatcher.BeginInvoke(() => CompleteVideoDownload());
                        }), null);
                    }
                }
            }
            catch
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => CloseStream());
            }
        }

        /// <summary>
        /// 完成视频的下载
        /// </summary>
        void CompleteVideoDownload()
        {
            // Closes both streams and resets CurrentRequestSize so any later request starts fresh.
            // It then moves the item from LocalVideo into the completed store through
            // SaveCompleteDataLocal and refreshes both page counts.
            VideoProcess = sum;
            rStream.Close();
            rStream.Dispose();
            streamToWriteTo.Close();
            streamToWriteTo.Dispose();
            CurrentRequestSize = 0;
            Status = DownLoadStatus.Complete;
            this.playVideoTime = "时长:";
            ContentMenuIsVislibly();
            StorageService.GetInstance().LocalVideo.Remove(this);
            ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
            StorageService.GetInstance().SaveCompleteDataLocal(this);
            ViewModelLocator.LocalVideoPage.CompleteContextCount = StorageService.GetInstance().CompleteVideoList.Count;
        }

        /// <summary>
        /// 删除本地文件
        /// </summary>
        /// <param name="fileName"></param>
        private void TryCleanFiles(string fileName)
        {
            try
            {
                // An active download is stopped first. Pause ends the read chain, and both streams
                // are closed before the file is deleted.
                if (Status == DownLoadStatus.Down || Status == DownLoadStatus.Wait)
                {
                    Status = DownLoadStatus.Pause;
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.ContentMenuIsVislibly());
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.PlayVideoTime = "暂停缓存");
                    Deployment.Current.Dispatcher.BeginInvoke(() => VideoProcess = sum);
                    if (this.streamToWriteTo != null)
                    {
                        this.streamToWriteTo.Close();
                        this.streamToWriteTo.Dispose();
                    }
                    if (this.rStream != null)
                        this.rStream.Close();
                }

                // The file is deleted and the item removed from both lists whatever its status.
                // MainPage's LocalVideoCount follows the completed list. An exception at any step
                // silently skips the remaining steps.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(fileName))
                    {
                        store.DeleteFile(fileName);
                    }

                    StorageService.GetInstance().LocalVideo.Remove(this);
                    ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                    StorageService.GetInstance().CompleteVideoList.Remove(this);
                    ViewModelLocator.LocalVideoPage.CompleteContextCount = StorageService.GetInstance().CompleteVideoList.Count;
                    ViewModelLocator.MainPage.UserSession.LocalVideoCount = StorageService.GetInstance().CompleteVideoList.Count;
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// 根据下载状态，为菜单赋值
        /// </summary>
        private void ContentMenuIsVislibly()
        {
            // Must run on the UI thread because it raises PropertyChanged, which is why background
            // callers reach it through the dispatcher.
            switch (Status)
            {
                case DownLoadStatus.Wait:
                    this.Begin = true;
                    this.Pasue = false;
                    this.Continue = false;
                    this.Delete = true;
                    this.Play = false;
                    break;
                case DownLoadStatus.Down:
                    this.Begin = false;
                    this.Pasue = true;
                    this.Continue = false;
                    this.Delete = false;
                    this.Play = false;
                    break;
                case DownLoadStatus.Pause:
                    this.Begin = false;
                    this.Pasue = false;
                    this.Continue = true;
                    this.Delete = true;
                    this.Play = false;
                    break;
                case DownLoadStatus.Complete:
                    this.Begin = false;
                    this.Pasue = false;
                    this.Continue = false;
                    this.Delete = true;
                    this.Play = true;
                    this.ProcessBar = false;
                    break;
            }
        }

        /// <summary>
        /// 下载视频判断逻辑
        /// </summary>
        public void DownVideoLogicJudgment()
        {
            //检测网络是否可用
            try
            {
                // Resolving a public host name probes connectivity, and the lookup answers through
                // a callback. A null interface means no network, and only a message is shown.
                DnsEndPoint pionter = new DnsEndPoint("www.microsoft.com", 80);
                DeviceNetworkInformation.ResolveHostNameAsync(pionter, new NameResolutionCallback((nrr) =>
                {
                    NetworkInterfaceInfo info = nrr.NetworkInterface;
                    if (info == null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => InteractionService.ShowMessageBox("网络已断开，请重新连接网络后再试"));
                        return;
                    }

                    // With Wi-Fi enabled the URL is requested at once; otherwise the cellular
                    // prompt is queued to the UI thread, because it shows a blocking message box.
                    if (DeviceNetworkInformation.IsWiFiEnabled)
                    {
                        BeginGetVideoUrl();
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => SimCardDownLodVideo());
                    }

                }), null);
            }
            catch
            {
            }

        }

        /// <summary>
        /// sim卡下载视频
        /// </summary>
        private void SimCardDownLodVideo()
        {
            // Cancel opens the connection settings and starts nothing, while OK goes on to
            // download over the cellular network.
            if (InteractionService.ShowMessageBox("友情提示：您将使用2G或3G网络缓存视频，若如此将耗费您大量的流量,取消将进入无线网络设置页面", "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                ConnectionSettingsTask ConnSetTask = new ConnectionSettingsTask();
                ConnSetTask.Show();
            }
            else
            {
                BeginGetVideoUrl();
            }
        }
    }
}
