/*
 * Keeps one shared instance of each page view model in static fields. Each is created on the first
 * read of its property, either inline or through a Create helper that checks for null again.
 * CreateViewModels builds MainPage and DetailPage up front, while the rest wait until a page or a
 * helper such as InteractionService reads them. Cleanup walks a fixed set of these properties, so
 * it can create view models just to clean them up. MaxLoadNumber is read from the application
 * resources on every access.
 */
using System.Windows;

using Galnetix.Pattern;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// The page view models are static, so every Locator instance of this class shares the same
    /// ones.
    /// </summary>
    public class ViewModelLocator : Locator
    {
        /// <summary>
        /// Youku搜索提供的返回结果数量
        /// </summary>
        public static int MaxLoadNumber
        {
            get
            {
                // The resource must be a boxed int; unboxing any other numeric type, such as a
                // double, throws InvalidCastException.
                return (int)Application.Current.Resources["MaxLoadNumber"];
            }
        }

        private static MainPageViewModel mainPage;
        public static MainPageViewModel MainPage
        {
            get
            {
                // Nothing is built until the first read, and the helper's own null check means
                // repeated calls keep a single instance.
                if (mainPage == null)
                {
                    CreateMainPageViewModel();
                }
                return mainPage;
            }
        }

        private static DetailPageViewModel detailPage;
        public static DetailPageViewModel DetailPage
        {
            get
            {
                if (detailPage == null)
                {
                    CreateDetailPageViewModel();
                }
                return detailPage;
            }
        }

        private static SecondDetailPageViewModel secondDetailPage;
        public static SecondDetailPageViewModel SecondDetailPage
        {
            get
            {
                if (secondDetailPage == null)
                {
                    CreateSenconDetailPageViewModel();
                }
                return secondDetailPage;
            }
        }

        private static ShowDetailPageViewModel showDetailPage;
        public static ShowDetailPageViewModel ShowDetailPage
        {
            get
            {
                if (showDetailPage == null)
                {
                    // ShowDetailPage, UserLoginPage, UploadVideoPage, FeedbackPage and SharePage
                    // are created inline with the same null check instead of through a helper.
                    showDetailPage = new ShowDetailPageViewModel();
                }
                return showDetailPage;
            }
        }

        private static SearchPageViewModel searchPage;
        public static SearchPageViewModel SearchPage
        {
            get
            {
                if (searchPage == null)
                {
                    CreateSearchPageViewModel();
                }
                return searchPage;
            }
        }

        private static ChannelPageViewModel channelPage;
        public static ChannelPageViewModel ChannelPage
        {
            get
            {
                if (channelPage == null)
                {
                    CreateChannelPageViewModel();
                }
                return channelPage;
            }
        }

        private static RankingPageViewModel rankingPage;
        public static RankingPageViewModel RankingPage
        {
            get
            {
                if (rankingPage == null)
                {
                    CreateRankingPageViewModel();
                }
                return rankingPage;
            }
        }

        private static UserLoginPageViewModel userLoginPage;
        public static UserLoginPageViewModel UserLoginPage
        {
            get
            {
                if (userLoginPage == null)
                {
                    userLoginPage = new UserLoginPageViewModel();
                }
                return userLoginPage;
            }
        }

        private static UploadVideoPageViewModel uploadVideoPage;
        public static UploadVideoPageViewModel UploadVideoPage
        {
            get
            {
                if (uploadVideoPage == null)
                {
                    uploadVideoPage = new UploadVideoPageViewModel();
                }
                return uploadVideoPage;
            }
        }

        private static UserProfileViewModel userProfilePage;
        public static UserProfileViewModel UserProfilePage
        {
            get
            {
                if (userProfilePage == null)
                {
                    CreateUserProfileViewModel();
                }
                return userProfilePage;
            }
        }

        private static FeedbackViewModel feedbackPage;
        public static FeedbackViewModel FeedbackPage
        {
            get
            {
                if (feedbackPage == null)
                {
                    feedbackPage = new FeedbackViewModel();
                }
                return feedbackPage;
            }
        }

        private static SharePageViewModel sharePage;
        public static SharePageViewModel SharePage
        {
            get
            {
                if (sharePage == null)
                {
                    sharePage = new SharePageViewModel();
                }
                return sharePage;
            }
        }

        private static LocalVideoViewModel localVideoPage;
        public static LocalVideoViewModel LocalVideoPage
        {
            get
            {
                if (localVideoPage == null)
                {
                    // The first read also wires LocalVideoViewModel's handlers onto the storage
                    // singleton, since its constructor subscribes to them.
                    CreateLocalVideoViewModel();
                }
                return localVideoPage;
            }
        }

        private static FilterViewModel filterPage;
        public static FilterViewModel FilterPage
        {
            get
            {
                if (filterPage == null)
                {
                    CreateFilterPage();
                }
                return filterPage;
            }
        }

        //以上为创建所有需要预先载入的ViewModel
        public override void CreateViewModels()
        {
            // The base setup runs first. The two view models created here exist before any page
            // binds, and the others are left to lazy creation.
            base.CreateViewModels();

            //页面均使用运行时动态绑定
            CreateMainPageViewModel();
            CreateDetailPageViewModel();
        }

        /// <summary>
        /// Nine view models are cleaned in this order. Reading each property creates it if absent,
        /// so a page never opened gets built and then cleaned. SecondDetailPage, ShowDetailPage,
        /// FeedbackPage, SharePage and FilterPage are not touched here.
        /// </summary>
        public static void Cleanup()
        {
            MainPage.Cleanup();
            DetailPage.Cleanup();
            SearchPage.Cleanup();
            ChannelPage.Cleanup();
            RankingPage.Cleanup();
            UserLoginPage.Cleanup();
            UploadVideoPage.Cleanup();
            UserProfilePage.Cleanup();
            LocalVideoPage.Cleanup();
        }

        /// <summary>
        /// Each Create helper repeats the property's null check, so calling it when an instance
        /// exists changes nothing.
        /// </summary>
        private static void CreateMainPageViewModel()
        {
            if (mainPage == null)
            {
                mainPage = new MainPageViewModel();
            }
        }

        private static void CreateDetailPageViewModel()
        {
            if (detailPage == null)
            {
                detailPage = new DetailPageViewModel();
            }
        }

        private static void CreateSearchPageViewModel()
        {
            if (searchPage == null)
            {
                searchPage = new SearchPageViewModel();
            }
        }

        private static void CreateChannelPageViewModel()
        {
            if (channelPage == null)
            {
                channelPage = new ChannelPageViewModel();
            }
        }

        private static void CreateSenconDetailPageViewModel()
        {
            if (secondDetailPage == null)
            {
                secondDetailPage = new SecondDetailPageViewModel();
            }
        }

        private static void CreateRankingPageViewModel()
        {
            if (rankingPage == null)
            {
                rankingPage = new RankingPageViewModel();
            }
        }

        private static void CreateUserProfileViewModel()
        {
            if (userProfilePage == null)
            {
                userProfilePage = new UserProfileViewModel();
            }
        }

        private static void CreateLocalVideoViewModel()
        {
            if (localVideoPage == null)
            {
                localVideoPage = new LocalVideoViewModel();
            }
        }

        private static void CreateFilterPage()
        {
            if (filterPage == null)
            {
                filterPage = new FilterViewModel();
            }
        }
    }
}
