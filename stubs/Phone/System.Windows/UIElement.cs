// Stand-in for Silverlight's System.Windows.UIElement and FrameworkElement: visibility, focus
// events, the data context and the name scope that XAML loading fills. No layout:
// sizes stay 0.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Windows.Input;

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event RoutedEventHandler GotFocus;

        public event RoutedEventHandler LostFocus;

        /// <summary>Raised when a drag or flick on the element ends.</summary>
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public event KeyEventHandler KeyDown;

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

        /// <summary>Raises ManipulationCompleted (the host calls it when the user lets go of a drag).</summary>
        internal void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            var handler = ManipulationCompleted;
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
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>Names registered in this element's name scope (XAML loading fills it on the root).</summary>
        internal readonly Dictionary<string, object> NameScope = new Dictionary<string, object>();

        private readonly ResourceDictionary resources = new ResourceDictionary();

        private readonly Dictionary<DependencyProperty, BindingExpression> bindings = new Dictionary<DependencyProperty, BindingExpression>();

        public object DataContext { get; set; }

        /// <summary>The resources declared on the element (x:Key entries of its Resources in XAML).</summary>
        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        /// <summary>Without layout the height stays 0.</summary>
        public double ActualHeight
        {
            get { return 0; }
        }

        public event RoutedEventHandler Loaded;

        public event SizeChangedEventHandler SizeChanged;

        /// <summary>Raises Loaded (once the element is in the tree of the page shown).</summary>
        internal void OnLoaded(RoutedEventArgs e)
        {
            var handler = Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Raises SizeChanged.</summary>
        internal void OnSizeChanged(SizeChangedEventArgs e)
        {
            var handler = SizeChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Binds the property to the binding's source and keeps the expression.</summary>
        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var expression = new BindingExpression(this, dp, binding);
            bindings[dp] = expression;
            return expression;
        }

        /// <summary>The binding set on the property, or null when it has none.</summary>
        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression expression;
            return bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        /// <summary>The element registered under the name in this element's name scope, or null.</summary>
        public object FindName(string name)
        {
            object element;
            return NameScope.TryGetValue(name, out element) ? element : null;
        }
    }
}
