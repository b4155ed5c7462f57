/*
 * Shows the blend view model's TotalTable in a grid with deferred scrolling and no record
 * filtering. Each view model assigned to the control builds its summary data through
 * BuildDataSummary. Unlike the blend assay grid, it assigns no header templates and does not
 * subscribe to table rebuilds. Adorning-editor and hide-control requests are overridden to do
 * nothing.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABlendAssaySummaryGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIABlendAssaySummaryGridControl()
        {
            // The binding's source is this control with the path ViewModel.TotalTable, so the grid
            // follows a new view model or a replaced TotalTable.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("ViewModel.TotalTable"),
            });

            // Improves scrolling performance
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;

            this.MainGrid.AllowRecordFiltering = false;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIABlendAssayViewModel viewModel = newValue as VALVARIABlendAssayViewModel;
                // BuildDataSummary runs each time a view model is assigned, so the summary table
                // is built before the grid shows it.
                viewModel.BuildDataSummary();
            }
        }



        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e) { }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e) { }  // Do Nothing

    }
}
