using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The grid of the add-cuts dialog, showing a VALVARIAAddCutsViewModel's rows.
    /// </summary>
    public class VALVARIAAddCutsGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// The grid shows its view model's table.
        /// </summary>
        public VALVARIAAddCutsGridControl()
        {
            SetGridBinding("ViewModel.Table");
            MainGrid.AllowRecordFiltering = false;
        }

        /// <summary>
        /// A new view model builds its rows.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null) newValue.BuildData();
        }
    }
}
