/*
 * Describes one video as it appears in lists, and exposes the actions an item can trigger: opening
 * details, playing, deleting, pinning to Start and queuing an offline download. The constructor
 * binds each ICommand to a private method, so a command bound on any instance acts on that
 * instance's fields. The methods hand their work to shared services and view models:
 * InteractionService for navigation, playback and message boxes, StorageService for saving,
 * deleting and local downloads, and ViewModelLocator for page parameters and download lists.
 * Deletion goes through MyVideoDelete when a listener is attached and otherwise asks the user to
 * confirm. SecondVideoItem adds no members of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using Galnetix.Services;
using Microsoft.Phone.Shell;
using Galnetix.Pattern.Command;
using System.Windows.Input;
using System.Windows;
using Galnetix.Models;
using System.Net.NetworkInformation;
using System.Windows.Controls;
using Galnetix.Online;

namespace Galnetix.Models
{
    /// <summary>
    /// 视频Item类
    /// </summary>
    public class VideoItem
    {
        /// <summary>
        /// 视频Id
        /// </summary>
        public string VideoId { get; set; }

        /// <summary>
        /// 专辑ID
        /// </summary>
        public string ShowId { get; set; }

        /// <summary>
        /// 频道ID
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// 视频标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        ///备用照片地址
        /// </summary>
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// 照片地址
        /// </summary>
        public string Vthumburl { get; set; }

        /// <summary>
        /// 播放量
        /// </summary>
        public string Reputation { get; set; }

        /// <summary>
        /// 持续时间
        /// </summary>
        public string Duration { get; set; }
        
        /// <summary>
        /// 视频其他信息
        /// </summary>
        public string InfoValue { get; set; }

        /// <summary>
        /// TV大图程序磁贴id
        /// </summary>
        public string TId { get; set; }


        /// <summary>
        /// 视频详情类型（TV大图或者普通）
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 显示删除菜单
        /// </summary>
        public bool ShowDeleteContextMenu { get; set; }

        /// <summary>
        /// 游玩菜单隐藏
        /// </summary>
        public bool HidePlayContextMenu { get; set; }

        /// <summary>
        /// 固定到开始屏幕菜单
        /// </summary>
        public bool ShowPinToStartMent { get; set; }

        /// <summary>
        /// 索尼不显示删除按钮
        /// </summary>
        public bool ShowSownContextMenu { get; set; }

        public InfoType InfoType { get; set; }

        /// <summary>
        /// 打开详情的目标页
        /// </summary>
        public PageSource PageSource { get; set; }

        /// <summary>
        /// 视频主页照片--备用pc--id1
        /// </summary>
        private string mainPageImageLoad;
        /// <summary>
        /// The getter writes the placeholder path into the backing field on every read and returns
        /// it, and the path is the same whether or not LowMemoryHelper reports a low-memory device.
        /// </summary>
        public string MainPageImageLoad
        {
            get
            {
                if (Galnetix.Services.LowMemoryHelper.IsLowMemDevice)
                {
                    mainPageImageLoad = "/Misc/Images/lodingx.png";
                }
                else
                {
                    mainPageImageLoad = "/Misc/Images/lodingx.png";
                }
            return mainPageImageLoad;
            }
        }

        /// <summary>
        /// 频道视频图片--备用pc-id1
        /// </summary>
        private string channelPageImageLoad;
        /// <summary>
        /// Works like MainPageImageLoad but returns the channel-list placeholder path, again the
        /// same on both branches of the low-memory check.
        /// </summary>
        public string ChannelPageImageLoad
        {
            get
            {
                if (Galnetix.Services.LowMemoryHelper.IsLowMemDevice)
                {
                    channelPageImageLoad = "/Misc/Images/loadings.png";
                }
                else
                {
                    channelPageImageLoad = "/Misc/Images/loadings.png";
                }
                return channelPageImageLoad;
            }
        }

        /// <summary>
        /// 视频游玩命令
        /// </summary>
        public ICommand PlayCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 加载详情事件
        /// </summary>
        public ICommand DetailCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 删除事件
        /// </summary>
        public ICommand DeleteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 固定到开始屏幕功能
        /// </summary>
        public ICommand TvPinToStartCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 视频下载功能
        /// </summary>
        public ICommand VideoDowloadCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 详情页点击播放按钮改变Action中第二个参数索引，实现列表背景底色效果
        /// </summary>
        public event EventHandler<DetailPageUpdateArgs> DetailPageUpdate;

        /// <summary>
        /// 删除我的视频事件
        /// </summary>
        public event EventHandler<MyVideoDeleteArgs> MyVideoDelete;

        /// <summary>
        /// 创建一个Video实体
        /// </summary>
        public VideoItem()
        {
            // Each instance gets its own ActionCommand objects bound to its own methods, so XAML
            // commands on a list item always act on that item.
            this.DetailCommand = new ActionCommand(DetailCommandMethod);
            this.PlayCommand = new ActionCommand(PlayCommandMethod);
            this.DeleteCommand = new ActionCommand(DeleteCommandMethod);
            this.TvPinToStartCommand = new ActionCommand(TvPinToStartCommandMethod);
            this.VideoDowloadCommand = new ActionCommand(VideoDowloadCommandMethod);
        }
     
        /// <summary>
        /// 磁贴
        /// </summary>
        private int count;
        /// <summary>
        /// The command sets the tile's badge count from the episode text in InfoValue, then creates
        /// the Start tile or updates the existing one. A null InfoValue throws at the first
        /// Contains, and this method has no catch.
        /// </summary>
        private void TvPinToStartCommandMethod()
        {
            // Matches the tile whose navigation URI holds "VideoId=" followed by this id and the
            // "&" that ends it, so another id that starts with this one does not match.
            var shelltile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("VideoId=" + this.VideoId + "&"));
            if (this.InfoValue.Contains("更新至第"))
            {
                // This drops the first five characters and the last one and parses the rest. For
                // an 8-character InfoValue that is Substring(5, 2), the two characters at
                // positions 5 and 6. A non-numeric remainder makes int.Parse throw out of the
                // command.
                count = int.Parse(this.InfoValue.Substring(5,(this.InfoValue.Length - 6)));
            }
            else if (this.InfoValue.Contains("集全"))
            {
                // This drops the last two characters and parses the rest, so "24集全" becomes "24"
                // and gives a count of 24.
                count = int.Parse(this.InfoValue.Remove(this.InfoValue.Length-2));
            }
            else
            {
                // Any other text, including an empty string, gives a Count of zero.
                count = 0;
            }

            var data = new StandardTileData
            {
                BackgroundImage = new Uri(this.ThumbnailUrl,UriKind.RelativeOrAbsolute),
                Title = this.Title,
                Count = count
            };

            // A new tile's URI puts "&Title=" right after the id. The lookup above therefore finds
            // the tile on the next pin and updates it instead of creating a second tile. Title is
            // escaped so characters such as "&" in it cannot break the query, while ShowId and
            // ChannelId are appended as they are.
            if (shelltile == null)
            {
                ShellTile.Create(new Uri("/Views/DetailPageView.xaml?VideoId=" + this.VideoId + "&Title=" + Uri.EscapeDataString(this.Title) + "&ShowId=" + ShowId + "&ChannelId=" + ChannelId, UriKind.Relative), data);
            }
            else
            {
                // Update replaces the existing tile's image, title and count with the data just
                // computed.
                shelltile.Update(data);
            }
        }

        /// <summary>
        /// 加载详情
        /// </summary>
        private void DetailCommandMethod()
        {
            // Any exception from building the URI or from navigating is swallowed. A null Title,
            // for example, makes Uri.EscapeDataString throw, so a failed open does nothing
            // visible.
            try
            {
                // An item listed on a detail page opens SecondDetailPageView and fills
                // SecondDetailPage's parameters. Every other source uses DetailPage. In both cases
                // the parameters are assigned before the navigation call.
                if (this.PageSource == Models.PageSource.DetailPage)
                {
                    ViewModelLocator.SecondDetailPage.NavigateParam = new DetailPageArgs 
                    {
                        VideoId = this.VideoId,
                        VideoTitle = this.Title,
                        ShowId = this.ShowId,
                        ChannelId = this.ChannelId
                    };

                    InteractionService.NavigatePage(new Uri("/Views/SecondDetailPageView.xaml?VideoId=" + this.VideoId + "&Title=" + Uri.EscapeDataString(this.Title) + "&ShowId=" + ShowId + "&ChannelId=" + ChannelId, UriKind.Relative));
                    // Returning here stops the DetailPage branch from setting its parameters and
                    // navigating a second time.
                    return;
                }
                ViewModelLocator.DetailPage.NavigateParam = new DetailPageArgs 
                {
                    VideoId = this.VideoId,
                    VideoTitle = this.Title,
                    ShowId = this.ShowId,
                    ChannelId = this.ChannelId
                };
                InteractionService.NavigatePage(new Uri("/Views/DetailPageView.xaml?VideoId=" + this.VideoId + "&Title=" + Uri.EscapeDataString(this.Title) + "&ShowId=" + ShowId + "&ChannelId=" + ChannelId, UriKind.Relative));
            }
            catch
            {

            }
        }

        /// <summary>
        /// 播放视频事件
        /// </summary>
        private void PlayCommandMethod()
        {
            //播放视频
            InteractionService.PlayVideoAsync(this.VideoId,null);

            //更新最近播放
            StorageService.GetInstance().SaveData(this);
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        private void DeleteCommandMethod()
        {
            // When a listener is attached, the item is removed through the event with no
            // confirmation. The stored copy is then deleted only if a user is logged in.
            if (this.MyVideoDelete != null)
            {
                this.MyVideoDelete(this, new MyVideoDeleteArgs { VideoId = this.VideoId });
                if (UserLoginSession.CheckIsUserLogin())
                {
                    StorageService.GetInstance().Delete(this.VideoId);
                }
            }
            else
            {
                // With no listener the user must confirm. Cancel leaves storage untouched, and OK
                // deletes the stored copy by VideoId whether or not anyone is logged in.
                var result = InteractionService.ShowMessageBox("请确定是否删除?","",MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    if (this.DeleteCommand != null)
                    {
                        StorageService.GetInstance().Delete(this.VideoId);
                    }
                }
            }

        }
        /// <summary>
        /// Queues the video for offline download unless it is already complete or already queued,
        /// then starts its download. An exception anywhere in this method tells the user that the
        /// video cannot be kept.
        /// </summary>
        private void VideoDowloadCommandMethod()
        {
            try
            {
                LocalVideoList videoList = new LocalVideoList();
                videoList.VideoId = this.VideoId;
                videoList.VideoTitle = this.Title;
                // A new entry starts as waiting, at 0 of 100 progress, with Begin set and the
                // waiting label shown in place of a play time.
                videoList.MaxVideoProcess = 100;
                videoList.VideoProcess = 0;
                videoList.Status = DownLoadStatus.Wait;
                videoList.PlayVideoTime = "等待缓存";
                videoList.Begin = true;
                // VideoTime is always stored as hh:mm:ss. Duration may arrive as clock text or as
                // a number of seconds, and a null Duration throws into the catch below.
                if (this.Duration.Contains(":"))
                {
                    if (this.Duration.Length < 8)
                    {
                        // Clock text shorter than eight characters gets an hour field added, so
                        // "12:34" becomes "00:12:34".
                        videoList.VideoTime = "00:" + this.Duration;
                    }
                    else
                    {
                        // Text of eight characters or more, such as "01:02:03", is taken as it is.
                        videoList.VideoTime = Duration;
                    }
                }
                else
                {
                    // Plain seconds go through TimeSpan and keep the first eight characters. "125"
                    // gives "00:02:05", and "125.5" gives "00:02:05.5000000", which is cut to
                    // "00:02:05". Non-numeric text makes double.Parse throw into the catch.
                    videoList.VideoTime = TimeSpan.FromSeconds(double.Parse(this.Duration)).ToString().Substring(0, 8);
                }
                videoList.ImageUrl = this.ThumbnailUrl;
                // The completed list is checked first, matching VideoId while ignoring case under
                // the current culture, so a finished video is never queued again.
                LocalVideoList CompleteVideoDownload = ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.FirstOrDefault(item => item.VideoId.Equals(videoList.VideoId, StringComparison.CurrentCultureIgnoreCase));
                if (CompleteVideoDownload != null)
                {
                    // The message box is posted to the UI thread through the dispatcher, and the
                    // method returns without saving anything.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        InteractionService.ShowMessageBox("该视频已缓存完成，请到本地视频观看。");
                    });
                    return;
                }
                // Same check against the in-progress list, so a video already waiting or
                // downloading is not added twice.
                LocalVideoList NowVideoDownload = ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.FirstOrDefault(item => item.VideoId.Equals(videoList.VideoId, StringComparison.CurrentCultureIgnoreCase));
                if (NowVideoDownload != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        InteractionService.ShowMessageBox("该视频已经在缓存列表中");
                    });
                    return;
                }
                // The entry is saved first so that the count read on the UI thread afterwards
                // includes it.
                StorageService.GetInstance().SaveDataLocal(videoList);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.LocalVideoPage.VideoListCount = StorageService.GetInstance().LocalVideo.Count;
                });
                //开启下载准备
                if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
                {
                    // Every entry in the in-progress list whose VideoId equals this one under an
                    // ordinal, case-sensitive == comparison has its begin-download command run. If
                    // no entry matches, no download is started here.
                    for (int i = 0; i < ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count; i++)
                    {
                        if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].VideoId == this.VideoId)
                        {
                            ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].BeginDowndLoadCommand.Execute(this.VideoId);
                        }
                    }
                }
               
            }
            catch
            {
                // Any exception in the method ends here and posts a single message box saying the
                // video cannot be cached locally.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    InteractionService.ShowMessageBox("该视频暂不能缓存至本地");
                });
            }
        }

        /// <summary>
        /// 克隆从播视频，防止交叉引用
        /// </summary>
        /// <returns></returns>
        public VideoItem Clone()
        {
            // The clone gets fresh commands from the constructor and no event subscribers.
            // Vthumburl, TId, Type, ShowPinToStartMent and ShowSownContextMenu are not copied, so
            // they keep their defaults.
            return new VideoItem
            {
                VideoId = this.VideoId,
                ShowId = this.ShowId,
                ChannelId = this.ChannelId,
                Title = this.Title,
                ThumbnailUrl = this.ThumbnailUrl,
                Reputation = this.Reputation,
                Duration = this.Duration,
                InfoValue = this.InfoValue,
                ShowDeleteContextMenu = this.ShowDeleteContextMenu,
                HidePlayContextMenu = this.HidePlayContextMenu,
                InfoType = this.InfoType,
                PageSource = this.PageSource
            };
        }
    }

    /// <summary>
    /// 相关视频
    /// </summary>
    public class SecondVideoItem : VideoItem
    {
    }
}
