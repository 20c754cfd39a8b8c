// Stand-in for Silverlight's System.Windows.Media.VisualTreeHelper: the children of an element in
// the visual tree, as the controls' templates make it: a panel's children, the content of a
// content control or user control, a popup's child, the elements of an items control's items, and
// for a ListBox the ScrollViewer of its template.
namespace System.Windows.Media
{
    using System.Linq;

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as UIElement;
            return element != null ? element.VisualChildren.Count() : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((UIElement)reference).VisualChildren.ElementAt(childIndex);
        }
    }
}
