/*
 * Static helpers that view models call for message boxes, page navigation through the
 * application's root Frame, a splash popup and video playback. Navigation by Pages value maps each
 * value to a view XAML path and passes it to the Uri overload. NavigateToDetailPage first stores
 * its arguments on the shared DetailPage view model. Playback is a chain: PlayVideoAsync requests
 * play URLs, and GetVideoPlayUrlsCompletedHelper records history, reports the play code, runs the
 * caller's callback, then shows an error or launches the system media player. Playback state lives
 * in static fields, so one request is tracked at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Galnetix.Online;
using Galnetix.Models;
using Galnetix.Online.EventArguments;
using Galnetix.ViewModels;
using Galnetix.Views;
using Galnetix.Views.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Galnetix.Services
{
    public class InteractionService
    {
        #region Popup

        /// <summary>
        ///Popup控件
        /// </summary>
        public static Popup popup;

        #endregion

        /// <param name="messageBoxText">提示内容</param>
        public static MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        /// <param name="messageBoxText">提示内容</param>
        /// <param name="caption">标题</param>
        /// <param name="button">样式</param>
        public static MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }

        /// <summary>
        /// Returns without navigating when RootVisual is not a Frame, such as before the root
        /// visual is assigned. Unlike the other navigation helpers, this overload lets exceptions
        /// from Navigate reach the caller.
        /// </summary>
        public static void NavigatePage(Uri source)
        {
           var mainFrame = Application.Current.RootVisual as Frame;
            if (mainFrame == null)
            {
                return;
            }

            mainFrame.Navigate(source);
        }

        /// <summary>
        /// A value with no case leaves pageSource null, so the Uri constructor throws
        /// ArgumentNullException, the catch absorbs it, and no navigation happens. For
        /// Pages.ChannelPage the result is /Views/ChannelPageView.xaml with no query string.
        /// </summary>
        public static void NavigatePage(Pages page)
        {
            try
            {
                string pageSource = null;
                switch (page)
                {
                    case Pages.MainPage:
                        pageSource = "/Views/MainPageView.xaml";
                        break;
                    case Pages.DetailPage:
                        pageSource = "/Views/DetailPageView.xaml";
                        break;
                    case Pages.ShowDetailPage:
                        pageSource = "/Views/ShowDetailPageView.xaml";
                        break;
                    case Pages.SearchPage:
                        pageSource = "/Views/SearchPageView.xaml";
                        break;
                    case Pages.LoadVideoPage:
                        pageSource = "/Views/LoadVideoView.xaml";
                        break;
                    case Pages.ChannelPage:
                        pageSource = "/Views/ChannelPageView.xaml";
                        break;
                    case Pages.RankingPage:
                        pageSource = "/Views/RankingPageView.xaml";
                        break;
                    case Pages.UserProfilePage:
                        pageSource = "/Views/UserProfileView.xaml";
                        break;
                    case Pages.UserLoginPage:
                        pageSource = "/Views/UserLoginView.xaml";
                        break;
                    case Pages.UserRegisterPage:
                        pageSource = "/Views/UserRegisterView.xaml";
                        break;
                    case Pages.UploadVideoPage:
                        pageSource = "/Views/UploadVideoView.xaml";
                        break;
                    case Pages.RecordVideoPage:
                        pageSource = "/Views/RecordVideoView.xaml";
                        break;
                    case Pages.AboutPage:
                        pageSource = "/Views/AboutPageView.xaml";
                        break;
                    case Pages.FeedbackPage:
                        pageSource = "/Views/FeedbackPageView.xaml";
                        break;
                    case Pages.PlayerPage:
                        pageSource = "/Views/PlayerPageView.xaml";
                        break;
                    case Pages.SharePage:
                        pageSource = "/Views/SharePageView.xaml";
                        break;
                    case Pages.LocalVideoPageView:
                        pageSource = "/Views/LocalVideoPageView.xaml";
                        break;
                    default:
                        break;
                }

                NavigatePage(new Uri(pageSource, UriKind.Relative));
            }
            catch
            { }
        }

        public static void NavigateToDetailPage(DetailPageArgs args)
        {
            try
            {
                // The arguments travel through the shared DetailPage view model rather than the
                // URI, and they are stored before navigation starts. Reading DetailPage creates
                // that view model if it does not exist yet.
                ViewModelLocator.DetailPage.NavigateParam = args;

                NavigatePage(Pages.DetailPage);
            }
            catch
            { }
        }

        public static void NavigatePageGoBack()
        {
            try
            {
                var mainFrame = Application.Current.RootVisual as Frame;
                if (mainFrame == null)
                {
                    return;
                }

                // Frame.GoBack throws when the back stack is empty, and the catch turns that case
                // into a no-op.
                mainFrame.GoBack();
            }
            catch
            { }
        }

        #region ShowPopUP
        /// <summary>
        /// Show Popup
        /// </summary>
        public static void ShowPopup()
        {
            // Each call builds a new Popup around a PopupSplash and stores it in the static field,
            // which then refers only to the latest popup.
            popup = new Popup();
            popup.Child = new PopupSplash();
            popup.IsOpen = true;
        }
        #endregion


        #region PlayVideo

        //Network stuff
        private static Action _playVideoCompletedCallback = null;
        public static int playVideoCount = 0;//判断look_ok为null时 点击action,视频不跳转
        private static string VideoID;
        /// <summary>
        /// 播放视频
        /// </summary>
        public static void PlayVideoAsync(string videoId, Action completedCallback)
        {
            // The counter acts as a gate: only the call that raises it from 0 to 1 starts a
            // request, and later calls only raise it further. The completion helper sets it back
            // to 0 on its failure paths, which lets the next call start a request again.
            playVideoCount++;
            if (playVideoCount == 1)                            //只有1次才播放视频
            {
                _playVideoCompletedCallback = completedCallback;

                // Each request uses a new service instance, so completion handlers do not build up
                // on one instance.
                GalnetixService svc = new GalnetixService();
                svc.GetVideoPlayUrlsCompleted += GetVideoPlayUrlsCompletedHelper;
                svc.GetVideoPlayUrlsAsync(new VideoPlayUrlArgs { VideoId = videoId });
                //把vedio_id 保存为一个全局变量，供GetVideoPlayUrlsCompletedHelper访问。
                //原因是该回调只能包含事件参数
                VideoID = videoId;
            }
        }

        /// <summary>
        /// Fire-and-forget: the completion handler below is empty, so the outcome of recording
        /// history is not observed.
        /// </summary>
        public static void AddPlayHistoryAsync(string videoId)
        {
            GalnetixService svc = new GalnetixService();
            svc.PlayHistoryCompleted += svc_PlayHistoryCompleted;
            svc.PlayHistoryAsync(new PlayHistoryArgs { Vid = videoId });
        }

        static void svc_PlayHistoryCompleted(object sender, PlayHistoryArgsResult e)
        {

        }

        /// <summary>
        /// 2 3.3.3.7	播放或下载视频报错(新增）VV测试数据推送接口
        /// </summary>
        /// <param name="videoId"></param>
        /// <param name="playType"></param>
        /// <param name="playCode"></param>
        public static void VvPushInterfaceAsync(string videoId, string playType, string playCode )
        {
            GalnetixService svc = new GalnetixService();
            svc.VvPushInterface(new PlayHistoryArgs { Vid = videoId, PlayType = playType, PlayCode = playCode });
        }
        

        /// <summary>
        /// The callback and result checks run in this order. First, history recording and the
        /// play-code report are queued to the UI dispatcher, and the caller's callback runs. A null
        /// argument or a null State then shows TiShiYu57. When Success is false,
        /// ErrorCode.Disconnect shows TiShiYu65 and any other code shows TiShiYu57. A null or empty
        /// Results shows TiShiYu66. Each of these resets the counter and returns, so only a result
        /// with at least one URL reaches the media player.
        /// </summary>
        private static void GetVideoPlayUrlsCompletedHelper(object sender, VideoItemResultArgs<VideoPlayUrlResult> e)
        {
            
            // The queued block records history for every outcome, but sends the play-code report
            // only when State is present, since PlayCode is read from it.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                AddPlayHistoryAsync(VideoID);
                if (e != null && e.State != null)
                {
                    VvPushInterfaceAsync(VideoID,"net",e.State.PlayCode);
                }
            });

            //先调用completedCallback的东西，用于解除按钮之类的禁用
            if (_playVideoCompletedCallback != null)
            {
                _playVideoCompletedCallback();
            }

            if (e == null || e.State == null)
            {
                ShowMessageBox(AppResources.TiShiYu57);
                playVideoCount = 0;//只有在失败的时候重置为0
                return;
            }
            
            if (e.State.Success == false)
            {
                //根据返回错误类型来提示
                //判断异常的类型
                //如错误码-2,提示用户只能通过WIFI观看
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        ShowMessageBox(AppResources.TiShiYu65);
                        playVideoCount = 0;//只有在失败的时候重置为0
                        break;
                    default:
                        ShowMessageBox(AppResources.TiShiYu57);
                        playVideoCount = 0;//只有在失败的时候重置为0
                        break;
                }
                return;
            }
            if (e.Results == null || e.Results.Length == 0)
            {
                ShowMessageBox(AppResources.TiShiYu66);
                playVideoCount = 0;//只有在失败的时候重置为0
                return;
            }

            var mediaPlayerLauncher = new MediaPlayerLauncher();
            // Only the first returned URL is played, and it must be an absolute URI string or the
            // Uri constructor throws here.
            mediaPlayerLauncher.Media = new Uri(e.Results[0].VideoUrl, UriKind.Absolute);
            mediaPlayerLauncher.Location = MediaLocationType.Data;
            mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
            mediaPlayerLauncher.Orientation = MediaPlayerOrientation.Landscape;
            mediaPlayerLauncher.Show();
        }

        #endregion
        /// <summary>
        /// 手机系统语言环境代码
        /// </summary>
        public static string phoneLanguage;

        public static int HitAppButtonCount = 0;

        public static int ChangeAppBarCount=0;

        public static bool IsFirstMainPage = true;
    }
}
