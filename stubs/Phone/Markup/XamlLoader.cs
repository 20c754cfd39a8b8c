// Stand-in for Silverlight's XAML parser (System.Windows.Markup): what Application.LoadComponent
// and DataTemplate.LoadContent use to build an element tree from XAML. Element types come from the
// xmlns (the presentation namespace stands for the System.Windows namespaces; clr-namespace:X;assembly=Y
// for X in any loaded assembly); attributes and property elements are set by reflection with plain
// string conversion; children go to the content property; x:Name goes into the root's name scope;
// events are hooked to the root's methods by name; x:Key resources, {StaticResource}, {Binding};
// Interaction.Triggers; DataTemplate content is kept as XAML and built per use. Attached
// properties that no owner type takes, and properties the stand-in's types lack (layout and
// styling), are kept plainly on the element or skipped.
namespace System.Windows.Markup
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Data;
    using System.Windows.Interactivity;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>XAML that cannot be built.</summary>
    public class XamlParseException : Exception
    {
        /// <summary>
        /// The line number is carried only inside the message text, while Silverlight's
        /// XamlParseException also exposes LineNumber and LinePosition properties.
        /// </summary>
        public XamlParseException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    /// <summary>Plain conversions of XAML strings and bound values to a property's type.</summary>
    internal static class XamlValues
    {
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var text = value as string;
            if (text != null)
            {
                return FromString(text, type);
            }

            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            return value;
        }

        internal static object FromString(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return text.Length == 0 ? null : FromString(text, underlying);
            }

            text = text.Trim();
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }

            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }

            var constructor = type.GetConstructor(new[] { typeof(string) });
            if (constructor != null)
            {
                return constructor.Invoke(new object[] { text });
            }

            return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }

    /// <summary>Builds elements from XAML for one root: the root's name scope, event handlers and resources in reach.</summary>
    internal sealed class XamlLoader
    {
        internal const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private const string CompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        /// <summary>The CLR namespaces the presentation xmlns stands for.</summary>
        private static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Documents",
            "System.Windows.Data", "System.Windows.Input", "System.Windows.Navigation",
        };

        private static readonly Dictionary<string, Type> XamlTypes = new Dictionary<string, Type>
        {
            { "String", typeof(string) }, { "Int32", typeof(int) }, { "Double", typeof(double) }, { "Boolean", typeof(bool) }, { "Object", typeof(object) },
        };

        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        private readonly object eventTarget;

        private readonly Dictionary<string, object> names;

        private readonly List<IDictionary> scopes;

        private XamlLoader(object eventTarget, Dictionary<string, object> names, IEnumerable<IDictionary> scopes)
        {
            this.eventTarget = eventTarget;
            this.names = names;
            this.scopes = new List<IDictionary>(scopes);
        }

        /// <summary>Builds the XAML at the URI ("/Assembly;component/Path.xaml") on the component.</summary>
        internal static void LoadComponent(object component, Uri uri)
        {
            Load(component, Read(uri, component.GetType().Assembly));
        }

        /// <summary>Builds the XAML document on the component.</summary>
        internal static void Load(object component, XDocument xaml)
        {
            var element = component as FrameworkElement;
            var loader = new XamlLoader(component, element != null ? element.NameScope : new Dictionary<string, object>(), Enumerable.Empty<IDictionary>());
            loader.Fill(component, xaml.Root);
        }

        /// <summary>The XAML of a component URI; a URI with no ";component/" names a path in the given assembly.</summary>
        internal static XDocument Read(Uri uri, Assembly assembly)
        {
            var text = uri.OriginalString.Split('?')[0];
            var marker = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string path;
            if (marker >= 0)
            {
                var name = text.Substring(0, marker).TrimStart('/');
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
                path = text.Substring(marker + ";component/".Length);
            }
            else
            {
                path = text.TrimStart('/');
            }

            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new IOException("No XAML " + path + " in " + assembly.GetName().Name);
                }

                return XDocument.Load(stream, LoadOptions.SetLineInfo);
            }
        }

        /// <summary>The x:Class type of a XAML document, or null.</summary>
        internal static Type ClassOf(XDocument xaml, Assembly assembly)
        {
            var name = (string)xaml.Root.Attribute(XName.Get("Class", XamlNamespace));
            return name == null ? null : assembly.GetType(name.Trim()) ?? FindType(name.Trim());
        }

        /// <summary>Builds a template's content with its own name scope, in the context it was defined in.</summary>
        internal FrameworkElement LoadTemplate(XElement template)
        {
            var loader = new XamlLoader(eventTarget, new Dictionary<string, object>(), scopes);
            var content = template.Elements().FirstOrDefault(e => !loader.Ignored(e) && !e.Name.LocalName.Contains("."));
            if (content == null)
            {
                return null;
            }

            var root = loader.Build(content) as FrameworkElement;
            if (root != null)
            {
                foreach (var pair in loader.names)
                {
                    root.NameScope[pair.Key] = pair.Value;
                }
            }

            return root;
        }

        private static Type FindType(string fullName)
        {
            lock (TypeCache)
            {
                Type type;
                if (TypeCache.TryGetValue(fullName, out type))
                {
                    return type;
                }

                type = typeof(XamlLoader).Assembly.GetType(fullName);
                if (type == null)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(fullName);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }

                if (type != null)
                {
                    TypeCache[fullName] = type;
                }

                return type;
            }
        }

        private static Type ResolveType(XName name)
        {
            var ns = name.NamespaceName;
            if (ns == PresentationNamespace)
            {
                return PresentationClrNamespaces.Select(clr => FindType(clr + "." + name.LocalName)).FirstOrDefault(t => t != null);
            }

            if (ns == XamlNamespace)
            {
                Type type;
                return XamlTypes.TryGetValue(name.LocalName, out type) ? type : null;
            }

            if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                // The assembly= part is dropped and the type is sought in every assembly already
                // loaded. A type whose assembly is not loaded yet is therefore not found here,
                // while Silverlight loads the named assembly.
                var clr = ns.Substring("clr-namespace:".Length).Split(';')[0].Trim();
                return FindType(clr + "." + name.LocalName);
            }

            return null;
        }

        private static XamlParseException Error(XObject at, string message, Exception inner = null)
        {
            var line = at as IXmlLineInfo;
            var where = line != null && line.HasLineInfo() ? " (line " + line.LineNumber + ")" : string.Empty;
            return new XamlParseException(message + where, inner);
        }

        private bool Ignored(XElement element)
        {
            return IsIgnorable(element, element.Name.NamespaceName);
        }

        private static bool IsIgnorable(XElement element, string ns)
        {
            if (ns.Length == 0 || ns == PresentationNamespace || ns == XamlNamespace || ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                return false;
            }

            if (ns == CompatibilityNamespace)
            {
                return true;
            }

            for (var e = element; e != null; e = e.Parent)
            {
                var ignorable = (string)e.Attribute(XName.Get("Ignorable", CompatibilityNamespace));
                if (ignorable != null && ignorable.Split(' ').Any(prefix => prefix.Length > 0 && e.GetNamespaceOfPrefix(prefix) == XNamespace.Get(ns)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Creates the object an element stands for and fills it.</summary>
        private object Build(XElement element)
        {
            var type = ResolveType(element.Name);
            if (type == null)
            {
                throw Error(element, "Unknown XAML element " + element.Name);
            }

            if (typeof(DataTemplate).IsAssignableFrom(type))
            {
                var template = (DataTemplate)Activator.CreateInstance(type);
                template.Xaml = element;
                template.Loader = new XamlLoader(eventTarget, names, scopes);
                return template;
            }

            if (type == typeof(string) || type.IsPrimitive || type.IsEnum)
            {
                return XamlValues.FromString(element.Value, type);
            }

            object instance;
            try
            {
                instance = Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                throw Error(element, "Cannot create " + type.FullName, e is TargetInvocationException ? e.InnerException : e);
            }

            Fill(instance, element);
            return instance;
        }

        /// <summary>Sets the element's attributes, property elements and children on the instance.</summary>
        private void Fill(object instance, XElement element)
        {
            var resources = instance is FrameworkElement ? ((FrameworkElement)instance).Resources
                : instance is Application ? ((Application)instance).Resources : instance as IDictionary;
            if (resources != null)
            {
                scopes.Add(resources);
            }

            try
            {
                foreach (var attribute in element.Attributes())
                {
                    SetAttribute(instance, element, attribute);
                }

                var text = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0 && !element.HasElements)
                {
                    var content = ContentProperty(instance.GetType()) ?? FindProperty(instance.GetType(), "Text");
                    if (content != null)
                    {
                        Assign(instance, content, XamlValues.FromString(text, content.PropertyType), element);
                    }
                }

                foreach (var child in element.Elements())
                {
                    if (Ignored(child))
                    {
                        continue;
                    }

                    if (child.Name.LocalName.Contains("."))
                    {
                        SetPropertyElement(instance, child);
                    }
                    else
                    {
                        AddContent(instance, Build(child), child);
                    }
                }
            }
            finally
            {
                if (resources != null)
                {
                    scopes.RemoveAt(scopes.Count - 1);
                }
            }
        }

        private void SetAttribute(object instance, XElement element, XAttribute attribute)
        {
            if (attribute.IsNamespaceDeclaration)
            {
                return;
            }

            var ns = attribute.Name.NamespaceName;
            var local = attribute.Name.LocalName;
            if (ns == XamlNamespace)
            {
                if (local == "Name")
                {
                    Register(attribute.Value, instance);
                }

                return;
            }

            if (ns.Length > 0 && IsIgnorable(element, ns))
            {
                return;
            }

            var dot = local.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(XName.Get(local.Substring(0, dot), ns.Length > 0 ? ns : element.GetDefaultNamespace().NamespaceName));
                var name = local.Substring(dot + 1);
                if (owner != null && owner.IsInstanceOfType(instance))
                {
                    SetMember(instance, name, attribute);
                }
                else
                {
                    SetAttached(instance, owner, local, Evaluate(attribute.Value, typeof(object), attribute));
                }

                return;
            }

            if (local == "Name")
            {
                Register(attribute.Value, instance);
            }

            SetMember(instance, local, attribute);
        }

        private void Register(string name, object instance)
        {
            names[name.Trim()] = instance;
            var element = instance as FrameworkElement;
            if (element != null)
            {
                element.Name = name.Trim();
            }
        }

        /// <summary>Sets a property or hooks an event named by an attribute.</summary>
        private void SetMember(object instance, string name, XAttribute attribute)
        {
            var type = instance.GetType();
            var evt = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (evt != null)
            {
                Hook(instance, evt, attribute.Value.Trim(), attribute);
                return;
            }

            var property = FindProperty(type, name);
            if (property == null)
            {
                var plain = instance as DependencyObject;
                if (plain != null)
                {
                    // An attribute that names no property or event is stored as its raw string
                    // instead of being rejected, whereas Silverlight's parser throws
                    // XamlParseException for an unknown attribute.
                    plain.AttachedValues[name] = attribute.Value;
                }

                return;
            }

            Assign(instance, property, Evaluate(attribute.Value, property.PropertyType, attribute), attribute);
        }

        private void Hook(object instance, EventInfo evt, string handler, XObject at)
        {
            for (var type = eventTarget.GetType(); type != null; type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.Name == handler))
                {
                    var hook = Delegate.CreateDelegate(evt.EventHandlerType, eventTarget, method, false);
                    if (hook != null)
                    {
                        evt.AddEventHandler(instance, hook);
                        return;
                    }
                }
            }

            throw Error(at, "No handler " + handler + " for " + evt.Name + " on " + eventTarget.GetType().FullName);
        }

        /// <summary>Sets an attached property through its owner's static setter, or keeps it plainly on the element.</summary>
        private static void SetAttached(object instance, Type owner, string qualifiedName, object value)
        {
            var name = qualifiedName.Substring(qualifiedName.IndexOf('.') + 1);
            var setter = owner != null ? owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) : null;
            if (setter != null && setter.GetParameters().Length == 2 && setter.GetParameters()[0].ParameterType.IsInstanceOfType(instance))
            {
                setter.Invoke(null, new[] { instance, XamlValues.ConvertTo(value, setter.GetParameters()[1].ParameterType) });
                return;
            }

            var plain = instance as DependencyObject;
            if (plain != null)
            {
                plain.AttachedValues[qualifiedName] = value;
            }
        }

        private void SetPropertyElement(object instance, XElement element)
        {
            var local = element.Name.LocalName;
            var dot = local.IndexOf('.');
            var owner = ResolveType(XName.Get(local.Substring(0, dot), element.Name.NamespaceName));
            var name = local.Substring(dot + 1);
            var children = element.Elements().Where(e => !Ignored(e)).ToList();
            if (owner == typeof(Interaction) && name == "Triggers")
            {
                var triggers = Interaction.GetTriggers((DependencyObject)instance);
                foreach (var child in children)
                {
                    triggers.Add((TriggerBase)Build(child));
                }

                return;
            }

            var property = owner != null && owner.IsInstanceOfType(instance) ? FindProperty(instance.GetType(), name) : null;
            if (property == null)
            {
                var values = children.Select(Build).ToList();
                SetAttached(instance, owner, local, values.Count == 1 ? values[0] : values);
                return;
            }

            var current = property.CanRead && property.GetIndexParameters().Length == 0 ? property.GetValue(instance, null) : null;
            var dictionary = current as IDictionary;
            if (dictionary != null)
            {
                foreach (var child in children)
                {
                    if (ResolveType(child.Name) == typeof(ResourceDictionary))
                    {
                        Fill(dictionary, child);
                    }
                    else
                    {
                        AddResource(dictionary, child);
                    }
                }

                return;
            }

            if (children.Count == 0)
            {
                Assign(instance, property, XamlValues.FromString(element.Value, property.PropertyType), element);
                return;
            }

            var list = current as IList;
            foreach (var child in children)
            {
                var value = Build(child);
                if (list != null && !(children.Count == 1 && property.CanWrite && property.PropertyType.IsInstanceOfType(value)))
                {
                    list.Add(value);
                }
                else
                {
                    Assign(instance, property, value, child);
                }
            }
        }

        private void AddResource(IDictionary dictionary, XElement child)
        {
            var value = Build(child);
            object key = (string)child.Attribute(XName.Get("Key", XamlNamespace)) ?? (string)child.Attribute(XName.Get("Name", XamlNamespace));
            // A resource with neither x:Key nor x:Name is keyed by its own type, so an unkeyed
            // Style lands under typeof(Style). Silverlight instead keys an implicit Style by its
            // TargetType.
            dictionary[key ?? value.GetType()] = value;
        }

        private void AddContent(object instance, object value, XElement child)
        {
            var dictionary = instance as IDictionary;
            if (dictionary != null)
            {
                object key = (string)child.Attribute(XName.Get("Key", XamlNamespace)) ?? (string)child.Attribute(XName.Get("Name", XamlNamespace));
                dictionary[key ?? value.GetType()] = value;
                return;
            }

            var content = ContentProperty(instance.GetType());
            if (content == null)
            {
                var own = instance as IList;
                if (own == null)
                {
                    throw Error(child, instance.GetType().Name + " takes no content");
                }

                own.Add(value);
                return;
            }

            var list = content.GetValue(instance, null) as IList;
            if (list != null && !(content.CanWrite && content.PropertyType.IsInstanceOfType(value)))
            {
                list.Add(value);
            }
            else
            {
                Assign(instance, content, value, child);
            }
        }

        /// <summary>Sets a property to a value: a Binding becomes a binding, anything else is converted to the property's type.</summary>
        private void Assign(object instance, PropertyInfo property, object value, XObject at)
        {
            var binding = value as Binding;
            if (binding != null && property.PropertyType != typeof(Binding))
            {
                var target = instance as DependencyObject;
                if (target == null)
                {
                    throw Error(at, "A binding needs a DependencyObject: " + instance.GetType().Name + "." + property.Name);
                }

                // Any public CLR property can be bound here, because BindingExpression sets it by
                // reflection. Silverlight accepts a Binding only on a dependency property.
                BindingExpression.Set(target, property.Name, binding);
                return;
            }

            if (!property.CanWrite)
            {
                throw Error(at, property.DeclaringType.Name + "." + property.Name + " cannot be set");
            }

            try
            {
                property.SetValue(instance, XamlValues.ConvertTo(value, property.PropertyType), null);
            }
            catch (Exception e)
            {
                throw Error(at, "Cannot set " + property.DeclaringType.Name + "." + property.Name + " to " + value, e is TargetInvocationException ? e.InnerException : e);
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }

            return null;
        }

        private static PropertyInfo ContentProperty(Type type)
        {
            var attribute = (ContentPropertyAttribute)Attribute.GetCustomAttribute(type, typeof(ContentPropertyAttribute), true);
            if (attribute != null)
            {
                return FindProperty(type, attribute.Name);
            }

            return new[] { "Children", "Items", "Content", "Child" }.Select(n => FindProperty(type, n)).FirstOrDefault(p => p != null);
        }

        /// <summary>A markup extension's value, or the string converted to the type.</summary>
        private object Evaluate(string text, Type type, XObject at)
        {
            if (text.StartsWith("{}", StringComparison.Ordinal))
            {
                return text.Substring(2);
            }

            if (!text.StartsWith("{", StringComparison.Ordinal))
            {
                try
                {
                    return XamlValues.FromString(text, type);
                }
                catch (Exception e)
                {
                    throw Error(at, "Cannot read '" + text + "' as " + type.Name, e);
                }
            }

            var inner = text.Trim().Substring(1, text.Trim().Length - 2).Trim();
            var space = inner.IndexOfAny(new[] { ' ', ',' });
            var kind = space < 0 ? inner : inner.Substring(0, space);
            var arguments = Split(space < 0 ? string.Empty : inner.Substring(space + 1));
            kind = kind.Contains(":") ? kind.Substring(kind.IndexOf(':') + 1) : kind;
            switch (kind)
            {
                case "StaticResource":
                    return Lookup(arguments[0], at);
                case "Binding":
                    var binding = new Binding();
                    foreach (var argument in arguments)
                    {
                        var equals = argument.IndexOf('=');
                        var name = equals < 0 ? "Path" : argument.Substring(0, equals).Trim();
                        var value = equals < 0 ? argument : argument.Substring(equals + 1).Trim();
                        var property = FindProperty(typeof(Binding), name);
                        // Binding settings that the stub's Binding has no property for, such as
                        // ElementName or StringFormat, are skipped without error instead of being
                        // applied as in Silverlight.
                        if (property != null)
                        {
                            property.SetValue(binding, XamlValues.ConvertTo(Evaluate(value.Trim('\''), property.PropertyType, at), property.PropertyType), null);
                        }
                    }

                    return binding;
                // Only StaticResource and Binding are understood, and any prefix is stripped
                // first. Silverlight's {x:Null} and {TemplateBinding} end here in a
                // XamlParseException instead of giving a value.
                default:
                    throw Error(at, "Unknown markup extension " + text);
            }
        }

        /// <summary>The arguments of a markup extension: split on commas outside braces and quotes.</summary>
        private static List<string> Split(string text)
        {
            var parts = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '{')
                {
                    depth++;
                }
                else if (!quoted && c == '}')
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == ',')
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }

            if (text.Substring(start).Trim().Length > 0)
            {
                parts.Add(text.Substring(start).Trim());
            }

            return parts;
        }

        /// <summary>A resource by key: the enclosing elements' resources, innermost first, then the application's.</summary>
        private object Lookup(string key, XObject at)
        {
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (scopes[i].Contains(key))
                {
                    return scopes[i][key];
                }
            }

            var application = Application.Current;
            if (application != null && application.Resources.ContainsKey(key))
            {
                return application.Resources[key];
            }

            throw Error(at, "No resource " + key);
        }
    }
}
