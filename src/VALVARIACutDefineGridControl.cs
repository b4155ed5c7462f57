/*
 * Edits a table of cuts, each row holding a name and an initial and final value, in a grid whose
 * data source is bound to the view model's table. New rows are added through the view model's
 * "InsertCut" command, either by double-clicking the last row or by clicking the header of the
 * newly added placeholder row. Every edited cell goes through MainGrid_GridCellValidation, which
 * checks values locally and asks the view model, through named commands, for the count limit, name
 * uniqueness and duplicate ranges. Header templates are applied whenever the view model or the
 * data source changes, and Closing removes the handlers attached in the constructor.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// VALVARIACutDefineGridControl implementation.
    /// </summary>
    public class VALVARIACutDefineGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Index of the IVT value inside a row's record. When FVT is edited, the current IVT is
        /// read from rowRecord[1] to build the pair to validate.
        /// </summary>
        private int _IVTIndex = 1;
        /// <summary>
        /// Index of the FVT value inside a row's record. When IVT is edited, the current FVT is
        /// read from rowRecord[2].
        /// </summary>
        private int _FVTIndex = 2;

        /// <summary>
        /// Initializes a new instance of the VALVARIACutDefineGridControl class.
        /// </summary>
        public VALVARIACutDefineGridControl()
        {
            // Binding to "ViewModel.Table" means that replacing the view model or its table
            // changes DataSource. That raises MainGrid_DataSourceChanged, which reapplies the
            // header templates.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            // The last row is shown as a placeholder for new entries. Both mouse handlers below
            // treat a click on it as a request to insert a cut.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;

            // These three subscriptions are undone in Closing.
            this.MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;
            this.MainGrid.MouseDoubleClick += MainGrid_MouseDoubleClick;
            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;

            this.MainGrid.BorderThickness = new Thickness(1);
            this.MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            this.MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// A cut is inserted only when the double-click hits a cell and the selection covers
        /// exactly one row, the last bound row. For example, with 4 bound rows the selection must
        /// lie wholly in row index 3. Selecting rows 2 and 3 gives two indexes, so nothing happens.
        /// </summary>
        void MainGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is GridControlCell && this.MainGrid.BoundRows.Count() > 0)
            {
                List<DataCellInfo> selectedCell = this.MainGrid.SelectedCells.ToList();
                List<int> indexSelectedCells = GetSelectedRowsIndexes();
                if (indexSelectedCells.Count == 1 && indexSelectedCells.First() == this.MainGrid.BoundRows.Count() - 1)
                {
                    VALVARIACommandGeneralResult dtResult = new VALVARIACommandGeneralResult();
                    // The view model's "GetDoubleTemp" command reports a count in Result, and a
                    // null result counts as 0. A count above 37 blocks the insert with a warning.
                    this.ViewModel.RunCommand("GetDoubleTemp", dtResult);
                    int dtNum = 0;
                    if (dtResult.Result != null) dtNum = (int)dtResult.Result;

                    if (dtNum > 37)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Msg_NumberOfTemperatureValueLimit, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    this.ViewModel.RunCommand("InsertCut", null);
                    // After the insert, the cell that now has focus leaves edit mode, but only if
                    // it has a host control.
                    GridControl gridControl = sender as GridControl;
                    if (gridControl == null) return;
                    DataCellInfo focusedCell = gridControl.CurrentCell;
                    if (focusedCell.Row == null || focusedCell.Data == null) return;
                    GridControlCell cellControl = focusedCell.Data.HostControl;
                    if (cellControl != null)
                    {
                        cellControl.EndEditModeIfPossible(true);
                    }
                }
            }
        }

        /// <summary>
        /// Clicking the header of the placeholder row inserts a cut, unlike a double-click, which
        /// needs a cell hit. The insert is skipped while the first cell is being edited, so a
        /// header click does not insert during an edit. This path does not check the count limit.
        /// </summary>
        void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl headerControl = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow mouseOverRow = headerControl.DataContext as BindingDataRow;
                if (mouseOverRow != null && mouseOverRow.IsNewlyAdded)
                {
                    if (mouseOverRow.DataTable.Columns.Count > 0)
                    {
                        IDataCell cell = mouseOverRow[0];
                        if (cell != null && cell.HostControl != null && !cell.HostControl.IsInEditMode)
                        {
                            this.ViewModel.RunCommand("InsertCut", null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each selected cell to the position of its row in DataSource.Rows, comparing rows by
        /// reference. Several cells in one row give one index. For example, cells at row 2 column
        /// 0, row 2 column 1 and row 4 give [2, 4], in the order the selection lists them.
        /// </summary>
        private List<int> GetSelectedRowsIndexes()
        {
            List<int> rowsIndex = new List<int>();
            List<DataCellInfo> selectedCell = this.MainGrid.SelectedCells.ToList();
            BindingDataTable bindingDataTable = this.MainGrid.DataSource as BindingDataTable;
            foreach (DataCellInfo cell in selectedCell)
                for (int rowIndex = 0; rowIndex < bindingDataTable.Rows.Count; rowIndex++)
                    if (cell.Row == bindingDataTable.Rows[rowIndex] && !rowsIndex.Contains(rowIndex))
                    {
                        rowsIndex.Add(rowIndex);
                        break;
                    }

            return rowsIndex;
        }

        /// <summary>
        /// Sets e.Result to accept or reject an edit. It has one branch for the name column and one
        /// for the IVT/FVT columns. Several branches show a warning before rejecting.
        /// </summary>
        void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (this.ViewModel == null) return; //in case of: Closing() or VALVARIABasicViewModel

            BindingDataRow bindingDataRow = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord rowRecord = bindingDataRow.DataItem as VALVARIADataRecord;
            VALVARIADataTag rowDataTag = rowRecord.Tag as VALVARIADataTag;
            VALVARIADataTag colDataTag = e.Cell.Column.Tag as VALVARIADataTag;
            String curCellValue = e.Cell.Value as string;

            VALVARIACommandGeneralResult dtResult = new VALVARIACommandGeneralResult();
            // The count limit applies only to cells whose value type is string. Such an edit is
            // rejected when the count from "GetDoubleTemp" is above 37.
            this.ViewModel.RunCommand("GetDoubleTemp", dtResult);
            int dtNum = 0;
            if (dtResult.Result != null) dtNum = (int)dtResult.Result;

            if (e.Cell.ValueType == DataRow.StringType && dtNum > 37)
            {
                e.Result = false;
                MessageBox.Show(VALVARIABasicScreensResource.Msg_NumberOfTemperatureValueLimit, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            VALVARIACommandGeneralResult parameter = new VALVARIACommandGeneralResult();
            // The name column is tagged with a plain value whose text is "CutName", not a
            // VALVARIADataTag.
            if (colDataTag == null)
            {
                // Only the column tagged "CutName" is checked. Any other untagged column leaves
                // e.Result unchanged. An empty name is rejected, and otherwise "IsCutNameSame"
                // decides whether the name is already in use.
                if (e.Cell.Column.Tag.ToString().Equals("CutName"))
                {
                    if (string.IsNullOrEmpty(curCellValue))
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Message_CutNameRequired, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                    }
                    else
                    {
                        VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                        result.Parameter = curCellValue;
                        this.ViewModel.RunCommand("IsCutNameSame", result);
                        if ((result.Result as bool?).Value)
                        {
                            MessageBox.Show(VALVARIABasicScreensResource.MessageSameCutName, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        // The edit is accepted exactly when the view model reports no name clash.
                        e.Result = !(result.Result as bool?).Value;
                    }
                }
            }
            else
            {
                // The raw text is kept as the command parameter. For IVT and FVT it is replaced
                // below by the pair of values.
                if (!string.IsNullOrEmpty(e.Cell.Value as string))
                {
                    parameter.Parameter = e.Cell.Value as string;
                }
                double parDouble = -1;
                // If parsing fails, parDouble becomes 0. So "IBP" or "FBP" still passes
                // IsWithinIBPAndFBP(0) in the check below.
                bool isDouble = double.TryParse(e.Cell.Value as string, out parDouble);
                if (colDataTag.PropertyParameter.PropertyName == "IVT" || colDataTag.PropertyParameter.PropertyName == "FVT")
                {
                    // Accepted values are the exact texts "IBP" or "FBP", or a number strictly
                    // between -12345 and 12345. For example, "12345" parses but gets the range
                    // warning, and "abc" gets the number-needed warning. Accepted values go on to
                    // the duplicate and order checks.
                    if (("IBP".Equals(curCellValue) || isDouble || "FBP".Equals(curCellValue)) && IsWithinIBPAndFBP(parDouble))
                    {
                        e.Result = true;
                    }
                    else
                    {
                        if (isDouble && !IsWithinIBPAndFBP(parDouble))
                        {
                            MessageBox.Show(VALVARIABasicScreensResource.Message_WithinTemperatureRange, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            e.Result = false;
                            return;
                        }
                        MessageBox.Show(VALVARIAShellResource.Message_DoubleValueNeeded, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        e.Result = false;
                        return;
                    }
                }


                // Builds the pair [initial, final]. The edited value comes from e.Value and the
                // other bound comes from the row record, using the index fields.
                List<string> pars = null;
                if (colDataTag.PropertyParameter.PropertyName == "IVT")
                {
                    pars = new List<string>() { e.Value as string, rowRecord[_FVTIndex] as string };
                    parameter.Parameter = pars;
                }
                else if (colDataTag.PropertyParameter.PropertyName == "FVT")
                {
                    pars = new List<string>() { rowRecord[_IVTIndex] as string, e.Value as string };
                    parameter.Parameter = pars;
                }
                // If "IsSameTemperatureRange" reports that the pair matches an existing cut, the
                // edit is rejected as a duplicate.
                this.ViewModel.RunCommand("IsSameTemperatureRange", parameter);
                if ((parameter.Result as bool?).Value)
                {
                    MessageBox.Show(VALVARIAShellResource.Message_NoDuplicatedCut, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Result = false;
                }
                else
                {
                    e.Result = true;
                    double d1;
                    double d2;
                    // The order check runs only when both values are non-empty. Two numbers pass
                    // only when the initial is smaller, so "100","100" and "200","150" fail. Two
                    // texts pass only as "IBP","FBP", so "FBP","IBP" fails. A pair that mixes one
                    // number and one text, such as "IBP","300", always passes.
                    bool tryd1 = double.TryParse(pars[0], out d1);
                    bool tryd2 = double.TryParse(pars[1], out d2);

                    // The initial value should be lower than the final value
                    if (!string.IsNullOrEmpty(pars[0]) && !string.IsNullOrEmpty(pars[1]))
                    {
                        if (tryd1 & tryd2 && d1 < d2)
                        {
                            e.Result = true;
                        }
                        else if (!tryd1 && !tryd2 && pars[0].Equals("IBP") && pars[1].Equals("FBP"))
                        {
                            e.Result = true;
                        }
                        else if (tryd1 && !tryd2)
                        {
                            e.Result = true;
                        }
                        else if (!tryd1 && tryd2)
                        {
                            e.Result = true;
                        }
                        else
                        {
                            MessageBox.Show(VALVARIAShellResource.Message_GreaterInitialTemperature, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            e.Result = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check whether a double is within -12345 and 12345.
        /// </summary>
        public bool IsWithinIBPAndFBP(double i)
        {
            // Both bounds are exclusive, so 12345 and -12345 return false. NaN also returns false
            // because every comparison with it is false.
            if (i < 12345 && i > -12345)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Called when view model was changed.
        /// </summary>
        /// <param name="oldValue">The old view model.</param>
        /// <param name="newValue">The new view model.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Headers are reapplied to the current data source before the new view model builds
            // its data. When newValue is null, only the headers are refreshed.
            this.SetColumnsTemplate();
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }

        public override void Closing()
        {
            // These lines undo the subscriptions made in the constructor before the base class
            // closes.
            this.MainGrid.PreviewMouseLeftButtonUp -= MainGrid_PreviewMouseLeftButtonUp;
            this.MainGrid.MouseDoubleClick -= MainGrid_MouseDoubleClick;
            this.MainGrid.GridCellValidation -= MainGrid_GridCellValidation;

            // Only a VALVARIABasicViewModel is cleared here. The validation handler then returns
            // early.
            if ((this.ViewModel != null) && (this.ViewModel is VALVARIABasicViewModel))
            {
                this.ViewModel = null;
            }
            base.Closing();
        }

        /// <summary>
        /// Handles a MainGrid event which is called when data source was changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event argument.</param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Templates are attached to the column objects of the current table, so a new data
            // source needs them set again.
            this.SetColumnsTemplate();
        }

        /// <summary>
        /// Set columns template according to data kinds.
        /// </summary>
        private void SetColumnsTemplate()
        {
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                // Templates are set only when there are at least three columns. Column 0 gets
                // "TextBlockColumnHeaderLeftContentTemplate", and columns 1 and 2 get
                // "ColumnHeaderWithUnitTemplate". Any further columns keep their templates.
                if (this.MainGrid.DataSource.Columns.Count >= 3)
                {
                    DataColumn firstCol = this.MainGrid.DataSource.Columns[0];
                    firstCol.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                    DataColumn secondCol = this.MainGrid.DataSource.Columns[1];
                    secondCol.HeaderContentTemplate = this.FindResource("ColumnHeaderWithUnitTemplate") as DataTemplate;
                    DataColumn lastCol = this.MainGrid.DataSource.Columns[2];
                    lastCol.HeaderContentTemplate = this.FindResource("ColumnHeaderWithUnitTemplate") as DataTemplate;
                }
            }
        }
            
        public override void UpdatePropertyData(string propName, string unitName)
        {
            // Passes the property and unit names to the view model's "ChangeCutUnit" command as a
            // two-item list, in that order.
            this.ViewModel.RunCommand("ChangeCutUnit", new List<string> { propName, unitName });
        }
    }
}
