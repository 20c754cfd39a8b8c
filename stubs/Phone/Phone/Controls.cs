// Stand-in for Microsoft.Phone.Controls (Microsoft.Phone.dll and the toolkit's TransitionFrame):
// the phone's page, with its application bar, and the frames that host pages.
namespace Microsoft.Phone.Controls
{
    using System.Windows.Controls;
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
    }

    public class PhoneApplicationFrame : Frame
    {
    }

    /// <summary>The toolkit's frame with page transitions; without rendering it is a plain frame.</summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }
}
