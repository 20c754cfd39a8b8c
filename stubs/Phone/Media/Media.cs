// Stand-in for Silverlight's System.Windows.Media brushes and colours, and the images of
// System.Windows.Media.Imaging. A bitmap keeps where it comes from; nothing is decoded or drawn.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color LightGray
        {
            get { return Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3); }
        }

        public static Color Orange
        {
            get { return Color.FromArgb(0xFF, 0xFF, 0xA5, 0x00); }
        }
    }

    /// <summary>
    /// Brush here has no members, unlike Silverlight's, which carries Opacity, Transform and
    /// RelativeTransform.
    /// </summary>
    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// Only this constructor is given here; Silverlight's SolidColorBrush also has a
        /// parameterless one.
        /// </summary>
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    using System.IO;

    public class BitmapSource : ImageSource
    {
        /// <summary>The image's bytes, as set by SetSource.</summary>
        internal byte[] Data { get; private set; }

        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            Data = copy.ToArray();
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
