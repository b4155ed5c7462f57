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
            SetGridBinding("ViewModel.Table");
            MainGrid.AllowRecordFiltering = false;
        }
    }
}
