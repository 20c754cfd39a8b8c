/*
 * Code-behind for a video detail page with a detail tab and a comments tab, which sends app bar
 * clicks to commands on the view model taken from DataContext. Each Pivot tab gets its own app
 * bar. The comment box is held to its MaxLength, and the submit button is enabled only while the
 * box has text. After the view model raises its first comment-list load, a flag makes the next
 * SizeChanged scroll the list to the bottom once. Arriving on the page fills the shared
 * ViewModelLocator.SecondDetailPage from the query string and starts loading or tombstone restore;
 * leaving by Back resets the tab and clears page data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Galnetix.ViewModels;
using Galnetix.Services;
using Galnetix.Online.EventArguments;

namespace Galnetix.Views
{
    public partial class SecondDetailPageView : PhoneApplicationPage
    {
        /// <summary>
        /// 评论列表是否第一次加载
        /// </summary>
        private bool isFirstLoad;

        /// <summary>
        /// 绑定数据上下文
        /// </summary>
        public SecondDetailPageViewModel ThisViewMode
        {
            // Returns null when DataContext is missing or of another type, which is why every
            // handler checks for null.
            get { return this.DataContext as SecondDetailPageViewModel; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SecondDetailPageView()
        {
            InitializeComponent();
            // The subscription happens only if DataContext is already set after
            // InitializeComponent; otherwise isFirstLoad is never raised and the list never
            // auto-scrolls.
            if (ThisViewMode != null)
            {
                ThisViewMode.CommentListFirstLoaded += new EventHandler(ThisViewMode_CommentListFirstLoaded);
            }

            this.commentList.SizeChanged += new SizeChangedEventHandler(commentList_SizeChanged);

        }

        /// <summary>
        /// 评论列表第一次加载后滚动到底部
        /// </summary>
        private void commentList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scrolls only once after the view model's first-load event; later size changes, such
            // as added comments, leave the user's position alone.
            if (isFirstLoad)
            {
                // Uses the panel's full height as the target offset so the view lands at the end
                // of the comments.
                this.scrollViewerComments.ScrollToVerticalOffset(this.stackPanelComments.ActualHeight);
                isFirstLoad = false;
            }
        }

        /// <summary>
        /// 评论列表第一次加载
        /// </summary>
        void ThisViewMode_CommentListFirstLoaded(object sender, EventArgs e)
        {
            isFirstLoad = true;
        }

        #region 事件绑定处理程序

        /// <summary>
        /// appbar顶
        /// </summary>
        private void appbar_buttonUp_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                // EvaluateVideoCommand takes the vote direction as its parameter; the down button
                // passes EvaluateOptions.Down to the same command.
                ThisViewMode.EvaluateVideoCommand.Execute(EvaluateOptions.Up);
            }
        }

        /// <summary>
        /// appbar踩
        /// </summary>
        private void appbar_buttonDown_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                ThisViewMode.EvaluateVideoCommand.Execute(EvaluateOptions.Down);
            }
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        private void appbar_buttonAddFavorite_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                ThisViewMode.AddFavoriteCommand.Execute(null);
            }
        }

        /// <summary>
        /// 分享
        /// </summary>
        private void appbar_buttonShare_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                ThisViewMode.ShareToSinaCommand.Execute(null);
            }
        }

        /// <summary>
        /// 下载视频
        /// </summary>
        private void appbar_buttonDownLoad_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                ThisViewMode.DownLoadVideoCommand.Execute(null);
            }
        }

        /// <summary>
        /// 提交评论
        /// </summary>
        private void appbar_buttonNewComment_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {
                // The client signature is appended to every submitted comment, so the command
                // receives the user's text plus that suffix.
                ThisViewMode.NewCommentCommand.Execute(this.textBoxNewComment.Text + "\r\n一一来自于星河WP7客户端");
                // Clearing the box raises TextChanged, which disables the submit button again
                // because the text is now empty.
                this.textBoxNewComment.Text = string.Empty;
            }
        }

        /// <summary>
        /// Pivot栏的SelectionChanged事件处理程序
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab 0 uses the detail app bar and tab 1 the comment app bar; any other index removes
            // the app bar. The sender must be a Pivot, or the cast throws.
            switch (((Pivot)sender).SelectedIndex)
            {
                case 0:
                    this.ApplicationBar = this.Resources["DetailAppBar"] as ApplicationBar;
                    break;
                case 1:
                    this.ApplicationBar = this.Resources["CommentAppBar"] as ApplicationBar;
                    break;
                default:
                    this.ApplicationBar = null;
                    break;
            }
        }
        /// <summary>
        /// 解决评论文本框输入超过限定范围会崩溃的问题。
        /// </summary>
        private void textBoxNewComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caret position is saved first because replacing Text moves it.
            int selectionStart = this.textBoxNewComment.SelectionStart;
            // For example, with MaxLength 140, pasting to 150 characters with the caret at 150
            // cuts the text to 140 and clamps the caret to 140. At exactly 140 the text is
            // rewritten unchanged.
            if (this.textBoxNewComment.Text.Length >= this.textBoxNewComment.MaxLength)
            {
                this.textBoxNewComment.Text = this.textBoxNewComment.Text.Substring(0, this.textBoxNewComment.MaxLength);
                this.textBoxNewComment.SelectionStart = selectionStart <= this.textBoxNewComment.Text.Length ? selectionStart : this.textBoxNewComment.Text.Length;
            }

            // Keeps the bottom of the comments, where the input box is, in view while typing.
            this.scrollViewerComments.ScrollToVerticalOffset(this.stackPanelComments.ActualHeight);

            //评论为空时禁用提交按钮
            ApplicationBar commentAppBar = this.Resources["CommentAppBar"] as ApplicationBar;
            if (commentAppBar != null)
            {
                // Relies on the submit button being the first button of CommentAppBar; if the cast
                // fails, the button state is left unchanged.
                ApplicationBarIconButton newCommentButton = commentAppBar.Buttons[0] as ApplicationBarIconButton;
                if (newCommentButton != null)
                {
                    newCommentButton.IsEnabled = !string.IsNullOrEmpty(this.textBoxNewComment.Text);
                }
            }
        }

        #endregion
        /// <summary>
        /// 页面跳转
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Only Back navigation, when the page leaves the stack, resets and clears; forward
            // navigation keeps the data so that returning shows the same content.
            if (e.NavigationMode == NavigationMode.Back)
            {
                //这里是防止评论的文本框自动获得焦点
                this.pivotControl.SelectedIndex = 0;

                // Unlike the handlers, this has no null check, so DataContext must be a
                // SecondDetailPageViewModel here.
                ThisViewMode.ClearPageDataCommand.Execute(null);

            }
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Resets the shared play counter every time the page is shown.
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);

            var SecondDetailPageUri = this.NavigationContext.QueryString;

            // VideoId and Title are checked, but ShowId and ChannelId are read directly, so all
            // four keys must be present in the URI.
            if (e.NavigationMode == NavigationMode.New && SecondDetailPageUri.ContainsKey("VideoId") && SecondDetailPageUri.ContainsKey("Title"))//新开页面
            {
                // The parameters go to the view model instance in ViewModelLocator, which the
                // queued load command then reads.
                ViewModelLocator.SecondDetailPage.NavigateParam = new DetailPageArgs()
                {
                    VideoId = SecondDetailPageUri["VideoId"],
                    VideoTitle = SecondDetailPageUri["Title"],
                    ShowId =SecondDetailPageUri["ShowId"],
                    ChannelId=SecondDetailPageUri["ChannelId"]
                };
                // BeginInvoke queues the load on the UI dispatcher, so it runs after OnNavigatedTo
                // returns.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.SecondDetailPage.PageLoadedCommand.Execute(null);
                });
            }

            //考虑到页面之间可能会经常跳转，所以只有从各个详细页面，跳转到视频播放详细页面时继续加载该方法
            //当视频播放页面正常退出时，App.IsTombstoneSenconDetail会设置为false
            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneSenconDetail && SecondDetailPageUri.ContainsKey("VideoId") && SecondDetailPageUri.ContainsKey("Title"))//恢复墓碑状态
            {
                ViewModelLocator.SecondDetailPage.NavigateParam = new DetailPageArgs()
                {
                    VideoId = SecondDetailPageUri["VideoId"],
                    VideoTitle = SecondDetailPageUri["Title"],
                    ShowId = SecondDetailPageUri["ShowId"],
                    ChannelId = SecondDetailPageUri["ChannelId"]
                }; 
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // The tombstone page-load method runs before the restore, and both run in the
                    // same queued callback.
                    ViewModelLocator.SecondDetailPage.PageLoadedTombstoneCommandMethod();
                    ViewModelLocator.SecondDetailPage.RestoreTomstoneSecondDetail();
                });
                // The flag is cleared right away, before the queued restore runs, so a later Back
                // navigation does not restore a second time.
                App.IsTombstoneSenconDetail = false;
            }
        }

    }
}
