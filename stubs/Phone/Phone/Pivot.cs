// Stand-in for Microsoft.Phone.Controls.Pivot and PivotItem (Microsoft.Phone.Controls.dll): a
// control of tabs, one selected. As on the phone, the selection takes effect when the pivot is
// loaded: SelectionChanged is raised then for the selected tab, and for every change after that;
// a selection set before (in XAML or by a binding) is kept without the event.
namespace Microsoft.Phone.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : Selector
    {
        private bool loaded;

        public Pivot()
        {
            SelectedIndex = 0;
            Loaded += (sender, e) =>
            {
                if (!loaded)
                {
                    loaded = true;
                    RaiseSelectionChanged(null);
                }
            };
        }

        public object Title { get; set; }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (loaded)
            {
                base.OnSelectionChanged(e);
            }
        }
    }
}
