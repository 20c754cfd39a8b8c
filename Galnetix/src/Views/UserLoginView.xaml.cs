/*
 * Page code-behind for user login that passes button taps to UserLoginPageViewModel. Login gives
 * the password box text to the login command as its parameter, and register runs the register
 * command with a null parameter. Both handlers do nothing when the DataContext is not that view
 * model. Entering or leaving the page resets InteractionService.HitAppButtonCount to zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;
using Galnetix.Services;
using System.Windows.Navigation;

namespace Galnetix.Views
{
    /// <summary>
    /// 用户登录页面
    /// </summary>
    public partial class UserLoginView : PhoneApplicationPage
    {
        #region 构造函数

        /// <summary>
        /// 创建用户登录页面实体
        /// </summary>
        public UserLoginView()
        {
            InitializeComponent();
        }

        #endregion

        #region 登录

        /// <summary>
        /// 用户登录
        /// </summary>
        private void LoginIn_Click(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as UserLoginPageViewModel;
            if (viewModel == null)
            {
                return;
            }
            // A TextBox Text binding updates its source on lost focus by default. The user name is
            // therefore pushed to the view model explicitly before the command reads it. The
            // password is not bound, so it goes to the command as its parameter.
            this.UserNameTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            viewModel.UserLoginCommand.Execute(this.passwordBox.Password);
        }

        #endregion

        #region 注册

        /// <summary>
        /// 用户注册
        /// </summary>
        private void GoRegister_Click(object sender, EventArgs e)
        {
            var viewModel = this.DataContext as UserLoginPageViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.UserRegisterCommand.Execute(null);
        }

        #endregion

        #region 页面事件处理

        //页面离开事件
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // The counter is cleared both here and on arrival, so nothing counted on another page
            // carries into this one or out of it.
            InteractionService.HitAppButtonCount = 0;
            base.OnNavigatedFrom(e);
        }

        ////页面跳转事件
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            InteractionService.HitAppButtonCount =0;
            base.OnNavigatedTo(e);
        }
        #endregion
    }
}
