// Stand-in for Silverlight's System.Windows.Navigation.NavigationService: a page's handle on the
// frame that shows it.
namespace System.Windows.Navigation
{
    using System.Windows.Controls;

    public sealed class NavigationService
    {
        private readonly Frame frame;

        internal NavigationService(Frame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return frame.CanGoBack; }
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}
