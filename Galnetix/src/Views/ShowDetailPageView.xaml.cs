/*
 * Code-behind for a show detail page that resets itself when the user leaves by Back. It selects
 * the first Pivot tab and runs ClearPageDataCommand on its view model from DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Galnetix.ViewModels;

namespace Galnetix.Views
{
    public partial class ShowDetailPageView : PhoneApplicationPage
    {
        /// <summary>
        /// 绑定数据上下文
        /// </summary>
        public ShowDetailPageViewModel ThisViewMode
        {
            get { return this.DataContext as ShowDetailPageViewModel; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShowDetailPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Forward navigation leaves the tab and data as they are; DataContext must be a
            // ShowDetailPageViewModel at this point, since it is not null-checked.
            if (e.NavigationMode == NavigationMode.Back)
            {
                this.pivotControl.SelectedIndex = 0;
                ThisViewMode.ClearPageDataCommand.Execute(null);
            }
        }

    }
}
