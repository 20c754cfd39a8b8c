/*
 * Code-behind for the search page, which hands lifecycle events to the search view model and loads
 * more results when a drag ends near the bottom of the list. Leaving by Back clears the view
 * model's data. Returning by Back after tombstoning restores the earlier search. A finished
 * manipulation close to the end runs LoadVideoCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;

using Galnetix.ViewModels;
using Galnetix.Services;
namespace Galnetix.Views
{
    public partial class SearchPageView : PhoneApplicationPage
    {
        public SearchPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a Back navigation away clears the data, so navigating forward to another page keeps
        /// the results.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Call the base class
            base.OnNavigatedFrom(e);

            if (e.NavigationMode == NavigationMode.Back)
            {
                SearchPageViewModel vm = DataContext as SearchPageViewModel;
                if (null != vm)
                {
                    vm.CleanDataCommandMethod();
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // This counter is reset on every arrival, before the base call.
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);

            // 页面Back回来后
            // 如果之前被墓碑化,则恢复搜索结果
            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneList)
            {
                // The restore is only queued on the dispatcher, so the three flags below are
                // cleared before it runs.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.SearchPage.RestoreTombstoneSearch();
                });

                App.IsTombstoneList = false;
                App.IsTombstoneDetail = false;
                App.IsTombstoneSenconDetail = false;
            }
        }

        /// <summary>
        /// Searches the visual tree breadth-first for the nearest descendant of type T and returns
        /// null when there is none. The root itself is not tested, and each node's children are
        /// scanned from last to first, so the highest-index match at the shallowest depth wins.
        /// </summary>
        private static T FindChildOfType<T>(DependencyObject root) where T : class
        {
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

        private void ScrollViewer_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (!ViewModelLocator.SearchPage.IsBusy)
            {
                ScrollViewer contentScrollViewer = FindChildOfType<ScrollViewer>(listBox);
                if (null != contentScrollViewer)
                {
                    // Anything within 0.30 of the end counts as the bottom. With ScrollableHeight
                    // 500, an offset of 499.8 gives 500.1 and loads, while 499.6 gives 499.9 and
                    // does not.
                    if ((contentScrollViewer.VerticalOffset + 0.30) >= contentScrollViewer.ScrollableHeight)
                    {
                        // The busy check above and this visibility flag keep a load from starting
                        // while another is running or while the command is hidden.
                        if (ViewModelLocator.SearchPage.LoadVideoCommandVisible)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ViewModelLocator.SearchPage.LoadVideoCommand.Execute(null);
                            });
                        }
                    }
                }
            }
        }
    }
}
