/*
 * Code-behind for a user control whose only work is loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
    public partial class PosterItem : UserControl
    {
        public PosterItem()
        {
            InitializeComponent();
        }
    }
}
