/*
 * Converts a count into a Visibility value. Zero or non-integer input collapses the element. An
 * optional parameter sets an upper limit that also collapses it; for example, value 3 with
 * parameter "5" is visible, while value 5 collapses.
 */
using System;
using System.Windows;

namespace Galnetix.Converters
{
    public class IntToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = 0;
            if (int.TryParse(value.ToString(), out count) && count!=0)
            {
                // Any parameter must parse as an int. A count at or above it collapses the
                // element, and a count below it shows the element.
                if (parameter != null && count >= int.Parse(parameter.ToString()))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
