/*
 * Picks grid column header templates from each column's VALVARIADataTag type, passes cut updates
 * to a LightStreamsConventionalResultViewModel, and keeps the delete command disabled for every
 * sender.
 */
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class LightStreamsConventionalResultControl : LightStreamsControl
    {
        /// <summary>
        /// Does nothing unless ViewModel is a LightStreamsViewModel with a non-null Table. Each
        /// template comes from FindResource through an as cast, so a resource that is not a
        /// DataTemplate sets that header template to null.
        /// </summary>
        public override void SetColumnsTemplate()
        {
            if (ViewModel is LightStreamsViewModel vm && vm.Table != null)
            {
                foreach (DataColumn column in vm.Table.Columns)
                {
                    VALVARIADataTag valvariaTag = column.Tag as VALVARIADataTag;
                    // Every column must carry a VALVARIADataTag, since any other tag leaves
                    // valvariaTag null here. Columns of other data types keep their current header
                    // template.
                    if (valvariaTag.DataType == VALVARIADataColumnType.Add)
                    {
                        column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    }
                    else if (valvariaTag.DataType == VALVARIADataColumnType.EndPoint)
                    {
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                    }
                    else if (valvariaTag.DataType == VALVARIADataColumnType.Temp)
                    {
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// ViewModel must be a LightStreamsConventionalResultViewModel, because the as cast yields
        /// null for any other type and the call then fails.
        /// </summary>
        public override void UpdateCutData(IValvariaCutDescription cut)
        {
            (ViewModel as LightStreamsConventionalResultViewModel).UpdateCutData(cut);
        }
        public override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always reports false, so deleting stays unavailable in this control.
            e.CanExecute = false;
        }
    }
}
