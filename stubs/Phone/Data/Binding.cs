// Stand-in for Silverlight's System.Windows.Data.Binding, BindingMode and BindingExpression, and
// System.Windows.PropertyPath: a binding reads a dotted path from its source (Source or the
// target's data context), follows INotifyPropertyChanged and element changes along the
// path, converts with its converter and sets the target property; TwoWay bindings write the
// target's value back (text boxes when they lose focus, other properties when they change, and
// on UpdateSource()).
namespace System.Windows
{
    /// <summary>The dotted path a binding reads.</summary>
    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path ?? string.Empty;
        }

        public string Path { get; private set; }
    }
}

namespace System.Windows.Data
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Markup;

    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }

    /// <summary>
    /// Carries only Path, Mode, Source, Converter and ConverterParameter. Silverlight's Binding
    /// also has ElementName, RelativeSource, StringFormat, FallbackValue and TargetNullValue, so
    /// here a path can start only at Source or the data context.
    /// </summary>
    public class Binding
    {
        public Binding()
        {
            Mode = BindingMode.OneWay;
            Path = new PropertyPath(string.Empty);
        }

        public Binding(string path)
            : this()
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; }

        public object Source { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }
    }

    /// <summary>A binding at work on one property of one target.</summary>
    public class BindingExpression
    {
        private static readonly object Unset = new object();

        private readonly DependencyObject target;

        private readonly Binding binding;

        private readonly List<Action> listening = new List<Action>();

        private readonly PropertyInfo property;

        private object leaf;

        private string leafMember;

        private bool settingTarget;

        internal BindingExpression(DependencyObject target, string propertyName, Binding binding)
        {
            this.target = target;
            this.binding = binding;
            PropertyName = propertyName;
            // The target is any public instance property found by reflection, whereas Silverlight
            // binds only to dependency properties.
            property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (binding.Mode == BindingMode.TwoWay)
            {
                var element = target as UIElement;
                if (element != null && (propertyName == "Text" || propertyName == "Password"))
                {
                    element.LostFocus += (s, e) => UpdateSource();
                }
                else
                {
                    target.Changed += (s, name) =>
                    {
                        if (name == PropertyName && !settingTarget)
                        {
                            UpdateSource();
                        }
                    };
                }
            }
        }

        /// <summary>The name of the target property.</summary>
        internal string PropertyName { get; private set; }

        /// <summary>Sets the binding on the target and reads it the first time.</summary>
        internal static BindingExpression Set(DependencyObject target, string propertyName, Binding binding)
        {
            var old = target.BindingOf(propertyName);
            if (old != null)
            {
                old.Detach();
                target.Bindings.Remove(old);
            }

            var expression = new BindingExpression(target, propertyName, binding);
            target.Bindings.Add(expression);
            expression.Refresh();
            return expression;
        }

        /// <summary>Writes the target's value to the source property (TwoWay only).</summary>
        public void UpdateSource()
        {
            if (binding.Mode != BindingMode.TwoWay || leaf == null || leafMember == null)
            {
                return;
            }

            var value = property != null ? property.GetValue(target, null) : null;
            var member = leaf.GetType().GetProperty(leafMember, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (member == null || !member.CanWrite)
            {
                return;
            }

            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, member.PropertyType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            }

            member.SetValue(leaf, XamlValues.ConvertTo(value, member.PropertyType), null);
        }

        /// <summary>Reads the source again and sets the target.</summary>
        internal void Refresh()
        {
            Detach();
            var value = Read();
            if (value == Unset)
            {
                value = null;
            }
            else if (binding.Converter != null)
            {
                value = binding.Converter.Convert(value, property != null ? property.PropertyType : typeof(object), binding.ConverterParameter, CultureInfo.CurrentCulture);
            }

            settingTarget = true;
            try
            {
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, XamlValues.ConvertTo(value, property.PropertyType), null);
                }
            }
            finally
            {
                settingTarget = false;
            }
        }

        /// <summary>Stops following the source.</summary>
        internal void Detach()
        {
            foreach (var stop in listening)
            {
                stop();
            }

            listening.Clear();
            leaf = null;
            leafMember = null;
        }

        private object Read()
        {
            object current = Source();
            if (current == Unset)
            {
                return Unset;
            }

            var path = binding.Path != null ? binding.Path.Path.Trim() : string.Empty;
            if (path.Length == 0 || path == ".")
            {
                return current;
            }

            // The path is split only on dots, and each step is read as a plain public property.
            // Indexer steps such as Items[0] and parenthesized attached properties, which
            // Silverlight paths accept, find no member here and yield no value.
            var steps = path.Split('.');
            for (int i = 0; i < steps.Length; i++)
            {
                if (current == null)
                {
                    return Unset;
                }

                var step = steps[i].Trim();
                // Listeners are added whatever the mode, so a OneTime binding here keeps
                // refreshing on later changes, unlike Silverlight, where OneTime reads the source
                // once.
                Listen(current, step);
                if (i == steps.Length - 1)
                {
                    leaf = current;
                    leafMember = step;
                }

                var member = current.GetType().GetProperty(step, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (member == null)
                {
                    return Unset;
                }

                try
                {
                    current = member.GetValue(member.GetGetMethod().IsStatic ? null : current, null);
                }
                catch (TargetInvocationException)
                {
                    return Unset;
                }
            }

            return current;
        }

        /// <summary>Where the path starts: Source, or the data context (a bound DataContext reads the parent's).</summary>
        private object Source()
        {
            if (binding.Source != null)
            {
                return binding.Source;
            }

            var context = target as FrameworkElement;
            if (context != null && PropertyName == "DataContext")
            {
                context = context.Parent as FrameworkElement;
                if (context == null)
                {
                    return Unset;
                }
            }

            context = context ?? target.Mentor;
            if (context == null)
            {
                return Unset;
            }

            return context.DataContext;
        }

        private void Listen(object source, string member)
        {
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member)
                    {
                        Refresh();
                    }
                };
                notifying.PropertyChanged += handler;
                listening.Add(() => notifying.PropertyChanged -= handler);
            }

            var element = source as DependencyObject;
            if (element != null)
            {
                Action<DependencyObject, string> handler = (s, name) =>
                {
                    if (name == member)
                    {
                        Refresh();
                    }
                };
                element.Changed += handler;
                listening.Add(() => element.Changed -= handler);
            }
        }
    }
}
