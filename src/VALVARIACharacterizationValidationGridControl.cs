/*
 * Grid screen for characterization validation data: record filtering is turned off, and assigning
 * a view model makes it build its data. Unlike the pure-component grid, it registers no commands
 * or handlers and subscribes to no events.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.Enumerations;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIACharacterizationValidationGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// The grid is shown unfiltered.
        /// </summary>
        public VALVARIACharacterizationValidationGridControl()
        {
            MainGrid.AllowRecordFiltering = false;
        }

        /// <summary>
        /// The new view model must be a VALVARIACharacterizationValidationViewModel; any other type
        /// makes vm null.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Only a new non-null view model triggers a build. The old view model is ignored,
            // since this control holds no subscriptions to release.
            if (newValue != null)
            {
                VALVARIACharacterizationValidationViewModel vm = newValue as VALVARIACharacterizationValidationViewModel;
                vm.BuildData();
            }
        }
    }
}
