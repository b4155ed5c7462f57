/*
 * Shows the general-information table in the inherited MainGrid, with column headers only. The
 * constructor binds MainGrid.DataSource to this control's ViewModel.Table. OnViewModelChanged asks
 * a new view model to build its data; with VALVARIASetGeneralInfoViewModel this assigns a fresh
 * Table, which flows into the grid. The resulting data source change reapplies header templates by
 * column type.
 */
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>编辑类型为CheckBox的数据网格</summary>
    public class VALVARIASetGeneralInfoGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIASetGeneralInfoGridControl()
        {
            // Binding with this control as Source makes the grid follow the ViewModel property
            // rather than the DataContext.
            BindingOperations.SetBinding(MainGrid, GridControls.GridControl.DataSourceProperty,
                new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowRecordFiltering = false;
            // Column shows only column headers, unlike the pure-component grid, which also shows
            // row headers.
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Column;

            MainGrid.BorderThickness = new Thickness(1);
            MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model leaves the grid's current data alone here.
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        public void SetColumnsTemplate()
        {
            if (MainGrid != null && MainGrid.DataSource != null)
            {
                foreach (GridControls.DataColumn col in MainGrid.DataSource.Columns)
                {
                    // The Boolean column gets CheckBoxColumnHeaderTemplate and string columns get
                    // TextBlockColumnHeaderLeftContentTemplate. FindResource throws if a key is
                    // missing.
                    if (col.DefaultDataType == BelneLia.TorroRex.GridControls.DataRow.BooleanType)
                        col.HeaderContentTemplate = FindResource("CheckBoxColumnHeaderTemplate") as System.Windows.DataTemplate;
                    else if (col.DefaultDataType == BelneLia.TorroRex.GridControls.DataRow.StringType)
                        col.HeaderContentTemplate = FindResource("TextBlockColumnHeaderLeftContentTemplate") as System.Windows.DataTemplate;
                }
            }
        }

        public override void Closing()
        {
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                // Only a VALVARIABasicViewModel is detached before the base closing runs.
                ViewModel = null;
            }

            // base.Closing runs after the detach, so it sees ViewModel already cleared for basic
            // view models.
            base.Closing();
        }
    }
}
