/*
 * Holds uploads back until the license checkbox is ticked. An upload click with the box unticked
 * opens the agreement popup and remembers the request. Accepting ticks the box and runs the
 * remembered upload, while the hyperlink only shows the agreement. On the dark theme, focused text
 * boxes turn light gray.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Phone.Controls;

using Galnetix.ViewModels;

namespace Galnetix.Views
{
    public partial class UploadVideoView : PhoneApplicationPage
    {
        Visibility darkBackgroundVisibility;

        private bool uploadAction;
        // Constructor
        public UploadVideoView()
        {
            InitializeComponent();
            // The theme is read once here, so the focus handlers follow the theme the page was
            // created under.
            darkBackgroundVisibility = (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"];
        }

        private void UploadVideo_Click(object sender, EventArgs e)
        {
            //判断用户是否已经同意了许可协议
            if (acceptConventionCheckBox.IsChecked == false ||
                acceptConventionCheckBox.IsChecked == null)
            {
                // Remembers that an upload click opened the popup, so that accepting resumes the
                // upload.
                uploadAction = true;
                EULAPopup.IsOpen = true;
            }
            else
            {
                UploadAction();
            }
        }

        #region Methods
        /// <summary>
        /// 实际上传动作
        /// </summary>
        private void UploadAction()
        {
            var context = DataContext as UploadVideoPageViewModel;
            if (context == null)
            {
                return;
            }

            //触发TagsBox及TitleBox的属性变化
            titleTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tagsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // A TextBox binding by default writes back only when the box loses focus. Without the
            // explicit UpdateSource calls, the command could read stale title or tags.
            context.UploadVideoCommand.Execute(null);
        }
        #endregion

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            //表示用户已经同意了许可协议
            EULAPopup.IsOpen = false;
            acceptConventionCheckBox.IsChecked = true;

            if (uploadAction)
            {
                // The flag is cleared before uploading, so a later accept does not upload a second
                // time.
                uploadAction = false;
                //调用上传方法
                UploadAction();
            }
        }

        private void licensingHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            EULAPopup.IsOpen = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EULAPopup.IsOpen = false;
        }

        #region 为VideoTitle和Tags添加焦点背景色
        private void titleTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (darkBackgroundVisibility == Visibility.Visible)
            {
                titleTextBox.Background = new SolidColorBrush(Colors.LightGray);
            }
        }

        private void tagsTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (darkBackgroundVisibility == Visibility.Visible)
            {
                tagsTextBox.Background = new SolidColorBrush(Colors.LightGray);
            }
        }
        #endregion
    }
}
