/*
 * Maps a bound string to a visibility, so its target shows only while the text is null or empty
 * and collapses once text exists.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Galnetix.Converters
{
    public class TipTextVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value passes this cast, but a non-string value throws here.
            if (string.IsNullOrEmpty((string)value))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }
    }
}
