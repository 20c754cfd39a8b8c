// Stand-in for Microsoft.Phone.Controls (Microsoft.Phone.dll and the toolkit's TransitionFrame):
// the phone's page, with its application bar and the Back key, and the frames that host pages.
namespace Microsoft.Phone.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>The Back key was pressed; setting Cancel keeps the page.</summary>
        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            var handler = BackKeyPress;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>Tells the page of the Back key; true when it let the key go on (not cancelled).</summary>
        internal bool PressBack()
        {
            var e = new CancelEventArgs();
            OnBackKeyPress(e);
            return !e.Cancel;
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
