/*
 * Code-behind for the detail page. It forwards application bar taps to commands on the view model
 * found in the DataContext, and swaps the application bar when the pivot selection changes. It
 * passes navigation query parameters to the view model exposed by ViewModelLocator.DetailPage.
 * Comment scrolling relies on a flag that the view model's first-load event sets and the next size
 * change of the comment list consumes, so the list jumps to its end once after that load. Loading
 * work is queued on the dispatcher so it runs after the navigation handler returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Collections.Generic;

using Galnetix.Views.Controls;
using Galnetix.ViewModels;
using Galnetix.Services;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Galnetix.Online.EventArguments;

namespace Galnetix.Views
{
    public partial class DetailPageView
    {
        /// <summary>
        /// Null when the DataContext is unset or is not a DetailPageViewModel, which is why the
        /// button handlers check it before executing commands.
        /// </summary>
        public DetailPageViewModel ThisViewMode
        {
            get
            {
                return DataContext as DetailPageViewModel;
            }
        }

        public DetailPageView()
        {
            this.InitializeComponent();

            // The event is subscribed only if the DataContext is already set when the constructor
            // runs; a view model assigned later is not subscribed here.
            if (ThisViewMode != null)
                ThisViewMode.CommentListFirstLoaded += ThisViewMode_CommentListFirstLoaded;
            
            this.commentList.SizeChanged += commentList_SizeChanged;
        }

        /// <summary>
        /// Set by the first-load event and cleared after one scroll, so the scroll-to-bottom runs
        /// once per first load rather than on every resize.
        /// </summary>
        bool isFirstLoad;
        private void commentList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isFirstLoad)
            {
                // Scrolling to the panel's full height puts the viewport at the end of the
                // comments once the list has been measured with its new items.
                this.scrollViewerComments.ScrollToVerticalOffset(this.stackPanelComments.ActualHeight);
                isFirstLoad = false;
            }
        }

        void ThisViewMode_CommentListFirstLoaded(object sender, EventArgs e)
        {
            isFirstLoad = true;
        }

        private void appbar_buttonUp_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {

                // The button maps directly to an EvaluateOptions value passed as the command
                // parameter.
                ThisViewMode.EvaluateVideoCommand.Execute(EvaluateOptions.Up);
            }
        }

        private void appbar_buttonDown_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {

                ThisViewMode.EvaluateVideoCommand.Execute(EvaluateOptions.Down);
            }
        }

        private void appbar_buttonAddFavorite_Click(object sender, EventArgs e)
        {

            if (ThisViewMode != null)
            {

                ThisViewMode.AddFavoriteCommand.Execute(null);
            }

        }

        private void appbar_buttonShare_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {

                ThisViewMode.ShareToSinaCommand.Execute(null);
            }

        }

        private void appbar_buttonDownLoad_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {

                ThisViewMode.DownLoadVideoCommand.Execute(null);
            }
        }


        private void appbar_buttonNewComment_Click(object sender, EventArgs e)
        {
            if (ThisViewMode != null)
            {

                // The typed text is sent with a fixed signature line appended after a CRLF.
                // Clearing the box then raises TextChanged, which disables the first CommentAppBar
                // button again.
                ThisViewMode.NewCommentCommand.Execute(textBoxNewComment.Text + "\r\n一一来自于示例视频WP7客户端");
                textBoxNewComment.Text = string.Empty;
            }
        }

        /// <summary>
        /// 选项卡切换事件
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedIndex = ((Pivot)sender).SelectedIndex;

            // Index 0 shows the detail bar and index 2 the comment bar. Index 1 or any other value
            // hides the application bar; a missing resource also yields null through the as cast.
            switch (selectedIndex)
            {
                case 0:
                    this.ApplicationBar = Resources["DetailAppBar"] as ApplicationBar;
                    break;
                case 1:
                    this.ApplicationBar = null;
                    break;
                case 2:
                    this.ApplicationBar = Resources["CommentAppBar"] as ApplicationBar;

                    break;
                default:
                    this.ApplicationBar = null;
                    break;
            }
        }

        private void textBoxNewComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            var index = textBoxNewComment.SelectionStart;
            // At or past MaxLength the text is cut to MaxLength and the caret is restored, clamped
            // to the new length. For example, with MaxLength 140 and the caret at 141, the caret
            // ends at 140.
            if (textBoxNewComment.Text.Length >= textBoxNewComment.MaxLength)
            {
                textBoxNewComment.Text = textBoxNewComment.Text.Substring(0, textBoxNewComment.MaxLength);
                textBoxNewComment.SelectionStart = index <= textBoxNewComment.Text.Length ? index : textBoxNewComment.Text.Length;
            }
            this.scrollViewerComments.ScrollToVerticalOffset(this.stackPanelComments.ActualHeight);
            var appBar = Resources["CommentAppBar"] as ApplicationBar;
            if (appBar == null) return;
            var appBarButton = appBar.Buttons[0] as ApplicationBarIconButton;
            if (appBarButton == null) return;
            // The send button is enabled only while the box has text. A missing bar, or a first
            // button that is not an icon button, ends the handler early.
            appBarButton.IsEnabled = !string.IsNullOrEmpty(textBoxNewComment.Text);
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only back navigation resets the pivot to the first tab and clears the page data;
            // forward navigation keeps the current state.
            if (e.NavigationMode == NavigationMode.Back)
            {
                pivotControl.SelectedIndex = 0;
                ThisViewMode.ClearPageDataCommand.Execute(null);
            }
        }

        private void ScrollViewer_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            ScrollViewer scroll = sender as ScrollViewer;
            if (scroll != null)
            {
                // Reaching the bottom when a manipulation ends queues another load on the shared
                // detail view model.
                if (scroll.VerticalOffset >= scroll.ScrollableHeight)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.DetailPage.LoadVideoCommand.Execute(null);
                        });
                }
            }
        }

        /// <summary>
        /// 页面导航后执行的逻辑
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The play counter is reset on every arrival at the page, back navigation included.
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);
            IDictionary<string, string> para = NavigationContext.QueryString;
            // VideoId and Title are checked, but ShowId and ChannelId are read by indexer too, so
            // they must also be in the query string or the lookup throws.
            if (e.NavigationMode == NavigationMode.New && para.ContainsKey("VideoId") && para.ContainsKey("Title"))
            {
                ViewModelLocator.DetailPage.NavigateParam = new DetailPageArgs { VideoId = para["VideoId"], VideoTitle = para["Title"], ShowId = para["ShowId"], ChannelId = para["ChannelId"] };
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.DetailPage.PageLoadedCommand.Execute(null);
                    });
            }
            // A return after tombstoning, flagged by App.IsTombstoneDetail, rebuilds NavigateParam
            // from the query string and restores the saved detail state instead of doing a normal
            // load.
            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneDetail && para.ContainsKey("VideoId") && para.ContainsKey("Title"))
            {
                ViewModelLocator.DetailPage.NavigateParam = new DetailPageArgs { VideoId = para["VideoId"], VideoTitle = para["Title"], ShowId = para["ShowId"], ChannelId = para["ChannelId"] };
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.DetailPage.PageLoadedTombstoneCommandMethod();
                        ViewModelLocator.DetailPage.RestoreTomstoneDetail();
                    });
                // Both tombstone flags are cleared before the queued restore runs, so a later back
                // navigation does not restore again.
                App.IsTombstoneDetail = false;
                App.IsTombstoneSenconDetail = false;
            }
        }

    }
}
