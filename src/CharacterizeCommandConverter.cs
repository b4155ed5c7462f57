/*
 * Chooses between two bound values by a third flag: value[1] when value[2] is true, otherwise
 * value[0]; ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.TabularData;

namespace BelneLia.TorroRex.BasicScreens
{
    public class CharacterizeCommandConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing or non-boolean third value gives null here and so selects value[0].
            var isDefault = value[2] as bool?;
            if (isDefault == true)
                return value[1];
            return value[0];
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
