/*
 * Code-behind for a user control whose constructor builds the XAML-declared visual tree through
 * InitializeComponent, so the named elements exist before the control is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Galnetix.ViewModels;
using Microsoft.Phone.Controls;

namespace Galnetix.Views.Controls
{
    public partial class VideoList : UserControl
    {
        public VideoList()
        {
            InitializeComponent();
        }

        private void itemControl_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            
        }
    
    }
}
