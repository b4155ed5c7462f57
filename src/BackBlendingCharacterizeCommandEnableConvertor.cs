/*
 * Turns a bound view model into a bool telling whether the command named by the converter
 * parameter can run; the reverse direction gives DependencyProperty.UnsetValue, so nothing is
 * written back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens {
    public class BackBlendingCharacterizeCommandEnableConvertor : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var bbvm = value as IValvariaViewModel;
            if (bbvm != null) {
                return bbvm.CanRunCommand(parameter.ToString(), null);
            }
            // A null value or a value of any other type gives false.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return DependencyProperty.UnsetValue;
        }
    }
}
