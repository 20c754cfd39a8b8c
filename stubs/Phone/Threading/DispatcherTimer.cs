// Stand-in for Silverlight's System.Windows.Threading.DispatcherTimer: a timer whose Tick runs on
// the UI dispatcher, every Interval while started.
namespace System.Windows.Threading
{
    using System.Threading;

    public class DispatcherTimer
    {
        private readonly object gate = new object();

        private Timer timer;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled
        {
            get { lock (gate) { return timer != null; } }
        }

        public event EventHandler Tick;

        public void Start()
        {
            lock (gate)
            {
                if (timer != null)
                {
                    timer.Dispose();
                }

                timer = new Timer(state => Dispatcher.UI.BeginInvoke(OnTick), null, Interval, Interval);
            }
        }

        private void OnTick()
        {
            var handler = Tick;
            if (IsEnabled && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            lock (gate)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }
    }
}
