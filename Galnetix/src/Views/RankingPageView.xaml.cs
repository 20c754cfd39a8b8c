using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using Galnetix.Services;

namespace Galnetix.Views
{
    /// <summary>
    /// 排行榜视图类: three ranking tabs of RankingPageViewModel.
    /// </summary>
    public partial class RankingPageView : PhoneApplicationPage
    {
        public RankingPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The play counter resets every time this page is shown. Back after tombstoning restores
        /// the lists saved on deactivation, later on the dispatcher; the flags are cleared at once.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            InteractionService.playVideoCount = 0;
            base.OnNavigatedTo(e);

            if (e.NavigationMode == NavigationMode.Back && App.IsTombstoneList)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.RankingPage.RestoreTombstoneRanking();
                });

                App.IsTombstoneList = false;
                App.IsTombstoneDetail = false;
                App.IsTombstoneSenconDetail = false;
            }
        }
    }
}
