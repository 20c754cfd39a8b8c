// Stand-in for Silverlight's System.Windows.Controls.Page and Frame: a frame shows one page at a
// time, keeps the pages it left on a back stack, and tells each page when it is navigated to and
// from. "/Views/X.xaml?k=v" names the page class whose XAML has that path: the x:Class of the XAML
// embedded under it in the application's assembly. A page is loaded (Loaded) after it is shown.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Markup;
    using System.Windows.Navigation;

    public class Page : UserControl
    {
        public NavigationContext NavigationContext { get; internal set; }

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
        /// <summary>Where the phone sends a page when the application is deactivated.</summary>
        private static readonly Uri External = new Uri("app://external/");

        private static readonly Dictionary<string, Type> PageTypes = new Dictionary<string, Type>();

        /// <summary>The pages left, newest last; a page is null when only its URI is kept (after tombstoning).</summary>
        private readonly List<KeyValuePair<Uri, Page>> backStack = new List<KeyValuePair<Uri, Page>>();

        public Uri Source { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>The URIs of the pages on the back stack, oldest first.</summary>
        internal IList<Uri> BackStack
        {
            get { return backStack.Select(entry => entry.Key).ToList(); }
        }

        public event NavigatedEventHandler Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>Starts a navigation to the page of the URI; it completes later, on the UI thread.</summary>
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, null, NavigationMode.New));
            return true;
        }

        /// <summary>Goes back to the page left last; throws when there is none, as the phone does.</summary>
        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("No entry in the back stack.");
            }

            var entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            Dispatcher.BeginInvoke(() => Go(entry.Key, entry.Value, NavigationMode.Back));
        }

        /// <summary>After tombstoning: keeps the URIs of the back stack and goes back to the page that was shown.</summary>
        internal void Restore(IEnumerable<Uri> pagesLeft, Uri shown)
        {
            backStack.Clear();
            backStack.AddRange(pagesLeft.Select(uri => new KeyValuePair<Uri, Page>(uri, null)));
            Dispatcher.BeginInvoke(() => Go(shown, null, NavigationMode.Back));
        }

        /// <summary>The application is deactivated: the page is navigated from, to outside the application.</summary>
        internal void Deactivate()
        {
            var page = Content as Page;
            if (page != null)
            {
                page.NavigatedFrom(new NavigationEventArgs(null, External, NavigationMode.New));
            }
        }

        /// <summary>The application is activated again with its instance kept: the page is navigated to, back.</summary>
        internal void Reactivate()
        {
            var page = Content as Page;
            if (page != null)
            {
                var e = new NavigationEventArgs(page, Source, NavigationMode.Back);
                page.NavigatedTo(e);
                RaiseNavigated(e);
            }
        }

        private void Go(Uri source, Page page, NavigationMode mode)
        {
            try
            {
                page = page ?? CreatePage(source);
            }
            catch (Exception exception)
            {
                var e = new NavigationFailedEventArgs(source, exception);
                var failed = NavigationFailed;
                if (failed != null)
                {
                    failed(this, e);
                }

                if (!e.Handled)
                {
                    throw;
                }

                return;
            }

            var left = Content as Page;
            if (mode == NavigationMode.New && left != null)
            {
                backStack.Add(new KeyValuePair<Uri, Page>(Source, left));
            }

            var args = new NavigationEventArgs(page, source, mode);
            if (left != null)
            {
                left.NavigatedFrom(args);
            }

            Source = source;
            page.NavigationContext = new NavigationContext(source);
            page.NavigationService = new NavigationService(this);
            Content = page;
            page.NavigatedTo(args);
            RaiseNavigated(args);
            Dispatcher.BeginInvoke(() =>
            {
                if (Content == page)
                {
                    page.RaiseLoaded();
                }
            });
        }

        private void RaiseNavigated(NavigationEventArgs e)
        {
            var navigated = Navigated;
            if (navigated != null)
            {
                navigated(this, e);
            }
        }

        /// <summary>Creates the page whose XAML the URI names (its x:Class).</summary>
        private static Page CreatePage(Uri source)
        {
            var path = source.OriginalString.Split('?')[0];
            var assembly = Application.Current.GetType().Assembly;
            Type type;
            lock (PageTypes)
            {
                if (!PageTypes.TryGetValue(path, out type))
                {
                    type = XamlLoader.ClassOf(XamlLoader.Read(new Uri(path, UriKind.Relative), assembly), assembly);
                    PageTypes[path] = type;
                }
            }

            if (type == null || !typeof(Page).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("No page class for " + source);
            }

            return (Page)Activator.CreateInstance(type);
        }
    }
}
