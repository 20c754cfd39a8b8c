// Stand-in for Silverlight's System.Windows.UIElement and FrameworkElement: visibility, focus and
// key events, taps and manipulations (they bubble to the parents), the element tree (parent, visual
// children, Loaded), the data context that children inherit, resources, the name scope that XAML
// loading fills, and the bindings set on an element. No layout: sizes stay 0.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;

    public class UIElement : DependencyObject
    {
        private Visibility visibility;

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }

            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    OnChanged("Visibility");
                }
            }
        }

        public event RoutedEventHandler GotFocus;

        public event RoutedEventHandler LostFocus;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public event KeyEventHandler KeyDown;

        /// <summary>The elements this one shows directly (what VisualTreeHelper walks).</summary>
        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        /// <summary>Raises GotFocus (the host calls it when the user moves into the element).</summary>
        internal void OnGotFocus(RoutedEventArgs e)
        {
            var handler = GotFocus;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Raises LostFocus.</summary>
        internal void OnLostFocus(RoutedEventArgs e)
        {
            var handler = LostFocus;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Raises KeyDown (the host calls it for a key the user presses in the element).</summary>
        internal void OnKeyDown(KeyEventArgs e)
        {
            var handler = KeyDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>A tap on the element: it goes up from the element to the first one that acts on it.</summary>
        internal void PerformTap()
        {
            for (var element = this; element != null; element = element.VisualParent)
            {
                if (element.OnTapped())
                {
                    return;
                }
            }
        }

        /// <summary>What a tap does to the element (a button clicks, a list item is selected); true when it acted.</summary>
        internal virtual bool OnTapped()
        {
            return false;
        }

        /// <summary>The end of a drag on the element: ManipulationCompleted bubbles from it up to the root.</summary>
        internal void PerformManipulation()
        {
            var e = new ManipulationCompletedEventArgs();
            for (var element = this; element != null && !e.Handled; element = element.VisualParent)
            {
                var handler = element.ManipulationCompleted;
                if (handler != null)
                {
                    handler(element, e);
                }
            }
        }

        /// <summary>The element that shows this one.</summary>
        internal UIElement VisualParent
        {
            get
            {
                var element = this as FrameworkElement;
                return element != null ? element.Parent as UIElement : null;
            }
        }

        /// <summary>Whether the element and all its parents are visible.</summary>
        internal bool IsShown
        {
            get
            {
                for (var element = this; element != null; element = element.VisualParent)
                {
                    if (element.Visibility != Visibility.Visible)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>Names registered in this element's name scope (XAML loading fills it on the root).</summary>
        internal readonly Dictionary<string, object> NameScope = new Dictionary<string, object>();

        /// <summary>Trigger actions and other objects whose bindings read this element's data context.</summary>
        internal readonly List<DependencyObject> Mentored = new List<DependencyObject>();

        private readonly ResourceDictionary resources = new ResourceDictionary();

        private object dataContext;

        private bool hasDataContext;

        private bool loaded;

        public string Name { get; set; }

        public DependencyObject Parent { get; private set; }

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        /// <summary>The element's own data context, or else its parent's.</summary>
        public object DataContext
        {
            get
            {
                if (hasDataContext)
                {
                    return dataContext;
                }

                var parent = Parent as FrameworkElement;
                return parent != null ? parent.DataContext : null;
            }

            set
            {
                var old = DataContext;
                dataContext = value;
                hasDataContext = true;
                if (!ReferenceEquals(old, value))
                {
                    DataContextChanged();
                }
            }
        }

        public double ActualHeight
        {
            get { return 0; }
        }

        public event RoutedEventHandler Loaded;

        /// <summary>Without layout, sizes never change and this is not raised.</summary>
        public event SizeChangedEventHandler SizeChanged;

        internal bool IsLoaded
        {
            get { return loaded; }
        }

        /// <summary>The element registered under the name in this element's name scope (or its parents'), or null.</summary>
        public object FindName(string name)
        {
            for (FrameworkElement element = this; element != null; element = element.Parent as FrameworkElement)
            {
                object found;
                if (element.NameScope.TryGetValue(name, out found))
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>The binding that sets the property on this element, or null.</summary>
        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return BindingOf(dp.Name);
        }

        /// <summary>Makes the child one of this element's: it inherits the data context and is loaded with it.</summary>
        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element == null)
            {
                return;
            }

            if (element.Parent != null && element.Parent != this)
            {
                var old = element.Parent as FrameworkElement;
                if (old != null)
                {
                    old.Disown(element);
                }
            }

            element.Parent = this;
            element.ParentDataContextChanged();
            if (loaded)
            {
                element.RaiseLoaded();
            }
        }

        /// <summary>Undoes Adopt.</summary>
        internal void Disown(object child)
        {
            var element = child as FrameworkElement;
            if (element == null || element.Parent != this)
            {
                return;
            }

            element.Parent = null;
            if (element.loaded)
            {
                element.RaiseUnloaded();
            }

            element.ParentDataContextChanged();
        }

        /// <summary>Raises Loaded on the element, then on the elements it shows.</summary>
        internal void RaiseLoaded()
        {
            if (loaded)
            {
                return;
            }

            loaded = true;
            var handler = Loaded;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }

            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseLoaded();
            }
        }

        /// <summary>The element leaves the shown tree: it will be loaded again when it comes back.</summary>
        internal void RaiseUnloaded()
        {
            if (!loaded)
            {
                return;
            }

            loaded = false;
            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseUnloaded();
            }
        }

        /// <summary>The parent's data context changed: a bound data context is read again, an inherited one passes down.</summary>
        internal void ParentDataContextChanged()
        {
            var binding = BindingOf("DataContext");
            if (binding != null)
            {
                binding.Refresh();
            }
            else if (!hasDataContext)
            {
                DataContextChanged();
            }
        }

        /// <summary>The data context changed: bindings that read it are read again, down the tree.</summary>
        internal virtual void DataContextChanged()
        {
            OnChanged("DataContext");
            foreach (var binding in Bindings.ToList())
            {
                if (binding.PropertyName != "DataContext")
                {
                    binding.Refresh();
                }
            }

            foreach (var mentored in Mentored.ToList())
            {
                foreach (var binding in mentored.Bindings.ToList())
                {
                    binding.Refresh();
                }
            }

            foreach (var child in VisualChildren.OfType<FrameworkElement>().ToList())
            {
                if (child.Parent == this)
                {
                    child.ParentDataContextChanged();
                }
            }
        }
    }
}
