/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galnetix.Views.Controls
{
    public partial class ValueList2 : UserControl
    {
        public ValueList2()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
