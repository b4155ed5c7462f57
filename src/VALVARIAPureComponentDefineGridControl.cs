/*
 * Shows a view model's Table in the inherited MainGrid and picks column header templates by data
 * type. The constructor binds MainGrid.DataSource to ViewModel.Table on this control, so whatever
 * Table the current view model exposes reaches the grid through that binding. OnViewModelChanged
 * asks a new view model to build its data. Each data source change then reapplies the header
 * templates, and unit changes are passed to the view model as a command.
 */
using BelneLia.TorroRex.Datalayer;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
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
    public class VALVARIAPureComponentDefineGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPureComponentDefineGridControl()
        {
            // The binding source is the control itself, not the DataContext, so the path follows
            // this control's ViewModel property and the Table on whichever view model is current.
            BindingOperations.SetBinding(MainGrid, GridControls.GridControl.DataSourceProperty,
                new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowRecordFiltering = false;
            // All shows both row and column headers, whereas the general-info grid shows column
            // headers only.
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.All;

            MainGrid.BorderThickness = new Thickness(1);
            MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null new view model is ignored, and the old one is not touched here.
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }

        public override void Closing()
        {
            // Only a VALVARIABasicViewModel is detached before base closing runs; other view model
            // types stay assigned.
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                ViewModel = null;
            }

            base.Closing();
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
                    // Boolean columns get the check-box header and string columns get
                    // ColumnHeaderWithUnitTemplate. Other types keep their current template, and
                    // FindResource throws if a key cannot be found.
                    if (col.DefaultDataType == BelneLia.TorroRex.GridControls.DataRow.BooleanType)
                        col.HeaderContentTemplate = FindResource("CheckBoxColumnHeaderTemplate") as System.Windows.DataTemplate;
                    else if (col.DefaultDataType == BelneLia.TorroRex.GridControls.DataRow.StringType)
                        col.HeaderContentTemplate = FindResource("ColumnHeaderWithUnitTemplate") as System.Windows.DataTemplate;
                }
            }
        }

        public override void UpdatePropertyData(string propName, string unitName)
        {
            // propName is not used; only the unit name reaches the view model, under the command
            // name ChangePureComponentUnit.
            ViewModel.RunCommand("ChangePureComponentUnit", unitName);
        }
    }
}
