// Stand-in for Silverlight's System.Windows.Application: the running application, its resources,
// its root visual, its lifetime objects and its unhandled-exception event.
namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Interop;

    public class Application
    {
        private static Application current;

        private readonly ResourceDictionary resources = new ResourceDictionary();

        private readonly List<object> lifetimeObjects = new List<object>();

        private readonly SilverlightHost host = new SilverlightHost();

        public Application()
        {
            current = this;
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

        /// <summary>
        /// Loads the XAML at the URI into the component. For now it does nothing and must not throw:
        /// the XAML loader that builds the element tree comes in a later step.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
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
