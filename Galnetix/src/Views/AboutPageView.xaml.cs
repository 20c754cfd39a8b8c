/*
 * Code-behind for a page with no logic of its own: the constructor only builds the page's
 * markup-defined controls through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;


namespace Galnetix.Views
{
    /// <summary>
    /// 关于视图类
    /// </summary>
    public partial class AboutPageView : PhoneApplicationPage
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public AboutPageView()
        {
            InitializeComponent();
        }

       
    }
}
