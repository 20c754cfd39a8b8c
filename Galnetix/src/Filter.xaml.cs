/*
 * Code-behind for the filtered list page. It picks the item template and source list by channel
 * id, passes the query values to FilterViewModel through NavigateParam, and asks for more items
 * when the list is scrolled to its end. A new navigation, or a back navigation after tombstoning,
 * rebuilds NavigateParam with IsFirstLoadVideo set so the view model's page-loaded command acts on
 * it. Leaving the page by back clears the loaded lists. The query must carry Filter and Value
 * whenever it carries ChannelId, because those keys are read unchecked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using System.Windows.Data;
using Galnetix.Converters;
using Galnetix.Models;

namespace Galnetix
{
    public partial class Filter : PhoneApplicationPage
    {
        public Filter()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only back navigation clears the lists, so navigating forward away from this page
            // keeps them for a later return.
            if (e.NavigationMode == NavigationMode.Back)
                ViewModelLocator.FilterPage.ClearPageDataCommand.Execute(null);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var parameters = this.NavigationContext.QueryString;


            if (parameters.ContainsKey("ChannelId"))
            {
                // Channel id 95 uses the music template and MusicListForShow. Every other id uses
                // the video template and VideoListForShow.
                if (parameters["ChannelId"] != "95")
                {
                    this.listBox.ItemTemplate = (DataTemplate)this.Resources["VideoItemTemplate"];

                    this.listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");

                    this.listBox.ItemsSource = ViewModelLocator.FilterPage.ContextFilter.VideoListForShow;
                }
                else
                {
                    this.listBox.ItemTemplate = (DataTemplate)this.Resources["MusicItemTemplate"];
                    this.listBox.DataContext = new System.Windows.Data.Binding("ContextMostViewed");

                    this.listBox.ItemsSource = ViewModelLocator.FilterPage.ContextFilter.MusicListForShow;
                }                
            }

            // A plain back navigation without tombstoning leaves NavigateParam as it was, so no
            // first load is requested.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New && parameters.ContainsKey("ChannelId"))
            {
                ViewModelLocator.FilterPage.NavigateParam = new FilterPageViewModelArgs()
                {
                    IsFirstLoadVideo = true,
                    ChannelId = parameters["ChannelId"],
                    Filter = parameters["Filter"],
                    Value = parameters["Value"]
                };
            }
            // After tombstoning, the parameters are rebuilt from the query string. The flag is
            // then cleared so this happens once.
            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneFilter)
            {
                if (parameters.ContainsKey("ChannelId"))
                    ViewModelLocator.FilterPage.NavigateParam = new FilterPageViewModelArgs()
                    {
                        IsFirstLoadVideo = true,
                        ChannelId = parameters["ChannelId"],
                        Filter = parameters["Filter"],
                        Value = parameters["Value"]
                    };
                App.IsTombstoneFilter = false;
            }

        }

        /// <summary>  
        /// 监听滑动结束事件，实现列表下拉  
        /// </summary>  
        private void ScrollViewer_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            // Skipping while busy keeps repeated swipes from queuing duplicate loads.
            if (!ViewModelLocator.FilterPage.IsBusy)
            {
                ScrollViewer scroller = FindChildOfType<ScrollViewer>(this.listBox);
                if (scroller != null)
                {
                    // The 0.1 slack counts an offset just short of the bottom as the end; for
                    // example, offset 899.95 with ScrollableHeight 900 passes. Loading also needs
                    // LoadVideoCommandVisible to be true.
                    if (scroller.VerticalOffset + 0.1 >= scroller.ScrollableHeight && ViewModelLocator.FilterPage.ContextFilter.LoadVideoCommandVisible == true)
                    {
                        // Queued on the dispatcher, so the load runs after this handler returns.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.FilterPage.ContextFilter.LoadVideoCommand.Execute(null);
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Breadth-first search below root; root itself is not tested. Children are visited from
        /// the last index to the first. The first child of type T is returned, or null if there is
        /// none.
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

    }
}
