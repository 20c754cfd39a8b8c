/*
 * Blanks out a zero for display. A value whose text is the integer 0 becomes an empty string, and
 * any other value, including null, passes through unchanged.
 */
using System;
using System.Windows.Data;

namespace Galnetix.Converters
{
    public class ButtonTagConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // int.Parse throws on non-numeric text, so every non-null bound value must be an
            // integer.
            if (value != null && int.Parse(value.ToString()) == 0)
            {
                value = "";
                return value;
            }
            return value; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
