using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Defines the <see cref="VALVARIAFlashAssayDistillationTypeDataGridControl" />
    /// </summary>
    class VALVARIAFlashAssayDistillationTypeDataGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAFlashAssayDistillationTypeDataGridControl"/> class.
        /// </summary>
        public VALVARIAFlashAssayDistillationTypeDataGridControl()
        {
            // Only row headers are shown, as in the distillation grid.
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Row;
        }

        /// <summary>
        /// The OnViewModelChanged
        /// </summary>
        /// <param name="oldValue">The value of the old view model<see cref="IValvariaViewModel"/></param>
        /// <param name="newValue">The value of the new view model<see cref="IValvariaViewModel"/></param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIAFlashAssayViewModel flashAssayViewModel = newValue as VALVARIAFlashAssayViewModel;

            if (flashAssayViewModel == null)
                return;

            // Type rows are rebuilt each time a flash assay view model is set. Other view model
            // types leave the grid unchanged.
            flashAssayViewModel.BuildDistillationTypeData();
        }
    }
}
