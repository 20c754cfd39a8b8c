// Stand-in for Silverlight's System.Windows.Controls.Page and Frame: a frame shows one page at a
// time, keeps the pages it left on a back stack, and tells each page when it is navigated to and
// from. "/Views/X.xaml?k=v" names the page class <application namespace>.Views.X.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Windows.Navigation;

    public class Page : UserControl
    {
        public NavigationContext NavigationContext { get; internal set; }

        /// <summary>The frame showing the page.</summary>
        public NavigationService NavigationService { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    public class Frame : ContentControl
    {
        private readonly Stack<KeyValuePair<Uri, Page>> backStack = new Stack<KeyValuePair<Uri, Page>>();

        public Uri Source { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>Starts a navigation to the page of the URI; it completes later, on the UI thread.</summary>
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Page page;
                try
                {
                    page = CreatePage(source);
                }
                catch (Exception e)
                {
                    var failed = NavigationFailed;
                    if (failed != null)
                    {
                        failed(this, new NavigationFailedEventArgs(source, e));
                    }

                    return;
                }

                var left = Content as Page;
                if (left != null)
                {
                    backStack.Push(new KeyValuePair<Uri, Page>(Source, left));
                }

                Show(source, page, NavigationMode.New);
            });
            return true;
        }

        /// <summary>Goes back to the page left last; throws when there is none, as the phone does.</summary>
        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("No entry in the back stack.");
            }

            var entry = backStack.Pop();
            Dispatcher.BeginInvoke(() => Show(entry.Key, entry.Value, NavigationMode.Back));
        }

        private void Show(Uri source, Page page, NavigationMode mode)
        {
            var left = Content as Page;
            var e = new NavigationEventArgs(page, source, mode);
            if (left != null)
            {
                left.NavigatedFrom(e);
            }

            Source = source;
            Content = page;
            page.NavigationContext = new NavigationContext(source);
            page.NavigationService = new NavigationService(this);
            page.NavigatedTo(e);
            var navigated = Navigated;
            if (navigated != null)
            {
                navigated(this, e);
            }
        }

        private static Page CreatePage(Uri source)
        {
            var path = source.OriginalString.Split('?')[0].Trim('/');
            if (!path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Not a page: " + source);
            }

            var app = Application.Current.GetType();
            var name = app.Namespace + "." + path.Substring(0, path.Length - 5).Replace('/', '.');
            var type = app.Assembly.GetType(name);
            if (type == null || !typeof(Page).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("No page " + name + " for " + source);
            }

            return (Page)Activator.CreateInstance(type);
        }
    }
}
