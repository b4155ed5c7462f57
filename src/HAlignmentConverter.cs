/*
 * Chooses the horizontal alignment for a column from the kind named in its VALVARIADataTag.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Utility;

    public class HAlignmentConverter: System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tag = value as VALVARIADataTag;
            if (tag != null)
            {
                // "Temperature" yields Right and "PureComponent" yields Left; any other kind, a
                // kind that isn't a string, or a value that isn't a tag falls through to Right.
                switch(tag.CustomizedObject as string)
                {
                    case "Temperature":
                        return System.Windows.HorizontalAlignment.Right;
                    case "PureComponent":
                        return System.Windows.HorizontalAlignment.Left;
                    default:
                    break;
                }
            }
            return System.Windows.HorizontalAlignment.Right;
        } // End of Convert

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: writing back through this converter throws.
            throw new System.NotSupportedException();
        } // End of ConvertBack
        #endregion
    }
}
