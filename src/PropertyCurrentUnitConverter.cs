/*
 * Supplies the unit currently set on a column's property parameter, for display in the column
 * header.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Utility;

    public class PropertyCurrentUnitConverter: System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays empty when the value isn't a VALVARIADataTag or has no PropertyParameter, so
            // the header shows no unit.
            var currentUnit = string.Empty;
            var header = value as VALVARIADataTag;
            if (header != null)
            {
                if (header.PropertyParameter != null)
                {
                    currentUnit = header.PropertyParameter.UnitValue;
                }
            }
            return currentUnit;
        } // End of Convert

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue tells WPF there is nothing to write back, so edits never reach
            // the tag.
            return System.Windows.DependencyProperty.UnsetValue;
        } // End of ConvertBack
        #endregion
    }
}
