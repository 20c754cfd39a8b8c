using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Galnetix.Services;
using Galnetix.ViewModels;

namespace Galnetix.Views
{
    /// <summary>
    /// 首页视图类: posters, the hot list, channels, rankings, search and the user area, all from
    /// MainPageViewModel.
    /// </summary>
    public partial class MainPageView : PhoneApplicationPage
    {
        public MainPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 切换栏目: the view model takes the new panel's index (an int, 3 = search).
        /// </summary>
        private void MainPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MainPageViewModel viewModel = DataContext as MainPageViewModel;
            if (viewModel != null)
            {
                viewModel.ContainerPanelChangedCommand.Execute(MainPivot.SelectedIndex);
            }
        }

        /// <summary>
        /// 意见反馈 (app bar menu item; the app bar cannot bind commands)
        /// </summary>
        private void appbar_menuFeedback_Click(object sender, EventArgs e)
        {
            InteractionService.NavigatePage(Pages.FeedbackPage);
        }

        /// <summary>
        /// 关于 (app bar menu item)
        /// </summary>
        private void appbar_menuAbout_Click(object sender, EventArgs e)
        {
            InteractionService.NavigatePage(Pages.AboutPage);
        }
    }
}
