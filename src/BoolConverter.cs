/*
 * WPF value converter that inverts a bound Boolean for one-way bindings. A non-Boolean value fails
 * the cast, and ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
