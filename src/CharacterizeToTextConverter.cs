/*
 * Picks a button caption from the localized shell resources by the flag in value[1]: true or
 * missing gives the plain characterize-assay text, false gives the cut-properties variant;
 * ConvertBack returns null.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Windows.Data;
namespace BelneLia.TorroRex.BasicScreens
{
    public class CharacterizeToTextConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isDefault = value[1] as bool?;

            // A non-bool value[1] also becomes null here, so it is treated like true; only an
            // explicit false picks the second caption.
            if (isDefault == true || isDefault == null)
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
            else
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssayCutProperties;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
