using System;
using System.Windows.Data;
using System.Windows;

namespace Galnetix.Converters
{
    public class BoolToOppositeVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// False, or any value whose text parses as "False" ignoring case, gives Visible. True, null
        /// and unparseable values give Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)//转换器
        {
            if (value != null)
            {
                bool bValue = false;
                if (Boolean.TryParse(value.ToString(), out bValue))
                {
                    if (bValue == false)
                    {
                        return Visibility.Visible;
                    }
                }
                
            }
            return Visibility.Collapsed;////不可见的    
        }

        /// <summary>
        /// This converter supports one-way binding only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
