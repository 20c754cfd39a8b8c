/*
 * Code-behind for the ValueList1 user control. Its constructor only loads the content defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Galnetix.Views.Controls
{
    public partial class ValueList1 : UserControl
    {
        public ValueList1()
        {
            InitializeComponent();
        }
    }
}
