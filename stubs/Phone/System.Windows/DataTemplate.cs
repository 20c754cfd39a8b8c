// Stand-in for Silverlight's System.Windows.DataTemplate: the XAML of an item's look, kept as
// written and built anew for each item (LoadContent), in the context (resources, event handlers)
// of the XAML that defined it.
namespace System.Windows
{
    using System.Windows.Markup;
    using System.Xml.Linq;

    public class DataTemplate : DependencyObject
    {
        /// <summary>The template's XAML element.</summary>
        internal XElement Xaml { get; set; }

        /// <summary>The loader of the XAML that defined the template.</summary>
        internal XamlLoader Loader { get; set; }

        /// <summary>Builds a new copy of the template's content.</summary>
        public DependencyObject LoadContent()
        {
            return Xaml != null ? Loader.LoadTemplate(Xaml) : null;
        }
    }
}
