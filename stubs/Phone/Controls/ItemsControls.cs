// Stand-in for Silverlight's item controls of System.Windows.Controls: ItemsControl (items or an
// items source, followed through INotifyCollectionChanged, each shown through the item template
// built for it with the item as its data context), the Selector with its selection and
// SelectionChanged (a tap on an item selects it), ListBox (whose template holds a ScrollViewer)
// and ScrollViewer. No layout: offsets and extents stay 0.
namespace System.Windows.Controls
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;

    /// <summary>The items written in XAML inside an ItemsControl, in order.</summary>
    public sealed class ItemCollection : Collection<object>
    {
        private readonly ItemsControl owner;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            owner.ItemsChanged();
        }

        protected override void SetItem(int index, object item)
        {
            base.SetItem(index, item);
            owner.ItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.ItemsChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.ItemsChanged();
        }
    }

    /// <summary>Shows one item of an items control: the item template built for it, with the item as its data context.</summary>
    public class ContentPresenter : FrameworkElement
    {
        private UIElement child;

        internal ContentPresenter(ItemsControl owner, object content, DataTemplate template)
        {
            Owner = owner;
            Content = content;
            DataContext = content;
            child = (template != null ? template.LoadContent() : null) as UIElement
                ?? new TextBlock { Text = Convert.ToString(content, System.Globalization.CultureInfo.CurrentCulture) };
            Adopt(child);
        }

        public object Content { get; private set; }

        internal ItemsControl Owner { get; private set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new[] { child }; }
        }

        /// <summary>A tap on the item (not on a button in it) selects it in a selector.</summary>
        internal override bool OnTapped()
        {
            var selector = Owner as Selector;
            if (selector != null)
            {
                selector.SelectedIndex = selector.ItemsHost.Children.IndexOf(this);
            }

            return selector != null;
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private readonly ItemCollection items;

        /// <summary>The panel that holds the item elements.</summary>
        internal readonly StackPanel ItemsHost = new StackPanel();

        private IEnumerable itemsSource;

        private DataTemplate itemTemplate;

        public ItemsControl()
        {
            items = new ItemCollection(this);
            Adopt(ItemsHost);
        }

        public ItemCollection Items
        {
            get { return items; }
        }

        /// <summary>When set, the items shown come from here instead of Items.</summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return itemsSource;
            }

            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= SourceChanged;
                }

                itemsSource = value;
                var notifying = value as INotifyCollectionChanged;
                if (notifying != null)
                {
                    notifying.CollectionChanged += SourceChanged;
                }

                Generate();
            }
        }

        public DataTemplate ItemTemplate
        {
            get
            {
                return itemTemplate;
            }

            set
            {
                itemTemplate = value;
                Generate();
            }
        }

        /// <summary>The elements that show the items, in order.</summary>
        internal IList<UIElement> ItemContainers
        {
            get { return ItemsHost.Children.ToList(); }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new UIElement[] { ItemsHost }; }
        }

        internal void ItemsChanged()
        {
            if (itemsSource == null)
            {
                Generate();
            }
        }

        /// <summary>Builds the element of every item shown (an item that is an element shows itself and is kept).</summary>
        private void Generate()
        {
            var wanted = ShownItems.Select(ContainerFor).ToList();
            foreach (var old in ItemsHost.Children.Where(c => !wanted.Contains(c)).ToList())
            {
                ItemsHost.Children.Remove(old);
            }

            for (int i = 0; i < wanted.Count; i++)
            {
                if (i >= ItemsHost.Children.Count || ItemsHost.Children[i] != wanted[i])
                {
                    ItemsHost.Children.Remove(wanted[i]);
                    ItemsHost.Children.Insert(i, wanted[i]);
                }
            }
        }

        private UIElement ContainerFor(object item)
        {
            return item as UIElement ?? new ContentPresenter(this, item, itemTemplate);
        }

        /// <summary>The items source changed: added items get elements where they are, anything else builds all again.</summary>
        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= ItemsHost.Children.Count)
            {
                int index = e.NewStartingIndex;
                foreach (var item in e.NewItems)
                {
                    ItemsHost.Children.Insert(index++, ContainerFor(item));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= ItemsHost.Children.Count)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    ItemsHost.Children.RemoveAt(e.OldStartingIndex);
                }
            }
            else
            {
                Generate();
            }
        }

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

        public ListBox()
        {
            ScrollHost.Content = ItemsHost;
            Adopt(ScrollHost);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new UIElement[] { ScrollHost }; }
        }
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
                OnChanged("SelectedIndex");
                OnChanged("SelectedItem");
                RaiseSelectionChanged(removed);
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

        /// <summary>Raises SelectionChanged for the selected item in place of the removed one.</summary>
        protected void RaiseSelectionChanged(object removed)
        {
            object added = SelectedItem;
            OnSelectionChanged(new SelectionChangedEventArgs(
                removed == null ? new object[0] : new[] { removed },
                added == null ? new object[0] : new[] { added }));
        }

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
