// Stand-in for Microsoft.Phone.Shell: the application's lifetime service and its events (the host
// raises them as the phone does, and keeps State for a new instance after tombstoning), the
// application bar with its buttons and menu items, and the start-screen tiles the app pins (kept
// in a list, as the start screen keeps them; creating one shows the start screen, through TaskHost).
namespace Microsoft.Phone.Shell
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Markup;

    public enum IdleDetectionMode
    {
        Enabled = 0,
        Disabled = 1,
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        private static PhoneApplicationService current;

        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            current = this;
        }

        public static PhoneApplicationService Current
        {
            get { return current; }
        }

        /// <summary>What the app keeps across a deactivation.</summary>
        public IDictionary<string, object> State
        {
            get { return state; }
        }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            var handler = Launching;
            if (handler != null)
            {
                handler(this, new LaunchingEventArgs());
            }
        }

        internal void OnActivated(bool isApplicationInstancePreserved)
        {
            var handler = Activated;
            if (handler != null)
            {
                handler(this, new ActivatedEventArgs(isApplicationInstancePreserved));
            }
        }

        internal void OnDeactivated()
        {
            var handler = Deactivated;
            if (handler != null)
            {
                handler(this, new DeactivatedEventArgs());
            }
        }

        internal void OnClosing()
        {
            var handler = Closing;
            if (handler != null)
            {
                handler(this, new ClosingEventArgs());
            }
        }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        private readonly ArrayList buttons = new ArrayList();

        private readonly ArrayList menuItems = new ArrayList();

        public IList Buttons
        {
            get { return buttons; }
        }

        public IList MenuItems
        {
            get { return menuItems; }
        }
    }

    public class ApplicationBarIconButton
    {
        private bool isEnabled = true;

        public Uri IconUri { get; set; }

        public string Text { get; set; }

        /// <summary>A disabled button does not click.</summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public event EventHandler Click;

        /// <summary>Raises Click, as a tap on the button does.</summary>
        internal void OnClick()
        {
            if (!isEnabled)
            {
                return;
            }

            var handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }

        public int? Count { get; set; }
    }

    public sealed class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>();

        private ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        /// <summary>The app's tiles on the start screen.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            // In this stub the list starts empty, unlike the phone, where the first tile in
            // ActiveTiles is always the application's own tile, even when it is not pinned.
            get { lock (tiles) { return tiles.ToArray(); } }
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>What the tile shows.</summary>
        public ShellTileData Data { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            var tile = new ShellTile(navigationUri, initialData);
            lock (tiles)
            {
                if (tiles.Exists(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                {
                    throw new InvalidOperationException("Tiles can only be created once for each navigation URI.");
                }

                tiles.Add(tile);
            }

            // A new tile takes the user to the start screen.
            Microsoft.Phone.Tasks.TaskHost.Show(tile);
        }

        /// <summary>
        /// Here Update only replaces the kept Data; on the phone it redraws the pinned tile, and
        /// the real ShellTile has no Data property to read back.
        /// </summary>
        public void Update(ShellTileData data)
        {
            Data = data;
        }
    }
}
