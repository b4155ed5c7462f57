/*
 * Shows the view model's table in MainGrid with record filtering off, and asks each newly assigned
 * view model to build its data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Microsim.Services;
using BelneLia.TorroRex.Microsim;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class ResultsGridControl : VALVARIACompositeEditorControl 
    {
        public ResultsGridControl()
        {
            // Binding the intelliont grid control to the data source which defined in the
            // ViewModel
            BindingOperations.SetBinding(MainGrid, BelneLia.TorroRex.GridControls.GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table")});
            MainGrid.AllowRecordFiltering = false;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                // BuildData runs on every non-null assignment, so the view model fills its data
                // once it is attached to this control.
                newValue.BuildData();
            }
        }
    }
}
