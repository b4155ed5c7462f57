/*
 * Drives a grid editor whose rows are components and whose columns hold each component's property
 * plus one temperature column per cut, handing most data work to a
 * VALVARIABasicPureComponentViewModel taken from ViewModel. Copy support turns the selection into
 * three tab-separated header lines (cut names, lower and upper temperatures) and into one
 * VALVARIADataRecord per row. Paste and validation handlers check each cell against the view model
 * before a value is accepted. The add, remove and unit-change paths save column widths, give them
 * to the view model, let it rebuild and then restore the widths or re-apply column templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.GridControls.EventArgs;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Media.Animation;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Grid editor for pure-component data: removing an entire row removes a component and removing
    /// an entire column removes a cut, as wired in the context menu below.
    /// </summary>
    public class VALVARIABasicPureComponentGridControl : Utility.VALVARIACompositeEditorControl
    {
        #region Data member

        /// <summary>
        /// Set by Unity property injection when the container builds this control.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        #endregion

        #region Methods
        #region Define member
        /// <summary>
        /// When the header of a newly added row is clicked, the row's first cell is focused and put
        /// into edit mode so typing can start at once. Clicks elsewhere, rows that are not
        /// BindingDataRow or not newly added, tables with no columns, and cells already in edit
        /// mode or with no host control are ignored.
        /// </summary>
        protected void MainGrid_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is GridControls.DataRowHeaderControl))
                return;

            var element = e.OriginalSource as GridControls.DataRowHeaderControl;
            BindingDataRow row = (element.DataContext as BindingDataRow);
            if (row != null &&row.IsNewlyAdded)
            {
                if (row.DataTable.Columns.Count > 0)
                {
                    var cell = row[0];
                    if (cell.HostControl != null && !cell.HostControl.IsInEditMode)
                    {
                        (cell.HostControl as UIElement).Focus();
                        cell.HostControl.BeginEditModeIfPossible(true);
                    }
                }
            }
            
        }

        public override string GetSelectColumnString()
        {
            // Only the temperature branch uses this; the normal branch gets its unit through this
            // control's GetLUTempUnit, which calls the same view-model method.
            var view = this.ViewModel as VALVARIABasicPureComponentViewModel;
            StringBuilder[] stbs = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            bool hasColumn = false;
            foreach (GridControls.DataColumn clm in this.MainGrid.DataSource.Columns)
            {
                if (clm.Visibility == System.Windows.Visibility.Collapsed)
                {
                    continue;
                }

                // A visible column is taken if it is selected, if it holds a selected cell, or if
                // any row at all is selected, since a row selection spans every column.
                if (!clm.IsColumnSelected && this.MainGrid.SelectedRows.Count() <= 0 && !IsSelectedCellInCol(clm))
                {
                    continue;
                }

                VALVARIADataTag tg = clm.Tag as VALVARIADataTag;
                if (tg != null && tg.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    // Row 0 gets nothing for this column, and no tab is written before it, so its
                    // header cell is empty; rows 1 and 2 get the LT and UT labels, with the unit
                    // name in parentheses when a unit is known.
                    IValvariaUnitValue pureUnitValue = this.GetLUTempUnit();
                    stbs[0].Append(string.Empty);
                    hasColumn = true;
                    if (pureUnitValue != null)
                    {
                        stbs[1].Append(Localization.VALVARIABasicScreensResource.TextLTHeader + " (" + pureUnitValue.Name + ") ");
                        stbs[2].Append(Localization.VALVARIABasicScreensResource.TextUTHeader + " (" + pureUnitValue.Name + ") ");
                    }
                    else
                    {
                        stbs[1].Append(Localization.VALVARIABasicScreensResource.TextLTHeader);
                        stbs[2].Append(Localization.VALVARIABasicScreensResource.TextUTHeader);
                    }

                }
                else if (tg != null && tg.DataType == VALVARIADataColumnType.PropertyTemperature)
                {
                    // The tab goes before a column only once an earlier column has been written, so
                    // the first column gets no leading tab.
                    if (hasColumn)
                    {
                        stbs[0].Append("\t");
                        stbs[1].Append("\t");
                        stbs[2].Append("\t");
                    }

                    stbs[0].Append(tg.CutDescription.Name);
                    hasColumn = true;
                    IValvariaUnitValue lUTempUnit = view.GetLUTempUnit();
                    double v = 0d;
                    // A temperature that is not set is written as an empty
                    // field instead of a number.
                    if (tg.CutDescription.LowerTemperature.VType != Infrastructure.VALVARIATemperature.ValueType.Invalid)
                    {
                        v = tg.CutDescription.LowerTemperature.GetValueInUnits(lUTempUnit);
                        stbs[1].Append(Utility.VALVARIAUtility.ConvertSpecialValueToString(v));
                    }
                    else
                        stbs[1].Append(string.Empty);

                    if (tg.CutDescription.UpperTemperature.VType != Infrastructure.VALVARIATemperature.ValueType.Invalid)
                    {
                        v = tg.CutDescription.UpperTemperature.GetValueInUnits(lUTempUnit);
                        stbs[2].Append(Utility.VALVARIAUtility.ConvertSpecialValueToString(v));
                    }
                    else
                        stbs[2].Append(string.Empty);
                }
                else
                {
                    // Other column types add only the separator, so later cuts stay in step with
                    // their grid columns.
                    if (hasColumn)
                    {
                        stbs[0].Append("\t");
                        stbs[1].Append("\t");
                        stbs[2].Append("\t");
                    }

                }
            }

            StringBuilder stbSum = new StringBuilder();
            foreach (StringBuilder s in stbs)
            {
                stbSum.Append(s.ToString());
                stbSum.Append(Environment.NewLine);
            }


            return stbSum.ToString();
        }

        /// <summary>
        /// Fills datas with one record per included row, in grid order, for a copy. A cell is added
        /// only if its row is fully selected, its column is selected or the cell itself is
        /// selected. Skipped cells shorten the record, so for included columns A, B, C with only A
        /// and C selected in a row, DataColumns holds A at 0 and C at 1.
        /// </summary>
        public override void GetSelectedCellsData(GridControlCopyEventArgs e, ObservableCollection<VALVARIADataRecord> datas)
        {
            GridControls.DataTable sources = this.MainGrid.DataSource;
            List<GridControls.DataRow> selectedRows = this.MainGrid.SelectedRows.ToList();
            List<GridControls.DataColumn> selectedClms = this.MainGrid.SelectedColumns.ToList();
            List<GridControls.DataCellInfo> selectedCells = this.MainGrid.SelectedCells.ToList();

            //all cells in full selected rows and columns and selected cells
            List<GridControls.DataColumn> includedColumns = GridControls.EventArgs.GridControlCopyEventArgs.GetOrderedIncludedColumns(sources, selectedRows, selectedClms, selectedCells);
            List<GridControls.DataRow> includedRows = GridControls.EventArgs.GridControlCopyEventArgs.GetOrderedIncludedRows(sources, selectedRows, selectedClms, selectedCells);
            int rowcount = includedRows.Count;
            for (int i = 0; i < rowcount; i++)
            {
                GridControls.DataRow row = includedRows[i];
                bool isfullRow = selectedRows.Contains(row);

                UI.Infrastructure.VALVARIADataRecord viewModelRow = new UI.Infrastructure.VALVARIADataRecord();
                int cntOfClms = includedColumns.Count;
                for (int j = 0; j < cntOfClms; j++)
                {
                    GridControls.DataColumn clm = includedColumns[j];
                    // A new DataCellInfo is built just for this lookup, so the match relies on how
                    // DataCellInfo compares for equality.
                    if (!isfullRow && !clm.IsColumnSelected && !selectedCells.Contains(new GridControls.DataCellInfo(row, clm)))
                        continue;

                    GridControls.IDataCell cell = row[clm];
                    // Normal property cells store the tag's whole PropertyParameter, not the shown
                    // value, which is the object the paste handler expects to find in clipboard
                    // records; without a tag the raw value is stored.
                    if (Utility.VALVARIAGridCellHelp.IsCellType(cell, VALVARIADataColumnType.PropertyNormal))
                    {
                        VALVARIADataTag tg = Utility.VALVARIAGridCellHelp.GetTagFromRow(cell);
                        if (tg != null)
                            viewModelRow.DataColumns.Add(tg.PropertyParameter);
                        else
                            viewModelRow.DataColumns.Add(cell.Value);
                    }
                    else
                    {
                        viewModelRow.DataColumns.Add(cell.Value);
                    }
                }
                datas.Add(viewModelRow);
            }
        }

        #endregion

        #region Event
        /// <summary>
        /// A new data source needs its column templates applied again.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Empty hook; also called after a cut is added.
        /// </summary>
        protected virtual void SetColumnsTemplate()
        {
            //Done in derived class
        }

        /// <summary>
        /// With one column or fewer the handler returns before building anything. Otherwise row
        /// commands remove components and column commands remove cuts, and the two parameter
        /// functions turn the clicked rows or columns into the List of objects the remove commands
        /// read.
        /// </summary>
        protected void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if (this.MainGrid.DataSource.Columns.Count <= 1)
            {
                return;
            }

            GenericContextMenuBuilder cmBuilder = new GenericContextMenuBuilder();
            cmBuilder.RemoveEntireRowCommand = this.RemoveComponentCommand;
            cmBuilder.RemoveEntireRowHeader = Localization.VALVARIABasicScreensResource.MenuItem_RemoveComponent;
            cmBuilder.RemoveEntireColumnCommand = this.RemoveCutCommand;
            cmBuilder.RemoveEntireColumnHeader = Localization.VALVARIABasicScreensResource.MenuItem_RemoveCut;
            // These produce the List<object> arguments that ExecuteRemoveCutCommand and
            // ExecuteRemoveComponentCommand expect.
            cmBuilder.GetCmdParamForRemoveEntireRow = Utility.VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc;
            cmBuilder.GetCmdParamForRemoveEntireClm = Utility.VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc;
            cmBuilder.BuildMainGridDefaultContextMenu(sender, e);
        }

        /// <summary>
        /// Handed to the context-menu builder as the remove-row command.
        /// </summary>
        public System.Windows.Input.ICommand RemoveComponentCommand { get; set; }

        #endregion
        #endregion

        #region Private or Protected Methods
        /// <summary>
        /// Loads a component-picker control from the view model: a new map over its Unity
        /// container, the group list, the component list, the current case and the item filter. A
        /// null control, or a view model of another type, leaves the control as it is.
        /// </summary>
        protected void ResetComponentControl(VALVARIAComponentControl control)
        {
            if (control == null)
                return;

            var view = this.ViewModel as VALVARIABasicPureComponentViewModel;
            if (view != null)
            {
                control.ComponentMap = new VALVARIAComponentMap(view.UnityContainer);
                control.GroupList = view.GetComponentGroup();
                control.ComponentList = view.ComponentList;
                control.CurrentCase = view.Case;
                control.ItemFilter = this.ViewModel as UI.Infrastructure.IItemFilter;
            }
        }

        /// <summary>
        /// Empty hook for derived classes.
        /// </summary>
        protected virtual void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
        }

        /// <summary>
        /// When the composite editor hides, a cell it was adorning leaves edit mode, committing or
        /// not as the event says; if it adorned a plain WPF Control the adorner manager re-checks
        /// its adorner instead.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            { 
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
            else if (e.AdorningControl is System.Windows.Controls.Control)
            {
                AdorningEditorManager.VerifyAdorner();
            }

        }

        /// <summary>
        /// Forwards to the view model; does nothing when ViewModel is of another type.
        /// </summary>
        public override void UpdateCutData(Infrastructure.IValvariaCutDescription cut)
        {
            if (!(ViewModel is VALVARIABasicPureComponentViewModel))
                return;
            (ViewModel as VALVARIABasicPureComponentViewModel).UpdateCutData(cut);
        }

        /// <summary>
        /// Returns null when ViewModel is not a VALVARIABasicPureComponentViewModel.
        /// </summary>
        public override Infrastructure.IValvariaUnitValue GetLUTempUnit()
        {
            if (!(ViewModel is VALVARIABasicPureComponentViewModel))
                return null;
            return (ViewModel as VALVARIABasicPureComponentViewModel).GetLUTempUnit();
        }

        public override Infrastructure.IValvariaProperty GetTemperatureProperty()
        {
            if (!(ViewModel is VALVARIABasicPureComponentViewModel))
                return null;
            return (ViewModel as VALVARIABasicPureComponentViewModel).GetTemperatureProperty();
        }

        /// <summary>
        /// A null unit is ignored. The unit is stored in the view model first, then pushed into
        /// every TemperatureDataColumnHeader found inside a column header; columns with no header
        /// control, or whose header holds no such child, are skipped.
        /// </summary>
        public override void UpdateLUTempUnit(Infrastructure.IValvariaUnitValue unit)
        {
            if (unit == null)
                return;
            (ViewModel as VALVARIABasicPureComponentViewModel).UpdateLUTempUnit(unit);
            foreach (GridControls.DataColumn column in this.MainGrid.DataSource.Columns)
            {
                DataColumnHeaderControl columnControl = column.GetHeaderControl();
                if (columnControl == null)
                {
                    continue;
                }

                var uc = Utility.VALVARIAUtility.GetChildByType(columnControl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (uc != null)
                {
                    uc.UpdateData(unit);
                }
            }
        }

        /// <summary>
        /// Widths are saved and handed to the view model before BuildData, then restored after it,
        /// so the user's column widths survive the rebuild.
        /// </summary>
        public void UpdateGlobalUnitSet()
        {
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIABasicPureComponentViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            (ViewModel as VALVARIABasicPureComponentViewModel).BuildData();
            this.RestoreColumnWidth();
        }

        #region Event Handle

        /// <summary>
        /// Cells that fail the type test or are read-only get Result false. Temperature cells
        /// return with Result untouched. Normal property cells take either a copied property
        /// parameter from the grid's own clipboard format or a pasted name checked through the view
        /// model's "GetGroup" command.
        /// </summary>
        public virtual void MainGrid_CellPasting(object sender, GridControls.CellPastingEventArgs e)
        {
            if (!(Utility.VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyNormal) || !Utility.VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Candidate))
                || e.Cell.IsReadOnly)
                e.Result = false;
            else
            {
                if (Utility.VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyTemperature))
                {
                    return;
                }

                if (Utility.VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyNormal))
                {

                    // The "ClipboardGridCellData" format holds VALVARIADataRecord rows as built by
                    // GetSelectedCellsData, indexed by the paste position's clipboard row and
                    // column; positions outside its bounds copy nothing.
                    if (System.Windows.Clipboard.ContainsData("ClipboardGridCellData"))
                    {
                        var clipboardData = System.Windows.Clipboard.GetData("ClipboardGridCellData") as UI.Infrastructure.ClipboardGridCellData;
                        if (clipboardData != null)
                        {
                            if (clipboardData.DataRecords.Count > e.ClipboardRowIndex)
                            {
                                if (clipboardData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                                {
                                    VALVARIAPropertyParameter sourceData = clipboardData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                                    if (sourceData == null)
                                    {
                                        e.Result = false;
                                        return;
                                    }
                                    UI.Infrastructure.VALVARIADataRecord record = (e.Cell.Row as BindingDataRow).DataItem as UI.Infrastructure.VALVARIADataRecord;
                                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                                    tag.PropertyParameter.Copy(sourceData);
                                    // Set after Copy so that the parameter points at the target
                                    // row's record whatever Copy did with it.
                                    tag.PropertyParameter.Record = record;
                                    e.Cell.Value = e.Value;
                                }
                            }
                        }
                        // Every exit from the clipboard branch leaves Result false, including
                        // after the tag and cell value have been set directly above.
                        e.Result = false;
                        return;
                    }
                    else
                    {
                        UI.Infrastructure.VALVARIACommandGeneralResult ret = new UI.Infrastructure.VALVARIACommandGeneralResult();
                        ret.Parameter = e.Value;
                        this.ViewModel.RunCommand("GetGroup", ret);
                        if (ret.Result != null)
                        {
                            // Result is made false first so that a missing row, record or tag
                            // rejects the paste; only the complete path sets it back to true. A
                            // null "GetGroup" result leaves Result as it was.
                            e.Result = false;
                            BindingDataRow row = e.Cell.Row as BindingDataRow;
                            if (row == null)
                                return;
                            UI.Infrastructure.VALVARIADataRecord record = row.DataItem as UI.Infrastructure.VALVARIADataRecord;
                            if (record == null)
                                return;
                            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                            if (tag == null)
                                return;
                            tag.PropertyParameter.PropertyName = e.Value.ToString();
                            tag.PropertyParameter.Group = ret.Result.ToString();
                            e.Result = true;
                        }
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// Passes the lower and upper temperature strings to the view model's HasSameCut.
        /// </summary>
        public override bool HasDuplicatedCut(VALVARIADataTag tag, string lt, string ut)
        {
            VALVARIABasicPureComponentViewModel model = this.ViewModel as VALVARIABasicPureComponentViewModel;
            return model.HasSameCut(tag, lt, ut);
        }

        /// <summary>
        /// For non-double cells, a normal property cell is rejected if the property is a duplicate
        /// (after a message and a rollback), if no component has the entered name, or if "MatchTag"
        /// reports false; other non-double cells are accepted. While the host control is still in
        /// edit mode the range check is skipped. Double cells read their tag from the cell rather
        /// than the row and return without setting Result if the tag, instance or property is
        /// missing.
        /// </summary>
        protected virtual  void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            UI.Infrastructure.VALVARIADataRecord rd = row.DataItem as UI.Infrastructure.VALVARIADataRecord;
            VALVARIABasicPureComponentViewModel model = this.ViewModel as VALVARIABasicPureComponentViewModel;
            if (!e.Cell.ValueType.Equals(GridControls.DataRow.DoubleType))
            {
                VALVARIADataTag tag = rd.Tag as VALVARIADataTag;
                if (Utility.VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyNormal))
                {
                    (this.ViewModel as VALVARIABasicPureComponentViewModel).GetCurrentUnitSet();
                    bool isDuplicate = model.IsDuplicateProperty(tag, rd);
                    if (isDuplicate)
                    {
                        System.Windows.MessageBox.Show(Localization.VALVARIABasicScreensResource.Message_PropertyAlreadyExist,
                            Localization.VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        model.RollBackComponentSetting(rd, tag);
                        e.Result = false;
                        return;
                    }

                    if (!model.IsComponentExist(e.Value as string))
                    {
                        e.Result = false;
                        return;
                    }

                    var pm = new UI.Infrastructure.VALVARIACommandComplexResult();
                    pm.Parameters.Add(rd);
                    pm.Parameters.Add(e.Value.ToString());
                    // The result slot starts as false, so if "MatchTag" leaves it unchanged the
                    // value is rejected.
                    pm.Results.Add(false);
                    model.RunCommand("MatchTag", pm);
                    bool? ret = pm.Results.First() as bool?;
                    if (ret.HasValue && !ret.Value)
                    {
                        e.Result = false;
                        return;
                    }
                }
                else
                    e.Result = true;

                if (e.Cell.HostControl != null && e.Cell.HostControl.IsInEditMode)
                    return;

                if (e.Value != null)
                {
                    // A value that is not a double reaches ValidateCellValue as null, which
                    // returns true.
                    e.Result = ValidateCellValue(row, rd, tag, e.Cell, e.Value as double?);
                }
            }
            else {
                VALVARIADataTag tag = e.Cell.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    return;
                }
                if (tag.PropertyInstance == null || tag.PropertyInstance.Property == null)
                    return;
                e.Result = ValidateCellValue(row, rd, tag, e.Cell, e.Value as double?);
            }
        }

        /// <summary>
        /// Returns true for a null value or one within the property's limits, with equal-to-limit
        /// counting as within. The unit is the instance's UnitValue; if that is null, the default
        /// unit is used when the parameter names none, and otherwise the named unit is looked up in
        /// the dimension. With a unit, the value is converted to SI before comparing and the limits
        /// are converted back for the message: if ConvertToSI gives 373.15 and UpperLimit is 350,
        /// the check fails and the warning shows ConvertSIToThis(350) with the unit name.
        /// </summary>
        protected bool ValidateCellValue(BindingDataRow row, UI.Infrastructure.VALVARIADataRecord rd, VALVARIADataTag tag, GridControls.IDataCell Cell, double? Value)
        {
            bool isValidate = true;

            if (Value != null && Value != null)
            {
                Infrastructure.IValvariaUnitValue unitValue = tag.PropertyInstance.UnitValue;
                if (unitValue == null)
                {
                    if (tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                            unitValue = tag.PropertyInstance.Property.DefaultUnit;
                        else
                            unitValue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                    }
                }

                string str = string.Empty;
                if (unitValue == null)
                {
                    // No unit found: raw value and limits are compared directly, and the message
                    // gets empty unit names.
                    if (Value.Value > tag.PropertyInstance.Property.UpperLimit || Value.Value < tag.PropertyInstance.Property.LowerLimit)
                    {
                        str = string.Format(Localization.VALVARIABasicScreensResource.TextLimitValidationWarning, tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty, tag.PropertyInstance.Property.UpperLimit.ToString(), string.Empty);
                        isValidate = false;
                    }
                }
                else
                {
                    if (unitValue.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit || unitValue.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        double u = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        double l = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);

                        str = string.Format(Localization.VALVARIABasicScreensResource.TextLimitValidationWarning, l, unitValue.Name, u, unitValue.Name);
                        isValidate = false;
                    }
                }

                if (!string.IsNullOrEmpty(str))
                {
                    System.Windows.MessageBox.Show(str, Localization.VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            return isValidate;
        }


        /// <summary>
        /// Adds a cut column. Returns at once if there is no data source. A temperature header
        /// holding keyboard focus is taken out of edit mode before the cut list changes; widths are
        /// saved and passed to the view model, the cut is added under the localized default name,
        /// and templates are applied again.
        /// </summary>
        protected void ExecuteAddNewColumnCommand(object args)
        {
            if (this.MainGrid.DataSource == null)
                return;

            this.BackupColumnWidth();

            IInputElement elementTop = Keyboard.FocusedElement;
            var headerControlCell = Utility.VALVARIAUtility.GetParentByType(elementTop as DependencyObject, typeof(DataColumnHeaderControl));
            if (headerControlCell != null)
            {
                var uc = Utility.VALVARIAUtility.GetChildByType(headerControlCell, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (uc != null)
                {
                    uc.EndEditMode();
                }
            }

            (this.ViewModel as UI.Infrastructure.VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            (this.ViewModel as VALVARIABasicPureComponentViewModel).AddNewCut(BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextNewCut);
            SetColumnsTemplate();
        }

        /// <summary>
        /// Always enabled here; derived classes may override.
        /// </summary>
        protected virtual bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Expects the List of objects made by the context menu's column parameter function; a null
        /// or empty list, and items that are not cut descriptions, do nothing. Each cut is removed
        /// only if the view model's "RemoveCut" check allows it; otherwise any message it left in
        /// Result is shown.
        /// </summary>
        protected void ExecuteRemoveCutCommand(object args)
        {
            List<object> lst = args as List<object>;
            if (lst != null && lst.Count > 0)
            {
                foreach (var t in lst)
                {
                    Infrastructure.IValvariaCutDescription cut = t as Infrastructure.IValvariaCutDescription;
                    if (cut != null)
                    {
                        // Widths are saved once per cut, just before that cut's removal.
                        this.BackupColumnWidth();
                        (this.ViewModel as UI.Infrastructure.VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
                        UI.Infrastructure.VALVARIACommandGeneralResult p = new UI.Infrastructure.VALVARIACommandGeneralResult();
                        p.Parameter = cut;
                        if (this.ViewModel.CanRunCommand("RemoveCut", p))
                            (this.ViewModel as VALVARIABasicPureComponentViewModel).RemoveCut(cut);
                        else
                        {
                            string msg = p.Result == null ? null : p.Result.ToString();
                            if (!string.IsNullOrEmpty(msg))
                                VALVARIAMessageService.HandleMessage(msg);
                        }
                    }
                }
            }
        }

        protected virtual bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes each property instance in the list through the view model, with no permission
        /// check and no width backup; other items are ignored.
        /// </summary>
        protected void ExecuteRemoveComponentCommand(object args)
        {
            List<object> lst = args as List<object>;
            if (lst != null && lst.Count > 0)
            {
                foreach (var t in lst)
                {
                    Infrastructure.IValvariaPropertyInstance instance = t as Infrastructure.IValvariaPropertyInstance;
                    if (instance != null)
                    {
                        (this.ViewModel as VALVARIABasicPureComponentViewModel).RemoveComponent(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Always enabled here; derived classes may override.
        /// </summary>
        protected virtual bool CanExecuteRemoveComponentCommand(object args)
        {
            return true;
        }  

        #endregion
    }
}
