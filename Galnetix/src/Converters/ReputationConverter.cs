/*
 * Converts a rating into a whole number on a scale 12.5 times larger. For example, 4 becomes 50,
 * and null or unparsable input becomes 0.
 */
using System;
using System.Windows;

namespace Galnetix.Converters
{
    public class ReputationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double count = 0;
            if (value == null)
                value = 0;

            if (double.TryParse(value.ToString(), out count))
            {
                // Trace for 3.3: 3.3 * 12.5 = 41.25, which rounds to 41. 41 / 12.5 = 3.28, and
                // multiplying back gives 41 again, so the net result is just the rounded scaled
                // value.
                count = Math.Round(count * 12.5);
                count = int.Parse(count.ToString()) / 12.5;
                count *= 12.5;
            }
            return count;            
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
