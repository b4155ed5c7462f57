using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The base of the molecular characterization parameter grids (class weights, viscosity): a
    /// composite editor whose grid shows its view model's Table.
    /// </summary>
    public class MCParameterBasisGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Binds the grid to ViewModel.Table, so that every rebuilt table is shown.
        /// </summary>
        public MCParameterBasisGridControl()
        {
            SetGridBinding("ViewModel.Table");
            MainGrid.AllowRecordFiltering = false;
        }
    }
}
