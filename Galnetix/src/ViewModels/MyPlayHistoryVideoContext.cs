/*
 * Fetches the user's play-history videos from the service and publishes the history total to the
 * main page's session. Loading and counting send the same request: 30 items with the same fields
 * and no offset. They differ only in the completion handler. The load reply goes to the shared
 * base handler that fills VideoList. The count reply only stores Total and copies it to
 * PlayHistoryCount on the UI thread.
 */
using System.Windows;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern.Command;
namespace Galnetix.ViewModels
{
    /// <summary>
    /// Unlike the favorites context, this one does not override ShowDelete, so loaded items get no
    /// delete menu.
    /// </summary>
    public class MyPlayHistoryVideoContext : UserProfileContextBase
    {
        /// <summary>
        /// 获取总数。
        /// </summary>
        public ICommand GetTotalCommand { get; set; }

        private UserSession userSession;
        /// <summary>
        /// Every read builds a new UserSession whose IsUserLogin is taken from CheckIsUserLogin at
        /// that moment, so it reflects the current login state.
        /// </summary>
        public UserSession UserSession
        {
            get
            {
                userSession = new UserSession();
                userSession.IsUserLogin = UserLoginSession.CheckIsUserLogin();
                return userSession;
            }
            set
            {
                userSession = value;
                this.NotifyPropertyChanged("UserSession");
            }
        }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.LoadVideoCommand = new ActionCommand(LoadVideoCommandMethod);
            this.GetTotalCommand = new ActionCommand(GetTotalCommandMethod);
        }

        /// <summary>
        /// Because no offset is sent, repeated loads ask for the same 30 items. The base handler
        /// skips any video ID already in the list.
        /// </summary>
        private void LoadVideoCommandMethod()
        {
            FavoriteVideoArgs args = new FavoriteVideoArgs();
            args.PageSize = 30;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            svc.GetPlayListVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            svc.GetPlayListVideoCompleted += this.LoadVideoCommandMethodCompletedHelper;
            svc.GetPlayListVideoAsync(args);
        }

        /// <summary>
        /// Shares the begin handler that raises the busy signal. Its completion only reads the
        /// total.
        /// </summary>
        private void GetTotalCommandMethod()
        {
            FavoriteVideoArgs args = new FavoriteVideoArgs();
            args.PageSize = 30;
            args.Fields = "vid|titl|repu|img|pv";
            GalnetixService svc = new GalnetixService();
            svc.GetPlayListVideoBegin += this.LoadVideoCommandMethodBeginHelper;
            svc.GetPlayListVideoCompleted += this.svc_GetPlayHistoryCompleted;
            svc.GetPlayListVideoAsync(args);
        }

        /// <summary>
        /// Frees the busy signal and copies e.Total to PlayHistoryCount through the dispatcher, so
        /// the session is updated on the UI thread.
        /// </summary>
        protected void svc_GetPlayHistoryCompleted(object sender, VideoItemResultArgs e)
        {
            this.RequestFreeSignal();
            this.Total = e.Total;
            Deployment.Current.Dispatcher.BeginInvoke(() => { ViewModelLocator.MainPage.UserSession.PlayHistoryCount = this.Total; }); 
        }
    }
}
