/*
 * Drives the login and registration pages: properties bound to the views hold the typed input, and
 * commands validate it locally before sending a request through a new GalnetixService. Each
 * request wires a Begin handler that shows the busy signal and disables the button, and a
 * Completed handler that undoes both before reading the result, so the UI is restored on every
 * outcome. On success the handlers update shared state reached through ViewModelLocator, run an
 * optional Action passed as NavigateParam, and navigate back. Login also guards against repeated
 * taps with InteractionService.HitAppButtonCount.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galnetix.Models;
using Galnetix.Online;
using Galnetix.Online.EventArguments;
using Galnetix.Pattern;
using Galnetix.Pattern.Command;
using Galnetix.Services;

namespace Galnetix.ViewModels
{
    /// <summary>
    /// View model for the login and sign-up pages. Input is checked locally before any
    /// GalnetixService call, and the button stays disabled between a request's Begin and Completed
    /// events.
    /// </summary>
    public class UserLoginPageViewModel : ViewModel
    {
        /// <summary>
        /// Trimmed and checked against emailRegx on registration; after a successful registration
        /// its value is copied into the login page's UserName.
        /// </summary>
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
                this.NotifyPropertyChanged("Email");
            }
        }
        /// <summary>
        /// Trimmed before use; registration rejects it when empty or when more than 8 of its
        /// characters take over one byte in UTF-8.
        /// </summary>
        public string NickName
        {
            get
            {
                return this.nickName;
            }
            set
            {
                this.nickName = value;
                this.NotifyPropertyChanged("NickName");
            }
        }
        /// <summary>
        /// Reset on page load, but registration reads both passwords from the PasswordBox controls,
        /// not from this property or PasswordForLogin.
        /// </summary>
        public string PasswordVerifierForLogin
        {
            get
            {
                return this.passwordVerifierForLogin;
            }
            set
            {
                this.passwordVerifierForLogin = value;
                this.NotifyPropertyChanged("PasswordVerifierForLogin");
            }
        }

        /// <summary>
        /// Login name, trimmed and required to be non-empty by UserLoginCommandMethod; page load
        /// does not reset it, so an email copied in after registration survives.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
                this.NotifyPropertyChanged("UserName");
            }
        }
        public string PasswordForLogin
        {
            get
            {
                return this.passwordForLogin;
            }
            set
            {
                this.passwordForLogin = value;
                this.NotifyPropertyChanged("PasswordForLogin");
            }
        }

        /// <summary>
        /// Starts true so the button is usable before any request; Begin handlers clear it and
        /// Completed handlers set it back.
        /// </summary>
        private bool buttonEnabled = true;

        public bool ButtonEnabled
        {
            get
            {
                return this.buttonEnabled;
            }
            set
            {
                this.buttonEnabled = value;
                this.NotifyPropertyChanged("ButtonEnabled");
            }
        }

        public UserLoginPageViewModel()
        {
        }
        #region Command
        /// <summary>
        /// Login takes the password as a string parameter, and registration submit takes the form's
        /// Grid so it can reach the PasswordBox controls.
        /// </summary>
        protected override void RegisterCommands()
        {
            base.RegisterCommands();
            this.PageLoadedCommand = new ActionCommand(this.PageLoadedCommandMethod);
            this.UserLoginCommand = new ActionCommand<string>(this.UserLoginCommandMethod);
            this.UserRegisterCommand = new ActionCommand(this.UserRegisterCommandMethod);
            this.RegisterSubmitCommand = new ActionCommand<Grid>(this.RegisterSubmitCommandMethod);
            this.RegisterCancelCommand = new ActionCommand(this.RegisterCancelCommandMethod);
        }
        public override void Cleanup()
        {
            base.Cleanup();
        }
        public ICommand PageLoadedCommand
        {
            get;
            set;
        }
        public ICommand UserLoginCommand
        {
            get;
            set;
        }
        public ICommand UserRegisterCommand
        {
            get;
            set;
        }
        public ICommand RegisterSubmitCommand
        {
            get;
            set;
        }
        public ICommand RegisterCancelCommand
        {
            get;
            set;
        }

        private void UserRegisterCommandMethod()
        {
            InteractionService.NavigatePage(Pages.UserRegisterPage);
        }

        /// <summary>
        /// Either finishes a pending go-back and clears the flag so the next load behaves normally,
        /// or resets the form: the button is re-enabled and email, nickname and both password
        /// fields are emptied.
        /// </summary>
        private void PageLoadedCommandMethod()
        {
            if (this.continueGoBack)
            {
                InteractionService.NavigatePageGoBack();
                this.continueGoBack = false;
                return;
            }
            this.ButtonEnabled = true;
            this.Email = string.Empty;
            this.NickName = string.Empty;
            this.PasswordForLogin = string.Empty;
            this.PasswordVerifierForLogin = string.Empty;
        }
        /// <summary>
        /// Clears continueGoBack after leaving so the next page load resets the form instead of
        /// navigating again.
        /// </summary>
        private void RegisterCancelCommandMethod()
        {
            InteractionService.NavigatePageGoBack();
            this.continueGoBack = false;
        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure with one message: email
        /// present, email format, nickname present, nickname width, password present, password
        /// length, confirmation match. A request is sent only when all pass.
        /// </summary>
        private void RegisterSubmitCommandMethod(Grid contentPanel)
        {
            string emailInfo = this.Email.Trim();
            if (emailInfo.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu32);
                return;
            }
            if (!emailRegx.IsMatch(emailInfo))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu33);
                return;
            }
            string nickNameInfo = this.NickName.Trim();
            if (nickNameInfo.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu34);
                return;
            }
            // Counts characters needing more than one UTF-8 byte: 'a' adds 0, a CJK character such
            // as '中' takes 3 bytes and adds 1. Nine such characters give 9 > 8 and are rejected;
            // ASCII characters are not limited by this check.
            int chineseNum = 0;
            foreach (char c in nickNameInfo)
            {
                int byteCount = System.Text.Encoding.UTF8.GetByteCount(new char[] { c });

                if (byteCount > 1)
                {
                    chineseNum++;
                }
            }
            if (chineseNum > 8)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu35);
                return;
            }
            // Each password comes from the PasswordBox inside the Grid inside Children[5] or
            // Children[7] of the panel; reordering or rewrapping those XAML elements breaks these
            // indexes and casts.
            string passwordInfo = ((PasswordBox)((Grid)((Grid)contentPanel.Children[5]).Children[0]).Children[0]).Password;
            string passwordVerifierInfo = ((PasswordBox)((Grid)((Grid)contentPanel.Children[7]).Children[0]).Children[0]).Password;
            if (passwordInfo.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu36);
                return;
            }
            // Inclusive range of 6 to 16 characters: a 5-character password is rejected, 6 and 16
            // pass, 17 is rejected.
            if (passwordInfo.Length < 6 || passwordInfo.Length > 16)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu37);
                return;
            }
            // Compared after the length checks, so a mismatch is reported only for a password that
            // is itself valid.
            if (passwordVerifierInfo != passwordInfo)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu38);
                return;
            }
            // A new service instance per submit; handlers are attached before RegisterUserAsync so
            // they are in place when it raises its events.
            GalnetixService userRegistervideoService = new GalnetixService();
            userRegistervideoService.RegisterUserBegin += new EventHandler<UserRegArgs>(this.UserRegisterCommandBeginHelper);
            userRegistervideoService.RegisterUserCompleted += new EventHandler<UserRegResult>(this.UserRegisterCommandCompletedHelper);
            userRegistervideoService.RegisterUserAsync(new UserRegArgs { email = emailInfo, puid = nickNameInfo, pwd = passwordInfo });
        }

        /// <summary>
        /// Frees the busy signal and re-enables the button first, so every branch below leaves the
        /// UI usable. A null result or State shows a generic message, a failed State picks the
        /// message by Code, and success runs the navigation steps.
        /// </summary>
        private void UserRegisterCommandCompletedHelper(object sender, UserRegResult e)
        {
            this.RequestFreeSignal();
            this.ButtonEnabled = true;
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                return;
            }
            if (e.State.Success == false)
            {
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu39);
                        break;
                    // For -4 the result's own Description text is shown instead of a fixed
                    // resource string.
                    case -4:
                        InteractionService.ShowMessageBox(e.State.Description);
                        break;
                    default:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu40);
                        break;
                }
                return;
            }
            else
            {
                // When set, NavigateParam must be an Action. Any other type makes callback null,
                // and the call throws.
                if (this.NavigateParam != null)
                {
                    Action callback = this.NavigateParam as Action;
                    callback();
                }
                else
                {
                    // Without a callback, the main page's login/logout and user name labels are
                    // blanked.
                    ViewModelLocator.MainPage.LoginLogoutText = string.Empty;
                    ViewModelLocator.MainPage.UserNameText = string.Empty;
                }
                // MessageBox.Show is modal, so navigating back happens only after the user
                // dismisses the message.
                MessageBox.Show(AppResources.TiShiYu41);
                InteractionService.NavigatePageGoBack();
                // Leaves the registered email as the login name in the login page view model held
                // by ViewModelLocator.
                ViewModelLocator.UserLoginPage.UserName = this.Email;
                this.continueGoBack = false;
            }
        }

        /// <summary>
        /// Paired with UserRegisterCommandCompletedHelper, which reverses both steps when the
        /// request ends.
        /// </summary>
        private void UserRegisterCommandBeginHelper(object sender, UserRegArgs e)
        {
            this.RequestBusySignal();
            this.ButtonEnabled = false;
        }

        /// <summary>
        /// Validates the trimmed UserName and the password passed as the command parameter; either
        /// failure shows a message and resets HitAppButtonCount to 0.
        /// </summary>
        private void UserLoginCommandMethod(string password)
        {
            string userNameInfo = this.UserName.Trim();
            if (userNameInfo.Length == 0)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu42);
                InteractionService.HitAppButtonCount = 0;
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu36);
                InteractionService.HitAppButtonCount = 0;
                return;
            }
            // Only the tap that brings the count to 1 sends a request: the first tap goes 0→1 and
            // sends, later taps before a reset give 2, 3 and send nothing. Validation and failure
            // paths reset it to 0 so the next tap sends again.
            InteractionService.HitAppButtonCount++;
            if (InteractionService.HitAppButtonCount == 1)
            {
                GalnetixService userLoginvideoService = new GalnetixService();
                userLoginvideoService.LoginUserBegin += new EventHandler<UserLoginArgs>(this.UserLoginCommandBeginHelper);
                userLoginvideoService.LoginUserCompleted += new EventHandler<UserLoginResult>(this.UserLoginCommandCompletedHelper);
                userLoginvideoService.LoginUserAsync(new UserLoginArgs { uname = userNameInfo, pwd = password });
            }

        }

        private void UserLoginCommandBeginHelper(object sender, UserLoginArgs e)
        {
            this.RequestBusySignal();
            this.ButtonEnabled = false;
        }

        /// <summary>
        /// Restores the UI before checking the result; every failure branch resets
        /// HitAppButtonCount to 0 so another attempt can be sent.
        /// </summary>
        private void UserLoginCommandCompletedHelper(object sender, UserLoginResult e)
        {
            this.RequestFreeSignal();
            this.ButtonEnabled = true;
            if (e == null || e.State == null)
            {
                InteractionService.ShowMessageBox(AppResources.TiShiYu4);
                InteractionService.HitAppButtonCount = 0;
                return;
            }
            if (e.State.Success == false)
            {
                // A failed login marks the main page's session as logged out before the message is
                // chosen.
                ViewModelLocator.MainPage.UserSession.IsUserLogin = false;
                switch (e.State.Code)
                {
                    case (int)ErrorCode.Disconnect:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu39);
                        InteractionService.HitAppButtonCount = 0;
                        break;
                    // -4 and all other codes show the same message; only a disconnect has its own
                    // text.
                    case -4:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu43);
                        InteractionService.HitAppButtonCount = 0;
                        break;
                    default:
                        InteractionService.ShowMessageBox(AppResources.TiShiYu43);
                        InteractionService.HitAppButtonCount = 0;
                        break;
                }
                return;
            }
            else
            {
                // On success the session is marked logged in, and the profile page's upload, play
                // history and favourite lists each run GetTotalCommand to refresh their totals.
                ViewModelLocator.MainPage.UserSession.IsUserLogin = true;
                ViewModelLocator.UserProfilePage.MyUpload.GetTotalCommand.Execute(null);
                ViewModelLocator.UserProfilePage.MyPlayHistory.GetTotalCommand.Execute(null);
                ViewModelLocator.UserProfilePage.MyFavorite.GetTotalCommand.Execute(null);
                // As in registration, an Action passed in NavigateParam runs before navigating
                // back; otherwise the main page labels are blanked.
                if (this.NavigateParam != null)
                {
                    Action callback = this.NavigateParam as Action;
                    callback();
                }
                else
                {
                    ViewModelLocator.MainPage.LoginLogoutText = string.Empty;
                    ViewModelLocator.MainPage.UserNameText = string.Empty;
                }

                InteractionService.NavigatePageGoBack();
            }
        }
        #endregion
        #region Filed
        /// <summary>
        /// When true, the next page load navigates back instead of resetting the form; both
        /// navigation paths set it back to false.
        /// </summary>
        private bool continueGoBack = false;
        /// <summary>
        /// These fields start empty rather than null, so Trim() in the command handlers works
        /// before any input arrives.
        /// </summary>
        private string email = string.Empty;
        private string nickName = string.Empty;
        private string passwordVerifierForLogin = string.Empty;
        private string userName = string.Empty;
        private string passwordForLogin = string.Empty;

        static Regex emailRegx = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
        #endregion
    }
}
