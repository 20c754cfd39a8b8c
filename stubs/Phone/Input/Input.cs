// Stand-in for Silverlight's System.Windows.Input: the end of a touch manipulation (a drag or
// flick) and key presses. ICommand is .NET's own.
namespace System.Windows.Input
{
    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
        /// <summary>Set by a handler to stop the event bubbling further up.</summary>
        public bool Handled { get; set; }
    }

    public enum Key
    {
        None = 0,
        Enter = 3,
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
    }
}
