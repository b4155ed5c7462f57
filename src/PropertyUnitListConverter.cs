/*
 * Turns a column's tag into the choices shown by the unit combo box in its header, picking where
 * the items come from by the tag's kind and data type.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.Utility;

    /// <summary>
    /// Builds the unit choices for a property column header from its VALVARIADataTag. Any other
    /// value, or an unknown kind, yields an empty list, so the combo box shows no items.
    /// </summary>
    public class PropertyUnitListConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var unitValueList = new List<string>();
            var header = value as VALVARIADataTag;
            if (header != null)
            {
                switch(header.CustomizedObject as string)
                {
                    case "Temperature":
                        // Temperature choices come only for a decimal column with a unit table;
                        // the names are copied from the table's "Temperature" dimension in the
                        // order it enumerates them.
                        if(header.DataType == VALVARIADataColumnType.Decimal && header.UnitTable != null)
                        {
                            var unitDimension = header.UnitTable.FindDimension("Temperature");
                            foreach (var unitValue in unitDimension.Values)
                            {
                                unitValueList.Add(unitValue.Name);
                            }
                        }
                    break;
                    case "PureComponent":
                        // A string PureComponent column gets three localized basis items, by mass,
                        // by volume and by mole, in that order; other data types get none.
                        if(header.DataType == VALVARIADataColumnType.String)
                        {
                            unitValueList.Add(VALVARIABasicScreensResource.DropDownListItemByMass);
                            unitValueList.Add(VALVARIABasicScreensResource.DropDownListItemByVolume);
                            unitValueList.Add(VALVARIABasicScreensResource.DropDownListItemByMole);
                        }
                    break;
                    default:
                    break;
                }
            }
            // A new list is built on each call, so no state is shared between columns.
            return unitValueList;
        } // End of Convert

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        } // End of ConvertBack
        #endregion
    }
}
