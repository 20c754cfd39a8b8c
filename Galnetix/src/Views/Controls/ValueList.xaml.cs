/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
    public partial class ValueList : UserControl
    {
        public ValueList()
        {
            InitializeComponent();
        }
    }
}
