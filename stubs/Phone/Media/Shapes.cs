// Stand-in for Silverlight's System.Windows.Shapes: a shape and the brush that fills it (nothing
// is drawn).
namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public sealed class Rectangle : Shape
    {
    }
}
