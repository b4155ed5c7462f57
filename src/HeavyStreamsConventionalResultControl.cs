/*
 * Gives the heavy-streams result grid header templates chosen by each column's data type, and
 * turns off deletion. SetColumnsTemplate walks the view model's table columns and assigns a header
 * template from resources for string, data and curve columns.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    public class HeavyStreamsConventionalResultControl : HeavyStreamsControl
    {
        public override void SetColumnsTemplate()
        {
            // The as-cast gives null when ViewModel is some other type, so nothing is changed in
            // that case.
            var heavyStreamVm = ViewModel as HeavyStreamsViewModel;
            if (heavyStreamVm != null && heavyStreamVm.Table != null)
            {
                foreach (DataColumn column in heavyStreamVm.Table.Columns)
                {
                    // Every column Tag must be a VALVARIADataTag, or reading DataType throws.
                    // Columns of any other data type keep their current header template.
                    var data = column.Tag as VALVARIADataTag;
                    // FindResource throws if the key cannot be found.
                    if (data.DataType == VALVARIADataColumnType.String)
                        column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    else if (data.DataType == VALVARIADataColumnType.Data)
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                    else if (data.DataType == VALVARIADataColumnType.Curve)
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                }
            }
        }


        public override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Set to false for every sender and argument, whatever the base control allows.
            e.CanExecute = false;
        }
    }
}
