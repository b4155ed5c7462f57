/*
 * Shows a view model's Table in a grid and styles the grid's column headers by data type. The
 * grid's data source is bound to ViewModel.Table on this control. When a view model is assigned,
 * it is asked to build its data. Each data-source change re-applies the header templates.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Data;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.EventArgs;
using System.Windows;

namespace BelneLia.TorroRex.BasicScreens
{
    public class  VALVARIASelectAssaysForPIMSGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIASelectAssaysForPIMSGridControl()
        {
            // Binding through the ViewModel.Table path on this control means that assigning a
            // different view model re-evaluates the path, and the grid's source follows it without
            // any code here.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Column;
            MainGrid.BorderThickness = new System.Windows.Thickness(1);
            MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model, as set in Closing, skips the data build.
            if (newValue != null)
                newValue.BuildData();
        }

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Header templates are attached to the column objects of the current source, so they
            // must be re-applied whenever the source changes.
            this.SetColumnsTemplate();
        }

        public void SetColumnsTemplate()
        {
            if (MainGrid != null && MainGrid.DataSource != null)
            {
                foreach (DataColumn col in MainGrid.DataSource.Columns)
                {
                    // Boolean columns get a checkbox header and string columns a left-aligned text
                    // header; columns of any other type keep their existing header template.
                    if (col.DefaultDataType == DataRow.BooleanType)
                        col.HeaderContentTemplate = this.FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    else if (col.DefaultDataType == DataRow.StringType)
                        col.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }

        public override void Closing()
        {
            // Only view models deriving from VALVARIABasicViewModel are released before the base
            // closes.
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
                this.ViewModel = null;

            // The view model is cleared first so that the base class closes with no view model
            // attached.
            base.Closing();
        }
    }
}
