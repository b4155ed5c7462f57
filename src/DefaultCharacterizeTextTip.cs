/*
 * Gives the default characterize caption when the flag in value[1] is true, null or not a bool,
 * and otherwise the text of value[0]; ConvertBack returns null.
 */
using BelneLia.TorroRex.Localization;
using System;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class DefaultCharacterizeTextTip : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isDefault = value[1] as bool?;

            if (isDefault == true || isDefault == null)
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
            else
                return value[0].ToString();
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
