/*
 * Converts a bool into one of two AppResources strings for display: true gives TiShiYu67 and false
 * gives TiShiYu68. Converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace Galnetix.Converters
{
    public class CanLoadVideoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes this cast throw.
            bool result = (bool)value;
            if (result)
                return AppResources.TiShiYu67;
            else
                return AppResources.TiShiYu68;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
