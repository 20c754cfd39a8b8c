/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
	public partial class ChannelItem : UserControl
	{
		public ChannelItem()
		{
			InitializeComponent();
		}
	}
}
