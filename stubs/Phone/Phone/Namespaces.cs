// Stand-in for namespaces of the phone platform that the code imports without using a type of
// them; a marker keeps each namespace in the assembly until its types arrive.
namespace System.Windows.Ink
{
    internal static class NamespaceMarker
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal static class NamespaceMarker
    {
    }
}
