/*
 * Boots the phone application, picks the first page from network availability and stored offline
 * videos, and handles the lifecycle events. Launching checks the network and either navigates to
 * the main page or offers the local video page. Leaving goes through Quit, which throws
 * QuitException so the app ends as an unhandled exception. Deactivation and unhandled exceptions
 * both pause any video still downloading, and deactivation then has five page view models save
 * their state. Activation sets the static IsTombstone flags, which tell pages whether they must
 * restore state after the process was rebuilt.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Galnetix.Online;
using Galnetix.Pattern;
using Galnetix.Services;
using Galnetix.ViewModels;
using Microsoft.Phone.Info;
using Galnetix.Models;
namespace Galnetix
{  //  Class App    
    public partial class App : Application
    {
        /// <summary>
        /// Set on launch and read by IsNetWorkCanUse, which shows its network prompt only while
        /// this is true and clears it afterwards.
        /// </summary>
        public bool isFirstInApp;
        /// <summary>
        /// Guards InitializePhoneApplication so a second call creates no second frame and adds no
        /// duplicate event handlers.
        /// </summary>
        private bool phoneApplicationInitialized;
        public App()
        {
            // Hooked before InitializeComponent so exceptions raised during the rest of
            // construction also reach the handler.
            UnhandledException += Application_UnhandledException;

            // 正常的 Silverlight 初始化
            InitializeComponent();

            // Phone 特定的初始化
            InitializePhoneApplication();

            // 显示图形分析信息，同时也禁用应用程序空闲检测。
            // 只有在调试模式下可用;不要在发行版本下启用这些行
            if (Debugger.IsAttached)
            {
                // 显示当前帧率计数器
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                //不要在调试模式下锁屏
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            isFirstInApp = true;
            // GetUuid runs before the network check, so it happens on every launch, online or not.
            AppForLunching();
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    // Offline viewing is offered only when the completed list holds at least one
                    // video. Any exception here, including the QuitException thrown by the Quit
                    // calls inside the try, lands in the catch, which calls Quit again so the exit
                    // still goes through.
                    if (ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.Count > 0)
                    {
                        if (InteractionService.ShowMessageBox("您当前没有网络连接，是否进入离线观看。", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            // Navigation is queued on the dispatcher instead of running inside the
                            // Launching handler; the first completed navigation is what makes the
                            // frame the root visual.
                            RootFrame.Dispatcher.BeginInvoke(() =>
                            {
                                RootFrame.Navigate(new Uri("/Views/LocalVideoPageView.xaml", UriKind.Relative));
                                // StartStatus is written only on this launch path, recording in
                                // the phone state that the session began on the local video page.
                                PhoneApplicationService.Current.State["StartStatus"] = true;
                            });
                        }
                        else
                        {
                            // Cancel ends the app: Application_UnhandledException does not mark
                            // QuitException handled, so it terminates the process.
                            Quit();
                        }
                    }
                    else
                    {
                        // Dismissed with OK or Back alike, the message leaves only quitting.
                        InteractionService.ShowMessageBox("您的手机网络连接可能已断开，请检查您的网络数据连接，或稍后重试。", "", MessageBoxButton.OK);
                        Quit();
                    }
                }
                catch
                {
                    Quit();
                }
            }
            else
            {
                RootFrame.Dispatcher.BeginInvoke(() =>
                {
                    RootFrame.Navigate(new Uri("/Views/MainPageView.xaml", UriKind.Relative));
                });
            }
        }

        // 引用程序激活时
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // IsApplicationInstancePreserved is true on a fast resume, where the process and its
            // objects stayed in memory, so no page needs to rebuild and all six flags are cleared.
            if (e.IsApplicationInstancePreserved)
            {//如果程序实体在激活前保存在内存里，则为快速恢复模式，程序状态已经保存在Tombstone属性里
                IsTombstoneList = false;
                IsTombstoneDetail = false;
                IsTombstoneMain = false;
                IsTombstoneSenconDetail = false;
                IsTombstoneLocalVideo = false;
                IsTombstoneFilter = false;
                return;
            }
            //如果程序实体在激活前不存在于内存中，重新建立程序实体，则需要恢复Tombstone

            IsTombstoneList = true;
            IsTombstoneDetail = true;
            IsTombstoneMain = true;
            IsTombstoneSenconDetail = true;
            IsTombstoneLocalVideo = true;
            IsTombstoneFilter = true;
        }

        // 引用程序停用时
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Every item still in the Down state is switched to Pause, given the pause caption,
            // and has its buttons flipped so only Continue and Delete stay enabled;
            // Application_UnhandledException repeats this block, so the two must change together.
            if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
            {
                for (int i = 0; i < ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count; i++)
                {
                    if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Status == DownLoadStatus.Down)
                    {
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Status = DownLoadStatus.Pause;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].PlayVideoTime = "暂停缓存";
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Begin = false;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Continue = true;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Delete = true;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Pasue = false;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Play = false;
                    }
                }
            }
            // The page view models save their tombstone state only after the downloads above have
            // been paused.
            ViewModelLocator.ChannelPage.SaveTombstoneChannel();
            ViewModelLocator.DetailPage.SaveTombstoneDetail();
            ViewModelLocator.RankingPage.SaveTombstoneRanking();
            ViewModelLocator.SearchPage.SaveTombstoneSearch();
            ViewModelLocator.SecondDetailPage.SaveTombstoneSencondDetail();
        }

        // 引用程序关闭时
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // ViewModelLocator.Cleanup runs only on a normal close, not on deactivation.
            ViewModelLocator.Cleanup();
        }

        private void AppForLunching()
        {
            UserLoginSession.GetUuid();
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // 导航失败; 中断
            if (Debugger.IsAttached)
            {
                // Nothing else is done on a failed navigation; e.Handled is left unset.
                Debugger.Break();
            }
        }

        // 出现未处理的异常; 强行进入调试器
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            //保存离线任务
            if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count > 0)
            {
                // Pausing first means a crash, or a Quit call, leaves no item still marked as
                // downloading.
                for (int i = 0; i < ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList.Count; i++)
                {
                    if (ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Status == DownLoadStatus.Down)
                    {
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Status = DownLoadStatus.Pause;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].PlayVideoTime = "暂停缓存";
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Begin = false;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Continue = true;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Delete = true;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Pasue = false;
                        ViewModelLocator.LocalVideoPage.NowLocalContext.VideoList[i].Play = false;
                    }
                }
            }
            if (Debugger.IsAttached)
            {
                // 发生了未处理的异常; 中断到调试器中
                Debugger.Break();
            }

            // Only ArgumentOutOfRangeException is marked handled, so the app keeps running after
            // it; any other exception, QuitException included, still ends the app.
            if (e.ExceptionObject is System.ArgumentOutOfRangeException)
            {
                e.Handled = true;
            }
        }
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Devices flagged by LowMemoryHelper get a plain PhoneApplicationFrame, the rest a
            // TransitionFrame, which supports page transition animations.
            if (!LowMemoryHelper.IsLowMemDevice)
                RootFrame = new TransitionFrame();
            else
                RootFrame = new PhoneApplicationFrame();

            // Until the first navigation completes the frame is not the root visual, so nothing is
            // shown; the handler sets it and then unsubscribes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }
        private void IsNetWorkCanUse()
        {
            // The prompt runs at most once: the flag is cleared on the way out whether or not the
            // network was available, unless Quit threw first.
            if (isFirstInApp)
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    try
                    {
                        if (ViewModelLocator.LocalVideoPage.CompleteContext.VideoList.Count > 0)
                        {
                            if (InteractionService.ShowMessageBox("您当前没有网络连接，是否进入离线观看。", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                RootFrame.Dispatcher.BeginInvoke(() =>
                                {
                                    RootFrame.Navigate(new Uri("/Views/LocalVideoPageView.xaml", UriKind.Relative));
                                });
                            }
                            else
                            {
                                Quit();
                            }
                        }
                        else
                        {
                            // Unlike Application_Launching, this branch lets OK continue to the
                            // main page without a network and quits only on Cancel.
                            if (InteractionService.ShowMessageBox("您的手机网络连接可能已断开，请检查您的网络数据连接，或稍后重试。", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                RootFrame.Dispatcher.BeginInvoke(() =>
                                {
                                    RootFrame.Navigate(new Uri("/Views/MainPageView.xaml", UriKind.Relative));
                                });
                            }
                            else
                            {
                                Quit();
                            }
                        }
                    }
                    catch
                    {
                        Quit();
                    }
                }
                isFirstInApp = false;
            }
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }




        public static void Quit()
        {
            // Ends the app by throwing, so callers inside a try must call Quit again from their
            // catch, as the launch code does.
            throw new QuitException();
        }
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Static so pages can read them without an App instance; Application_Activated always sets
        /// all six together.
        /// </summary>
        public static bool IsTombstoneList { get; set; }
        public static bool IsTombstoneDetail { get; set; }
        public static bool IsTombstoneMain { get; set; }
        public static bool IsTombstoneSenconDetail { get; set; }
        public static bool IsTombstoneLocalVideo { get; set; }
        public static bool IsTombstoneFilter { get; set; }
    }
}
