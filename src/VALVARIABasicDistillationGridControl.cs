/*
 * Customizes a composite grid editor for a distillation table, delegating unit and temperature
 * lookups to a view model cast to VALVARIABasicDistillationViewModel. When the grid's data source
 * changes, each column receives a header template chosen by its data type. For copying, one method
 * builds three tab-separated header lines (cut names, lower temperatures, upper temperatures) and
 * another builds one record per included row. A temperature unit change goes first to the view
 * model and then to every temperature header found among the table's columns. UpdateGlobalUnitSet
 * rebuilds the view model's data between saving and restoring column widths.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Collections.ObjectModel;


namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABasicDistillationGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Set by the Unity container through property injection when the control is resolved
        /// through it.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        #region event handlers

        /// <summary>
        /// Header templates are set on each column object, so they are reapplied whenever the grid
        /// receives a new data source.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        protected void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the header of a newly added row starts editing its first cell.
            if (e.OriginalSource is DataRowHeaderControl)
            {
                var control = e.OriginalSource as DataRowHeaderControl;
                var row = control.DataContext as BindingDataRow;
                if (row != null && row.IsNewlyAdded)
                {
                    // Guards the row[0] index below against a table with no columns.
                    if (row.DataTable.Columns.Count > 0)
                    {
                        var cell = row[0];
                        // Editing starts only when the first cell has a host control that is not
                        // already in edit mode.
                        if (cell.HostControl != null && !cell.HostControl.IsInEditMode)
                            cell.HostControl.BeginEditModeIfPossible(true);
                    }
                }
            }
        }
        #endregion


        #region override methods
        /// <summary>
        /// A column counts when it is visible and either is selected itself, has a selected cell,
        /// or any row is selected. Example: a Temperature column followed by cut columns named A
        /// and B gives a first line of "\tA\tB". The Temperature column writes an empty field and
        /// sets hasColumn, and each cut column then writes a tab before its name.
        /// </summary>
        public override string GetSelectColumnString()
        {
            var viewModel = ViewModel as VALVARIABasicDistillationViewModel;
            // Index 0 holds cut names, 1 holds lower temperatures or the lower header label, and 2
            // holds upper temperatures or the upper header label.
            StringBuilder[] strArray = {new StringBuilder(), new StringBuilder(), new StringBuilder()};
            bool hasColumn = false;
            foreach (var column in MainGrid.DataSource.Columns)
            {
                if (column.Visibility == Visibility.Collapsed)
                    continue;
                if (!column.IsColumnSelected && MainGrid.SelectedRows.Count() <= 0 && !IsSelectedCellInCol(column))
                    continue;
                var tag = column.Tag as VALVARIADataTag;
                if (tag != null && tag.DataType == VALVARIADataColumnType.Temperature)
                {
                    // The unit comes from this control's override, which returns null when the
                    // view model is not the distillation type; the headers then omit the unit
                    // suffix.
                    var unit = GetLUTempUnit();
                    strArray[0].Append(string.Empty);
                    hasColumn = true;
                    if (unit != null)
                    {
                        strArray[1].Append(VALVARIABasicScreensResource.TextLTHeader + " (" + unit.Name + ") ");
                        strArray[2].Append(VALVARIABasicScreensResource.TextUTHeader + " (" + unit.Name + ") ");
                    }
                    else
                    {
                        strArray[1].Append(VALVARIABasicScreensResource.TextLTHeader);
                        strArray[2].Append(VALVARIABasicScreensResource.TextUTHeader);
                    }
                }
                else if (tag != null && tag.DataType == VALVARIADataColumnType.TemperatureCutSet)
                {
                    // Separators are written only once an earlier column has been written, so
                    // columns before the first written one add no leading tab.
                    if (hasColumn)
                    {
                        strArray[0].Append("\t");
                        strArray[1].Append("\t");
                        strArray[2].Append("\t");
                    }
                    strArray[0].Append(tag.CutDescription.Name);
                    hasColumn = true;

                    // Cut bounds are converted into the view model's current lower/upper
                    // temperature unit before they are formatted.
                    var unit = viewModel.GetLUTempUnit();
                    double value = 0.0;
                    // An invalid bound writes an empty field, so the three lines stay aligned
                    // column by column.
                    if (tag.CutDescription.LowerTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                    {
                        value = tag.CutDescription.LowerTemperature.GetValueInUnits(unit);
                        strArray[1].Append(VALVARIAUtility.ConvertSpecialValueToString(value));
                    }
                    else
                        strArray[1].Append(string.Empty);
                    if (tag.CutDescription.UpperTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                    {
                        value = tag.CutDescription.UpperTemperature.GetValueInUnits(unit);
                        strArray[2].Append(VALVARIAUtility.ConvertSpecialValueToString(value));
                    }
                    else
                        strArray[2].Append(string.Empty);
                }
                else
                {
                    // Columns of any other type add only a separator, which produces an empty
                    // field in each line.
                    if (hasColumn)
                    {
                        strArray[0].Append("\t");
                        strArray[1].Append("\t");
                        strArray[2].Append("\t");
                    }
                }
            }

            // Every line ends with Environment.NewLine, including the last, so the result has
            // three lines even when no column qualifies.
            var stringBuilder = new StringBuilder();
            foreach (var subBuilder in strArray)
            {
                stringBuilder.Append(subBuilder.ToString());
                stringBuilder.Append(Environment.NewLine);
            }

            return stringBuilder.ToString();
        }


        /// <summary>
        /// Adds one record per included row, in grid order. Within a row, a cell is added only if
        /// its row, its column or the cell itself is selected, so records from the same copy can
        /// differ in length.
        /// </summary>
        public override void GetSelectedCellsData(GridControlCopyEventArgs e, ObservableCollection<VALVARIADataRecord> datas)
        {
            var dataTable = MainGrid.DataSource;
            var selectedRows = MainGrid.SelectedRows.ToList();
            var selectedColumns = MainGrid.SelectedColumns.ToList();
            var selectedCells = MainGrid.SelectedCells.ToList();

            var includedColumns = GridControlCopyEventArgs.GetOrderedIncludedColumns(dataTable, selectedRows,
                selectedColumns, selectedCells);
            var includedRows = GridControlCopyEventArgs.GetOrderedIncludedRows(dataTable, selectedRows, selectedColumns,
                                                                               selectedCells);
            for (int rowIndex = 0; rowIndex < includedRows.Count; rowIndex++)
            {
                var row = includedRows[rowIndex];
                var rowSelected = selectedRows.Contains(row);
                var record = new VALVARIADataRecord();
                for (int colIndex = 0; colIndex < includedColumns.Count; colIndex++)
                {
                    var column = includedColumns[colIndex];
                    if (!rowSelected && !column.IsColumnSelected && !selectedCells.Contains(new DataCellInfo(row, column)))
                        continue;
                    var cell = row[column];
                    // For temperature cells the tag's PropertyParameter is copied when a tag is
                    // found; otherwise the raw cell value is copied.
                    if (VALVARIAGridCellHelp.IsCellType(cell, VALVARIADataColumnType.Temperature))
                    {
                        var tag = VALVARIAGridCellHelp.GetTagFromRow(cell);
                        if (tag != null)
                            record.DataColumns.Add(tag.PropertyParameter);
                        else
                            record.DataColumns.Add(cell.Value);
                    }
                    else
                        record.DataColumns.Add(cell.Value);
                }
                datas.Add(record);
            }
        }
        #endregion

        #region Control methods
        /// <summary>
        /// Templates are looked up by resource key. Columns whose type is not AddNewItem,
        /// TemperatureCutSet or Temperature keep the header template they already have.
        /// </summary>
        protected virtual void SetColumnsTemplate()
        {
            if (MainGrid.DataSource != null)
            {
                foreach (var column in MainGrid.DataSource.Columns)
                {
                    var columnTag = column.Tag as VALVARIADataTag;
                    // The tag is read through an "as" cast, so every column here is expected to
                    // carry a VALVARIADataTag.
                    if (columnTag.DataType == VALVARIADataColumnType.AddNewItem)
                        column.HeaderContentTemplate =
                            FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    else if (columnTag.DataType == VALVARIADataColumnType.TemperatureCutSet)
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                    else if (columnTag.DataType == VALVARIADataColumnType.Temperature)
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                }
            }
        }


        /// <summary>
        /// If the hidden editor adorns a cell, that cell's edit mode ends, committing or discarding
        /// according to isCommitChange. Otherwise, for a Control adorner, the adorner manager
        /// re-checks its adorner.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
            else if (e.AdorningControl is Control)
            {
                AdorningEditorManager.VerifyAdorner();
                
            }
           
        }


        
        /// <summary>
        /// Returns null rather than throwing when the view model is not the distillation type.
        /// </summary>
        public override IValvariaUnitValue GetLUTempUnit()
        {
            if (ViewModel as VALVARIABasicDistillationViewModel == null) return null;
            return (ViewModel as VALVARIABasicDistillationViewModel).GetLUTempUnit();
        }


        /// <summary>
        /// Uses the same null fallback as GetLUTempUnit.
        /// </summary>
        public override IValvariaProperty GetTemperatureProperty()
        {
            if (ViewModel as VALVARIABasicDistillationViewModel == null) return null;
            return (ViewModel as VALVARIABasicDistillationViewModel).GetTemperatureProperty();
        }


        /// <summary>
        /// A null unit is ignored. Otherwise the view model is updated first, and then the header
        /// of each column in the view model's own Table is searched for a
        /// TemperatureDataColumnHeader child to receive the unit. Columns without a header control
        /// are skipped.
        /// </summary>
        public override void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            if (unit == null)
                return;

            (ViewModel as VALVARIABasicDistillationViewModel).UpdateLUTempUnit(unit);

            foreach (DataColumn column in (ViewModel as VALVARIABasicDistillationViewModel).Table.Columns)
            {
                var dataControl = column.GetHeaderControl();
                if (dataControl == null)
                    continue;
                var control = VALVARIAUtility.GetChildByType(dataControl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (control != null)
                {
                    control.UpdateData(unit);
                }
            }
        }



        /// <summary>
        /// The order of steps matters: widths are backed up, this control's ColumnWidthSetting is
        /// handed to the view model, BuildData runs, and widths are restored only after the
        /// rebuild.
        /// </summary>
        public void UpdateGlobalUnitSet()
        {
            BackupColumnWidth();

            (ViewModel as VALVARIABasicDistillationViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            (ViewModel as VALVARIABasicDistillationViewModel).BuildData();

            RestoreColumnWidth();
        }
        #endregion



    }
}
