/*
 * Formats a positive whole number with thousands grouping for a one-way binding; any other input
 * shows as 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace Galnetix.Converters
{
    /// <summary>
    /// 数字分组转化器
    /// </summary>
    public class DigitGroupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null )
            {
                int resultCount = 0;
                //如果能转化为整数或是一个大于零的数字
                if (int.TryParse(value.ToString(),out resultCount) && resultCount>0 )
                {
                    //每三位分组
                   return string.Format("{0:###,###}", resultCount);
                }
            }
            // Input is parsed from its text, so an int or the string "1234567" gives "1,234,567"
            // under a comma-grouping current culture; null, zero, negatives and decimals return
            // the boxed int 0.
            return 0;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
