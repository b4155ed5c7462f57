using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The flash assay window's grid of bulk values: the property, its old value and the new
    /// flash value, with a blank last row to add a property.
    /// </summary>
    public class VALVARIAFlashAssayBulkValueDataGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAFlashAssayBulkValueDataGridControl"/> class.
        /// </summary>
        public VALVARIAFlashAssayBulkValueDataGridControl()
        {
            // Only row headers are shown, as in the two sibling grids.
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Row;

            // The last row is the blank row where a new property is chosen.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;

            // Units are chosen in the popup, as in the distillation grid.
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            // The property of the blank row is chosen in the property picker.
            this.InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
        }

        /// <summary>
        /// Bulk rows are rebuilt each time a flash assay view model is set, and the unit popup
        /// offers the property groups of the flash view. Other view model types leave the grid
        /// unchanged.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIAFlashAssayViewModel flashAssayViewModel = newValue as VALVARIAFlashAssayViewModel;

            if (flashAssayViewModel == null)
                return;

            flashAssayViewModel.BuildBulkPropertyData();

            VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
            if (unitControl != null)
                unitControl.GroupList = flashAssayViewModel.GetPropertyGroup();
        }

        /// <summary>
        /// The name cell of the blank last row, while edited, offers the property picker over the
        /// properties the flash view shows; the chosen property fills the row's tag, and the view
        /// model adds it (BulkTableBlankrow_PropertyChanged). Other cells get no editor.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            VALVARIAFlashAssayViewModel flashAssayViewModel = ViewModel as VALVARIAFlashAssayViewModel;
            if (grid == null || flashAssayViewModel == null || grid.CurrentCell.Data == null)
                return;
            GridControlCell hostCell = grid.CurrentCell.Data.HostControl;
            VALVARIADataTag tag = e.AdornedCell.GetCellDataContext();
            if (hostCell == null || !hostCell.IsInEditMode || grid.CurrentCell.Column.DisplayIndex != 0
                || tag == null || tag.DataType != VALVARIADataColumnType.Blank)
                return;

            VALVARIAPropertyParameterControl picker = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
            picker.CurrentCase = flashAssayViewModel.Case;
            picker.AvailableProperties = flashAssayViewModel.GetAvailableProperties();
            picker.AdorningCell = hostCell;
            picker.InitializeControl(tag);
            e.AdorningEditor = picker;
        }
    }
}
