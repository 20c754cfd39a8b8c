/*
 * Code-behind for the share page. It does nothing beyond loading its XAML layout.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views
{
	public partial class SharePageView : PhoneApplicationPage
	{
		public SharePageView()
		{
			InitializeComponent();
		}

    }
}
