// Stand-in for Silverlight's System.Windows.Controls: the control hierarchy (Control,
// ContentControl, UserControl, panels, text and image elements) with the members the code uses,
// plain stored values, and the events it handles. No templates, rendering or layout.
namespace System.Windows.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows.Markup;
    using System.Windows.Media;

    public class Control : FrameworkElement
    {
        private bool isEnabled = true;

        /// <summary>A disabled control takes no input (a disabled button does not click).</summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public Brush Background { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    /// <summary>The children of a panel, in order.</summary>
    public sealed class UIElementCollection : Collection<UIElement>
    {
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection children = new UIElementCollection();

        public UIElementCollection Children
        {
            get { return children; }
        }
    }

    public class Grid : Panel
    {
    }

    /// <summary>A row of a Grid (no layout: it only exists to be declared).</summary>
    public class RowDefinition : DependencyObject
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; }
        }
    }

    public class Image : FrameworkElement
    {
    }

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
        private string password = string.Empty;

        public string Password
        {
            get { return password; }
            set { password = value ?? string.Empty; }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    using System.Windows.Markup;

    /// <summary>Stand-in for Popup: content shown above the page while IsOpen.</summary>
    [ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        public UIElement Child { get; set; }

        public bool IsOpen { get; set; }
    }
}
