// Stand-in for Silverlight's System.Windows.UIElement and FrameworkElement.
namespace System.Windows
{
    public class UIElement : DependencyObject
    {
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
    }
}
