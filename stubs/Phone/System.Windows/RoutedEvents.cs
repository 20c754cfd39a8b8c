// Stand-in for Silverlight's routed-event arguments and the Visibility enum of System.Windows.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1,
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }
}
