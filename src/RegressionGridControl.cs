/*
 * Shows a regression view model's table in MainGrid with record filtering turned off. When a view
 * model is assigned, every boolean-typed column gets a check-box header template looked up from
 * resources. The grid's data source follows ViewModel.Table through a binding, so a new view model
 * or table reaches the grid without code here, while header templates are applied only when
 * OnViewModelChanged runs.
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
    public class RegressionGridControl : VALVARIACompositeEditorControl
    {
        public RegressionGridControl()
        {
            // Binding the intelliont grid control to the data source which defined in the
            // ViewModel
            BindingOperations.SetBinding(MainGrid, BelneLia.TorroRex.GridControls.GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.GridCellValidation += new System.EventHandler<CellValueValidateEventArgs>(this.MainGrid_GridCellValidation);
            MainGrid.AllowRecordFiltering = false;
            MainGrid.Loaded += new System.Windows.RoutedEventHandler(this.MainGrid_Loaded);
        }
        
        #region GridControl related event handler
        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if(newValue!= null)
                SetColumnsTemplate();
           
        }
        public void SetColumnsTemplate()
        {
            // Reads the ViewModel property rather than newValue; a view model that is not a
            // RegressionGridViewModel, or one without a table, leaves every header unchanged.
            RegressionGridViewModel grid = this.ViewModel as RegressionGridViewModel;

            if (grid != null && grid.Table != null)
            {
                foreach (DataColumn column in grid.Table.Columns)
                {
                    if (column.DefaultDataType == DataRow.BooleanType)
                        column.HeaderContentTemplate = this.FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                }
            }
        }


        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {

        }
    }
}
