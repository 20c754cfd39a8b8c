// Stand-in for Silverlight's System.Windows.Navigation: the arguments of a navigation, its mode,
// its failure, and the query string a page is navigated to with.
namespace System.Windows.Navigation
{
    using System.Collections.Generic;

    public enum NavigationMode
    {
        New = 0,
        Back = 1,
        Forward = 2,
        Refresh = 3,
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }

        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>The query string of the URI a page was navigated to, percent-decoded.</summary>
    public sealed class NavigationContext
    {
        /// <summary>
        /// This stub parses the query string from the given URI in a public constructor;
        /// Silverlight's NavigationContext has no public constructor and is filled in by the
        /// navigation framework.
        /// </summary>
        public NavigationContext(Uri uri)
        {
            QueryString = new Dictionary<string, string>();
            var text = uri.OriginalString;
            var start = text.IndexOf('?');
            if (start < 0)
            {
                return;
            }

            foreach (var pair in text.Substring(start + 1).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }

                var equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                QueryString[Uri.UnescapeDataString(key)] = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }
}
