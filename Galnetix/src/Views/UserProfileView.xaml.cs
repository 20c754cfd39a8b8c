/*
 * Code-behind for the user centre page, whose Pivot has view history, favorites and upload tabs.
 * Its layout depends on login state, set in the constructor and again in OnNavigatedTo. App bar
 * clicks go to the sub-view-models (ViewHistory, MyFavorite, MyUpload). An upload-terms popup
 * follows UploadTipsShow on the upload tab, and scrolling a list to its end asks for the next page
 * of videos. The static continueRun flag, shared by all instances, limits the popup check to once
 * per stay on the upload tab; both navigation and switching to other tabs reset it. Leaving the
 * page notifies the upload page view model and clears profile data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using Galnetix.ViewModels;
using Galnetix.Services;
using Galnetix.Models;
using Galnetix.Views.Controls;
using Galnetix.Online;

namespace Galnetix.Views
{
    /// <summary>
    /// UserProfile View
    /// </summary>
    public partial class UserProfileView : PhoneApplicationPage
    {
        /// <summary>
        /// 上传栏的提示是否已经检测过
        /// </summary>
        private static bool continueRun = false;

        /// <summary>
        /// 绑定数据上下文
        /// </summary>
        public UserProfileViewModel ThisViewMode
        {
            get { return this.DataContext as UserProfileViewModel; }
        }


        public UserProfileView()
        {
            InitializeComponent();
            // A logged-in user gets the alternate title and no videoList2; otherwise videoList2 is
            // shown. OnNavigatedTo repeats only the logged-in branch.
            if (UserLoginSession.CheckIsUserLogin())/*判断用户是否登录*/
            {
                this.videoList2.Visibility = System.Windows.Visibility.Collapsed;
                this.textBlock1.Text = AppResources.MyPlayTitle1;
            }
            else
            {
                this.videoList2.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region 事件处理程序

      

        /// <summary>
        /// 全部删除按钮
        /// </summary>
        private void appbar_button_deleteViewHistoryAll_Click(object sender, EventArgs e)
        {
            // With a logged-in account, a message refuses deletion, so only the local history of a
            // logged-out user can be cleared.
            if (UserLoginSession.CheckIsUserLogin())//用户登陆后不允许删除云端数据
            {
                MessageBox.Show("云端同步收藏当前不允许删除，抱歉！");
            }
            else
            {
                // Skips the command when the list is already empty. The favorite and upload delete
                // handlers use the same guard but do not check login.
                if ((ThisViewMode != null) && (ThisViewMode.ViewHistory.VideoList.Count>0))
                {
                    ThisViewMode.ViewHistory.DeleteAllCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// 删除所有收藏
        /// </summary>
        private void appbar_button_deleteMyFavorateAll_Click(object sender, EventArgs e)
        {
            if ((ThisViewMode != null) && (ThisViewMode.MyFavorite.VideoList.Count > 0))
            {
                ThisViewMode.MyFavorite.DeleteAllCommand.Execute(null);
            }
        }

        /// <summary>
        /// 删除所有上传
        /// </summary>
        private void appbar_button_deleteMyUploadAll_Click(object sender, EventArgs e)
        {
            if ((ThisViewMode != null) && (ThisViewMode.MyUpload.VideoList.Count > 0))
            {
                ThisViewMode.MyUpload.DeleteAllCommand.Execute(null);
            }
        }

        #endregion

        #region Silverlight

        /// <summary>
        /// 根据登录状态处理用户中心的显示
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (UserLoginSession.CheckIsUserLogin())//判断是否已经登陆过用户账号
            {
                this.textBlock1.Text = AppResources.MyPlayTitle1;
                this.videoList2.Visibility = System.Windows.Visibility.Collapsed;
                this.listBox1.Visibility = System.Windows.Visibility.Visible;
                //登陆状态的历史，收藏，上传列表显示
                this.listBox.Visibility = this.Visibility;
            }

            
            InteractionService.playVideoCount = 0;

            InteractionService.ChangeAppBarCount = 0;//置情况切换上下页按钮状态的AppBar

            continueRun = false; //这两行代码解决，每当页面入栈出栈时候都重新加载上传列表的bug，这个bug原来每入栈出栈一次，上传列表都会加载一次

            // The base call comes after the counters and flag are reset.
            base.OnNavigatedTo(e);

            // If the page comes back with the upload tab already selected, SelectionChanged does
            // not fire, so the popup is checked here directly.
            if (ThePivot.SelectedIndex == 2)
            {
                TestOpen();
            }

        }

        /// <summary>
        /// 重写Silverlight的OnNavigatedFrom方法
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The upload page view model is told first, then profile data is cleared and the app
            // bar counter reset, before the base call.
            ViewModelLocator.UploadVideoPage.NotifyNavigatedAway(e);
            ViewModelLocator.UserProfilePage.CleanDataCommandMethod();
            InteractionService.ChangeAppBarCount = 0;//置情况切换上下页按钮状态的AppBar
           
            base.OnNavigatedFrom(e);
        }

        #endregion



        #region Silverlight绑定的事件

        /// <summary>
        /// 检测是否运行testopen
        /// </summary>
        private void TestOpen()
        {
            // Opens the popup while UploadTipsShow is true and closes it otherwise, changing
            // IsOpen only when it differs. DataContext must be a UserProfileViewModel, since it is
            // not null-checked.
            if (ThisViewMode.UploadTipsShow)
            {
                if (EULAPopup.IsOpen == false)
                {
                    EULAPopup.IsOpen = true;
                }
            }
            else
            {
                if (EULAPopup.IsOpen == true)
                {
                    EULAPopup.IsOpen = false;
                }
            }

        }

        /// <summary>
        /// 切换栏目
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each case drops the current app bar before assigning the next. Tabs 0 and 1 close
            // the popup and reset continueRun; tab 2 checks the popup only if continueRun is still
            // false; any other index hides both.
            switch (((Pivot)sender).SelectedIndex)
            {
                case 0:
                    this.ApplicationBar = null;
                    continueRun = false;
                    this.EULAPopup.IsOpen = false;
                    this.ApplicationBar = this.Resources["ViewHistoryAppBar"] as ApplicationBar;
                    break;
                case 1:
                    this.ApplicationBar = null;
                    continueRun = false;
                    this.EULAPopup.IsOpen = false;
                    this.ApplicationBar = this.Resources["MyFavorateAppBar"] as ApplicationBar;
                    break;
                case 2:
                    this.ApplicationBar = null;
                    // Setting continueRun before TestOpen means re-selecting tab 2 without leaving
                    // it does not check again.
                    if (continueRun == false)
                    {
                        continueRun = true;
                        TestOpen();
                    }
                    this.ApplicationBar = this.Resources["MyUploadAppBar"] as ApplicationBar;
                    break;
                default:
                    continueRun = false;
                    this.EULAPopup.IsOpen = false;
                    this.ApplicationBar = null;
                    break;
            }
        }

        /// <summary>
        /// 上传按钮单击处理程序
        /// </summary>
        private void appbar_button_Upload_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                ThisViewMode.MyUpload.UploadCommandCommand.Execute(null);
            }
        }

        /// <summary>
        /// 接受按钮
        /// </summary>
        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            this.EULAPopup.IsOpen = false;
            // Accepting stores ShowUploadTips = false in StorageService; Cancel only closes the
            // popup, so it can show again on the next check.
            StorageService.GetInstance().ShowUploadTips = false;
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.EULAPopup.IsOpen = false;
        }

        /// <summary>
        /// 该出为收藏栏的ScrollViewer往下拉划动
        /// </summary>
        private void ScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
             // The IsBusy guard stops a second load from starting while one is running.
             if (ViewModelLocator.UserProfilePage.IsBusy == false)
             {
                     // For favorites, the ScrollViewer is found inside listBox1 rather than taken
                     // from sender.
                     ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(this.listBox1);
                     // The 0.3 tolerance counts a list scrolled nearly to the end as at the
                     // bottom: with ScrollableHeight 800, an offset of 799.8 gives 800.1 >= 800
                     // and triggers loading.
                     if (scrollViewer != null && scrollViewer.VerticalOffset + 0.3 >= scrollViewer.ScrollableHeight)
                     {
                         if (ViewModelLocator.UserProfilePage.MyFavorite.LoadVideoCommandVisible == true)
                         {
                             //如果滑动的距离大于ScrollViewer控件的高度，且显示状态是Visibility，就执行加载更多命令
                             Deployment.Current.Dispatcher.BeginInvoke(() =>
                             {
                                 ViewModelLocator.UserProfilePage.MyFavorite.LoadVideoCommand.Execute(null);
                             });
                         }
                     }
             }
        }

        /// <summary>
        /// 该出为上传栏的scrollViewer拉到底部
        /// </summary>
        private void ScrollViewer_ManipulationCompleted_1(object sender, ManipulationCompletedEventArgs e)
        {
            if (ViewModelLocator.UserProfilePage.IsBusy == false)
            {
                //为了加载更多上传视频电影
                ScrollViewer scrollViewer = sender as ScrollViewer;
                // The upload tab uses sender itself as the ScrollViewer; if sender is of another
                // type, nothing loads.
                if (scrollViewer != null && scrollViewer.VerticalOffset + 0.3 >= scrollViewer.ScrollableHeight)
                {
                    if(ViewModelLocator.UserProfilePage.MyUpload.LoadVideoCommandVisible == true)
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.UserProfilePage.MyUpload.LoadVideoCommand.Execute(null);
                        });
                }
            }
        }

        /// <summary>
        /// 返回ScrollViewer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root"></param>
        /// <returns></returns>
        private static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            // Breadth-first search below root, whose own type is not tested. Each level's children
            // are scanned from last to first, the first match is returned, and null comes back if
            // none is found.
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// 转到登陆用户页面
        /// </summary>
        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the login page through the shared navigation service.
            InteractionService.NavigatePage(Pages.UserLoginPage);
        }

        #endregion


    }
}
