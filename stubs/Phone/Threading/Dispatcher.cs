// Stand-in for Silverlight's System.Windows.Threading.Dispatcher: one UI thread that runs queued
// work first in, first out. Work may be queued from any thread; it always runs later, never inline.
// The UI thread carries a SynchronizationContext that posts to the same queue, so completions of
// BackgroundWorker and async code come back to it. An exception that escapes queued work goes to the
// application's UnhandledException; unhandled there, it ends the application (the host is told).
namespace System.Windows.Threading
{
    using System.Collections.Concurrent;
    using System.Threading;

    public sealed class DispatcherOperation
    {
    }

    public sealed class Dispatcher
    {
        private static readonly Dispatcher ui = new Dispatcher();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        private readonly Thread thread;

        private int busy;

        private Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        /// <summary>The UI dispatcher shared by every element.</summary>
        public static Dispatcher UI
        {
            get { return ui; }
        }

        /// <summary>Told of an exception that escaped queued work and that the application left unhandled, which ends the application on the phone (the host stops it).</summary>
        public static Action<Exception> UnhandledException { get; set; }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            Interlocked.Increment(ref busy);
            queue.Add(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        /// <summary>Runs a function on the UI thread and waits for its result (for the host and tests).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (CheckAccess())
            {
                return func();
            }

            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                BeginInvoke(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                throw new InvalidOperationException(error.Message, error);
            }

            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        /// <summary>Whether no queued work is waiting or running.</summary>
        public bool IsIdle
        {
            get { return Volatile.Read(ref busy) == 0; }
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Fail(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        private static void Fail(Exception e)
        {
            try
            {
                if (Application.OnUnhandledException(e))
                {
                    return;
                }
            }
            catch (Exception inHandler)
            {
                e = inHandler;
            }

            var handler = UnhandledException;
            if (handler != null)
            {
                handler(e);
            }
            else
            {
                Console.Error.WriteLine(e);
            }
        }

        private sealed class DispatcherSynchronizationContext : SynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                dispatcher.BeginInvoke(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                dispatcher.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
