// Stand-in for Silverlight's event arguments of element size changes and media failures.
namespace System.Windows
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    /// <summary>An element's size changed (without layout, sizes stay 0 and this is not raised).</summary>
    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }

        public Exception ErrorException { get; private set; }
    }
}
