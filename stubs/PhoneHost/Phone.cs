// Stand-in for the phone itself: it starts the app as the phone does (a new App on the UI thread,
// then Launching), plays the user's part (taps, typing, selections, the application bar, scrolling,
// the Back key, answering message boxes) and the system's part (deactivation, also when a task or
// a new tile takes the screen, tombstoning, which ends the app's process, activation, closing,
// keeping the app's storage), and tells what the screen holds. PhoneHost's Program drives it from
// standard input; the tests drive it directly.
namespace PhoneHost
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Net.NetworkInformation;
    using Microsoft.Phone.Shell;
    using Microsoft.Phone.Tasks;

    public sealed class Phone : IDisposable
    {
        /// <summary>How long the app must stay quiet (no UI work, no request) to count as settled.</summary>
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);

        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        private static int requestsInFlight;

        private static IDisposable httpListening;

        private readonly SemaphoreSlim answered = new SemaphoreSlim(0);

        private MessageBoxEventArgs box;

        private UIElement focused;

        private bool deactivated;

        /// <summary>What holds the screen while the app is deactivated: the task it showed, or the tile it created (the start screen).</summary>
        private object away;

        /// <summary>
        /// Starts the app. server: the URL of the replacement server (null: GALNETIX_SERVER); offline:
        /// no network; resume: the app comes back from tombstoning, if it was tombstoned, else it is launched.
        /// </summary>
        public Phone(string server, bool offline, bool resume = false)
        {
            // .NET's IsolatedStorageFile keeps the app's files under $XDG_DATA_HOME/IsolatedStorage:
            // pointing it at the phone's storage folder keeps files and settings together.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", IsolatedStorageSettings.StorageRoot);
            PhoneNetwork.UseServer(server);

            DeviceNetworkInformation.IsNetworkAvailable = !offline;
            ListenToRequests();
            MessageBox.Showing += OnMessageBox;
            TaskHost.Shown += OnTask;
            Dispatcher.UnhandledException = OnUnhandled;
            Dispatcher.UI.Invoke(() => App = new Galnetix.App());
            var kept = resume && File.Exists(TombstoneFile) ? XDocument.Load(TombstoneFile).Root : null;
            if (kept == null)
            {
                Post(() => PhoneApplicationService.Current.OnLaunching());
            }
            else
            {
                // A new process: the kept State, Activated, and the frame back on the page left with the page stack behind it.
                File.Delete(TombstoneFile);
                Post(() =>
                {
                    IsolatedStorageSettings.Read(kept.Element("State"), PhoneApplicationService.Current.State);
                    PhoneApplicationService.Current.OnActivated(false);
                    if (kept.Attribute("Page") != null)
                    {
                        App.RootFrame.Restore(kept.Elements("Back").Select(b => new Uri((string)b, UriKind.Relative)), new Uri((string)kept.Attribute("Page"), UriKind.Relative));
                    }
                });
            }

            Settle();
        }

        /// <summary>Where the phone keeps a tombstoned app's State and page stack, beside its storage.</summary>
        private static string TombstoneFile
        {
            get { return Path.Combine(IsolatedStorageSettings.StorageRoot, "__Tombstone.xml"); }
        }

        /// <summary>The running application.</summary>
        public Galnetix.App App { get; private set; }

        /// <summary>Why the app is no longer running (closed, or an exception it left unhandled), or null.</summary>
        public string Ended { get; private set; }

        /// <summary>The page on the screen.</summary>
        public PhoneApplicationPage Page
        {
            get { return App != null ? App.RootFrame.Content as PhoneApplicationPage : null; }
        }

        /// <summary>The message box on the screen, or null.</summary>
        public MessageBoxEventArgs Box
        {
            get { return box; }
        }

        /// <summary>Waits until the app settles: no UI work (or only a message box waiting), no request in flight and no work waiting for a pool thread (a request's completion on its way), for a short while.</summary>
        public void Settle()
        {
            var watch = Stopwatch.StartNew();
            var quietSince = TimeSpan.MinValue;
            while (watch.Elapsed < Patience && Ended == null)
            {
                var quiet = (box != null || Dispatcher.UI.IsIdle) && Volatile.Read(ref requestsInFlight) == 0 && ThreadPool.PendingWorkItemCount == 0;
                if (!quiet)
                {
                    quietSince = TimeSpan.MinValue;
                }
                else if (quietSince == TimeSpan.MinValue)
                {
                    quietSince = watch.Elapsed;
                }
                else if (watch.Elapsed - quietSince >= Quiet)
                {
                    return;
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>Runs one typed command and returns what to print: any complaint, then the screen.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Screen();
            }

            string complaint = null;
            try
            {
                complaint = Command(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                complaint = e.Message;
            }

            return (complaint != null ? "! " + complaint + Environment.NewLine : string.Empty) + Screen();
        }

        private string Command(string verb, string[] args)
        {
            int index;
            if (Ended != null && verb != "show")
            {
                return "the app is not running";
            }

            if (box != null && verb != "ok" && verb != "cancel" && verb != "show")
            {
                return "a message box is open: ok or cancel";
            }

            if (deactivated && verb != "activate" && verb != "back" && verb != "tombstone" && verb != "show")
            {
                return "the app is deactivated: activate or back (or tombstone)";
            }

            switch (verb)
            {
                case "show":
                    return null;
                case "tap":
                    return Need(args, 1) ?? Tap(string.Join(" ", args));
                case "type":
                    return Need(args, 1) ?? Type(args[0], args.Length > 1 ? args[1] : string.Empty);
                case "select":
                    return Need(args, 2) ?? (int.TryParse(args[1], out index) ? Select(args[0], index) : "select NAME INDEX");
                case "item":
                    var rest = args.Length > 1 ? args[1].Split(' ') : new string[0];
                    return Need(args, 2) ?? (int.TryParse(rest[0], out index) ? Item(args[0], index, rest.Length > 1 ? string.Join(" ", rest.Skip(1)) : null) : "item NAME INDEX [CHILD]");
                case "appbar":
                    return Need(args, 1) ?? (int.TryParse(args[0], out index) ? AppBar(index, false) : "appbar INDEX");
                case "menu":
                    return Need(args, 1) ?? (int.TryParse(args[0], out index) ? AppBar(index, true) : "menu INDEX");
                case "enter":
                    return Need(args, 1) ?? Enter(string.Join(" ", args));
                case "scroll":
                    return Need(args, 1) ?? Scroll(args[0]);
                case "back":
                    return Back();
                case "deactivate":
                    return Deactivate();
                case "activate":
                    return Activate();
                case "tombstone":
                    return Tombstone();
                case "close":
                    return Close();
                case "ok":
                    return Answer(MessageBoxResult.OK);
                case "cancel":
                    return Answer(MessageBoxResult.Cancel);
                default:
                    return "commands: show, tap NAME, type NAME TEXT, select NAME INDEX, item NAME INDEX [CHILD], enter NAME, appbar INDEX, menu INDEX, scroll NAME, back, deactivate, activate, tombstone, close, ok, cancel, quit";
            }
        }

        private static string Need(string[] args, int count)
        {
            return args.Length >= count ? null : "missing arguments";
        }

        /// <summary>Taps the named element: it gets the focus if it takes it, Tap bubbles up, a button clicks.</summary>
        public string Tap(string name)
        {
            return Act(name, element => () =>
            {
                MoveFocus(element);
                element.PerformTap();
            });
        }

        /// <summary>Types text into the named text or password box (it gets the focus and keeps it).</summary>
        public string Type(string name, string text)
        {
            return Act(name, element =>
            {
                var textBox = element as TextBox;
                var passwordBox = element as PasswordBox;
                if (textBox == null && passwordBox == null)
                {
                    throw new InvalidOperationException(name + " takes no text");
                }

                return () =>
                {
                    MoveFocus(element);
                    if (textBox != null)
                    {
                        textBox.Text = text;
                        textBox.SelectionStart = textBox.Text.Length;
                    }
                    else
                    {
                        passwordBox.Password = text;
                    }
                };
            });
        }

        /// <summary>Selects the item at the index of the named pivot or list.</summary>
        public string Select(string name, int index)
        {
            return Act(name, element =>
            {
                var selector = element as Selector;
                if (selector == null)
                {
                    throw new InvalidOperationException(name + " has no selection");
                }

                if (index < 0 || index >= selector.ItemContainers.Count)
                {
                    throw new InvalidOperationException(name + " has no item " + index);
                }

                return () => selector.SelectedIndex = index;
            });
        }

        /// <summary>Taps inside the item at the index of the named list: on the named child of its template, or on the item.</summary>
        public string Item(string name, int index, string child)
        {
            return Act(name, element =>
            {
                var items = element as ItemsControl;
                if (items == null || index < 0 || index >= items.ItemContainers.Count)
                {
                    throw new InvalidOperationException(name + " has no item " + index);
                }

                var item = items.ItemContainers[index];
                var target = child != null ? Find(item, child)
                    : Descendants(item).FirstOrDefault(e => e is ButtonBase && e.IsShown) ?? item;
                if (target == null)
                {
                    throw new InvalidOperationException("item " + index + " of " + name + " has no " + child);
                }

                return () =>
                {
                    MoveFocus(target);
                    target.PerformTap();
                };
            });
        }

        /// <summary>Presses Enter in the named element (a text box sends a search, for one).</summary>
        public string Enter(string name)
        {
            return Act(name, element => () => element.OnKeyDown(new KeyEventArgs(Key.Enter)));
        }

        /// <summary>Taps the application bar's button (or menu item) at the index.</summary>
        public string AppBar(int index, bool menu)
        {
            var bar = Page != null ? Page.ApplicationBar as ApplicationBar : null;
            var items = bar == null ? null : menu ? bar.MenuItems : bar.Buttons;
            if (items == null || index < 0 || index >= items.Count)
            {
                return "no application bar " + (menu ? "menu item " : "button ") + index;
            }

            var button = items[index] as ApplicationBarIconButton;
            var item = items[index] as ApplicationBarMenuItem;
            if (button != null && !button.IsEnabled)
            {
                return "'" + button.Text + "' is disabled";
            }

            Post(button != null ? (Action)button.OnClick : item.OnClick);
            Settle();
            return null;
        }

        private static string Label(object entry, int index)
        {
            var button = entry as ApplicationBarIconButton;
            var item = entry as ApplicationBarMenuItem;
            return "[" + index + "] " + (button != null ? button.Text + (button.IsEnabled ? string.Empty : " (disabled)") : item != null ? item.Text : string.Empty);
        }

        /// <summary>Drags the named list (or scroll viewer) to its end: ManipulationCompleted from its scroll viewer.</summary>
        public string Scroll(string name)
        {
            return Act(name, element =>
            {
                var viewer = new[] { element }.Concat(Descendants(element)).OfType<ScrollViewer>().FirstOrDefault();
                return (viewer ?? element).PerformManipulation;
            });
        }

        /// <summary>Presses the Back key: the page may cancel it; else the frame goes back, or the app closes on its first page. Away from the app, it comes back.</summary>
        public string Back()
        {
            if (deactivated)
            {
                return Activate();
            }

            Post(() =>
            {
                MoveFocus(null);
                var page = Page;
                if (page == null || page.PressBack())
                {
                    if (App.RootFrame.CanGoBack)
                    {
                        App.RootFrame.GoBack();
                    }
                    else
                    {
                        Closing();
                    }
                }
            });
            Settle();
            return null;
        }

        /// <summary>The user leaves the app (Start key): its page is navigated from, Deactivated, its settings saved.</summary>
        public string Deactivate()
        {
            if (deactivated)
            {
                return "already deactivated";
            }

            Leave();
            Settle();
            return null;
        }

        private void Leave()
        {
            MoveFocus(null);
            deactivated = true;
            Post(() =>
            {
                App.RootFrame.Deactivate();
                PhoneApplicationService.Current.OnDeactivated();
                IsolatedStorageSettings.ApplicationSettings.Save();
            });
        }

        /// <summary>
        /// The phone ends the deactivated app's process (deactivating it first if needed), keeping its
        /// State and page stack beside its storage, as its settings and files are: PhoneHost ends, and
        /// started with --resume it brings the app back in a new process.
        /// </summary>
        public string Tombstone()
        {
            if (!deactivated)
            {
                Deactivate();
            }

            Dispatcher.UI.Invoke(() =>
            {
                var kept = new XElement("Tombstone", IsolatedStorageSettings.Write("State", PhoneApplicationService.Current.State), App.RootFrame.BackStack.Select(uri => new XElement("Back", uri.OriginalString)));
                if (App.RootFrame.Source != null)
                {
                    kept.Add(new XAttribute("Page", App.RootFrame.Source.OriginalString));
                }

                kept.Save(TombstoneFile);
            });
            Ended = "tombstoned (PhoneHost --resume brings it back)";
            return null;
        }

        /// <summary>The user comes back to the app kept in memory: its page is navigated to again.</summary>
        public string Activate()
        {
            if (!deactivated)
            {
                return "the app is running";
            }

            deactivated = false;
            away = null;
            Post(() =>
            {
                PhoneApplicationService.Current.OnActivated(true);
                App.RootFrame.Reactivate();
            });
            Settle();
            return null;
        }

        /// <summary>The app closes: Closing, its settings saved.</summary>
        public string Close()
        {
            Post(Closing);
            Settle();
            return null;
        }

        private void Closing()
        {
            PhoneApplicationService.Current.OnClosing();
            IsolatedStorageSettings.ApplicationSettings.Save();
            Ended = Ended ?? "closed";
        }

        /// <summary>Answers the message box on the screen.</summary>
        public string Answer(MessageBoxResult result)
        {
            if (box == null)
            {
                return "no message box";
            }

            box.Result = result == MessageBoxResult.Cancel && box.Button == MessageBoxButton.OK ? MessageBoxResult.None : result;
            box = null;
            answered.Release();
            Settle();
            return null;
        }

        public void Dispose()
        {
            MessageBox.Showing -= OnMessageBox;
            TaskHost.Shown -= OnTask;
            Dispatcher.UnhandledException = null;
            if (box != null)
            {
                Answer(MessageBoxResult.Cancel);
            }
        }

        /// <summary>What the screen holds: the page, its named elements, open popups, the application bar, a message box; or the task or start screen that took it.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            if (Ended != null)
            {
                text.AppendLine("the app has ended: " + Ended);
            }
            else if (deactivated)
            {
                text.AppendLine("(the app is deactivated)");
                var tile = away as ShellTile;
                if (tile != null)
                {
                    text.AppendLine("start screen: " + string.Join("  ", ShellTile.ActiveTiles.Select((t, i) => "[" + i + "] " + Quote(t.Data.Title ?? string.Empty) + " " + t.NavigationUri)));
                }
                else if (away != null)
                {
                    var properties = away.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(away)).ToArray();
                    text.AppendLine("task open: " + away.GetType().Name + (properties.Length > 0 ? " " + string.Join(" ", properties) : string.Empty));
                }
            }
            else if (box != null)
            {
                // The UI thread waits in the message box, so the page behind it can be read from here.
                Describe(text);
            }
            else
            {
                Dispatcher.UI.Invoke(() => Describe(text));
            }

            var message = box;
            if (message != null)
            {
                text.AppendLine("message box: " + (string.IsNullOrEmpty(message.Caption) ? string.Empty : message.Caption + ": ") + message.Text
                    + (message.Button == MessageBoxButton.OK ? "   [ok]" : "   [ok] [cancel]"));
            }

            return text.ToString();
        }

        private void Describe(StringBuilder text)
        {
            var page = Page;
            if (page == null)
            {
                text.AppendLine("page: (none)");
                return;
            }

            text.AppendLine("page: " + page.GetType().Name + "   " + App.RootFrame.Source + (App.RootFrame.CanGoBack ? "   (back: " + App.RootFrame.BackStack.Count + ")" : string.Empty));
            foreach (var entry in Walk(page))
            {
                var line = entry.OnScreen ? DescribeElement(entry) : entry.Hidden && entry.Named ? entry.Label + " (" + entry.Element.GetType().Name + ") hidden" : null;
                if (line != null)
                {
                    text.AppendLine("  " + line);
                }
            }

            foreach (var popup in Popup.Open.Where(p => p.Parent == null))
            {
                text.AppendLine("  popup: " + Quote(TextOf(popup)));
            }

            var bar = page.ApplicationBar as ApplicationBar;
            if (bar != null)
            {
                var parts = new List<string>();
                if (bar.Buttons.Count > 0)
                {
                    parts.Add(string.Join("  ", bar.Buttons.Cast<object>().Select(Label)));
                }

                if (bar.MenuItems.Count > 0)
                {
                    parts.Add("menu: " + string.Join("  ", bar.MenuItems.Cast<object>().Select(Label)));
                }

                text.AppendLine("  app bar: " + string.Join("   ", parts));
            }
        }

        /// <summary>An element's line on the screen, or null when it shows nothing of its own.</summary>
        private static string DescribeElement(Entry entry)
        {
            var element = entry.Element;
            var kind = entry.Label + " (" + element.GetType().Name + ")";
            var pivot = element as Pivot;
            var items = element as ItemsControl;
            var button = element as ButtonBase;
            var toggle = element as ToggleButton;
            var textBlock = element as TextBlock;
            if (pivot != null)
            {
                return kind + (pivot.Title is string ? " " + Quote((string)pivot.Title) : string.Empty) + " SelectedIndex=" + pivot.SelectedIndex + ": "
                    + string.Join("  ", pivot.ItemContainers.Select((item, i) => "[" + i + "] " + Quote(Convert.ToString((item as PivotItem)?.Header, CultureInfo.CurrentCulture) ?? string.Empty)));
            }

            if (items != null)
            {
                var shown = items.ItemContainers;
                var selector = items as Selector;
                return kind + (selector != null && selector.SelectedIndex >= 0 ? " SelectedIndex=" + selector.SelectedIndex : string.Empty) + " " + shown.Count + " items"
                    + (shown.Count > 0 ? ": " + string.Join(", ", shown.Take(3).Select(i => Quote(TextOf(i)))) + (shown.Count > 3 ? ", ..." : string.Empty) : string.Empty);
            }

            if (button != null)
            {
                return kind + " " + Quote(TextOf(button)) + (toggle != null ? " IsChecked=" + toggle.IsChecked : string.Empty) + (button.IsEnabled ? string.Empty : " (disabled)");
            }

            if (element is TextBox)
            {
                return kind + " Text=" + Quote(((TextBox)element).Text);
            }

            if (element is PasswordBox)
            {
                return kind + " Password=" + new string('*', ((PasswordBox)element).Password.Length);
            }

            if (textBlock != null)
            {
                return textBlock.Text.Length == 0 ? (entry.Named ? kind + " \"\"" : null) : (entry.Named ? kind + " " : string.Empty) + Quote(textBlock.Text);
            }

            return null;
        }

        private static string Quote(string text)
        {
            text = text.Replace("\n", " ").Replace("\r", string.Empty);
            return "\"" + (text.Length > 60 ? text.Substring(0, 57) + "..." : text) + "\"";
        }

        /// <summary>The texts an element shows, joined.</summary>
        private static string TextOf(object item)
        {
            var element = item as UIElement;
            if (element == null)
            {
                return Convert.ToString(item, CultureInfo.CurrentCulture);
            }

            var texts = new[] { element }.Concat(Descendants(element))
                .Where(e => e.IsShown)
                .Select(e => e is TextBlock ? ((TextBlock)e).Text : e is TextBox ? ((TextBox)e).Text : e is ContentControl && ((ContentControl)e).Content is string ? (string)((ContentControl)e).Content : null)
                .Where(t => !string.IsNullOrEmpty(t));
            return string.Join(" | ", texts);
        }

        private static IEnumerable<UIElement> Descendants(UIElement element)
        {
            foreach (var child in element.VisualChildren)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The elements under the root in document order, each with the name the commands take: its
        /// x:Name, else its type and number among the elements of that type ("Button#3"). The walk
        /// stays out of the items of item controls (the item command reaches them), except a pivot's
        /// tabs, of which only the selected one is on the screen.
        /// </summary>
        private static List<Entry> Walk(UIElement root)
        {
            var entries = new List<Entry>();
            var counts = new Dictionary<string, int>();
            Walk(root, true, entries, counts);
            return entries;
        }

        private static void Walk(UIElement parent, bool onScreen, List<Entry> entries, Dictionary<string, int> counts)
        {
            var pivot = parent as Pivot;
            var popup = parent as Popup;
            onScreen = onScreen && (popup == null || popup.IsOpen);
            var children = parent is ItemsControl ? (pivot != null ? pivot.ItemContainers : new List<UIElement>()) : parent.VisualChildren;
            int index = 0;
            foreach (var child in children)
            {
                var shown = onScreen && child.Visibility == Visibility.Visible && (pivot == null || index++ == pivot.SelectedIndex);
                var type = child.GetType().Name;
                int count;
                counts.TryGetValue(type, out count);
                counts[type] = ++count;
                var name = (child as FrameworkElement)?.Name;
                entries.Add(new Entry
                {
                    Element = child,
                    Label = string.IsNullOrEmpty(name) ? type + "#" + count : name,
                    Named = !string.IsNullOrEmpty(name),
                    OnScreen = shown,
                    Hidden = onScreen && child.Visibility != Visibility.Visible,
                });
                Walk(child, shown, entries, counts);
            }
        }

        /// <summary>
        /// Finds the named element and checks the command on the UI thread, then gives the user's
        /// input to the app there (where input arrives, so what it throws goes to the app) and waits
        /// for the app to settle.
        /// </summary>
        private string Act(string name, Func<UIElement, Action> input)
        {
            Action action = null;
            string complaint = null;
            Dispatcher.UI.Invoke(() =>
            {
                var element = Page == null ? null : Find(Page, name) ?? Popup.Open.Select(p => Find(p, name)).FirstOrDefault(e => e != null);
                if (element == null)
                {
                    complaint = "nothing named " + name + " on the screen";
                    return;
                }

                try
                {
                    action = input(element);
                }
                catch (InvalidOperationException e)
                {
                    complaint = e.Message;
                }
            });
            if (complaint != null)
            {
                return complaint;
            }

            Post(action);
            Settle();
            return null;
        }

        /// <summary>
        /// The element on the screen that a command names: by x:Name or "Type#n" label (see Walk),
        /// else the button whose content is the text.
        /// </summary>
        private static UIElement Find(UIElement root, string name)
        {
            var entries = Walk(root).Where(e => e.OnScreen).ToList();
            var found = entries.FirstOrDefault(e => e.Label == name)
                ?? entries.FirstOrDefault(e => e.Element is ButtonBase && TextOf(e.Element) == name);
            return found != null ? found.Element : null;
        }

        private sealed class Entry
        {
            public UIElement Element;

            public string Label;

            public bool Named;

            public bool OnScreen;

            public bool Hidden;
        }

        /// <summary>Focus moves to the element if it is a control; the element that had it loses it.</summary>
        private void MoveFocus(UIElement element)
        {
            if (element == focused)
            {
                return;
            }

            var left = focused;
            focused = element is Control ? element : null;
            if (left != null)
            {
                left.OnLostFocus(new RoutedEventArgs());
            }

            if (focused != null)
            {
                focused.OnGotFocus(new RoutedEventArgs());
            }
        }

        private static void Post(Action action)
        {
            Dispatcher.UI.BeginInvoke(action);
        }

        /// <summary>A message box is shown (on the thread that shows it): it waits for ok or cancel.</summary>
        private void OnMessageBox(object sender, MessageBoxEventArgs e)
        {
            box = e;
            answered.Wait();
        }

        /// <summary>A task (or a new tile: the start screen) takes the screen, on the UI thread that shows it: the app is deactivated.</summary>
        private void OnTask(object task, EventArgs e)
        {
            away = task;
            if (!deactivated)
            {
                Leave();
            }
        }

        /// <summary>An exception the app left unhandled ends it, as on the phone.</summary>
        private void OnUnhandled(Exception e)
        {
            Ended = e.GetType().Name + (e.GetType().Name == "QuitException" ? " (the app quit)" : ": " + e.Message);
            if (e.GetType().Name != "QuitException")
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>Counts the HTTP requests in flight, from the diagnostics of .NET's HTTP handler.</summary>
        private static void ListenToRequests()
        {
            if (httpListening != null)
            {
                return;
            }

            httpListening = DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                        {
                            Interlocked.Increment(ref requestsInFlight);
                        }
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                        {
                            Interlocked.Decrement(ref requestsInFlight);
                        }
                    }), (name, a, b) => true);
                }
            }));
        }

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> next;

            public Observer(Action<T> next)
            {
                this.next = next;
            }

            public void OnNext(T value)
            {
                next(value);
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
