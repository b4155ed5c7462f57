/*
 * A grid control for the library description that turns off record filtering and asks each
 * non-null view model it receives to build its data.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens {
    public class VALVARIALibraryDescriptionGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIALibraryDescriptionGridControl() {
            this.MainGrid.AllowRecordFiltering = false;
        }

        /// <summary>
        /// The old view model is ignored, and a null new value builds nothing.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue) {
            if (newValue != null) {
                newValue.BuildData();
            }
        }
    }
}
