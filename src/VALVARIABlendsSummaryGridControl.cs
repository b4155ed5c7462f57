/*
 * Shows a blends view model's TotalTable in a grid with record filtering turned off. The data
 * source is bound through this control's ViewModel property, so setting a new view model switches
 * the grid to that model's TotalTable. When a non-null view model is set, BuildDataSummary is
 * called on it. That value must be a VALVARIABlendsViewModel, because the cast result is used
 * without a check. The adorning-editor and hide-control handlers do nothing.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABlendsSummaryGridControl : VALVARIACompositeEditorControl
    {

        #region Constructors

        public VALVARIABlendsSummaryGridControl()
        {
            // Set the main grid binding
            System.Windows.Data.BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new
                System.Windows.Data.Binding()
            {
                Source = this,
                Path = new System.Windows.PropertyPath("ViewModel.TotalTable"),
            });

            this.MainGrid.AllowRecordFiltering = false;
        }

        #endregion
        #region Public Methods

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIABlendsViewModel viewModel = newValue as VALVARIABlendsViewModel;
                // Unlike the blends grid, no column header templates are applied and no rebuild
                // event is subscribed.
                viewModel.BuildDataSummary();
            }
        }
        #endregion
        #region Overriden Methods

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Do nothing for this screen.
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Do nothing for this screen.
        }

        #endregion

    }
}
