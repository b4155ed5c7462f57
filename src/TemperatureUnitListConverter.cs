/*
 * Two one-way WPF converters read a VALVARIADataTag. One lists the unit names of the temperature
 * dimension in the tag's unit table, and the other gives the unit stored on the tag's property
 * parameter.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens {
    public class TemperatureUnitListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> unitListTemperatures = new List<string>();
            VALVARIADataTag tag = value as VALVARIADataTag;
            if (tag != null)
            {
                // Any other input, including a non-temperature column or a tag without a unit
                // table, gives an empty list.
                if (tag.DataType == VALVARIADataColumnType.Temperature && tag.UnitTable != null)
                {
                    IValvariaUnitDimension unitDimension = tag.UnitTable.FindDimension("Temperature");
                    foreach (var unitValue in unitDimension.Values)
                    {
                        // Names are listed in the order the dimension's Values yields them.
                        unitListTemperatures.Add(unitValue.Name);
                    }
                }                
            }
            return unitListTemperatures;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue means the binding writes no value back to the source.
            return DependencyProperty.UnsetValue;
        }
    }



    public class TemperatuCurrentUnitConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            //this should be the default unit
            string result = string.Empty;
            VALVARIADataTag tag = value as VALVARIADataTag;
            if (tag != null)
            {
                //The property parameter of this tag should store the unit value
                if (tag.PropertyParameter != null)
                {
                    // An empty string is returned when there is no tag or no property parameter.
                    result = tag.PropertyParameter.UnitValue;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
