/*
 * Code-behind for a splash user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{  //  Control PopupSplash   
    public partial class PopupSplash : UserControl
    {
        public PopupSplash()
        {
            InitializeComponent();
        }
    }
}
