/*
 * Turns a bound value into date text for display. The value's string form is parsed as a DateTime,
 * and the binding's converter parameter picks the format, matched without regard to case. Only
 * one-way conversion is offered.
 */
using System.Windows.Data;
using System;

namespace Galnetix.Converters
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = parameter as string;
            DateTime dt = default(DateTime);
            string result = null;
            // A null or unparsable value, or a parameter other than "long" or "short", returns
            // null. "long" gives the full date and time from ToString, and "short" gives only the
            // short date.
            if (value!=null && DateTime.TryParse(value.ToString(), out dt))
            {
                switch (str.ToLower())
                {
                    case "long":
                        result = dt.ToString();
                        break;
                    case "short":
                        result = dt.ToShortDateString();
                        break;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
