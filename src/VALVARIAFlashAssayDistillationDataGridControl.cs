/*
 * Shows a flash assay's distillation data in a grid, with one shared unit popup editor registered
 * under the key "UnitControl". The constructor wires the grid: a click on a row header starts
 * editing the trailing new row, cell validation checks entered numbers against limits, and each
 * adorning-editor request decides whether the unit popup attaches to the current cell. When the
 * view model changes, the distillation data is rebuilt and the unit control gets its property
 * groups. The context menu's remove-row entry goes through RemovePropertyCommand to the view
 * model, and the Delete command clears editable values in the selected cells, columns and rows,
 * skipping Type columns.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.BasicScreens.Properties;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Defines the <see cref="VALVARIAFlashAssayDistillationDataGridControl" />
    /// </summary>
    public class VALVARIAFlashAssayDistillationDataGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAFlashAssayDistillationDataGridControl"/> class.
        /// </summary>
        public VALVARIAFlashAssayDistillationDataGridControl()
        {
            // The command's can-execute handler always returns true, so the remove entry is never
            // disabled; the command is given to the context menu builder on each menu opening.
            this.RemovePropertyCommand = new DelegateCommand<object>(this.ExecuteRemovePropertyCommand, this.CanExecuteRemovePropertyCommand);

            MainGrid.HeadersVisibility = DataGridHeadersVisibility.Row;


            // The trailing row is shown as newly added; MainGrid_PreviewMouseLeftButtonUp depends
            // on its IsNewlyAdded flag to start editing from a row-header click.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;

            // use outside control to input
            this.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            // Context menu, validation and mouse handlers are attached once, here in the
            // constructor, so they stay attached for the control's lifetime.
            this.MainGrid.DefaultContextMenuOpening += new EventHandler<BelneLia.TorroRex.GridControls.EventArgs.DefaultContextMenuEventArgs>(this.MainGrid_DefaultContextMenuOpening);
            this.MainGrid.GridCellValidation += this.MainGrid_GridCellValidation;
            this.MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;

            // Binds the standard Delete command on this control, so it applies when focus is
            // anywhere inside the control, not only in the grid.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.ExecuteDeleteCommand, this.CanExecuteDeleteCommand));
        }

        /// <summary>
        /// Lets a click on the header of the newly added row start typing in its first cell, since
        /// only row headers are visible in this grid.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that originate on the row header itself are handled; clicks on cells
            // fall through to normal grid behaviour.
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl controlClicked = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow dataRowClicked = controlClicked.DataContext as BindingDataRow;

                if (dataRowClicked != null && dataRowClicked.IsNewlyAdded)
                {
                    // The indexer below reads column 0, so a table with no columns is skipped.
                    if (dataRowClicked.DataTable.Columns.Count > 0)
                    {
                        var cell = dataRowClicked[0];
                        // A cell already being edited is left alone, so a second header click does
                        // not restart the edit and lose typed text.
                        if (cell != null && cell.HostControl != null && !cell.HostControl.IsInEditMode)
                        {
                            cell.HostControl.Focus();
                            cell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The OnViewModelChanged
        /// </summary>
        /// <param name="oldValue">The value of the old view model<see cref="IValvariaViewModel"/></param>
        /// <param name="newValue">The value of the new view model<see cref="IValvariaViewModel"/></param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Any other view model type is ignored, leaving both the grid data and the unit
            // control's groups unchanged.
            VALVARIAFlashAssayViewModel flashAssayViewModel = newValue as VALVARIAFlashAssayViewModel;

            if (flashAssayViewModel == null)
                return;

            // Distillation data is rebuilt on every view model change, before the unit control is
            // given the property groups.
            flashAssayViewModel.BuildDistillationData();

            // This is the unit control inserted in the constructor; if the lookup returns
            // something of another type, the groups are not set.
            var unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
            if (unitControl != null)
                unitControl.GroupList = flashAssayViewModel.GetPropertyGroup();
        }

        /// <summary>
        /// Only cells holding doubles are checked: columns other than Type are checked against
        /// property limits, and Type columns are checked as a percentage from 0 to 100. Cells of
        /// other value types keep whatever e.Result already holds.
        /// </summary>
        protected virtual void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            VALVARIABasicDistillationViewModel viewModel = this.ViewModel as VALVARIABasicDistillationViewModel;

            VALVARIADataTag tag;
            VALVARIADataTag colTag;

            tag = e.Cell.Tag as VALVARIADataTag;
            colTag = e.Cell.Column.Tag as VALVARIADataTag;
            if (e.Cell.ValueType.Equals(DataRow.DoubleType) && colTag.DataType != VALVARIADataColumnType.Type)
            {
                ValidateDoubleValue(e, tag);
            }
            else if (e.Cell.ValueType.Equals(DataRow.DoubleType) && colTag.DataType == VALVARIADataColumnType.Type)
            {
                // For Type-column cells, the value is parsed from its text form. For example, "50"
                // passes, while "150", "-1" and non-numeric text set e.Result to false.
                VALVARIADataRecord dataRecord = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                if (dataRecord != null)
                {
                    VALVARIADataTag tagRecord = dataRecord.Tag as VALVARIADataTag;
                    // A record without a tag, or a null value, also fails validation.
                    if (tagRecord != null && e.Value != null)
                    {
                        double dLimit;
                        if (double.TryParse(e.Value.ToString(), out dLimit))
                        {
                            // Both bounds are inclusive, so exactly 0 and exactly 100 are
                            // accepted.
                            if (dLimit < 0 || dLimit > 100)
                                e.Result = false;
                        }
                        else
                        {
                            e.Result = false;
                        }
                    }
                    else
                        e.Result = false;
                }

                // If the row has no data record, e.Result is not changed here, so the warning
                // appears only when it was already false.
                if (!e.Result)
                {
                    // The message is filled with the fixed bounds 0 and 100, each followed by a
                    // percent sign.
                    string errMsg = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, 0, "%", 100, "%");
                    MessageBox.Show(errMsg, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Compares an entered double with the property's lower and upper limits, which the code
        /// treats as SI values. The unit is chosen in this order: the instance's own unit, then the
        /// property's default unit when the parameter names no unit, then a lookup of the
        /// parameter's unit name in the dimension. A null tag, a missing property or a non-double
        /// value leaves e.Result untouched.
        /// </summary>
        private void ValidateDoubleValue(CellValueValidateEventArgs e, VALVARIADataTag tag)
        {
            if (tag is null)
            {
            }
            else
            {
                if (tag.PropertyInstance != null && tag.PropertyInstance.Property != null)
                {
                    // Only a boxed double passes this test; any other value type skips the limit
                    // check entirely.
                    if (e.Value != null && (e.Value as double?).HasValue)
                    {
                        IValvariaUnitValue unitValue = tag.PropertyInstance.UnitValue;
                        if (unitValue == null)
                        {
                            if (tag.PropertyInstance.UnitDimension != null)
                            {
                                // The default unit is used only when the parameter's unit name is
                                // empty; otherwise the named unit is looked up in the dimension,
                                // which may itself return null.
                                if (String.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                                {
                                    unitValue = tag.PropertyInstance.Property.DefaultUnit;
                                }
                                else
                                    unitValue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                            }
                        }

                        string _errmsg = string.Empty;
                        // With no unit, the raw number is compared directly with the limits, and
                        // the message has no unit names.
                        if (unitValue == null)
                        {
                            double enteredValue = (e.Value as double?).Value;
                            // Limits are inclusive here too: a value equal to either limit passes.
                            if (enteredValue > tag.PropertyInstance.Property.UpperLimit || enteredValue < tag.PropertyInstance.Property.LowerLimit)
                            {
                                _errmsg = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty,
                                                           tag.PropertyInstance.Property.UpperLimit.ToString(), string.Empty);
                                e.Result = false;
                            }
                            else
                                e.Result = true;
                        }
                        else
                        {
                            // The value is converted to SI before comparing. For example, if the
                            // unit maps 10 to 283.15 and UpperLimit is 273.15, the check fails,
                            // and the message shows the limits converted back into the entered
                            // unit.
                            double siValue = unitValue.ConvertToSI((e.Value as double?).Value);
                            if (siValue > tag.PropertyInstance.Property.UpperLimit || siValue < tag.PropertyInstance.Property.LowerLimit)
                            {
                                // Limits are converted back into the entered unit so that the
                                // warning reads in the same unit the user typed.
                                double UpperLimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                                double LowerLimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                                _errmsg = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, LowerLimit, unitValue.Name, UpperLimit, unitValue.Name);
                                e.Result = false;
                            }
                            else
                            {
                                e.Result = true;
                            }
                        }

                        // The warning is shown only when a limit was exceeded; a passing value
                        // sets e.Result to true silently.
                        if (!string.IsNullOrEmpty(_errmsg))
                        {
                            MessageBox.Show(_errmsg, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The MainGrid_RequestAdorningEditor
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RequestAdorningEditorRoutedEventArgs"/></param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            // Several guards return early: a sender that is not a GridControl, no current row or
            // data, or no adorned cell. In each case e.AdorningEditor keeps its incoming value.
            GridControl grid = sender as GridControl;
            if (grid == null)
                return;

            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
                return;

            if (e.AdornedCell == null)
                return;

            // Cells that have an items source, or whose value equals the basis text, never get the
            // unit popup.
            if (e.AdornedCell.ItemsSource != null || (e.AdornedCell.Value != null && e.AdornedCell.Value.Equals(VALVARIABasicScreensResource.TextBasis)))
                return;

            GridControlCell hostCell = grid.CurrentCell.Data.HostControl;
            // The popup is offered only while the current cell is in edit mode.
            if (!hostCell.IsInEditMode)
                return;

            // There are three branches: Type cells outside the name column, Unit cells outside it,
            // and Unit cells inside it. A Type cell in the name column matches none of them and
            // gets no editor from this method.
            if (e.AdornedCell.IsCellType(VALVARIADataColumnType.Type) && !e.AdornedCell.IsCellType(VALVARIADataColumnType.FirstColName))
            {
                // This tag only decides whether to show or hide the editor; the tag actually used
                // is read again from the cell's Tag below.
                VALVARIADataTag tag = e.AdornedCell.GetCellDataContext();

                // To simplify process, moving Unit to popup & remove Unit column
                // 1. Remove UnitControl content
                // 2. Set tag
                // 3. Rebuild UnitControl
                if (tag != null)
                {
                    // The column at display index 0 never gets the popup, even when it is a Type
                    // column.
                    if (!(grid.CurrentCell.Column.DisplayIndex < 1))
                    {
                        // One unit control instance serves every cell, so its data handler and
                        // content are cleared before it is set up for this cell.
                        IValvariaCompositeControl controlUnit = GetCompositeControl("UnitControl");
                        var unitControl = controlUnit as VALVARIAUnitControl;
                        if (unitControl != null)
                            unitControl.DataHandler = null;

                        controlUnit.InitializeControl(null);

                        tag = e.AdornedCell.Tag as VALVARIADataTag;

                        if (tag != null)
                        {
                            // A new parameter replaces the tag's PropertyParameter. It carries the
                            // property's dimension and the case's current unit for that dimension,
                            // so the popup opens on the case's current unit.
                            VALVARIAPropertyParameter prop = new VALVARIAPropertyParameter();
                            prop.DimensionName = tag.PropertyInstance.Property.UnitDimensionName;

                            IValvariaUnitValue u = (this.ViewModel as VALVARIAFlashAssayViewModel).Case.CurrentUnits.GetUnitValueForDimension(tag.PropertyInstance.Property.UnitDimensionName);
                            prop.UnitValue = u.Name;
                            tag.PropertyParameter = prop;

                            // AdorningCell is set before InitializeControl(tag), so the control
                            // knows its host cell while it is initialised.
                            controlUnit.AdorningCell = hostCell;
                            controlUnit.InitializeControl(tag);

                            if (unitControl != null)
                            {
                                // When the control cannot be shown, its AdorningCell is cleared so
                                // it no longer refers to this cell.
                                if (unitControl.CanShow())
                                {
                                    e.AdorningEditor = unitControl;
                                }
                                else
                                {
                                    e.AdorningEditor = null;
                                    unitControl.AdorningCell = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Hide the editor
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }

            }
            else if (e.AdornedCell.IsCellType(VALVARIADataColumnType.Unit) && !e.AdornedCell.IsCellType(VALVARIADataColumnType.FirstColName))
            {
                // Unit cells follow the same reset-then-initialise order, but keep the tag's
                // existing PropertyParameter instead of building a new one.
                IValvariaCompositeControl controlUnit = GetCompositeControl("UnitControl");
                var unitControl = controlUnit as VALVARIAUnitControl;
                if (unitControl != null)
                    unitControl.DataHandler = null;

                controlUnit.InitializeControl(null);

                VALVARIADataTag tag = e.AdornedCell.GetCellDataContext();
                if (tag != null)
                {
                    controlUnit.AdorningCell = hostCell;
                    controlUnit.InitializeControl(tag);

                    if (unitControl != null)
                    {
                        if (unitControl.CanShow())
                        {
                            e.AdorningEditor = unitControl;
                        }
                        else
                        {
                            e.AdorningEditor = null;
                            unitControl.AdorningCell = null;
                        }
                    }
                }
            }
            else if (e.AdornedCell.IsCellType(VALVARIADataColumnType.Unit) && e.AdornedCell.IsCellType(VALVARIADataColumnType.FirstColName))
            {
                // This branch does the same work as the previous one, for Unit cells that are also
                // in the name column.
                IValvariaCompositeControl controlUnit = GetCompositeControl("UnitControl");
                var unitControl = controlUnit as VALVARIAUnitControl;
                if (unitControl != null)
                    unitControl.DataHandler = null;

                controlUnit.InitializeControl(null);

                VALVARIADataTag tag = e.AdornedCell.GetCellDataContext();
                if (tag != null)
                {
                    controlUnit.AdorningCell = hostCell;
                    controlUnit.InitializeControl(tag);

                    if (unitControl != null)
                    {
                        if (unitControl.CanShow())
                        {
                            e.AdorningEditor = unitControl;
                        }
                        else
                        {
                            e.AdorningEditor = null;
                            unitControl.AdorningCell = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The ExecuteRemovePropertyCommand
        /// </summary>
        /// <param name="args">The args<see cref="object"/></param>
        private void ExecuteRemovePropertyCommand(object args)
        {
            // The argument is built by the context menu's parameter function. Anything other than
            // a non-empty List<object> does nothing.
            List<object> lstSrc = args as List<object>;
            if (lstSrc != null && lstSrc.Count > 0)
            {
                foreach (var item in lstSrc)
                {
                    // A property instance is removed by the string of its value in current units;
                    // any other item is removed by its ToString text, and an empty text is
                    // skipped.
                    IValvariaPropertyInstance cur = item as IValvariaPropertyInstance;
                    string headerText = item.ToString();

                    if (cur != null)
                    {
                        // The data is rebuilt after each removal, so the grid reflects every
                        // removed entry as the loop goes.
                        string strCurValue = cur.Parameter.ValueInCurrentUnitsString;
                        (this.ViewModel as VALVARIAFlashAssayViewModel).RemoveDistillationYield(strCurValue);
                        (this.ViewModel as VALVARIAFlashAssayViewModel).BuildDistillationData();
                    }
                    else if (!string.IsNullOrEmpty(headerText))
                    {
                        (this.ViewModel as VALVARIAFlashAssayViewModel).RemoveDistillationYield(headerText);
                        (this.ViewModel as VALVARIAFlashAssayViewModel).BuildDistillationData();
                    }
                }
            }
        }

        /// <summary>
        /// The CanExecuteRemovePropertyCommand
        /// </summary>
        /// <param name="args">The args<see cref="object"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool CanExecuteRemovePropertyCommand(object args)
        {
            // Always enabled; whether anything is removed depends on the list passed to the
            // execute handler.
            return true;
        }

        /// <summary>
        /// The ExecuteDeleteCommand
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="ExecutedRoutedEventArgs"/></param>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Three passes clear values by setting them to null: selected cells, then whole
            // selected columns, then whole selected rows. A cell covered by more than one pass is
            // simply cleared again.
            foreach (var item in MainGrid.SelectedCells)
            {
                VALVARIADataTag tag = item.Column.Tag as VALVARIADataTag;

                // Try to handle readonly here
                if (item.Column.IsReadOnly)
                    continue;

                // In the cell pass, cells in columns with no tag are skipped as well as Type
                // columns. The column and row passes, by contrast, still clear untagged columns.
                if (tag == null || tag.DataType == VALVARIADataColumnType.Type)
                    continue;

                item.Data.Value = null;
            }

            // Try to handle on column
            foreach (var column in MainGrid.SelectedColumns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                // In the column pass, every row's cell in the column is cleared unless the column
                // or that cell is read-only.
                if (column.IsReadOnly || (tag != null && tag.DataType == VALVARIADataColumnType.Type))
                    continue;

                foreach (var row in MainGrid.DataSource.Rows)
                {
                    if (row[column] != null && !row[column].IsReadOnly)
                        row[column].Value = null;
                }
            }

            // The row pass goes over every column of each selected row, skipping read-only cells
            // and Type columns.
            foreach (var row in MainGrid.SelectedRows)
            {
                for (int i = 0; i < row.ColumnCount; i++)
                {
                    // Try to handle readonly here
                    if (row[i].IsReadOnly)
                        continue;

                    VALVARIADataTag tag = row[i].Column.Tag as VALVARIADataTag;
                    if (tag != null && tag.DataType == VALVARIADataColumnType.Type)
                        continue;

                    if (row[i] != null)
                        row[i].Value = null;
                }
            }
        }

        /// <summary>
        /// The CanExecuteDeleteCommand
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="CanExecuteRoutedEventArgs"/></param>
        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always allowed; the read-only and Type checks in ExecuteDeleteCommand
            // decide which values actually change.
            e.CanExecute = true;
        }

        /// <summary>
        /// The MainGrid_DefaultContextMenuOpening
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="DefaultContextMenuEventArgs"/></param>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // A new builder is made each time the menu opens. Its remove-entire-row entry is
            // pointed at RemovePropertyCommand, with the distillation-percent label and the
            // distillation grid's parameter function, before the default menu is built.
            GenericContextMenuBuilder gcmb = new GenericContextMenuBuilder();
            gcmb.RemoveEntireRowCommand = this.RemovePropertyCommand;
            gcmb.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent;
            gcmb.GetCmdParamForRemoveEntireRow = VALVARIAUtility.GetCmdParamForRemoveEntireRowFuncInDistillationGrid;

            gcmb.BuildMainGridDefaultContextMenu(sender, e);
        }
    }
}
