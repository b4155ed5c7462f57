/*
 * Grid editor for the select-assay step. Its grid shows the view model's Table, and each column
 * gets a header template chosen by its data type. Assigning a view model makes that view model
 * build its data, and closing drops a basic view model before the base shutdown runs.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Data;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;

    public class VALVARIASelectAssayGridControl : VALVARIACompositeEditorControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIASelectAssayGridControl"/> class.
        /// </summary>
        public VALVARIASelectAssayGridControl()
        {
            // The binding uses this control as source with path ViewModel.Table, so the grid
            // follows both a new view model and a new table announced through change notification.
            this.MainGrid.SetBinding(GridControl.DataSourceProperty,
                 new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });

            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Column;
            this.MainGrid.BorderThickness = new Thickness(1);

            this.MainGrid.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            this.MainGrid.AlternatingRowBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }

        #endregion

        #region Methods

        public override void MainGrid_DataSourceChanged(object sender, BelneLia.TorroRex.GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        public void SetColumnsTemplate()
        {
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                foreach (var column in this.MainGrid.DataSource.Columns)
                {
                    // Boolean columns, such as the tick column, get the check-box header, and
                    // string columns get the left-aligned text header; columns of other types keep
                    // their template. FindResource throws if a key isn't found in scope.
                    if (column.DefaultDataType == DataRow.BooleanType)
                        column.HeaderContentTemplate = this.FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    else if (column.DefaultDataType == DataRow.StringType)
                        column.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model is skipped; the outgoing one is left as it is.
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }

        public override void Closing()
        {
            var conditionViewModel = this.ViewModel as VALVARIABasicViewModel;
            if (conditionViewModel != null)
            {
                this.ViewModel = null;
            }

            base.Closing();
        }
        #endregion
    }
}
