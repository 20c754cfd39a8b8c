/*
 * Drives a channel page whose pivot holds list boxes of items for one channel, taking its
 * ChannelId and ChannelName from the navigation query string. OnNavigatedTo fills the querystring
 * field, hands a fresh ChannelPageViewModelArgs to the shared ViewModelLocator.ChannelPage on a
 * new navigation, and trims the fourth pivot tab for most channels. After a tombstone it restores
 * the view model on the dispatcher and binds the selected tab. pivotControl_SelectionChanged
 * repeats that binding whenever the tab changes, and it relies on querystring already having been
 * filled. The three manipulation handlers ask the matching view-model context to load more items
 * when its list is scrolled to the bottom. Backing out resets the pivot and clears the view
 * model's data.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using Galnetix.Services;



namespace Galnetix.Views
{
    /// <summary>
    /// 特定频道的视图类
    /// </summary>
    public partial class ChannelPageView : PhoneApplicationPage
    {
        /// <summary>
        /// Assigned on every OnNavigatedTo and stays null until then. The selection and tombstone
        /// paths read ChannelId from it without checking the key.
        /// </summary>
        IDictionary<string, string> querystring = null;
        /// <summary>
        /// Uses an "as" cast, so it yields null whenever DataContext is not a ChannelPageViewModel.
        /// OnNavigatedFrom calls through it without a check.
        /// </summary>
        public ChannelPageViewModel ThisViewMode
        {
            get
            {
                return DataContext as ChannelPageViewModel;
            }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public ChannelPageView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 离开页面事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The three error elements are hidden on every departure, so the page never comes back
            // still showing an old error.
            Error1.Visibility = Visibility.Collapsed;
            Error2.Visibility = Visibility.Collapsed;
            Error3.Visibility = Visibility.Collapsed;
            base.OnNavigatedFrom(e);
            // Only leaving by Back resets the tab to 0 and clears the view model's data.
            // Navigating forward keeps both, so returning shows the same tab and items.
            if (e.NavigationMode == NavigationMode.Back)
            {
                this.pivotControl.SelectedIndex = 0;
                this.ThisViewMode.ClearPageDataCommand.Execute(null);
            }
        }

        /// <summary>
        /// 滑动翻页（最新界面）
        /// </summary>
        private void ScrollViewer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            //如果界面没有加载
            if (ViewModelLocator.ChannelPage.IsBusy == false)
            {
                // Takes the first ScrollViewer found inside listBox2's visual tree. If the
                // template has not produced one yet, the gesture is ignored.
                ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(listBox2);
                if (scrollViewer != null)
                {
                    // Counts as the bottom when within 0.3 of ScrollableHeight. For example,
                    // offset 1199.8 with ScrollableHeight 1200 gives 1200.1 >= 1200, so more items
                    // load. A list too short to scroll has 0 for both values and also triggers.
                    if (scrollViewer.VerticalOffset + 0.3 >= scrollViewer.ScrollableHeight)
                    {
                        // Loading more is gated on the context's LoadVideoCommandVisible flag, so
                        // a context with nothing left to load is not asked again.
                        if (ViewModelLocator.ChannelPage.ContextLatest.LoadVideoCommandVisible == true)
                        {
                            // Queued on the dispatcher so the command runs after this manipulation
                            // event has returned, not inside it.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ViewModelLocator.ChannelPage.ContextLatest.LoadVideoCommand.Execute(null);
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 滑动翻页（最热界面）
        /// </summary>
        private void ScrollViewer_ManipulationCompleted_1(object sender, ManipulationCompletedEventArgs e)
        {
            //如果界面没有加载
            if (ViewModelLocator.ChannelPage.IsBusy == false)
            {
                // The pairing is fixed across all three handlers: listBox goes with
                // ContextMostViewed, listBox1 with ContextMostComment, and listBox2 with
                // ContextLatest.
                ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(listBox);
                if (scrollViewer != null)
                {
                    if (scrollViewer.VerticalOffset + 0.3 >= scrollViewer.ScrollableHeight)
                    {


                        if (ViewModelLocator.ChannelPage.ContextMostViewed.LoadVideoCommandVisible == true)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ViewModelLocator.ChannelPage.ContextMostViewed.LoadVideoCommand.Execute(null);
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 滑动翻页（评论最多）
        /// </summary>
        private void ScrollViewer_ManipulationCompleted_2(object sender, ManipulationCompletedEventArgs e)
        {
            //如果界面没有加载
            if (ViewModelLocator.ChannelPage.IsBusy == false)
            {
                ScrollViewer scrollViewer = FindChildOfType<ScrollViewer>(listBox1);
                if (scrollViewer != null)
                {
                    if (scrollViewer.VerticalOffset + 0.3 >= scrollViewer.ScrollableHeight)
                    {
                        if (ViewModelLocator.ChannelPage.ContextMostComment.LoadVideoCommandVisible == true)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ViewModelLocator.ChannelPage.ContextMostComment.LoadVideoCommand.Execute(null);
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 查找滚动条
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root"></param>
        /// <returns></returns>
        private static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            // Breadth-first search. Each dequeued element's children are tested before any
            // grandchild, so the shallowest match wins. The root itself is never tested, and null
            // is returned when nothing in the tree is a T.
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                //检索此队列中开始处的一个对象并将其从队列中移除
                DependencyObject current = queue.Dequeue();
                // 遍历所有局部子元素以通过广度搜索查找控件
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    // A non-matching child is queued, so its descendants are searched only after
                    // the whole current level.
                    queue.Enqueue(child);
                }
            }
            return null;
        }
        /// <summary>
        /// 进入页面事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The play counter is reset on every arrival, including Back and tombstone restores.
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);
            // Captured first because both navigation branches below, and later selection changes,
            // read ChannelId from it.
            querystring = this.NavigationContext.QueryString;
            if (e.NavigationMode == NavigationMode.New)
            {
                // NavigateParam is set only when both keys are present. It always starts at tab 0
                // and marks the first video load.
                if (querystring.ContainsKey("ChannelId") && querystring.ContainsKey("ChannelName"))
                {
                    ViewModelLocator.ChannelPage.NavigateParam = new ChannelPageViewModelArgs()
                    {
                        IsFirstLoadVideo=true,
                        ChannelId = querystring["ChannelId"],
                        ChannelName = querystring["ChannelName"],
                        DefaultPivotIndex = 0
                    };
                }
                // The fourth tab, at index 3, is kept only for channels 97, 96, 85, 100 and 95.
                // This runs on a new navigation, and again below for a page rebuilt after a
                // tombstone.
                if (querystring["ChannelId"] != "97" && querystring["ChannelId"] != "96" && querystring["ChannelId"] != "85" && querystring["ChannelId"] != "100" && querystring["ChannelId"] != "95")
                {
                    // Requires the pivot to hold at least four items. A Back navigation without a
                    // tombstone does neither removal, because the kept page was already trimmed.
                    pivotControl.Items.Remove((pivotControl.Items[3]));
                }
               
            }
            //延迟加载详细频道
            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneList == true)
            {
                // A page rebuilt after a tombstone starts again with every tab, so the same
                // trimming is repeated here.
                if (querystring["ChannelId"] != "97" && querystring["ChannelId"] != "96" && querystring["ChannelId"] != "85" && querystring["ChannelId"] != "100" && querystring["ChannelId"] != "95")
                {
                    pivotControl.Items.Remove((pivotControl.Items[3]));
                }

                // Restoring and rebinding are queued, so they run after OnNavigatedTo returns. The
                // four App flags below are cleared first, synchronously.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ViewModelLocator.ChannelPage.ChannelId = querystring["ChannelId"];
                ViewModelLocator.ChannelPage.RestoreTomstoneChannel();
                // This uses the same three-way choice as pivotControl_SelectionChanged, but only
                // for the currently selected tab. Other tabs are bound when the selection later
                // changes to them.
                if (querystring["ChannelId"] == "95")
                {
                    if (pivotControl.SelectedIndex == 0)
                    {
                        // Channel 95 uses the page's own MusicItemTemplate with the contexts'
                        // MusicListForShow collections.
                        listBox.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                        listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                        listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.MusicListForShow;
                    }
                    if (pivotControl.SelectedIndex == 1)
                    {
                        listBox1.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                        listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                        listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.MusicListForShow;
                    }
                    if (pivotControl.SelectedIndex == 2)
                    {
                        listBox2.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                        listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                        listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.MusicListForShow;
                    }
                }
                else if (querystring["ChannelId"] == "97" || querystring["ChannelId"] == "96" || querystring["ChannelId"] == "85" || querystring["ChannelId"] == "100")
                {
                    // These four channels use the page's VideoItemTemplate with VideoListForShow.
                    if (pivotControl.SelectedIndex == 0)
                    {
                        listBox.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                        listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                        listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow;
                    }
                    if (pivotControl.SelectedIndex == 1)
                    {
                        listBox1.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                        listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                        listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.VideoListForShow;
                    }
                    if (pivotControl.SelectedIndex == 2)
                    {
                        listBox2.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                        listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                        listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.VideoListForShow;
                    }


                }
                else
                {
                    if (pivotControl.SelectedIndex == 0)
                    {
                        // Every other channel takes VideoItemTemplate1 from the application
                        // resources, not the page's, and shows the full VideoList.
                        listBox.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                        listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                        listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.VideoList;
                    }
                    if (pivotControl.SelectedIndex == 1)
                    {
                        listBox1.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                        listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                        listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.VideoList;
                    }
                    if (pivotControl.SelectedIndex == 2)
                    {
                        listBox2.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                        listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                        listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.VideoList;
                    }

                }
            });
                // All four tombstone flags are cleared together, so a later Back navigation does
                // not run the restore again.
                App.IsTombstoneList = false;
                App.IsTombstoneDetail = false;
                App.IsTombstoneSenconDetail = false;
                App.IsTombstoneFilter = false;
            }
        }
        /// <summary>
        /// 滑动切换事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pivotControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab index decides which list is rebound: 0 is listBox with most viewed, 1 is
            // listBox1 with most commented, and 2 is listBox2 with latest. A fourth tab, where
            // kept, gets no binding here. The template and ItemsSource are reassigned on every
            // selection.
            if (querystring["ChannelId"] == "95")
            {
                if (pivotControl.SelectedIndex == 0)
                {
                    listBox.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                    listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                    listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.MusicListForShow;
                }
                if (pivotControl.SelectedIndex == 1)
                {
                    listBox1.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                    listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                    listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.MusicListForShow;
                }
                if (pivotControl.SelectedIndex == 2)
                {
                    listBox2.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                    listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                    listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.MusicListForShow;
                }

            }
            else if (querystring["ChannelId"] == "97" || querystring["ChannelId"] == "96" || querystring["ChannelId"] == "85" || querystring["ChannelId"] == "100")
            {
                // Channel 95 is tested first, so it takes the music branch even though it is also
                // one of the channels that keep the fourth tab.
                if (pivotControl.SelectedIndex == 0)
                {
                    listBox.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                    listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                    listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.VideoListForShow;
                }
                if (pivotControl.SelectedIndex == 1)
                {
                    listBox1.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                    listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                    listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.VideoListForShow;
                }
                if (pivotControl.SelectedIndex == 2)
                {
                    listBox2.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];
                    listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                    listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.VideoListForShow;
                }


            }
            else
            {
                if (pivotControl.SelectedIndex == 0)
                {
                    // Application-level resource lookup, unlike the page-level templates in the
                    // two branches above.
                    listBox.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                    listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");
                    listBox.ItemsSource = ViewModelLocator.ChannelPage.ContextMostViewed.VideoList;
                }
                if (pivotControl.SelectedIndex == 1)
                {
                    listBox1.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                    listBox1.DataContext = new System.Windows.Data.Binding("ContextMostComment");
                    listBox1.ItemsSource = ViewModelLocator.ChannelPage.ContextMostComment.VideoList;
                }
                if (pivotControl.SelectedIndex == 2)
                {
                    listBox2.ItemTemplate = (DataTemplate)Application.Current.Resources["VideoItemTemplate1"];
                    listBox2.DataContext = new System.Windows.Data.Binding("ContextLatest");
                    listBox2.ItemsSource = ViewModelLocator.ChannelPage.ContextLatest.VideoList;
                }

            }
        }


    }
}
