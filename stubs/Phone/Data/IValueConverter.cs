// Stand-in for Silverlight's System.Windows.Data.IValueConverter: what a binding calls to convert
// a value between source and target.
namespace System.Windows.Data
{
    using System.Globalization;

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
