/*
 * Backs the user profile page, whose pivot index picks a list: 0 play history, 1 favourites, 2
 * uploads. The list contexts are created lazily on first access, and the constructor relays each
 * one's IsBusy changes to this view model's busy signal. Setting PivotIndex raises
 * PropertyChanged, which this class handles itself to load the selected list when the user is
 * logged in and the list is empty. Page load first empties the lists, then reads the login state,
 * then applies any UserProfilePageViewModelArgs passed as NavigateParam.
 */
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    public class UserProfileViewModel : ViewModel
    {
        private int pivotIndex;

        private bool loginControlVisibility;

        /// <summary>
        /// The setter notifies every time, even for an unchanged value, so each assignment reaches
        /// ViewModelPropertyChangedHelper and runs a list-load check.
        /// </summary>
        public int PivotIndex 
        {
            get
            {
                return this.pivotIndex;
            }
            set
            {
                this.pivotIndex = value;
                this.NotifyPropertyChanged("PivotIndex");
            }
        }

        /// <summary>
        /// Starts true; the LoginControlVisibility accessors also write this field directly,
        /// without raising its change notification.
        /// </summary>
        private bool benDiLoginVisibility=true;

        /// <summary>
        /// Raises a notification only when the value actually changes.
        /// </summary>
        public bool BenDiLoginVisibility 
        {
            get
            {
                return this.benDiLoginVisibility;
            }
            set
            {
                if (this.benDiLoginVisibility != value)
                {
                    this.benDiLoginVisibility = value;
                    this.NotifyPropertyChanged("BenDiLoginVisibility");
                }
            }
        }

        /// <summary>
        /// Reading it sets benDiLoginVisibility to the inverse of the stored value: false gives
        /// true, true gives false. The setter raises a notification only on change.
        /// </summary>
        public bool LoginControlVisibility
        {
            get
            {
                if (!this.loginControlVisibility)
                {
                    this.benDiLoginVisibility = true;
                }
                else
                {
                    this.benDiLoginVisibility = false;
                }
                return this.loginControlVisibility;
            }
            set
            {
                if (this.loginControlVisibility != value)
                {
                    if (!this.loginControlVisibility)
                    {
                        this.benDiLoginVisibility = true;
                    }
                    else
                    {
                        this.benDiLoginVisibility = false;
                    }
                    this.loginControlVisibility = value;
                    this.NotifyPropertyChanged("LoginControlVisibility");
                }
            }
        }

        /// <summary>
        /// Created on first read, so reads never return null. The constructor's busy relay attaches
        /// to the instance created there, and an instance assigned later through the setter gets no
        /// relay; the same holds for MyPlayHistory, MyUpload and ViewHistory.
        /// </summary>
        private MyFavoriteVideoListContext myFavorite;
        public MyFavoriteVideoListContext MyFavorite
        {
            get
            {
                if (this.myFavorite == null)
                {
                    this.myFavorite = new MyFavoriteVideoListContext();
                }
                return this.myFavorite;
            }
            set
            {
                this.myFavorite = value;
                this.NotifyPropertyChanged(() => this.MyFavorite);
            }
        }


        private MyPlayHistoryVideoContext myPlayHistory;
        public MyPlayHistoryVideoContext MyPlayHistory
        {
            get
            {
                if (this.myPlayHistory == null)
                {
                    this.myPlayHistory = new MyPlayHistoryVideoContext();
                }
                return this.myPlayHistory;
            }
            set
            {
                this.myPlayHistory = value;
                this.NotifyPropertyChanged(() => this.MyPlayHistory);
            }
        }

        private MyUploadVideoListContext myUpload;
        public MyUploadVideoListContext MyUpload
        {
            get
            {
                if (this.myUpload == null)
                {
                    this.myUpload = new MyUploadVideoListContext();
                }
                return this.myUpload;
            }
            set
            {
                this.myUpload = value;
                this.NotifyPropertyChanged(() => this.MyUpload);
            }
        }

        /// <summary>
        /// True only when a user is logged in, the stored ShowUploadTips flag is on, and the upload
        /// page has queued videos. The setter ignores its value and only raises a change so that
        /// bindings read the getter again.
        /// </summary>
        public bool UploadTipsShow
        {
            get
            {
                if (UserLoginSession.CheckIsUserLogin() && StorageService.GetInstance().ShowUploadTips && this.UploadNow.VideoList.Count > 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                this.NotifyPropertyChanged("UploadTipsShow");
            }
        }

        /// <summary>
        /// Not owned here: returns the upload page view model held by ViewModelLocator.
        /// </summary>
        public UploadVideoPageViewModel UploadNow
        {
            get
            {
                return ViewModelLocator.UploadVideoPage;
            }
        }

        private ViewHistoryVideoListContext viewHistory;
        public ViewHistoryVideoListContext ViewHistory
        {
            get
            {
                if (this.viewHistory == null)
                {
                    this.viewHistory = new ViewHistoryVideoListContext();
                }
                return this.viewHistory;
            }
            set
            {
                this.viewHistory = value;
                this.NotifyPropertyChanged(() => this.ViewHistory);
            }
        }

        /// <summary>
        /// Created on first read with IsUserLogin taken from the stored login state at that moment;
        /// later reads return the same object without checking again.
        /// </summary>
        private UserSession userSession;
        public UserSession UserSession
        {
            get
            {
                if (this.userSession == null)
                {
                    this.userSession = new UserSession();
                    this.userSession.IsUserLogin = UserLoginSession.CheckIsUserLogin();
                }
                return this.userSession;
            }
        }

        /// <summary>
        /// The four handlers below differ only in the list they watch: when its IsBusy changes, the
        /// matching busy or free signal is requested.
        /// </summary>
        public UserProfileViewModel()
        {
            //## bind the property changed notification to see which object is busy
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ViewModelPropertyChangedHelper);
            this.MyFavorite.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsBusy")
                {
                    if (this.MyFavorite.IsBusy)
                    {
                        this.RequestBusySignal();
                    }
                    else
                    {
                        this.RequestFreeSignal();
                    }
                }
            };
            this.MyUpload.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsBusy")
                {
                    if (this.MyUpload.IsBusy)
                    {
                        this.RequestBusySignal();
                    }
                    else
                    {
                        this.RequestFreeSignal();
                    }
                }
            };
            this.ViewHistory.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsBusy")
                {
                    if (this.ViewHistory.IsBusy)
                    {
                        this.RequestBusySignal();
                    }
                    else
                    {
                        this.RequestFreeSignal();
                    }
                }
            };
            this.MyPlayHistory.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsBusy")
                {
                    if (this.MyPlayHistory.IsBusy)
                    {
                        this.RequestBusySignal();
                    }
                    else
                    {
                        this.RequestFreeSignal();
                    }
                }
            };

        }

        /// <summary>
        /// Wires page load, navigation to the login page and data clearing to their handlers.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();

            this.PageLoadedCommand = new ActionCommand(this.PageLoadedCommandMethod);
            this.LoginCommand = new ActionCommand(this.LoginCommandMethod);
            this.CleanDataCommand = new ActionCommand(this.CleanDataCommandMethod);
        }

        public ICommand PageLoadedCommand
        {
            get;
            set;
        }
        public ICommand LoginCommand
        {
            get;
            set;
        }

        public ICommand CleanDataCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Clears the lists before reading the login state, so a check that follows sees empty
        /// lists and loads fresh data for a logged-in user. Without UserProfilePageViewModelArgs it
        /// stops after that.
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            CleanDataCommandMethod();
            this.LoginControlVisibility = UserLoginSession.CheckIsUserLogin();
            UserProfilePageViewModelArgs userProfileNavigateArgs = this.NavigateParam as UserProfilePageViewModelArgs;
            if (userProfileNavigateArgs == null)
            {
                return;
            }
            // On a first load with arguments, the flag is cleared so this runs once, and setting
            // PivotIndex triggers the load check through ViewModelPropertyChangedHelper. For
            // example, PivotIndex 1 with a logged-in user and empty favourites runs
            // MyFavorite.LoadVideoCommand.
            if (userProfileNavigateArgs.IsFirstLoadVideo == true)
            {
                userProfileNavigateArgs.IsFirstLoadVideo = false;
                this.PivotIndex = userProfileNavigateArgs.PivotIndex;
                if (!this.LoginControlVisibility && this.PivotIndex != 0)
                {
                    return;
                }
            }
            else
            {
                // Later loads keep the current pivot and call the check directly, because
                // PivotIndex is not reassigned.
                this.CheckToFireLoadVideoCommand();
            }

        }
        private void LoginCommandMethod()
        {
            InteractionService.NavigatePage(Pages.UserLoginPage);
        }

        /// <summary>
        /// Subscribed to this object's own PropertyChanged in the constructor; only PivotIndex
        /// changes start a load check.
        /// </summary>
        private void ViewModelPropertyChangedHelper(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PivotIndex")
            {
                this.CheckToFireLoadVideoCommand();
            }
        }
        /// <summary>
        /// Does nothing for a logged-out user or for a pivot outside 0 to 2, which also keeps
        /// currentList non-null where it is used. Otherwise the selected list loads only if its
        /// VideoList is empty, so switching back to a filled pivot does not reload it.
        /// </summary>
        private void CheckToFireLoadVideoCommand()
        {
            if (!this.LoginControlVisibility)
            {
                return;
            }
            UserProfileContextBase currentList = null;
            bool hasList = true;
            switch (this.PivotIndex)
            {
                default:
                    {
                        return;
                    }
                case 0:
                    {
                        currentList = this.MyPlayHistory;
                        if (this.MyPlayHistory.VideoList.Count == 0)
                        {
                            hasList = false;
                        }
                        else
                        {
                            hasList = true;
                        }
                        break;
                    }
                case 1:
                    {
                        currentList = this.MyFavorite;
                        if (this.MyFavorite.VideoList.Count == 0)
                        {
                            hasList = false;
                        }
                        else
                        {
                            hasList = true;
                        }
                        break;
                    }
                case 2:
                    {
                        // Removes upload queue entries whose InfoValue equals the TiShiYu31
                        // resource text before the upload list is checked.
                        if (UploadNow.VideoList.Count > 0)
                        {
                            for (int i = 0; i < UploadNow.VideoList.Count; i++)
                            {
                                if (UploadNow.VideoList[i].InfoValue == AppResources.TiShiYu31)
                                {
                                    UploadNow.VideoList.Remove(UploadNow.VideoList[i]);
                                    // Steps back after a removal because later items shift down
                                    // one place: for [A, B, C] where A and B match, A is removed
                                    // at i=0, i returns to 0, B now sits at index 0 and is
                                    // removed, then C is kept.
                                    i--;
                                }
                            }
                        }
                        currentList = this.MyUpload;
                        if (this.MyUpload.VideoList.Count == 0)
                        {
                            hasList = false;
                        }
                        else
                        {
                            hasList = true;
                        }
                        break;
                    }
            }
            if (!hasList)
            {
                currentList.LoadVideoCommand.Execute(null);
            }
        }

        /// <summary>
        /// Pivot 0 clears ViewHistory and pivot 1 clears MyFavorite through their DeleteAllCommand;
        /// pivot 2 and any other index do nothing.
        /// </summary>
        public void Delete()
        {
            switch (this.PivotIndex)
            {
                case 0:
                    this.ViewHistory.DeleteAllCommand.Execute(null);
                    break;
                case 1:
                    this.MyFavorite.DeleteAllCommand.Execute(null);
                    break;
                case 2:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Besides emptying the lists, zeroes the play history, favourite and upload counts on the
        /// main page's session.
        /// </summary>
        public void ClearUserProfile()
        {
            CleanDataCommandMethod();
            ViewModelLocator.MainPage.UserSession.PlayHistoryCount = 0;
            ViewModelLocator.MainPage.UserSession.FavoriteVideoCount = 0;
            ViewModelLocator.MainPage.UserSession.UploadVideoCount = 0;
        }

        /// <summary>
        /// Empties the play history, favourite and upload lists. Favourites also get VideoList
        /// cleared explicitly. The Offset fields of MyFavorite and MyUpload go back to 0, while
        /// MyPlayHistory's is not touched.
        /// </summary>
        public void CleanDataCommandMethod()
        {
            this.MyPlayHistory.CleanData();
            this.MyFavorite.CleanData();
            this.MyFavorite.VideoList.Clear();
            this.MyUpload.CleanData();
            this.MyFavorite.Offset = 0;
            this.MyUpload.Offset = 0;
        }

    }

}
