/*
 * Converts a bound value to a Visibility. The value's text is parsed as a boolean, and text that
 * doesn't parse counts as false. A parameter of 1 inverts the result. True then maps to Visible
 * and false to Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Galnetix.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool bValue = false;
            int iParam = 0;
            // ToString is called on the value without a null check. Text such as "True" or "false"
            // parses in any letter case; anything else leaves bValue false.
            bool.TryParse(value.ToString(), out bValue);
            if (parameter != null && int.TryParse(parameter.ToString(), out iParam) && iParam == 1)
            {
                bValue = !bValue;
            }
            return bValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
