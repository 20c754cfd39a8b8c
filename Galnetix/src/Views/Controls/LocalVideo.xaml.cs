/*
 * Code-behind for a user control whose content is defined in XAML; the constructor only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
    public partial class LocalVideo : UserControl
    {
        public LocalVideo()
        {
            InitializeComponent();
        }
    }
}
