// Stand-in for Silverlight's System.Windows.DependencyObject, DependencyProperty and PropertyMetadata:
// a per-instance value store keyed by registered properties, the one UI dispatcher, the bindings
// that target the object, the attached values XAML gives it, and a change notice that bindings
// listen to.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Windows.Threading;

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            DefaultValue = metadata != null ? metadata.DefaultValue
                : (propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null);
        }

        public string Name { get; private set; }

        public Type PropertyType { get; private set; }

        public Type OwnerType { get; private set; }

        public object DefaultValue { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        private List<BindingExpression> bindings;

        private Dictionary<string, object> attached;

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }

        /// <summary>Raised with a property's name when its value changes (bindings listen to it).</summary>
        internal event Action<DependencyObject, string> Changed;

        /// <summary>The bindings whose target is this object.</summary>
        internal List<BindingExpression> Bindings
        {
            get { return bindings ?? (bindings = new List<BindingExpression>()); }
        }

        /// <summary>The element whose data context bindings on this object read, when it is no element itself (e.g. a trigger action).</summary>
        internal FrameworkElement Mentor { get; set; }

        /// <summary>Attached properties XAML sets that no owner type takes (e.g. "Grid.Row"), kept as written.</summary>
        internal Dictionary<string, object> AttachedValues
        {
            get { return attached ?? (attached = new Dictionary<string, object>()); }
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
            OnChanged(dp.Name);
        }

        /// <summary>Tells the bindings that listen that the property's value changed.</summary>
        internal void OnChanged(string propertyName)
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }

        /// <summary>The binding that sets the property, or null.</summary>
        internal BindingExpression BindingOf(string propertyName)
        {
            if (bindings == null)
            {
                return null;
            }

            return bindings.Find(b => b.PropertyName == propertyName);
        }
    }
}
