// Stand-in for Silverlight's System.Windows.MessageBox: a modal question to the user. The host
// (or a test) answers through the Showing event; with no answer, OK stands.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    /// <summary>A message box being shown; the one who answers sets Result.</summary>
    public class MessageBoxEventArgs : EventArgs
    {
        public MessageBoxEventArgs(string text, string caption, MessageBoxButton button)
        {
            Text = text;
            Caption = caption;
            Button = button;
            Result = MessageBoxResult.OK;
        }

        public string Text { get; private set; }

        public string Caption { get; private set; }

        public MessageBoxButton Button { get; private set; }

        public MessageBoxResult Result { get; set; }
    }

    public static class MessageBox
    {
        /// <summary>Raised for each message box, on the thread that shows it, which waits for the answer.</summary>
        public static event EventHandler<MessageBoxEventArgs> Showing;

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var e = new MessageBoxEventArgs(messageBoxText, caption, button);
            var handler = Showing;
            if (handler != null)
            {
                handler(null, e);
            }

            return e.Result;
        }
    }
}
