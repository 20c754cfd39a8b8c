// Stand-in for Silverlight's System.Windows.Deployment: the application's deployment, whose
// Dispatcher is the UI dispatcher.
namespace System.Windows
{
    public sealed class Deployment : DependencyObject
    {
        private static readonly Deployment current = new Deployment();

        public static Deployment Current
        {
            get { return current; }
        }
    }
}
