// Stand-in for Microsoft.Phone.Controls.Pivot and PivotItem (Microsoft.Phone.Controls.dll): a
// control of tabs, one selected. As on the phone, the selection takes effect when the pivot is
// loaded: SelectionChanged is raised then for the selected tab, and for every change after that;
// a selection set before (in XAML or by a binding) is kept without the event.
namespace Microsoft.Phone.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Pivot : ItemsControl
    {
        private int selectedIndex;

        private bool loaded;

        public Pivot()
        {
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

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }

            set
            {
                if (value == selectedIndex)
                {
                    return;
                }

                object removed = SelectedItem;
                selectedIndex = value;
                OnChanged("SelectedIndex");
                OnChanged("SelectedItem");
                if (loaded)
                {
                    RaiseSelectionChanged(removed);
                }
            }
        }

        public object SelectedItem
        {
            get
            {
                var shown = ShownItems;
                return selectedIndex >= 0 && selectedIndex < shown.Count ? shown[selectedIndex] : null;
            }

            set
            {
                SelectedIndex = ShownItems.IndexOf(value);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private void RaiseSelectionChanged(object removed)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                object added = SelectedItem;
                handler(this, new SelectionChangedEventArgs(
                    removed == null ? new object[0] : new[] { removed },
                    added == null ? new object[0] : new[] { added }));
            }
        }
    }
}
