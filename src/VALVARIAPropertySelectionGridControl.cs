using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The grid of a VALVARIAPropertySelectionViewModel: shows its Table.
    /// </summary>
    public class VALVARIAPropertySelectionGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Binds the grid to ViewModel.Table.
        /// </summary>
        public VALVARIAPropertySelectionGridControl()
        {
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.AllowRecordFiltering = false;
        }
    }
}
