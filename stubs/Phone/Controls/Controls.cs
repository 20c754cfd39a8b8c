// Stand-in for Silverlight's System.Windows.Controls: the control hierarchy (Control,
// ContentControl, UserControl, panels, text and image elements) with the members the code uses,
// plain stored values, and the events it handles. Content and children become part of the
// element tree (they inherit the data context and are loaded with their parent). No templates,
// rendering or layout.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Markup;
    using System.Windows.Media;

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }

        /// <summary>
        /// IsEnabled is a plain stored value here: it does not follow a disabled parent and raises
        /// no IsEnabledChanged, unlike Silverlight, where a control inside a disabled one is
        /// disabled too.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;

        /// <summary>What the control shows; an element becomes its child.</summary>
        public object Content
        {
            get
            {
                return content;
            }

            set
            {
                if (ReferenceEquals(content, value))
                {
                    return;
                }

                Disown(content);
                content = value;
                Adopt(value);
                OnChanged("Content");
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                var element = content as UIElement;
                return element != null ? new[] { element } : new UIElement[0];
            }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement content;

        /// <summary>The control's one child, its XAML's content.</summary>
        public UIElement Content
        {
            get
            {
                return content;
            }

            set
            {
                Disown(content);
                content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return content != null ? new[] { content } : new UIElement[0]; }
        }
    }

    /// <summary>The children of a panel, in order; each becomes the panel's child.</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            owner.Disown(this[index]);
            base.SetItem(index, item);
            owner.Adopt(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner.Disown(item);
        }

        protected override void ClearItems()
        {
            var items = new List<UIElement>(this);
            base.ClearItems();
            foreach (var item in items)
            {
                owner.Disown(item);
            }
        }
    }

    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection children;

        public Panel()
        {
            children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return children; }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return children; }
        }
    }

    /// <summary>
    /// This Grid places nothing and has no RowDefinitions or ColumnDefinitions, unlike
    /// Silverlight's Grid, which lays its children out in rows and columns.
    /// </summary>
    public class Grid : Panel
    {
    }

    /// <summary>A row of a Grid (no layout: it only exists to be declared).</summary>
    public class RowDefinition : DependencyObject
    {
    }

    /// <summary>
    /// This StackPanel has no Orientation and stacks nothing, unlike Silverlight's.
    /// </summary>
    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        private string text = string.Empty;

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value ?? string.Empty;
                OnChanged("Text");
            }
        }
    }

    /// <summary>
    /// This Image has no Source and shows nothing, unlike Silverlight's Image.
    /// </summary>
    public class Image : FrameworkElement
    {
    }

    /// <summary>
    /// This ProgressBar has no Value, Minimum, Maximum or IsIndeterminate, unlike Silverlight's.
    /// </summary>
    public class ProgressBar : Control
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), null);

        private string text = string.Empty;

        private int selectionStart;

        /// <summary>The text; setting another value raises TextChanged, as typing does.</summary>
        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                value = value ?? string.Empty;
                if (value == text)
                {
                    return;
                }

                text = value;
                selectionStart = Math.Min(selectionStart, text.Length);
                OnChanged("Text");
                OnTextChanged(new TextChangedEventArgs());
            }
        }

        /// <summary>The caret, kept within the text.</summary>
        public int SelectionStart
        {
            get { return selectionStart; }
            set { selectionStart = Math.Max(0, Math.Min(value, text.Length)); }
        }

        /// <summary>The most characters the user may type; 0 means no limit.</summary>
        public int MaxLength { get; set; }

        public event TextChangedEventHandler TextChanged;

        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
            var handler = TextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), null);

        private string password = string.Empty;

        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value ?? string.Empty;
                OnChanged("Password");
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    using System.Collections.Generic;
    using System.Windows.Markup;

    /// <summary>Stand-in for Popup: content shown above the page while IsOpen. Open popups are listed for the host.</summary>
    [ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        private static readonly List<Popup> open = new List<Popup>();

        private UIElement child;

        private bool isOpen;

        /// <summary>The popups open now, in the order they opened.</summary>
        internal static IList<Popup> Open
        {
            get { lock (open) { return open.ToArray(); } }
        }

        public UIElement Child
        {
            get
            {
                return child;
            }

            set
            {
                Disown(child);
                child = value;
                Adopt(value);
            }
        }

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }

            set
            {
                // Opening or closing raises no Opened or Closed event here, unlike Silverlight's
                // Popup.
                isOpen = value;
                lock (open)
                {
                    open.Remove(this);
                    if (value)
                    {
                        open.Add(this);
                    }
                }

                OnChanged("IsOpen");
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return child != null ? new[] { child } : new UIElement[0]; }
        }
    }
}
