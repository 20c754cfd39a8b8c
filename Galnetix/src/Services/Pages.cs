/*
 * The app's pages, numbered by declaration order from zero: MainPage is 0 and LocalVideoPageView
 * is 16.
 */
namespace Galnetix.Services
{
    public enum Pages
    {
        MainPage,
        DetailPage,
        SearchPage,
        LoadVideoPage,
        ChannelPage,
        RankingPage,
        UserProfilePage,
        UserLoginPage,
        UserRegisterPage,
        UploadVideoPage,
        RecordVideoPage,
        AboutPage,
        FeedbackPage,
        PlayerPage,
        SharePage,
        ShowDetailPage,
        /// <summary>
        /// Inserting a member earlier shifts every later numeric value.
        /// </summary>
        LocalVideoPageView
    }
}
