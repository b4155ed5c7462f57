/*
 * Hosts the characterization table editor: a grid whose rows are properties and whose columns are
 * temperature cuts, plus a general property column and an add-column. The constructor binds the
 * grid to ViewModel.Table, registers composite editors under string keys and wires the grid
 * events. OnViewModelChanged builds the table through view-model commands, applies header
 * templates and subscribes to rebuilds. Cell editing routes to a composite editor chosen by column
 * type in MainGrid_RequestAdorningEditor. Copy and drag write three header lines, row text, a
 * ClipboardGridCellData object and an XML package, which CellPasting later reads back. Operations
 * that rebuild the table first back up column widths into the view model.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.GridControls.Internal;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml;
    using VALVARIAShellResource = BelneLia.TorroRex.Localization.VALVARIAShellResource;

    /// <summary>
    /// View class for characterization table control.
    /// </summary>
    public class VALVARIACharacterizationGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Dependency property behind Table, defaulting to null; it is separate from the grid's
        /// data source, which the constructor binds to the path ViewModel.Table.
        /// </summary>
        public static readonly DependencyProperty TableProperty = DependencyProperty.Register("Table", typeof(BelneLia.TorroRex.GridControls.DataTable), typeof(VALVARIACharacterizationGridControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the VALVARIACharacterizationGridControl class.
        /// </summary>
        public VALVARIACharacterizationGridControl()
        {
            // Initialize the command.
            this.InitializeCommand();

            // Bind the data source.
            BindingOperations.SetBinding(
                this.MainGrid,
                GridControl.DataSourceProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("ViewModel.Table")
                });
            // Add the property parameter control.
            this.InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl { IsAllowChangeProperty = true });

            // Add the unit control.
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            // A third editor is registered under the key "TemperatureUnitControl"; each key is
            // later looked up with GetCompositeControl, so keys and editor types must stay paired.
            this.InsertCompositeControl("TemperatureUnitControl", new VALVARIATemperatureUnitControl());

            // When a cell leaves edit mode near the end of the grid, the handler scrolls the last
            // bound row into view.
            this.MainGrid.CellControlEditModeChanged += this.MainGrid_CellControlEditModeChanged;

            // SyncColumnsFilterVisibility needs realized columns, so it runs on Loaded rather than
            // here.
            this.Loaded += new RoutedEventHandler(this.VALVARIACharacterizationGridControl_Loaded);
            
            // Register the CellValueValidate event.
            this.MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(this.MainGrid_GridCellValidation);

            // Filtering is turned off and its header hidden; the Loaded handler then syncs each
            // column with this setting.
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.FilterHeaderVisibility = Visibility.Collapsed;

            // The context menu handler supplies the remove-property and remove-cut commands, which
            // InitializeCommand has already created above, so that call must stay first.
            this.MainGrid.DefaultContextMenuOpening += this.MainGrid_DefaultContextMenuOpening;
            this.MainGrid.SelectionChanged += this.MainGrid_SelectionChanged;

            // The last bound row acts as the entry row; the row-header click handler and the
            // edit-mode scroll handler both rely on it being last.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;

            // Each pasted cell passes through MainGrid_CellPasting, which can reject it or, for
            // the property column, copy a whole parameter.
            this.MainGrid.CellPasting += new EventHandler<CellPastingEventArgs>(this.MainGrid_CellPasting);

            // A click on the entry row's header starts editing its first cell.
            this.MainGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.MainGrid_PreviewMouseLeftButtonUp);
            // Paste and cut are both disabled only when the first selected cell is a
            // property-column cell in edit mode.
            this.MainGrid.CanPasteChecking += this.MainGrid_CanPasteChecking;
            this.MainGrid.CanCutChecking += this.MainGrid_CanCutChecking;

            // Grid-level paste is cancelled under the same condition that CanPasteChecking uses.
            this.MainGrid.DataPasting += new EventHandler<GridControlPastingEventArgs>(this.MainGrid_DataPasting);
            // Dragging carries the same XML package that a copy places on the clipboard.
            this.MainGrid.IsAllowDrag = true;
            this.MainGrid.DataDragging += new EventHandler<GridControlDataDraggingEventArgs>(this.MainGrid_DataDragging);
        }

        /// <summary>
        /// The package comes from GenerateHysysCopyData and may be an empty string when the
        /// selection cannot be described.
        /// </summary>
        private void MainGrid_DataDragging(object sender, GridControlDataDraggingEventArgs e)
        {
            // The string is built from the current selection at drag time.
            string strHysysCopy = this.GenerateHysysCopyData();
            e.DataObject.SetData("WpfVALVARIADragDropFormat", strHysysCopy);
        }

        /// <summary>
        /// Builds an XML package naming the assay and, for each selected cell, its cut (column) and
        /// property (row) positions. Any selected cell in an untagged, General or AddColumn column,
        /// or with an unusable row, turns the whole result into an empty string.
        /// </summary>
        private string GenerateHysysCopyData()
        {
            // An empty selection yields an empty string without building anything.
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();

                XmlElement root = helper.CreateElement("DragDropPackage");
                // The current process id is written as an attribute of the root element.
                root.SetAttribute("ProcessID", Process.GetCurrentProcess().Id.ToString());

                // Without an assay from the parent's data object no package is produced.
                IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
                if (assay == null)
                    return string.Empty;
                Guid uuGuid = assay.uuid;

                XmlElement xmlAssayElement = helper.CreateElement("Guid");
                xmlAssayElement.SetAttribute("value", uuGuid.ToString());
                root.AppendChild(xmlAssayElement);

                XmlElement xmlMonikerElement = helper.CreateElement("Moniker");
                // Cut elements are nested under this fixed Moniker element, which is itself nested
                // under the assay's Guid element.
                xmlMonikerElement.SetAttribute("value", "SimulationObject.396:ExtraData.103");
                xmlAssayElement.AppendChild(xmlMonikerElement);

                // Each selected cell is checked in turn; one failing check discards cells already
                // added and returns an empty string.
                foreach (DataCellInfo cellinfo in this.MainGrid.SelectedCells)
                {
                    VALVARIADataTag tag = cellinfo.Column.Tag as VALVARIADataTag;
                    // Only cells in cut columns survive this check; selecting any property-column
                    // or add-column cell aborts the package.
                    if (tag == null || tag.DataType == VALVARIADataColumnType.General || tag.DataType == VALVARIADataColumnType.AddColumn)
                    {
                        return string.Empty;
                    }

                    // Display index 1 maps to cut 0, so a cell in display column 3 is written as
                    // cut "2".
                    int colindex = cellinfo.Column.DisplayIndex - 1;

                    BindingDataRow bindRow = cellinfo.Row as BindingDataRow;
                    if (bindRow == null)
                    {
                        return string.Empty;
                    }

                    // The row position is the zero-based place of the cell's row in BoundRows,
                    // found by a linear scan; the third bound row gives 2.
                    int rowIndex = -1;
                    foreach (DataRow row in this.MainGrid.BoundRows)
                    {
                        rowIndex++;
                        if (cellinfo.Row == row)
                            break;
                    }

                    // The record and its tag are required; a row without them aborts the package.
                    VALVARIADataRecord dataRecord = bindRow.DataItem as VALVARIADataRecord;
                    if (dataRecord == null)
                    {
                        return string.Empty;
                    }

                    VALVARIADataTag dataTag = dataRecord.Tag as VALVARIADataTag;
                    if (dataTag == null)
                    {
                        return string.Empty;
                    }

                    // Rows whose tag has no PropertyInstance are skipped without aborting, so only
                    // real property rows are listed.
                    if (dataTag.PropertyInstance != null)
                    {
                        // Cut elements are reused per column: cells in one column share a single
                        // Cut. Selecting rows 0 and 2 of display column 2 gives one Cut "1" with
                        // Property children "0" and "2".
                        List<XmlNode> cuts = helper.GetSubNodesByName(xmlMonikerElement, "Cut");

                        // Matching is by the string value of the "value" attribute against the
                        // column index text.
                        XmlNode cut = cuts.FirstOrDefault(n => string.Equals(helper.GetAttributesValue(n, "value"), colindex.ToString()));
                        XmlElement xmlCutElement = cut as XmlElement;
                        if (xmlCutElement == null)
                        {
                            xmlCutElement = helper.CreateElement("Cut");
                            xmlCutElement.SetAttribute("value", colindex.ToString());
                            xmlMonikerElement.AppendChild(xmlCutElement);
                        }

                        // A Property element is added for every qualifying cell, in selection
                        // order.
                        XmlElement xmlPropertyElement = helper.CreateElement("Property");
                        xmlPropertyElement.SetAttribute("value", rowIndex.ToString());
                        xmlCutElement.AppendChild(xmlPropertyElement);
                    }
                }

                // The whole tree, rooted at DragDropPackage, is serialized through the helper.
                return helper.ExportFormatXmlString(root);
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the first selected cell is inspected; the paste is cancelled and marked handled
        /// when that cell is in the property column and currently editing.
        /// </summary>
        private void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            // With nothing selected the paste proceeds untouched.
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    // The host control may be null for a cell that is not realized, in which case
                    // nothing is cancelled.
                    if (VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.General))
                    {
                        e.Cancel = true;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether paste is allowed. It is refused only for an editing property-column cell
        /// as the first selected cell, and allowed in every other case, including an empty
        /// selection.
        /// </summary>
        private void MainGrid_CanPasteChecking(object sender, GridControlCanPasteEventArgs e)
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    if (VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.General))
                    {
                        e.CanPaste = false;
                        return;
                    }
                }
            }
            // The fall-through case always permits paste.
            e.CanPaste = true;

        }

        /// <summary>
        /// Mirrors the paste check for cut: refused only for an editing property-column cell as the
        /// first selected cell.
        /// </summary>
        private void MainGrid_CanCutChecking(object sender, GridControlCanCutEventArgs e)
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    if (VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.General))
                    {
                        e.CanCut = false;
                        return;
                    }
                }
            }
            e.CanCut = true;
        }

        /// <summary>
        /// When the header of the entry row is clicked, its first cell receives focus and begins
        /// editing. Nothing happens for other rows, tables without columns, unrealized cells or a
        /// cell that is already editing.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl rowHeader = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow bindingrow = rowHeader.DataContext as BindingDataRow;
                // IsNewlyAdded marks the entry row kept at the bottom by ShowLastRowAsNewlyAdded.
                if (bindingrow != null && bindingrow.IsNewlyAdded)
                {
                    // The column count is checked first so that indexing cell 0 cannot fail on an
                    // empty table.
                    if (bindingrow.DataTable.Columns.Count > 0)
                    {
                        IDataCell cell = bindingrow[0];
                        if (cell != null && cell.HostControl != null && cell.HostControl.IsInEditMode == false)
                        {
                            cell.HostControl.Focus();
                            cell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vets each pasted cell. Add-column cells and read-only cells refuse the paste.
        /// Property-column cells only accept this control's own clipboard object, copying a whole
        /// parameter. Other cells leave e.Result as it came in.
        /// </summary>
        private void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            // && binds tighter than ||, so this rejects a cell that is an add-column cell and not
            // a general cell, or any read-only cell.
            if (!VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.General) && VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.AddColumn) || e.Cell.IsReadOnly)
            {
                e.Result = false;
                return;
            }
            // Property-column cells take a parameter rather than text; e.Result is set to false on
            // every path out of this branch, whether or not a parameter was copied.
            if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.General))
            {
                // Plain text on the clipboard is ignored here; only data stored under
                // "ClipboardGridCellData", as written by DataCopying, is used.
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    ClipboardGridCellData tData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;
                    if (tData != null)
                    {
                        // The clipboard record and column are picked by the paste position;
                        // positions outside the stored records copy nothing.
                        if (tData.DataRecords.Count > e.ClipboardRowIndex)
                        {
                            ObservableCollection<object> clipbColumns = tData.DataRecords[e.ClipboardRowIndex].DataColumns;
                            if (clipbColumns.Count > e.ClipboardColumnIndex)
                            {
                                VALVARIAPropertyParameter clipbParameter = clipbColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                                if (clipbParameter != null)
                                {
                                    // The target row is assumed to be a BindingDataRow whose item
                                    // is a record with a VALVARIADataTag.
                                    VALVARIADataRecord dataRecord = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                                    VALVARIADataTag tag = dataRecord.Tag as VALVARIADataTag;
                                    tag.PropertyParameter.Copy(clipbParameter);
                                    // After Copy, Record is pointed at this row's record so the
                                    // parameter belongs to the target row.
                                    tag.PropertyParameter.Record = dataRecord;
                                    e.Cell.Value = VALVARIAUtility.GetDescriptionStringFromParameter(clipbParameter, null);
                                }
                            }
                        }
                    }
                }
                // Reached after any attempt on a property-column cell, successful or not.
                e.Result = false;
                return;
            }
        }

        /// <summary>
        /// Builds the three header lines placed before copied rows: cut names, lower temperatures
        /// and upper temperatures, joined by tabs. A column counts when it is visible and is
        /// selected, has a selected cell, or any row is selected. The property column contributes
        /// the LT and UT labels with the display unit; cut columns contribute name and bounds;
        /// other columns contribute only separators.
        /// </summary>
        public override string GetSelectColumnString()
        {
            string strTab = string.Empty;

            VALVARIACommandGeneralResult tabResult = new VALVARIACommandGeneralResult();
            // The "GetTab" command supplies the text appended after each cut column; it stays
            // empty when the result is not a string.
            this.ViewModel.RunCommand("GetTab", tabResult);
            if (tabResult.Result != null && tabResult.Result is string)
                strTab = tabResult.Result as string;

            VALVARIACharacterizationViewModel vmTemp = this.ViewModel as VALVARIACharacterizationViewModel;
            // Index 0 holds cut names, 1 lower temperatures and 2 upper temperatures, so each
            // column appends to all three lines.
            StringBuilder[] strlines = { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            bool hasColumn = false;
            foreach (DataColumn col in vmTemp.Table.Columns)
            {
                if (col.Visibility == Visibility.Collapsed)
                    continue;

                // Selecting any whole row pulls in every visible column.
                if (col.IsColumnSelected || this.MainGrid.SelectedRows.Count() > 0 || this.IsSelectedCellInCol(col))
                {
                    VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                    if (tag != null && tag.DataType == VALVARIADataColumnType.General)
                    {
                        // The property column writes nothing on the name line, keeping the three
                        // lines aligned; with unit "C" the second line gets the LT label followed
                        // by " (C) ".
                        IValvariaUnitValue tempUnit = this.GetLUTempUnit();
                        strlines[0].Append(string.Empty);
                        hasColumn = true;

                        if (tempUnit != null)
                        {
                            strlines[1].Append(VALVARIABasicScreensResource.TextLTHeader + " (" + tempUnit.Name + ") ");
                            strlines[2].Append(VALVARIABasicScreensResource.TextUTHeader + " (" + tempUnit.Name + ") ");
                        }
                        else
                        {
                            strlines[1].Append(VALVARIABasicScreensResource.TextLTHeader);
                            strlines[2].Append(VALVARIABasicScreensResource.TextUTHeader);
                        }
                    }
                    else if (tag != null && tag.DataType == VALVARIADataColumnType.Temperature)
                    {
                        // A tab is written before a cut column only once an earlier column has
                        // contributed, so the first included column starts at position 0.
                        if (hasColumn)
                        {
                            strlines[0].Append("\t");
                            strlines[1].Append("\t");
                            strlines[2].Append("\t");
                        }

                        // Bounds are converted into the same lower/upper temperature unit that the
                        // property column header shows.
                        IValvariaUnitValue modelTempUnit = vmTemp.GetLUTempUnit();

                        strlines[0].Append(tag.CutDescription.Name);
                        hasColumn = true;

                        // A not-specified bound writes an empty field, so the lines keep the same
                        // number of fields; cutTemperature is reused for both bounds.
                        double cutTemperature = 0d;

                        if (tag.CutDescription.LowerTemperature.VType != VALVARIAValueType.NOT_SPECIFIED)
                        {
                            cutTemperature = tag.CutDescription.LowerTemperature.GetValueInUnits(modelTempUnit);
                            strlines[1].Append(VALVARIAUtility.ConvertSpecialValueToString(cutTemperature));
                        }
                        else
                        {
                            strlines[1].Append(string.Empty);
                        }

                        if (tag.CutDescription.UpperTemperature.VType != VALVARIAValueType.NOT_SPECIFIED)
                        {
                            cutTemperature = tag.CutDescription.UpperTemperature.GetValueInUnits(modelTempUnit);
                            strlines[2].Append(VALVARIAUtility.ConvertSpecialValueToString(cutTemperature));
                        }
                        else
                        {
                            strlines[2].Append(string.Empty);
                        }

                        // The "GetTab" text follows every cut column on all three lines, after the
                        // separator written before it.
                        strlines[0].Append(strTab);
                        strlines[1].Append(strTab);
                        strlines[2].Append(strTab);
                    }
                    else
                    {
                        // Any other included column adds only separators, and only after an
                        // earlier column, so positions stay aligned with the row text.
                        if (hasColumn)
                        {
                            strlines[0].Append("\t");
                            strlines[1].Append("\t");
                            strlines[2].Append("\t");
                        }
                    }
                }
            }

            // Each of the three lines is followed by a newline, so the result always ends in one
            // and the row text starts on a fresh line.
            StringBuilder strbuilder = new StringBuilder();
            foreach (StringBuilder sb in strlines)
            {
                strbuilder.Append(sb.ToString());
                strbuilder.Append(Environment.NewLine);
            }

            return strbuilder.ToString();
        }

        /// <summary>
        /// Rebuilds the view model's SelectedProperties from the grid selection on every change.
        /// Selected cells take precedence: only cells in display column 0 add their row's tag.
        /// Without selected cells, each selected row adds its tag. Rows without a tag are skipped.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            VALVARIACharacterizationViewModel vm = this.ViewModel as VALVARIACharacterizationViewModel;
            if (vm == null || vm.SelectedProperties == null)
                return;

            // The list is cleared before the sender is checked, so a sender that is not a
            // GridControl leaves it empty.
            vm.SelectedProperties.Clear();

            // The grid is taken from the sender rather than MainGrid.
            GridControl grid = sender as GridControl;

            if (grid == null)
                return;

            // Selecting only cut cells yields an empty list, since those cells are skipped below.
            if (grid.SelectedCells.Count() > 0)
            {
                foreach (DataCellInfo info in grid.SelectedCells)
                {
                    // Display column 0 is treated as the property column.
                    if (info.Column.DisplayIndex != 0)
                        continue;

                    BindingDataRow bindRow = info.Row as BindingDataRow;
                    VALVARIADataRecord record = bindRow.DataItem as VALVARIADataRecord;
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag == null)
                    {
                        continue;
                    }

                    vm.SelectedProperties.Add(tag);
                }
            }
            else if (grid.SelectedRows.Count() > 0)
            {
                // Each selected row is assumed to be a BindingDataRow holding a record.
                foreach (DataRow row in grid.SelectedRows)
                {
                    BindingDataRow bindRow = row as BindingDataRow;
                    VALVARIADataRecord record = bindRow.DataItem as VALVARIADataRecord;
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag == null)
                    {
                        continue;
                    }

                    vm.SelectedProperties.Add(tag);
                }
            }
        }

        /// <summary>
        /// Event handler defined for validating CellValue.
        /// </summary>
        /// <param name="sender">The sender for the event.</param>
        /// <param name="e">Event argument.</param>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            // Validates edits of non-double cells. Double-valued cells are not touched. A
            // property-column cell passes only when the entered text equals the description of its
            // tag's instance or, lacking that, its parameter. It then fails if the view model
            // reports the property as a duplicate. Other non-double cells are accepted.
            BindingDataRow bindingrow = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord record = bindingrow.DataItem as VALVARIADataRecord;
            // A row without a record returns with e.Result untouched.
            if (record == null)
            {
                return;
            }

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;

            VALVARIACharacterizationViewModel charVM = this.ViewModel as VALVARIACharacterizationViewModel;

            // Numeric cut cells are left to the grid's own validation.
            if (!e.Cell.ValueType.Equals(DataRow.DoubleType))
            {
                // The General check must come first; only the property column gets the text and
                // duplicate checks.
                if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.General))
                {
                    // An existing property instance takes precedence over a parameter when
                    // building the expected description.
                    if (tag != null && tag.PropertyInstance != null)
                    {
                        string s = e.Value == null ? null : e.Value.ToString();
                        string propertyParameter = VALVARIAUtility.GetDescriptionStringFromTag(tag, tag.PropertyInstance.Property);

                        // string.Equals is ordinal and treats two nulls as equal.
                        if (!string.Equals(propertyParameter, s))
                        {
                            e.Result = false;
                            return;
                        }
                    }
                    else if (tag != null && tag.PropertyParameter != null)
                    {
                        string s = e.Value == null ? null : e.Value.ToString();
                        string propertyParameter = VALVARIAUtility.GetDescriptionStringFromParameter(tag.PropertyParameter, null);

                        if (!string.Equals(propertyParameter, s))
                        {
                            e.Result = false;
                            return;
                        }
                    }
                    else
                    {
                        // A tag with neither an instance nor a parameter, or no tag at all,
                        // rejects the edit.
                        e.Result = false;
                        return;

                    }

                    IValvariaUnitSet unitSet = (this.ViewModel as VALVARIACharacterizationViewModel).GetCurrentUnitSet();

                    // The duplicate check runs only after the text matched, and the user is
                    // informed with a message box before the row is reverted.
                    bool isDuplicatePropertyType = charVM.IsDuplicateProperty(tag);
                    if (isDuplicatePropertyType)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Message_PropertyAlreadyExist, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                        //try to handle current change.
                        int index = charVM.RawData.DataRecords.IndexOf(record);
                        // The last record is the entry row; a duplicate there puts the row back
                        // into its blank add state.
                        if (index == charVM.RawData.DataRecords.Count - 1)
                        {
                            // The row's type returns to AddColumn and every parameter field is
                            // cleared.
                            tag.DataType = VALVARIADataColumnType.AddColumn;
                            tag.PropertyParameter.DimensionName = null;
                            tag.PropertyParameter.Group = null;
                            tag.PropertyParameter.ParameterUnit = null;
                            tag.PropertyParameter.ParameterUnitValue = null;
                            tag.PropertyParameter.ParameterValue = null;
                            tag.PropertyParameter.PropertyName = null;
                        }
                        else
                        {
                            // Any other row gets its parameter rebuilt from its existing instance
                            // in the case's current units, discarding the new choice.
                            tag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(tag.PropertyInstance, charVM.Case.CurrentUnits);
                            tag.PropertyParameter.Record = record;
                        }

                        // A duplicate always fails validation, whichever row it was in.
                        e.Result = false;
                    }
                }
                else
                {
                    // Non-general text cells need no check.
                    e.Result = true;
                }
            }
        }

        /// <summary>
        /// Builds the grid's default context menu, mapping whole-row removal to removing properties
        /// and whole-column removal to removing cuts.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            GenericContextMenuBuilder builder = new GenericContextMenuBuilder();
            // These command objects exist only after InitializeCommand has run in the constructor.
            builder.RemoveEntireRowCommand = this.RemovePropertyCommand;
            builder.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveProperty;
            builder.RemoveEntireColumnCommand = this.RemoveCutCommand;
            builder.RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut;
            // The parameter functions produce the arguments for the remove commands, which act
            // only on a List<object> and skip items of other types.
            builder.GetCmdParamForRemoveEntireRow = VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc;
            builder.GetCmdParamForRemoveEntireClm = VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc;
            builder.BuildMainGridDefaultContextMenu(sender, e);
        }

        /// <summary>
        /// Aligns each column's filter visibility with the grid setting once the control is loaded.
        /// </summary>
        private void VALVARIACharacterizationGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.MainGrid.SyncColumnsFilterVisibility();
            return;
        }

        /// <summary>
        /// Assigns header templates by column type and makes every cut cell read-only. It runs
        /// after each table build, since a rebuilt table would otherwise lack templates. Each
        /// column is expected to carry a VALVARIADataTag.
        /// </summary>
        private void SetColumnsTemplate()
        {
            VALVARIACharacterizationViewModel vm = this.ViewModel as VALVARIACharacterizationViewModel;

            if (vm != null && vm.Table != null)
            {
                // Nothing happens without a characterization view model or a table.
                foreach (DataColumn col in vm.Table.Columns)
                {
                    VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                    // AddColumn gets the add-new header, Temperature gets the cut header and
                    // read-only cells, and General gets the resource named
                    // "TemperatureColumnHeaderTemplate"; other types are left unchanged.
                    if (tag.DataType == VALVARIADataColumnType.AddColumn)
                        col.HeaderContentTemplate = this.FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.Temperature)
                    {
                        // Cut headers use the same resource that ExecuteAddNewColumnCommand
                        // applies to newly added cut columns.
                        col.HeaderContentTemplate = this.FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;

                        // Every row's cell in a cut column becomes read-only.
                        foreach (DataRow tr in vm.Table.Rows)
                        {
                            tr[col].IsReadOnly = true;
                        }
                    }
                    else if (tag.DataType == VALVARIADataColumnType.General)
                        col.HeaderContentTemplate = this.FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Handles the changing of ViewModel happened in parent model.
        /// </summary>
        /// <param name="oldValue">The original value.</param>
        /// <param name="newValue">The new value.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Attaches a new view model and detaches the old one. For the new model, the cell
            // template is handed over before the table is built, headers are templated after the
            // build, and the rebuild event is subscribed. The parameter and unit editors are then
            // filled from the model. A non-null new value must be a characterization view model,
            // since it is used without a null check.
            if (newValue != null)
            {
                // The "TwoValueCell" template is passed before "BuildCurrentTable" runs.
                newValue.RunCommand("SetControlTemplate", this.FindResource("TwoValueCell") as ControlTemplate);
                VALVARIACharacterizationViewModel vm = newValue as VALVARIACharacterizationViewModel;

                // The table must exist before SetColumnsTemplate, which walks its columns.
                vm.RunCommand("BuildCurrentTable", null);

                // Templates are applied once here; later rebuilds reapply them through
                // OnDataTableRebuild.
                SetColumnsTemplate();

                // The old model is unsubscribed below, so a replaced model no longer triggers
                // template updates on this control.
                vm.RebuildDataTableEvent += new EventHandler<EventArgs>(this.OnDataTableRebuild);

                VALVARIAPropertyParameterControl paraControl = this.GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (paraControl != null)
                {
                    // The parameter editor needs the container, components, case, filter, display
                    // context and available properties before it can edit a row.
                    paraControl.ComponentMap = new VALVARIAComponentMap(vm.UnityContainer);
                    paraControl.ComponentList = vm.GetComponentList();
                    paraControl.CurrentCase = vm.Case;
                    paraControl.PropertyFilter = vm.PropFilter;
                    paraControl.DispContext = vm.DispContext;
                    paraControl.AvailableProperties = vm.GetAvailableProperties();
                    // The editor's group names are cleared for the new model.
                    paraControl.GroupNameList.Clear();
                }

                VALVARIAUnitControl unitControl = this.GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                    unitControl.GroupList = vm.GetPropertyGroup();
            }

            if (oldValue != null)
            {
                // Removing with a new delegate instance works because delegates compare by target
                // and method.
                VALVARIACharacterizationViewModel vm = oldValue as VALVARIACharacterizationViewModel;
                if (vm != null)
                    vm.RebuildDataTableEvent -= new EventHandler<EventArgs>(this.OnDataTableRebuild);
            }
        }

        /// <summary>
        /// Reapplies header templates whenever the view model rebuilds its table.
        /// </summary>
        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Replaces the parameter editor with a fresh one under the same key and fills it from the
        /// current view model, then empties its property list. The view model must be a
        /// characterization view model when it is not null.
        /// </summary>
        public void OnAddRemoveUserProperty()
        {
            // Removal comes first so the key holds only one editor.
            this.RemoveCompositeControl("ParameterControl");

            // Add the property parameter control.
            VALVARIAPropertyParameterControl propControl = new VALVARIAPropertyParameterControl()
            {
                IsAllowChangeProperty = true
            };

            // Insertion uses the same key that MainGrid_RequestAdorningEditor looks up.
            this.InsertCompositeControl("ParameterControl", propControl);
            // Without a view model the new editor stays empty.
            if (propControl != null && this.ViewModel != null)
            {
                propControl.ComponentMap = new VALVARIAComponentMap((this.ViewModel as VALVARIACharacterizationViewModel).UnityContainer);
                propControl.ComponentList = (this.ViewModel as VALVARIACharacterizationViewModel).GetComponentList();
                propControl.CurrentCase = (this.ViewModel as VALVARIACharacterizationViewModel).Case;
                propControl.PropertyFilter = (this.ViewModel as VALVARIACharacterizationViewModel).PropFilter;
                propControl.DispContext = (this.ViewModel as VALVARIACharacterizationViewModel).DispContext;
                propControl.AvailableProperties = (this.ViewModel as VALVARIACharacterizationViewModel).GetAvailableProperties();
                // The list is emptied after AvailableProperties is set.
                propControl.EmptyPropertyList();
            }
        }

        /// <summary>
        /// Gets or sets the Table dependency property.
        /// </summary>
        public BelneLia.TorroRex.GridControls.DataTable Table
        {
            // Reads the value stored in TableProperty.
            get
            {
                return (BelneLia.TorroRex.GridControls.DataTable)this.GetValue(TableProperty);
            }

            set
            {
                this.SetValue(TableProperty, value);
            }
        }

        /// <summary>
        /// Handles the control editor showing event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event argument.</param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Picks the editor shown over the cell being edited. Property-column cells get the
            // parameter editor. Temperature cells get the unit editor, which is shown only when
            // CanShow is true. Cells matching no branch keep whatever e.AdorningEditor already
            // held.
            GridControl grid = sender as GridControl;
            if (grid == null)
                return;

            // An unset current cell leaves the request unchanged.
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
                return;

            // A cell that exists and is not editing gets no editor; a null host control still
            // proceeds.
            GridControlCell cell = grid.CurrentCell.Data.HostControl;
            if (cell != null && cell.IsInEditMode == false)
                return;

            // A property-column cell without the CutTemp type gets the parameter editor.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.General) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.CutTemp) == false)
            {
                // The tag comes from the cell's data context; without it the editor is hidden.
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
                    IValvariaCompositeControl propertyEditor = this.GetCompositeControl("ParameterControl");
                    if (propertyEditor != null)
                    {
                        // The editor is initialized with the row's tag before it is handed to the
                        // grid, and remembers the cell so that hiding it can end editing.
                        propertyEditor.InitializeControl(tag);
                        e.AdorningEditor = propertyEditor as Control;
                        propertyEditor.AdorningCell = cell;
                    }
                    else
                    {
                        // With no registered parameter editor, any visible editor is hidden and
                        // none is offered.
                        this.AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Temperature) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.CutTemp) == false)
            {
                // A temperature cell without the CutTemp type gets the unit editor, which is first
                // reset with null.
                IValvariaCompositeControl unitEditor = this.GetCompositeControl("UnitControl");
                unitEditor.InitializeControl(null);

                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    VALVARIAUnitControl control = unitEditor as VALVARIAUnitControl;
                    // A new data handler is installed each time before initialization with the
                    // tag.
                    control.DataHandler = new VALVARIAUnitDataHandler();

                    unitEditor.AdorningCell = cell;
                    unitEditor.InitializeControl(tag);

                    // The editor appears only when CanShow agrees; otherwise the request gets no
                    // editor and the editor forgets the cell.
                    if (control != null && control.CanShow())
                    {
                        e.AdorningEditor = control;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        control.AdorningCell = null;
                    }
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.CutTemp) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Temperature))
            {
                // A cell with both the CutTemp and Temperature types uses the same unit editor but
                // keeps its existing data handler.
                IValvariaCompositeControl unitEditor = this.GetCompositeControl("UnitControl");
                unitEditor.InitializeControl(null);

                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    unitEditor.AdorningCell = cell;
                    unitEditor.InitializeControl(tag);

                    VALVARIAUnitControl control = unitEditor as VALVARIAUnitControl;

                    if (control != null && control.CanShow())
                    {
                        e.AdorningEditor = control;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        control.AdorningCell = null;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the editing control hiding event raised by IValvariaCompositeControl.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Runs when a composite editor hides. With a cell attached, that cell leaves edit
            // mode, committing or discarding according to isCommitChange; otherwise the adorner
            // manager rechecks its adorner.
            if (e.AdorningCell != null)
            {
                // The adorning cell set in MainGrid_RequestAdorningEditor is what receives this
                // call.
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
            else if (e.AdorningControl is Control)
            {
                // Reached only when no cell is attached and the hiding control is a WPF Control.
                this.AdorningEditorManager.VerifyAdorner();
            }
        }

        /// <summary>
        /// After a cell leaves edit mode in the second-to-last bound row, or in a row with index
        /// -1, the last bound row is scrolled into view. With 5 bound rows, only row index 3
        /// triggers the scroll.
        /// </summary>
        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
            // Entering edit mode never scrolls.
            if (e.GridControlCell.IsInEditMode == false)
            {
                int rowIndex = e.GridControlCell.Cell.Row.RowIndex;
                // The count is taken from BoundRows at the moment edit mode ends.
                if (rowIndex == -1 || rowIndex == this.MainGrid.BoundRows.Count() - 2)
                {
                    // The scroll is queued on the dispatcher, so it runs after this event finishes
                    // and reads BoundRows.Last() at that later time.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.MainGrid.ScrollIntoView(this.MainGrid.BoundRows.Last());
                    }), DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Reports paste as never executable through this handler.
        /// </summary>
        private void paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Creates the add-cut, remove-cut and remove-property commands, each with a can-execute
        /// check that always returns true.
        /// </summary>
        public void InitializeCommand()
        {
            this.AddNewColumnCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecuteAddNewColumnCommand, CanExecuteAddNewColumnCommand);
            this.RemoveCutCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecuteRemoveCutCommand, CanExecuteRemoveCutCommand);
            this.RemovePropertyCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);
        }

        /// <summary>
        /// Adds a new cut through the view model and templates the returned columns. Any open
        /// editor is hidden first, and widths are stored in the view model before the table
        /// changes. Editing in the focused cut header ends before the cut is added. Nothing happens
        /// without a table or without a column list as the result.
        /// </summary>
        private void ExecuteAddNewColumnCommand(object args)
        {
            // Hiding comes first so no editor stays attached to a cell that is about to be
            // rebuilt.
            this.AdorningEditorManager.HideEditor();

            if ((this.ViewModel as VALVARIACharacterizationViewModel).Table == null)
                return;

            // The backed-up widths are passed to the view model before the "AddNewCut" command
            // runs.
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIACharacterizationViewModel).ColumnWidthSetting = this.ColumnWidthSetting;

            // The focused element is walked up to its column header, and down to a cut header if
            // there is one, so its edit mode can be ended.
            IInputElement element = Keyboard.FocusedElement;
            var currentFocusedColumnHeader = VALVARIAUtility.GetParentByType(element as DependencyObject, typeof(DataColumnHeaderControl));
            if (currentFocusedColumnHeader != null)
            {
                TemperatureDataColumnHeader tempHeader = VALVARIAUtility.GetChildByType(currentFocusedColumnHeader, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (tempHeader != null)
                {
                    tempHeader.EndEditMode();
                }
            }

            DataColumn lastColumn = (this.ViewModel as VALVARIACharacterizationViewModel).Table.Columns.Last();
            VALVARIACommandGeneralResult tResult = new VALVARIACommandGeneralResult();
            tResult.Parameter = VALVARIABasicScreensResource.TextNewCut;
            // TextNewCut is passed as the command parameter, and the command is expected to return
            // the new columns as a List<DataColumn>.
            this.ViewModel.RunCommand("AddNewCut", tResult);
            List<DataColumn> result = tResult.Result as List<DataColumn>;
            if (result == null)
                return;
            else
            {
                // Each returned column gets a header template; add columns get the add-new header
                // and every other type gets the cut header.
                foreach (DataColumn newColumn in result)
                {
                    BindingDataColumn bindCol = newColumn as BindingDataColumn;
                    if (newColumn != null)
                    {
                        VALVARIADataTag tag = bindCol.Tag as VALVARIADataTag;
                        // A column without a tag gets no template.
                        if (tag != null && tag.DataType != VALVARIADataColumnType.AddColumn)
                        {
                            newColumn.HeaderContentTemplate = this.FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                        }
                        else if (tag != null && tag.DataType == VALVARIADataColumnType.AddColumn)
                        {
                            newColumn.HeaderContentTemplate = this.FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                        }
                    }
                }
            }
        }

        private bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes every cut in the argument list through the view model. Non-cut items are
        /// skipped. Widths are backed up and handed over again before each single removal.
        /// </summary>
        private void ExecuteRemoveCutCommand(object args)
        {
            List<object> cuts = args as List<object>;
            if (cuts != null && cuts.Count > 0)
            {
                foreach (object o in cuts)
                {
                    IValvariaCutDescription cut = o as IValvariaCutDescription;
                    if (cut != null)
                    {
                        // The backup repeats inside the loop, so each removal starts from the
                        // widths left by the previous one.
                        this.BackupColumnWidth();
                        (this.ViewModel as VALVARIACharacterizationViewModel).ColumnWidthSetting = this.ColumnWidthSetting;

                        VALVARIACommandGeneralResult tResult = new VALVARIACommandGeneralResult();
                        tResult.Parameter = cut;
                        // One "RemoveCutForViewModel" command runs per cut.
                        this.ViewModel.RunCommand("RemoveCutForViewModel", tResult);
                    }
                }
            }
        }

        private bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes each property instance in the argument list through the view model and skips
        /// items of other types.
        /// </summary>
        private void ExecuteRemovePropertyCommand(object args)
        {
            List<object> propertyinstances = args as List<object>;
            if (propertyinstances != null && propertyinstances.Count > 0)
            {
                foreach (object o in propertyinstances)
                {
                    // Only IValvariaPropertyInstance items are passed on.
                    IValvariaPropertyInstance instance = o as IValvariaPropertyInstance;
                    if (instance != null)
                    {
                        (this.ViewModel as VALVARIACharacterizationViewModel).RemoveProperty(instance);
                    }
                }
            }
        }

        private bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Passes the changed cut to the view model's "UpdateCutData" command.
        /// </summary>
        public override void UpdateCutData(IValvariaCutDescription cut)
        {
            this.ViewModel.RunCommand("UpdateCutData", cut);
        }

        /// <summary>
        /// Rebuilds the view model's data and then reapplies header templates; column widths are
        /// not backed up here.
        /// </summary>
        public void Rebuild()
        {
            (this.ViewModel as VALVARIACharacterizationViewModel).BuildData();
            SetColumnsTemplate();
        }

        /// <summary>
        /// The lower/upper temperature unit comes from the view model, which must be a
        /// characterization view model.
        /// </summary>
        public override IValvariaUnitValue GetLUTempUnit()
        {
            return (this.ViewModel as VALVARIACharacterizationViewModel).GetLUTempUnit();
        }

        /// <summary>
        /// The temperature property also comes from the characterization view model.
        /// </summary>
        public override IValvariaProperty GetTemperatureProperty()
        {
            return (this.ViewModel as VALVARIACharacterizationViewModel).GetTemperatureProperty();
        }

        /// <summary>
        /// Update the headers of the grid control when unit set gets changed.
        /// </summary>
        public void UpdateGlobalUnitSet()
        {
            // Stores widths in the view model, rebuilds the data for the new unit set, then
            // restores widths, so the order of these three steps matters.
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIACharacterizationViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            (this.ViewModel as VALVARIACharacterizationViewModel).BuildData();
            // Restoring runs after BuildData so it applies to the rebuilt columns.
            this.RestoreColumnWidth();
        }

        /// <summary>
        /// Update all the temperature data cell to the new units.
        /// </summary>
        /// <param name="unit">The new temperature unit.</param>
        /// <remarks>This method is only designed for updating temperature data cells.</remarks>
        public override void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            // A null unit keeps the view model's current unit and only refreshes headers; a
            // non-null unit is written to the view model first.
            if (unit == null)
                unit = (this.ViewModel as VALVARIACharacterizationViewModel).GetLUTempUnit();
            else
                (this.ViewModel as VALVARIACharacterizationViewModel).UpdateLUTempUnit(unit);

            // Every column whose header holds a cut header is refreshed with the unit.
            foreach (DataColumn col in (this.ViewModel as VALVARIACharacterizationViewModel).Table.Columns)
            {
                DataColumnHeaderControl headerControl = col.GetHeaderControl();

                // Columns whose header control is not realized are skipped.
                if (headerControl == null)
                {
                    continue;
                }

                // The cut header is found by searching the header control's children.
                TemperatureDataColumnHeader tempheader = VALVARIAUtility.GetChildByType(headerControl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (tempheader != null)
                {
                    tempheader.UpdateData(unit);
                }
            }
        }

        /// <summary>
        /// Treatment of closing control.
        /// </summary>
        public override void Closing()
        {
            // Saves widths for any basic view model, then lets each realized column header close,
            // preferring a cut header over a property-column header. The base Closing always runs,
            // even without a view model.
            if (this.ViewModel != null)
            {
                if (this.ViewModel is VALVARIABasicViewModel)
                {
                    // The widths are stored in the view model through ColumnWidthSetting.
                    this.BackupColumnWidth();
                    (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;

                    // Headers are closed only for a characterization view model with a table.
                    if (this.ViewModel != null && this.ViewModel is VALVARIACharacterizationViewModel && (this.ViewModel as VALVARIACharacterizationViewModel).Table != null)
                    {
                        foreach (DataColumn col in (this.ViewModel as VALVARIACharacterizationViewModel).Table.Columns)
                        {
                            DataColumnHeaderControl headercontrol = col.GetHeaderControl();
                            if (headercontrol == null)
                            {
                                continue;
                            }

                            // A header holding a cut header closes that one; otherwise a
                            // TemperatureColumnHeader child, if present, is closed.
                            TemperatureDataColumnHeader tempheader = VALVARIAUtility.GetChildByType(headercontrol, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                            if (tempheader != null)
                            {
                                tempheader.Closing();
                            }
                            else
                            {
                                // The property column header is a TemperatureColumnHeader,
                                // matching the template assigned to General columns.
                                TemperatureColumnHeader genheader = VALVARIAUtility.GetChildByType(headercontrol, typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                                if (genheader != null)
                                {
                                    genheader.Closing();
                                }
                            }
                        }
                    }
                }
            }

            // The base class finishes its closing work after the headers.
            base.Closing();
        }

        /// <summary>
        /// Check whether the input temperature duplicated the existing cut.
        /// </summary>
        /// <param name="tag">The modifying tag.</param>
        /// <param name="lt">The new lower temperature.</param>
        /// <param name="ut">The new upper temperature.</param>
        /// <returns>
        ///   <c>True</c> when input temperature duplicated; otherwise <c>False</c>.
        /// </returns>
        public override bool HasDuplicatedCut(VALVARIADataTag tag, string lt, string ut)
        {
            // Returns true when another cut has both lower and upper bounds equal to the given
            // texts, compared in a common storage unit. The cut being edited is skipped by uuid.
            // The table must hold at least one cut, because the unit is read from the first one.
            // Example: editing cut B with "100" and "200" while cut A holds 100 and 200 gives
            // true; if A holds 100 and 250, it gives false.
            VALVARIACharacterizationViewModel vm = this.ViewModel as VALVARIACharacterizationViewModel;
            IValvariaPropertyList plist = vm.UnityContainer.Resolve<IValvariaPropertyList>();
            IValvariaProperty temperature = plist.Find("Temperature");
            IValvariaUnitValue storageUnitValue = null;
            // The first cut's unit serves as the storage unit; without one, the case's current
            // Temperature unit is used.
            if (vm.CutsTable.Cuts[0].TemperatureUnit != null)
            {
                storageUnitValue = vm.CutsTable.Cuts[0].TemperatureUnit;
            }
            else
            {
                storageUnitValue = vm.Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }

            // Every cut is compared against the given texts.
            foreach (IValvariaCutDescription cut in vm.CutsTable.Cuts.Cuts)
            {
                // Comparing the edited cut with itself would always match, so it is skipped.
                if (tag.CutDescription.uuid.Equals(cut.uuid))
                {
                    continue;
                }

                // Each bound is converted both to a number and to its display string;
                // EqualsCutTemp gets both forms together with the typed text.
                double ltTemp = cut.LowerTemperature.GetValueInUnits(storageUnitValue);
                String dbLT = VALVARIAUtility.ConvertSpecialValueToString(ltTemp);
                double utTemp = cut.UpperTemperature.GetValueInUnits(storageUnitValue);
                String dbUT = VALVARIAUtility.ConvertSpecialValueToString(utTemp);

                // Both bounds must match; a shared lower bound alone is not a duplicate.
                bool EqLtCut = VALVARIAUtility.EqualsCutTemp(lt, ltTemp, dbLT);
                bool EqUtCut = VALVARIAUtility.EqualsCutTemp(ut, utTemp, dbUT);

                if (EqLtCut && EqUtCut)
                {
                    return true;
                }
            }

            // No other cut matched both bounds.
            return false;
        }

        /// <summary>
        /// The copy request is handed to DataCopying.
        /// </summary>
        public override void MainGrid_DataCopying(object sender, GridControlCopyEventArgs e)
        {
            this.DataCopying(sender, e);
        }

        /// <summary>
        /// Replaces the grid's copy. The clipboard receives text made of the three header lines
        /// followed by the row text, a ClipboardGridCellData object for CellPasting, and the XML
        /// package used by drag and drop.
        /// </summary>
        private void DataCopying(object sender, GridControlCopyEventArgs e)
        {
            // The event is marked handled, so the grid's own copy output is not used.
            e.Handled = true;
            StringBuilder sb = new StringBuilder();
            // The header lines always end in a newline, so the row text starts on its own line.
            string column = this.GetSelectColumnString();

            sb.Append(column);
            // The grid's own generated text is kept separately as the clipboard object's Content,
            // not in the text format.
            string s = e.GenerateTextToCopy();
            // Generate the grid data for the clipboard string.
            string row = this.GetSelectRowString(e);

            sb.Append(row);

            // Get the clipboard data object.
            IDataObject dataObject = new DataObject();

            // Header and cell records are stored as well, so a paste into a property cell can find
            // the copied parameter at the same row and column index.
            ClipboardGridCellData clipboardData = new ClipboardGridCellData();
            clipboardData.Content = s;
            clipboardData.Header = column;
            // The selected cells' data is filled into the DataRecords collection.
            this.GetSelectedCellsData(e, clipboardData.DataRecords);

            // Set the data to clipboard in text format.
            dataObject.SetData(DataFormats.Text, sb.ToString());
            // The custom object sits under the same format name that CellPasting checks.
            dataObject.SetData("ClipboardGridCellData", clipboardData);
            // The XML package may be empty when the selection includes property or add-column
            // cells.
            string strHysysCopy = this.GenerateHysysCopyData();
            dataObject.SetData("WpfVALVARIADragDropFormat", strHysysCopy);
            // The clipboard is cleared before the new data object is set.
            Clipboard.Clear();
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>
        /// Builds the row text from the grid's current selection and the header options carried by
        /// the copy event.
        /// </summary>
        public string GetSelectRowString(GridControlCopyEventArgs e)
        {
            return this.GenerateTextToCopy(this.MainGrid.DataSource, this.MainGrid.SelectedRows, this.MainGrid.SelectedColumns, this.MainGrid.SelectedCells, e.ResolvedIncludeHeader, e.ColumnHeaderTextFunc, e.ColumnPrefixes);
        }

        /// <summary>
        /// Produces tab-separated rows for the included rows and columns. A cell gets a value only
        /// when its whole row, its column or the cell itself is selected. Values are appended
        /// through the view model's "AppendCellDataToLine" command, which writes into the same
        /// StringBuilder. A null table, row, column or cell collection throws
        /// ArgumentNullException.
        /// </summary>
        private string GenerateTextToCopy(DataTable table, IEnumerable<DataRow> rows, IEnumerable<DataColumn> columns, IEnumerable<DataCellInfo> cells, bool includeHeader, Func<DataColumn, string> columnHeaderTextFunc = null, Dictionary<DataColumn, string> columnPrefixes = null)
        {
            // valid.
            if (table == null)
                throw new ArgumentNullException("table");
            if (rows == null)
                throw new ArgumentNullException("rows");
            if (columns == null)
                throw new ArgumentNullException("columns");
            if (cells == null)
                throw new ArgumentNullException("cells");

            // prepare.
            List<DataRow> selectedRows = rows.ToList();
            List<DataColumn> selectedColumns = columns.ToList();
            List<DataCellInfo> selectedCells = cells.ToList();
            // The event-args helpers decide which columns and rows are included and in what order.
            List<DataColumn> orderColumns = GridControlCopyEventArgs.GetOrderedIncludedColumns(table, selectedRows, selectedColumns, selectedCells);
            List<DataRow> orderRows = GridControlCopyEventArgs.GetOrderedIncludedRows(table, selectedRows, selectedColumns, selectedCells);

            // genegate text to copy.
            StringBuilder csv = new StringBuilder();
            // Headers are written only when requested; the first row then starts with a line
            // break.
            if (includeHeader)
                this.AppendColumnHeaders(csv, orderColumns, columnHeaderTextFunc, columnPrefixes);

            // Each row is built in its own line buffer and added to the output only under the
            // check at the end of the loop.
            for (int i = 0; i < orderRows.Count; i++)
            {
                DataRow row = orderRows[i];
                bool isWholeRowSelected = selectedRows.Contains(row);
                bool bLineBreakPending = true;

                StringBuilder sbLine = new StringBuilder();
                // Every row after the first begins with a line break, as does the first row when a
                // header was written.
                if (i > 0)
                    sbLine.AppendLine();
                else if (i == 0 && csv.Length > 0)
                    sbLine.AppendLine();

                for (int j = 0; j < orderColumns.Count; j++)
                {
                    DataColumn col = orderColumns[j];
                    // For selected cells, a new DataCellInfo is compared by Contains, so equality
                    // has to match on row and column.
                    if (isWholeRowSelected || col.IsColumnSelected || selectedCells.Contains(new DataCellInfo(row, col)))
                    {
                        object value = GridControlHelper.GetDirectValueAt(row, col);
                        // A non-null value gets its optional prefix and then the command with both
                        // the line and the value text; a null value still runs the command, with
                        // the line only.
                        if (value != null)
                        {
                            if (columnPrefixes != null && columnPrefixes.ContainsKey(col))
                                sbLine.Append(columnPrefixes[col]);
                            // The line buffer is passed as a command parameter, so the view model
                            // appends to it directly.
                            VALVARIACommandComplexResult rst = new VALVARIACommandComplexResult();
                            rst.Parameters.Add(sbLine);
                            rst.Parameters.Add(value.ToString());
                            this.ViewModel.RunCommand("AppendCellDataToLine", rst);

                            bLineBreakPending = false;
                        }
                        else
                        {
                            // Only the line is passed, so the view model decides what an empty
                            // cell adds.
                            VALVARIACommandComplexResult rst = new VALVARIACommandComplexResult();
                            rst.Parameters.Add(sbLine);
                            this.ViewModel.RunCommand("AppendCellDataToLine", rst);
                        }
                    }
                    // Tabs go between all ordered columns, including excluded ones, so fields keep
                    // their positions.
                    if (j < orderColumns.Count - 1)
                        sbLine.Append('\t');
                }
                // Every row except the last is kept; the last row is dropped when none of its
                // cells had a value. With three rows whose last row is empty, only two lines are
                // output.
                if (i < orderRows.Count - 1 || (bLineBreakPending == false))
                    csv.Append(sbLine);
            }

            return csv.ToString();
        }

        /// <summary>
        /// Writes one tab-separated header line. The header text comes from the column header or
        /// from the supplied function, with '#' in front for prefixed columns whose header is not
        /// blank.
        /// </summary>
        private void AppendColumnHeaders(StringBuilder sb, IList<DataColumn> selectedColumns, Func<DataColumn, string> columnHeaderTextFunc, Dictionary<DataColumn, string> columnPrefixes)
        {
            for (int i = 0; i < selectedColumns.Count; i++)
            {
                DataColumn col = selectedColumns[i];
                // A header that is not a string becomes null unless the function supplies text.
                string header = col.Header as string;
                if (columnHeaderTextFunc != null)
                    header = columnHeaderTextFunc(col);
                // Only the '#' marker is written here; the prefix text itself goes before the
                // values.
                if (columnPrefixes != null && columnPrefixes.ContainsKey(col) && !string.IsNullOrWhiteSpace(header))
                    sb.Append('#');
                sb.Append(this.GetFormattedText(header));

                if (i < selectedColumns.Count - 1)
                    sb.Append('\t');
            }
        }

        /// <summary>
        /// Text containing a carriage return or line feed is wrapped in double quotes without other
        /// changes. For example, "Lower" and "Temp" separated by a line break becomes the same text
        /// enclosed in quotes. Null or empty text is returned unchanged.
        /// </summary>
        private string GetFormattedText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // A header spanning lines is quoted so it stays within one field of the
                // tab-separated text.
                if (text.Contains('\r') || text.Contains('\n'))
                    return "\"" + text + "\"";
            }
            return text;
        }
    }
}
