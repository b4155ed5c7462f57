/*
 * Adapts the shared light and heavy stream grid into a result view. It assigns a header template
 * to each column by its kind, turns off deletion and yield checks, and controls pasting. A paste
 * runs in three stages driven by grid events. MainGrid_DataPasting marks the paste status on the
 * view model and adds blank rows when the pasted block runs past the bound rows.
 * MainGrid_CellPasting accepts or rejects each cell by its column and row kind, and
 * MainGrid_DataPasteCompleted clears the status and asks for a recut and rebuild.
 * GetSelectColumnString turns the selected columns into three tab-separated lines of names, lower
 * and upper temperatures for copying.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Localization;
using DataRow = BelneLia.TorroRex.GridControls.DataRow;
using DataTable = BelneLia.TorroRex.GridControls.DataTable;
using BelneLia.TorroRex.GridControls.EventArgs;
using DataColumn = BelneLia.TorroRex.GridControls.DataColumn;
using Environment = System.Environment;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// <see cref="LightAndHeavyStreamResultGridControl"/> is implementation of  <see cref="LightAndHeavyStreamGridControl"/>, which represents the user control of the light and heavy stream result data grid.
    /// </summary>
    public class LightAndHeavyStreamResultGridControl : LightAndHeavyStreamGridControl
    {
        /// <summary>
        /// Picks the header template for each column from the data type in its tag. Columns whose
        /// type matches none of the three branches keep their current template, and nothing happens
        /// when the grid has no data source.
        /// </summary>
        public override void SetColumnsTemplate()
        {
            DataTable dataTable = MainGrid.DataSource;
            if (dataTable != null)
            {
                foreach (var cutDescriptionColumn in dataTable.Columns)
                {
                    var tag = cutDescriptionColumn.Tag as VALVARIADataTag;
                    if (tag.DataType == VALVARIADataColumnType.AddNewColumn)
                    {
                        cutDescriptionColumn.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    }
                    else if (tag.DataType == VALVARIADataColumnType.PropertyColumn)
                    {
                        cutDescriptionColumn.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                    }
                    else if (tag.DataType == VALVARIADataColumnType.HeaderColumn)
                    {
                        cutDescriptionColumn.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for every data tag, whatever the tag holds.
        /// </summary>
        protected override string CheckYield(VALVARIADataTag dataTag)
        {
            return null;
        }

        /// <summary>
        /// Deletion is never allowed in this grid, whatever the sender or target.
        /// </summary>
        public override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        protected override void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            DataTable dataTable = MainGrid.DataSource;
            IDataCell cell = dataTable.Rows[e.StartRowIndex][e.StartColumnIndex];

            // The paste status set here stays on until MainGrid_DataPasteCompleted turns it off
            // again.
            ViewModel.RunCommand("SetPasteStatus", true);

            // endRowID is the index of the last row the paste will fill. Example: 5 pasted rows
            // starting at row 8 end at 5 + 8 - 1 = 12; with 10 bound rows, 12 >= 10, so 12 - 10 +
            // 1 = 3 blank rows are inserted, giving rows 10 to 12.
            int endRowID = e.PastingData.Count + e.StartRowIndex - 1;
            if (endRowID >= MainGrid.BoundRows.Count())
            {
                int rowsToCopy = endRowID - MainGrid.BoundRows.Count() + 1;
                ViewModel.RunCommand("InsertComponentBlankRow", rowsToCopy);
            }
        }

        /// <summary>
        /// Decides for each cell whether the pasted value is kept, by setting e.Result. Branches
        /// that return or fall through without setting it leave the result as the grid passed it
        /// in.
        /// </summary>
        public override void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            // Read-only cells are rejected, as are add-new columns that are not also header
            // columns.
            if ((VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.HeaderColumn) == false && VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.AddNewColumn))
                || e.Cell.IsReadOnly)
            {
                e.Result = false;
            }
            else
            {
                // Property columns and editable description header cells return without touching
                // e.Result.
                if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyColumn))
                {
                    return;
                }
                else if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.DescriptionColumn) && VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.HeaderColumn) && !e.Cell.IsReadOnly)
                {
                    return;
                }
                else if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.HeaderColumn)
                    && (VALVARIAGridCellHelp.IsCellRowType(e.Cell, VALVARIADataColumnType.CutOrder) || VALVARIAGridCellHelp.IsCellRowType(e.Cell, VALVARIADataColumnType.AddNewColumn)))
                {
                    // Header cells in the cut order or add-new rows never take pasted values.
                    e.Result = false;
                }
                else if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.HeaderColumn)
                    && (VALVARIAGridCellHelp.IsCellRowType(e.Cell, VALVARIADataColumnType.StreamName) || VALVARIAGridCellHelp.IsCellRowType(e.Cell, VALVARIADataColumnType.StreamTemperature)))
                {
                    {
                        // For header cells in the stream name or stream temperature rows, the
                        // pasted text is looked up as a component. Empty text or a missing view
                        // model leaves e.Result unchanged.
                        string value = e.Value as string;
                        if (value != null && !string.IsNullOrEmpty(value) && ViewModel != null)
                        {
                            var parameter = new VALVARIACommandGeneralResult { Parameter = e.Value };
                            // GetComponent writes its answer into parameter.Result, which is read
                            // right after.
                            ViewModel.RunCommand("GetComponent", parameter);
                            var comp = parameter.Result as IValvariaComponent;
                            // Text that names no known component rejects the cell.
                            if (comp != null)
                            {
                                // The component's name and group are copied onto the row tag's
                                // property parameter before the cell is accepted. A tag without a
                                // property parameter leaves e.Result as it was.
                                var tag = VALVARIAGridCellHelp.GetTagFromRow(e.Cell);
                                if (tag != null && tag.PropertyParameter != null)
                                {
                                    tag.PropertyParameter.PropertyName = comp.Name;
                                    tag.PropertyParameter.Group = comp.GroupName;
                                    e.Result = true;
                                }
                                else
                                {

                                }
                            }
                            else
                                e.Result = false;
                        }
                        else
                        {

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Clears the paste status, then scans the pasted block row by row. The first editable cell
        /// found runs Recut and BuildData once and ends the method. A block made up only of
        /// read-only cells triggers no rebuild.
        /// </summary>
        protected override void MainGrid_DataPasteCompleted(object sender, GridControlPasteCompletedEventArgs e)
        {
            ViewModel.RunCommand("SetPasteStatus", false);
            DataTable dataTable = MainGrid.DataSource;
            for (int row = e.StartRowIndex; row < e.StartRowIndex + e.SelectedRowsCount; row++)
            {
                for (int col = e.StartColumnIndex; col < e.StartColumnIndex + e.SelectedColumnsCount; col++)
                {
                    IDataCell cell = dataTable.Rows[row][col];

                    if (!cell.IsReadOnly)
                    {
                        ViewModel.RunCommand("Recut", true);
                        ViewModel.BuildData();
                        return;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Returns null when the grid has no data source; otherwise builds the copy text from
        /// visible columns in column order.
        /// </summary>
        public override string GetSelectColumnString()
        {
            DataTable dataTable = MainGrid.DataSource;
            if (dataTable == null) return null;
            // buffer[0] collects column names, buffer[1] lower temperatures and buffer[2] upper
            // temperatures, each as one tab-separated line.
            StringBuilder[] buffer = new StringBuilder[3] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            bool hasCopiedColumn = false;

            foreach (DataColumn col in dataTable.Columns)
            {
                if (col.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                // A column is taken when it is selected, when any whole row is selected, or when
                // one of its cells is selected.
                if ((col.IsColumnSelected || MainGrid.SelectedRows.Count() > 0) == false && IsSelectedCellInCol(col) == false)
                {
                    continue;
                }
                var colTag = col.Tag as VALVARIADataTag;
                if (colTag != null && colTag.DataType == VALVARIADataColumnType.HeaderColumn)
                {
                    // The header column adds an empty name field plus the lower and upper header
                    // labels, with the unit name in brackets when GetLUTempUnit returns a unit. No
                    // tab is written before it.
                    var unit = GetLUTempUnit();
                    {

                        buffer[0].Append(string.Empty);
                        hasCopiedColumn = true;

                        if (unit != null)
                        {
                            buffer[1].Append(VALVARIABasicScreensResource.TextLTHeader + " (" + unit.Name + ") ");
                            buffer[2].Append(VALVARIABasicScreensResource.TextUTHeader + " (" + unit.Name + ") ");
                        }
                        else
                        {
                            buffer[1].Append(VALVARIABasicScreensResource.TextLTHeader);
                            buffer[2].Append(VALVARIABasicScreensResource.TextUTHeader);
                        }
                    }
                }
                else if (colTag != null && colTag.DataType == VALVARIADataColumnType.PropertyColumn)
                {
                    // A separator is only added once a column has been copied, so no
                    // tab precedes the first copied column.
                    if (hasCopiedColumn)
                    {
                        buffer[0].Append("\t");
                        buffer[1].Append("\t");
                        buffer[2].Append("\t");
                    }
                    hasCopiedColumn = true;
                    buffer[0].Append(colTag.CutDescription.Name);

                    var unit = GetLUTempUnit();
                    {
                        double ldValue = 0;
                        // A VType of Invalid gives an empty cell instead of a converted value.
                        if (colTag.CutDescription.LowerTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                        {
                            // Both temperatures are converted into the same unit and formatted by
                            // ConvertSpecialValueToString.
                            ldValue = colTag.CutDescription.LowerTemperature.GetValueInUnits(unit);
                            buffer[1].Append(VALVARIAUtility.ConvertSpecialValueToString(ldValue));
                        }
                        else
                        {
                            buffer[1].Append(string.Empty);
                        }
                        if (colTag.CutDescription.UpperTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                        {
                            ldValue = colTag.CutDescription.UpperTemperature.GetValueInUnits(unit);
                            buffer[2].Append(VALVARIAUtility.ConvertSpecialValueToString(ldValue));
                        }
                        else
                        {
                            buffer[2].Append(string.Empty);
                        }
                    }
                }
                else
                {
                    // Other kinds of selected column add only a tab, and only once something has
                    // been copied, leaving an empty field. They do not set hasCopiedColumn
                    // themselves.
                    if (hasCopiedColumn)
                    {
                        buffer[0].Append("\t");
                        buffer[1].Append("\t");
                        buffer[2].Append("\t");
                    }
                }

            }

            // Each of the three lines ends with a newline, so the result always has three lines
            // even when no column was copied. Example: a header column followed by property
            // columns A and B gives a first line of a tab, A, a tab, B.
            StringBuilder buffer2 = new StringBuilder();
            foreach (StringBuilder line in buffer)
            {
                buffer2.Append(line.ToString());
                buffer2.Append(Environment.NewLine);
            }
            return buffer2.ToString();
        }
    }
}
