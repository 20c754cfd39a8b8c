/*
 * Code-behind for a user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

using Microsoft.Phone.Controls;

namespace Galnetix.Views.Controls
{
    public partial class ErrorControl : UserControl
    {
        public ErrorControl()
        {
            InitializeComponent();
        }
    }
}
