// Stand-in for Silverlight's item controls of System.Windows.Controls: ItemsControl (items or an
// items source, shown through an item template), the Selector with its selection and
// SelectionChanged, ListBox (whose template holds a ScrollViewer) and ScrollViewer. No layout:
// offsets and extents stay 0.
namespace System.Windows.Controls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;

    /// <summary>The items written in XAML inside an ItemsControl, in order.</summary>
    public sealed class ItemCollection : Collection<object>
    {
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private readonly ItemCollection items = new ItemCollection();

        public ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>When set, the items shown come from here instead of Items.</summary>
        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>The items shown: those of ItemsSource when it is set, otherwise Items.</summary>
        internal IList<object> ShownItems
        {
            get
            {
                var shown = new List<object>();
                foreach (object item in ItemsSource ?? items)
                {
                    shown.Add(item);
                }

                return shown;
            }
        }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; private set; }

        public IList AddedItems { get; private set; }
    }

    public class ListBox : Selector
    {
        /// <summary>The ScrollViewer of the ListBox template, the one child of the list in the visual tree.</summary>
        internal readonly ScrollViewer ScrollHost = new ScrollViewer();
    }

    public class ScrollViewer : ContentControl
    {
        private double verticalOffset;

        public double VerticalOffset
        {
            get { return verticalOffset; }
        }

        /// <summary>How far the content can scroll; without layout the content fits and this is 0.</summary>
        public double ScrollableHeight
        {
            get { return 0; }
        }

        /// <summary>Scrolls to the offset, kept between 0 and ScrollableHeight.</summary>
        public void ScrollToVerticalOffset(double offset)
        {
            verticalOffset = Math.Max(0, Math.Min(offset, ScrollableHeight));
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    using System.Windows.Controls;

    /// <summary>An ItemsControl with one selected item; changing the selection raises SelectionChanged.</summary>
    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;

        /// <summary>The index of the selected item among the shown items, -1 for none.</summary>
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
                OnSelectionChanged(new SelectionChangedEventArgs(
                    removed == null ? new object[0] : new[] { removed },
                    SelectedItem == null ? new object[0] : new[] { SelectedItem }));
            }
        }

        /// <summary>The selected item; setting an item that is not shown clears the selection.</summary>
        public object SelectedItem
        {
            get
            {
                var shown = ShownItems;
                return selectedIndex >= 0 && selectedIndex < shown.Count ? shown[selectedIndex] : null;
            }

            set
            {
                SelectedIndex = value == null ? -1 : ShownItems.IndexOf(value);
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
