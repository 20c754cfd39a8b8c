// Stand-in for Silverlight's System.Windows.Application: the running application, its resources
// (App.xaml's, over the phone theme's values that code and XAML read), its root visual, its lifetime
// objects, loading a component's XAML, and its unhandled-exception event, which gets every
// exception that escapes work on the UI thread.
namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;

    public class Application
    {
        private static Application current;

        private readonly ResourceDictionary resources = new ResourceDictionary();

        private readonly List<object> lifetimeObjects = new List<object>();

        private readonly SilverlightHost host = new SilverlightHost();

        public Application()
        {
            current = this;
            foreach (var pair in Theme())
            {
                resources[pair.Key] = pair.Value;
            }
        }

        public static Application Current
        {
            get { return current; }
        }

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host
        {
            get { return host; }
        }

        /// <summary>The objects that live as long as the application (App.xaml puts the PhoneApplicationService here).</summary>
        public IList ApplicationLifetimeObjects
        {
            get { return lifetimeObjects; }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Builds the XAML at the URI ("/Assembly;component/Path.xaml", embedded in that assembly) on the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        /// <summary>
        /// Gives an exception that escaped work on the UI thread to UnhandledException; true when a
        /// handler marked it handled. Unhandled, it ends the application on the phone.
        /// </summary>
        internal static bool OnUnhandledException(Exception exception)
        {
            var application = current;
            var handler = application != null ? application.UnhandledException : null;
            if (handler == null)
            {
                return false;
            }

            var e = new ApplicationUnhandledExceptionEventArgs(exception, false);
            handler(application, e);
            return e.Handled;
        }

        /// <summary>The phone theme's resources (dark theme) that code and XAML read, as plain values.</summary>
        private static Dictionary<string, object> Theme()
        {
            return new Dictionary<string, object>
            {
                { "PhoneDarkThemeVisibility", Visibility.Visible },
                { "PhoneForegroundBrush", new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF)) },
                { "PhoneDisabledBrush", new SolidColorBrush(Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF)) },
                { "PhoneFontFamilyNormal", "Segoe WP" },
                { "PhoneFontSizeNormal", 20.0 },
            };
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Resources by key, as an element's or the application's Resources hold them.</summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        /// <summary>The resource under the key, or null when there is none (as on the phone).</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }

            set
            {
                base[key] = value;
            }
        }
    }
}

namespace System.Windows.Interop
{
    /// <summary>Stand-in for the plug-in host: only its settings.</summary>
    public class SilverlightHost
    {
        private readonly Settings settings = new Settings();

        public Settings Settings
        {
            get { return settings; }
        }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
