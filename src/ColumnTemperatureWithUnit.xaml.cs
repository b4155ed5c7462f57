/*
 * Shows a temperature column with a unit drop-down. When the user picks a unit from the open list,
 * the choice is passed to the nearest enclosing composite editor as new data for the property
 * named on the bound column's tag.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for ColumnTemperatureWithUnit.xaml
    /// </summary>
    public partial class ColumnTemperatureWithUnit : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ColumnTemperatureWithUnit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles a change of the selected temperature unit.
        /// </summary>
        /// <param name="sender">Sender control.</param>
        /// <param name="e">Event arguments.</param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made while the list is closed, such as ones set through binding,
            // are ignored, so only a pick from the open drop-down is recorded.
            if(!(sender as ComboBox).IsDropDownOpen)
                return;

            // Nothing is recorded unless an enclosing composite editor with a view model, a bound
            // column and a tag with a property parameter are all found.
            VALVARIACompositeEditorControl comEditor = (VALVARIAUtility.GetParentByType(this, typeof(VALVARIACompositeEditorControl)) as VALVARIACompositeEditorControl);
            if (comEditor != null && comEditor.ViewModel != null)
            {
                BindingDataColumn bindingDataColumn = DataContext as BindingDataColumn;
                if (bindingDataColumn != null)
                {
                    VALVARIADataTag tag = bindingDataColumn.Tag as VALVARIADataTag;
                    
                    //Call this record changed logic to record this
                    if (tag != null && tag.PropertyParameter!=null)
                    {
                        comEditor.UpdatePropertyData(tag.PropertyParameter.PropertyName, cbUnits.SelectedItem.ToString());
                    }
                }
            }
        }
    }

}
