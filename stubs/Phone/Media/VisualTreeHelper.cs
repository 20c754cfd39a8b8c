// Stand-in for Silverlight's System.Windows.Media.VisualTreeHelper: the children of an element in
// the visual tree, as the controls' templates make it: a panel's children, the content of a
// content control or user control, a popup's child, the items of an items control, and for a
// ListBox the ScrollViewer of its template.
namespace System.Windows.Media
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return Children(reference).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return Children(reference)[childIndex];
        }

        private static IList<DependencyObject> Children(DependencyObject reference)
        {
            var children = new List<DependencyObject>();
            var listBox = reference as ListBox;
            var panel = reference as Panel;
            var items = reference as ItemsControl;
            if (listBox != null)
            {
                children.Add(listBox.ScrollHost);
            }
            else if (panel != null)
            {
                children.AddRange(panel.Children);
            }
            else if (items != null)
            {
                foreach (object item in items.Items)
                {
                    Add(children, item);
                }
            }
            else if (reference is ContentControl)
            {
                Add(children, ((ContentControl)reference).Content);
            }
            else if (reference is UserControl)
            {
                Add(children, ((UserControl)reference).Content);
            }
            else if (reference is Popup)
            {
                Add(children, ((Popup)reference).Child);
            }

            return children;
        }

        private static void Add(List<DependencyObject> children, object child)
        {
            var element = child as DependencyObject;
            if (element != null)
            {
                children.Add(element);
            }
        }
    }
}
