/*
 * Code-behind for a user control that only loads its markup through InitializeComponent and adds
 * no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
    public partial class MusicItem : UserControl
    {
        public MusicItem()
        {
            InitializeComponent();
        }
    }
}
