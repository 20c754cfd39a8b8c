// Stand-in for Silverlight's System.Windows.Data.Binding and BindingExpression: the description of
// a binding (path, source, mode, converter) and the live binding of one element property, which
// can push the element's value back to its source (UpdateSource).
namespace System.Windows.Data
{
    using System.Globalization;
    using System.Reflection;

    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public class Binding
    {
        public Binding()
        {
            Mode = BindingMode.OneWay;
        }

        public Binding(string path)
            : this()
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; }

        /// <summary>The object the path starts from; null means the element's DataContext.</summary>
        public object Source { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }
    }

    public class BindingExpression
    {
        private readonly FrameworkElement target;

        private readonly DependencyProperty property;

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }

        /// <summary>
        /// Writes the element's current value to the source property at the end of the path (the
        /// last step of a dotted path, on the object the steps before it lead to).
        /// </summary>
        public void UpdateSource()
        {
            object source = ParentBinding.Source ?? target.DataContext;
            string path = ParentBinding.Path == null ? string.Empty : ParentBinding.Path.Path;
            string[] steps = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (source == null || steps.Length == 0)
            {
                return;
            }

            for (int i = 0; i < steps.Length - 1 && source != null; i++)
            {
                PropertyInfo step = source.GetType().GetProperty(steps[i]);
                source = step == null ? null : step.GetValue(source, null);
            }

            PropertyInfo last = source == null ? null : source.GetType().GetProperty(steps[steps.Length - 1]);
            PropertyInfo own = target.GetType().GetProperty(property.Name);
            if (last == null || !last.CanWrite || own == null)
            {
                return;
            }

            object value = own.GetValue(target, null);
            if (ParentBinding.Converter != null)
            {
                value = ParentBinding.Converter.ConvertBack(value, last.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            }

            last.SetValue(source, value, null);
        }
    }
}
