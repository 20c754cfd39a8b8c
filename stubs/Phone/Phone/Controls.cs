// Stand-in for Microsoft.Phone.Controls (Microsoft.Phone.dll and the toolkit's TransitionFrame):
// the phone's page, with its application bar, and the frames that host pages.
namespace Microsoft.Phone.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        /// <summary>Raised when the user presses Back on this page; setting Cancel keeps the page.</summary>
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            var handler = BackKeyPress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>The hardware Back key on this page (the host calls it before going back).</summary>
        internal void BackKeyPressed(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
    }

    /// <summary>The toolkit's frame with page transitions; without rendering it is a plain frame.</summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}
