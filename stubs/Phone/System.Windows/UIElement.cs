// Stand-in for Silverlight's System.Windows.UIElement and FrameworkElement: visibility, focus
// events, the data context and the name scope that XAML loading fills. No layout:
// sizes stay 0.
namespace System.Windows
{
    using System.Collections.Generic;

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public event RoutedEventHandler GotFocus;

        public event RoutedEventHandler LostFocus;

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
    }

    public class FrameworkElement : UIElement
    {
        /// <summary>Names registered in this element's name scope (XAML loading fills it on the root).</summary>
        internal readonly Dictionary<string, object> NameScope = new Dictionary<string, object>();

        public object DataContext { get; set; }

        /// <summary>The element registered under the name in this element's name scope, or null.</summary>
        public object FindName(string name)
        {
            object element;
            return NameScope.TryGetValue(name, out element) ? element : null;
        }
    }
}
