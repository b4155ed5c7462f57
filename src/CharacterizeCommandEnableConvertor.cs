/*
 * Negates a boolean flag for an enable-style binding; any input that is not a bool gives false,
 * and ConvertBack returns DependencyProperty.UnsetValue, so no value is pushed back.
 */
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class CharacterizeCommandEnableConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            bool? isDefault = value as bool?;
            if (isDefault.HasValue)
            {
                return !isDefault.Value;
            }
            else
            {
                // A null or non-bool input disables rather than enables.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
