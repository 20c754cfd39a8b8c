/*
 * Maps a value to Visibility for a one-way binding, collapsing the element only when the value's
 * text parses as the boolean false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace Galnetix.Converters
{
    /// <summary>
    /// 视图显示辅助
    /// </summary>
    public class LoadVideoCommandVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value!=null)
            {
                var visible = false;
                //如果转化为bool类型成功并且bool值为false
                if (bool.TryParse(value.ToString(),out visible) && visible ==false )
                {
                    return Visibility.Collapsed;
                }
            }
            // Null, true, and text that is not a boolean, such as "0" or "no", all leave the
            // element visible.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
