/*
 * Turns a count bound from the view into the opposite Visibility: shown when the count is zero,
 * collapsed otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Galnetix.Models;
using System.Windows.Data;

namespace Galnetix.Converters
{  //  Converter IntToVisibilityOppositeConverter  
    public class IntToVisibilityOppositeConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = 0;
            // The value is parsed from its ToString text, so 3 or "3" gives Collapsed, while 0 or
            // "abc" gives Visible; a null value throws on ToString.
            if (Int32.TryParse(value.ToString(), out count) && count != 0)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }
}
