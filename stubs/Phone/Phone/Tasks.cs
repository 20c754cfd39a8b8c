// Stand-in for Microsoft.Phone.Tasks: the launchers the app starts (media player, browser,
// connection settings). Each Show() reports the task to the host through TaskHost.Shown, which
// stands in for the phone leaving the app to run it (a new start-screen tile is reported so too).
namespace Microsoft.Phone.Tasks
{
    using System;

    /// <summary>Where launched tasks are reported (stand-in only; the host prints them).</summary>
    public static class TaskHost
    {
        /// <summary>Raised with the task (or the new ShellTile) as sender each time a task is shown.</summary>
        public static event EventHandler Shown;

        internal static void Show(object task)
        {
            var handler = Shown;
            if (handler != null)
            {
                handler(task, EventArgs.Empty);
            }
        }
    }

    public enum MediaLocationType
    {
        None = 0,
        Install = 1,
        Data = 2,
    }

    [Flags]
    public enum MediaPlaybackControls
    {
        None = 0,
        Pause = 1,
        Stop = 2,
        Seek = 4,
        FastForward = 8,
        Rewind = 16,
        Skip = 32,
        All = 63,
    }

    public enum MediaPlayerOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }

        public MediaLocationType Location { get; set; }

        public MediaPlaybackControls Controls { get; set; }

        public MediaPlayerOrientation Orientation { get; set; }

        public void Show()
        {
            TaskHost.Show(this);
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            TaskHost.Show(this);
        }
    }

    public sealed class ConnectionSettingsTask
    {
        public void Show()
        {
            TaskHost.Show(this);
        }
    }
}
