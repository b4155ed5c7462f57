/*
 * Shows the string Constant as an empty string in a WPF binding. Any other value, and every value
 * converted back, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    class MCMolDistArchFunctionTypeToUiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // The match is exact and case-sensitive, so "constant" or " Constant" is shown as
                // it is.
                if ((value as string) == "Constant")
                {
                    return string.Empty;
                }
                
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
