/*
 * Hosts a grid editor for heavy-stream distillation data. It passes data work to a
 * HeavyStreamsViewModel and handles the grid's UI events itself. The constructor creates the
 * commands, registers three composite editors and hooks grid events; OnViewModelChanged then
 * builds the table, assigns column header templates and fills the property picker. Context-menu
 * handlers collect property instances, "ADD" keys and cut descriptions from the selection and pass
 * them as parameters to commands that call the view model and rebuild the data. Copy and paste use
 * a custom clipboard format so user-property parameters travel as objects, and validation checks
 * yields against 0 to 100 and property values against their limits.
 */
using BelneLia.TorroRex.Assay;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Unit;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Grid editor for heavy-stream distillation data. Each column tag is Blank, Cut or Property;
    /// each row tag marks a distillation yield, a user input property, or a blank entry row. Every
    /// column and row is expected to carry an VALVARIADataTag.
    /// </summary>
    public class HeavyStreamsControl : VALVARIACompositeEditorControl
    {

        /// <summary>
        /// InitializeCommand runs first so the command properties read later by the context-menu
        /// handler are already set. The composite editors are registered under the keys
        /// "ParameterControl", "UnitControl" and "TemperatureUnitControl", which the rest of the
        /// class looks up through GetCompositeControl with the same strings.
        /// </summary>
        public HeavyStreamsControl()
        {
            InitializeCommand();
            // This is the editor that MainGrid_RequestAdorningEditor shows for Property cells on
            // user-property and blank rows, and the one that FillPropertyPicker fills with the
            // available properties.
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            InsertCompositeControl("TemperatureUnitControl", new VALVARIATemperatureUnitControl());
            MainGrid.CellControlEditModeChanged += new EventHandler<GridControlCellEventArgs>(MainGrid_CellControlEditModeChanged);
            MainGrid.AllowRecordFiltering = false;
            // The last row then reports IsNewlyAdded, which MainGrid_PreviewMouseLeftButtonUp
            // checks before starting an edit from that row's header.
            MainGrid.ShowLastRowAsNewlyAdded = true;
            MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs>(MainGrid_GridCellValidation);   
            MainGrid.DefaultContextMenuOpening += new EventHandler<DefaultContextMenuEventArgs>(MainGrid_DefaultContextMenuOpening);
            MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;
            MainGrid.CellPasting += new EventHandler<GridControls.CellPastingEventArgs>(MainGrid_CellPasting);
            MainGrid.SelectionChanged += MainGrid_SelectionChanged;
        }

        /// <summary>
        /// Mirrors the grid selection into the view model. It first clears the selected property,
        /// then sends SelectProperty once for each row tag that carries a PropertyInstance. The
        /// three cases are checked in order and only one runs: selected rows win over selected
        /// columns, and selected columns win over single cells.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            // Runs before the sender check, so even a selection event from a non-grid source
            // leaves no property selected.
            ViewModel.RunCommand("ClearSelectProperty", null);
            GridControl gridControl = sender as GridControl;
            if (gridControl == null)
                return;
            if (gridControl.SelectedRows.Count() > 0)
            {
                foreach (var selectedRow in gridControl.SelectedRows)
                {
                    // Casts directly, so every selected row must be a BindingDataRow over an
                    // VALVARIADataRecord. Any other type throws.
                    var dataItem = ((UI.Infrastructure.VALVARIADataRecord)((GridControls.Bindings.BindingDataRow)selectedRow).DataItem);
                    var dataTag = dataItem.Tag as VALVARIADataTag;
                    if (dataTag == null || dataTag.PropertyInstance == null)
                        continue;
                    ViewModel.RunCommand("SelectProperty", dataTag);
                }
            }
            else if (gridControl.SelectedColumns.Count() > 0)
            {
                // Any selected column selects the properties of every bound row, whichever column
                // it is.
                foreach (var boundRow in gridControl.BoundRows)
                {
                    var dataItem = ((UI.Infrastructure.VALVARIADataRecord)((GridControls.Bindings.BindingDataRow)boundRow).DataItem);
                    var dataTag = dataItem.Tag as VALVARIADataTag;
                    if (dataTag == null || dataTag.PropertyInstance == null)
                        continue;
                    ViewModel.RunCommand("SelectProperty", dataTag);
                }
           }
            else if (gridControl.SelectedCells.Count() > 0)
            {
                foreach (var cell in gridControl.SelectedCells)
                {
                    // Only cells in the first displayed column select their row's property. For
                    // example, selecting just a cell at display index 2 leaves the selection
                    // cleared and sends no SelectProperty.
                    if (cell.Column.DisplayIndex != 0)
                        continue;
                    var dataItem = ((UI.Infrastructure.VALVARIADataRecord)((GridControls.Bindings.BindingDataRow)cell.Row).DataItem);
                    var dataTag = dataItem.Tag as VALVARIADataTag;
                    if (dataTag == null || dataTag.PropertyInstance == null)
                        continue;
                    ViewModel.RunCommand("SelectProperty", dataTag);
                }
            }
        }

        /// <summary>
        /// Clicking the row header of the newly added row puts its first cell into edit mode, so a
        /// new entry can be typed without another click. Nothing happens for other rows, for a
        /// table with no columns, or when that cell has no host control or is already editing.
        /// </summary>
        void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {            
            if (e.OriginalSource is DataRowHeaderControl)
            {
                var dataRowheaderControl = e.OriginalSource as DataRowHeaderControl;
                var dataRow = dataRowheaderControl.DataContext as BindingDataRow;
                if (dataRow != null && dataRow.IsNewlyAdded)
                {
                    if (dataRow.DataTable.Columns.Count > 0)
                    {
                        // dataRow[0] is the row's item in the first column; its HostControl is
                        // null when the cell has no host control, and that case is skipped.
                        var gridItem = dataRow[0];
                        if (gridItem.HostControl != null && !gridItem.HostControl.IsInEditMode)
                            gridItem.HostControl.BeginEditModeIfPossible(true);
                    }
                }
            }
            
        }
              

        /// <summary>
        /// Builds the header line placed before copied text: a tab plus the cut name for each
        /// included Cut column, in table column order, then a newline. A visible column is included
        /// when it is selected itself, when any whole row is selected, or when a selected cell lies
        /// in it; collapsed columns are skipped. Columns with another tag type or no tag add no
        /// text. For example, with cuts named A and B both included, the result is a tab, A, a tab,
        /// B and Environment.NewLine.
        /// </summary>
        public override string GetSelectColumnString()
        {
            HeavyStreamsViewModel viewModel = ViewModel as HeavyStreamsViewModel;
            // A single header line is held in an array, and the join loop below appends a newline
            // after each entry, so the result always ends with exactly one newline, even when no
            // column was included.
            StringBuilder[] headerLines = new StringBuilder[1];
            headerLines[0] = new StringBuilder();

            foreach (DataColumn dataColumn in viewModel.Table.Columns)
            {
                if (dataColumn.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                // A non-empty SelectedRows includes every visible column, because whole-row
                // selections copy all of their cells.
                if (dataColumn.IsColumnSelected || MainGrid.SelectedRows.Count() > 0 || IsSelectedCellInCol(dataColumn))
                {
                    VALVARIADataTag dataTag = dataColumn.Tag as VALVARIADataTag;
                    if (dataTag != null && dataTag.DataType == VALVARIADataColumnType.Property)
                    {
                        GetLUTempUnit();
                        headerLines[0].Append(string.Empty);                        
                    }
                    else if (dataTag != null && dataTag.DataType == VALVARIADataColumnType.Cut)
                    {
                        // The tab comes before each name, so the first tab-separated field of the
                        // header line is always empty.
                        headerLines[0].Append("\t");
                        headerLines[0].Append(dataTag.CutDescription.Name);
                    }
                    else
                        continue;
                }
            }
            StringBuilder retSb = new StringBuilder();
            foreach (var line in headerLines)
            {
                retSb.Append(line.ToString());
                retSb.Append(Environment.NewLine);
            }
            return retSb.ToString();
        }

        void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
            
        }

        /// <summary>
        /// Adds commands to the grid's default context menu according to where it opened. A column
        /// header gets Remove Cut. A row header gets removal of the selected user properties and
        /// distillation yields, plus Insert. A grid cell gets items worked out from its rows and
        /// columns. Every item is inserted at index 0, so the item added last appears first.
        /// </summary>
        protected virtual void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            HeavyStreamsViewModel viewModel = ViewModel as HeavyStreamsViewModel;
            // A table with one column or none gets only the default menu.
            if (viewModel.Table.Columns.Count <= 1)
                return;
            if (e.IsOpenFromColumnHeader)
            {
                object para = null;
                MenuItem removeCutMenu = null;
                // No Remove Cut item is added when the helper returns false or RemoveCutCommand is
                // unset; para is passed to the command exactly as the helper produced it.
                if (VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc(sender, e, out para))
                {
                    if (RemoveCutCommand != null)
                    {
                        removeCutMenu = new MenuItem() { Command = RemoveCutCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveCut, CommandParameter = para };
                    }
                }
                if (removeCutMenu != null)
                {
                    e.DefaultContextMenu.Items.Insert(0, removeCutMenu);
                }
            }
            else if (e.IsOpenFromRowHeader)
            {
                // Only whole selected rows count here; selected cells or columns are not looked at
                // when the menu opens from a row header.
                IEnumerable<DataRow> selectedRows = null;
                if (e.GridControl != null && e.GridControl.SelectedRows != null && e.GridControl.SelectedRows.Count() > 0)
                {
                    selectedRows = e.GridControl.SelectedRows;
                }

                if (selectedRows != null && selectedRows.Count() > 0)
                {
                    List<object> listedProperties = new List<object>();
                    List<object> listedDistillations = new List<object>();
                    foreach (var selectedRow in selectedRows)
                    {
                        if (selectedRow is BindingDataRow)
                        {
                            var dataRecord = (selectedRow as BindingDataRow).DataItem as VALVARIADataRecord;
                            var dataTag = dataRecord.Tag as VALVARIADataTag;
                            if (dataTag != null && dataTag.PropertyInstance != null)
                            {  
                                // Rows are split by tag type. DistillationInputProperty rows go to
                                // the input-property removal list, and every other row with a
                                // PropertyInstance counts as a distillation yield.
                                if (!dataTag.DataType.Equals(VALVARIADataColumnType.DistillationInputProperty))
                                {
                                    listedDistillations.Add(dataTag.PropertyInstance);
                                }
                                else
                                {
                                    listedProperties.Add(dataTag.PropertyInstance); 
                                }
                            }
                        }
                    }
                    // User-property removal is inserted first, so it ends up below the yield items
                    // when both kinds are present.
                    if (listedProperties.Count > 0)
                    {
                        MenuItem removeInputPropertyMenu = new MenuItem() { Command = RemoveInputPropertyCommnad, Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty, CommandParameter = listedProperties };
                        e.DefaultContextMenu.Items.Insert(0, removeInputPropertyMenu);
                    }
                    if (listedDistillations.Count > 0)
                    {
                        MenuItem removePropertyMenu = new MenuItem() { Command = RemovePropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent, CommandParameter = listedDistillations };
                        e.DefaultContextMenu.Items.Insert(0, removePropertyMenu);
                        //insert a property
                        MenuItem insertPropertyMenu = new MenuItem() { Command = InsertPropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent, CommandParameter = listedDistillations[0] };

                        // Insert receives only the first listed yield, even when several rows are
                        // selected. Because it is inserted last, it appears above the two removal
                        // items.
                        e.DefaultContextMenu.Items.Insert(0, insertPropertyMenu);
                    }
                }
            }
            else if (e.IsOpenFromGridCell)
            {
                // When the menu opens from a cell, the rows and columns it applies to are each
                // found through a fallback chain: whole selected rows or columns, else the
                // distinct rows or columns of the selected cells, else the right-clicked source
                // cell. Row tags and column tags feed the same three lists, so one cell can
                // contribute a yield from its row and a cut from its column.
                List<object> listedDistillations = new List<object>();
                List<object> listedProperties = new List<object>();
                List<object> cutObjList = new List<object>();
                IEnumerable<DataRow> selectedRows = null;
                if (e.GridControl != null && e.GridControl.SelectedRows != null && e.GridControl.SelectedRows.Count() > 0)
                {
                    selectedRows = e.GridControl.SelectedRows;
                }

                if (selectedRows == null)
                {
                    


                    if (e.GridControl != null && e.GridControl.SelectedCells != null && e.GridControl.SelectedCells.Count() > 0)
                    {
                        // Duplicates are dropped so a row with several selected cells is listed
                        // once; cells in rows r1, r1 and r2 give the list r1, r2.
                        var selectedRowList = new List<DataRow>();
                        foreach (var selectedCell in e.GridControl.SelectedCells)
                        {
                            if (selectedCell.Row != null)
                            {
                                if (!selectedRowList.Contains(selectedCell.Row))
                                    selectedRowList.Add(selectedCell.Row);
                            }
                        }
                        selectedRows = selectedRowList;
                    }
                    if (selectedRows == null)
                    {
                        if (e.SourceCell != null)
                        {
                            // Used when nothing is selected. If the source cell's DataContext is
                            // not a DataRow, the list holds null, which the BindingDataRow test
                            // below skips.
                            selectedRows = new List<DataRow>() { e.SourceCell.DataContext as DataRow };
                        }
                    }
                }
                if (selectedRows != null && selectedRows.Count() > 0)
                {
                    foreach (var selectedRow in selectedRows)
                    {
                        if (selectedRow is BindingDataRow)
                        {    
                            // The record's Tag is read without a null check on dataRecord, so each
                            // BindingDataRow here must wrap a VALVARIADataRecord.
                            var dataRecord = (selectedRow as BindingDataRow).DataItem as VALVARIADataRecord;
                            var dataTag = dataRecord.Tag as VALVARIADataTag;
                            if (dataTag != null)
                            {
                                // 1. UDP
                                if (dataTag.DataType.Equals(VALVARIADataColumnType.DistillationInputProperty))
                                {
                                    if (dataTag.PropertyInstance != null)
                                    {
                                        listedProperties.Add(dataTag.PropertyInstance);
                                    }                                    
                                }
                                else
                                {
                                    //ADD Property
                                    if (dataTag.PropertyInstance != null)
                                    {
                                        listedDistillations.Add(dataTag.PropertyInstance);
                                    }
                                    else
                                    {
                                        // A row without a PropertyInstance still counts as a yield
                                        // when its CustomizedObject text starts with "ADD". The
                                        // string itself is listed, and the Insert and Remove yield
                                        // commands use its text as the key.
                                        if (dataTag.CustomizedObject != null && dataTag.CustomizedObject.ToString().StartsWith("ADD"))
                                        {
                                            listedDistillations.Add(dataTag.CustomizedObject.ToString());
                                        }
                                    }                                    
                                }
                                // A tag with a CutDescription also adds that cut to the removal
                                // list, whatever its property type.
                                if (dataTag.CutDescription != null)
                                    cutObjList.Add(dataTag.CutDescription);
                            }                           
                        }
                    }
                }
                // Columns are resolved in the same order as rows: whole selected columns, then the
                // distinct columns of selected cells, then the source cell's column.
                IEnumerable<DataColumn> selectedColumns = null;
                if (e.GridControl != null && e.GridControl.SelectedColumns != null && e.GridControl.SelectedColumns.Count() > 0)
                {
                    selectedColumns = e.GridControl.SelectedColumns;
                }
                if (selectedColumns == null)
                {
                    if (e.GridControl != null && e.GridControl.SelectedCells != null && e.GridControl.SelectedCells.Count() > 0)
                    {
                        var selectedColList = new List<DataColumn>();
                        foreach (var selectedCell in e.GridControl.SelectedCells)
                        {
                            if (selectedCell.Column != null)
                            {
                                if (!selectedColList.Contains(selectedCell.Column))
                                    selectedColList.Add(selectedCell.Column);
                            }
                        }
                        selectedColumns = selectedColList;
                    }
                    if (selectedColumns == null)
                    {
                        if (e.SourceCell != null && e.SourceCell.Column != null)
                        {
                            // The fallback column is the source cell's column Header cast to
                            // DataColumn; a header of any other type gives null, which the
                            // BindingDataColumn test skips.
                            selectedColumns = new List<DataColumn>() { e.SourceCell.Column.Header as DataColumn };
                        }
                    }
                }
                if (selectedColumns != null && selectedColumns.Count() > 0)
                {
                    foreach (var selectedColumn in selectedColumns)
                    {
                        // Column tags are classified by the same rules as row tags, so a column
                        // whose tag carries a CutDescription adds that cut even when only one of
                        // its cells is selected.
                        if (selectedColumn is BindingDataColumn)
                        {   
                            var dataTag = (selectedColumn as BindingDataColumn).Tag as VALVARIADataTag;                            
                            if (dataTag != null)
                            {
                                // 1. UDP
                                if (dataTag.DataType.Equals(VALVARIADataColumnType.DistillationInputProperty))
                                {
                                    if (dataTag.PropertyInstance != null)
                                    {
                                        listedProperties.Add(dataTag.PropertyInstance);
                                    }
                                }
                                else
                                {
                                    //ADD Property
                                    if (dataTag.PropertyInstance != null)
                                    {
                                        listedDistillations.Add(dataTag.PropertyInstance);
                                    }
                                    else
                                    {
                                        if (dataTag.CustomizedObject != null && dataTag.CustomizedObject.ToString().StartsWith("ADD"))
                                        {
                                            listedDistillations.Add(dataTag.CustomizedObject.ToString());
                                        }
                                    }
                                }
                                if (dataTag.CutDescription != null)
                                    cutObjList.Add(dataTag.CutDescription);
                            }
                        }
                    }
                }
                // Which items appear depends on the live selection. With nothing selected, or with
                // both rows and columns selected, all three removals are offered. With rows only,
                // the two property removals are offered. With columns only, Remove Cut is offered,
                // or the property removals when no cut was found.
                GridControl gridControl = sender as GridControl;
                // If the sender is not a GridControl, the handler stops here before adding any
                // item, even though the lists were already built from e.GridControl.
                if (gridControl == null)
                    return;
                if (!(gridControl.SelectedColumns.Count() > 0 || gridControl.SelectedRows.Count() > 0) || (gridControl.SelectedColumns.Count() > 0 && gridControl.SelectedRows.Count()>0 ))
                {
                    if (listedProperties.Count > 0)
                    {
                        MenuItem removeInputPropertyMenu = new MenuItem() { Command = RemoveInputPropertyCommnad, Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty, CommandParameter = listedProperties };
                        e.DefaultContextMenu.Items.Insert(0, removeInputPropertyMenu);
                    }
                    if (listedDistillations.Count > 0)
                    {
                        MenuItem removePropertyMenu = new MenuItem() { Command = RemovePropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent, CommandParameter = listedDistillations };
                        e.DefaultContextMenu.Items.Insert(0, removePropertyMenu);
                    }
                    if (cutObjList.Count > 0)
                    {
                        MenuItem removeCutMenu = new MenuItem() { Command = RemoveCutCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveCut, CommandParameter = cutObjList };
                        e.DefaultContextMenu.Items.Insert(0, removeCutMenu);
                    }
                }
                else if(gridControl.SelectedColumns.Count() <= 0 && gridControl.SelectedRows.Count() > 0)
                {
                    if (listedProperties.Count > 0)
                    {
                        MenuItem removeInputPropertyMenu = new MenuItem() { Command = RemoveInputPropertyCommnad, Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty, CommandParameter = listedProperties };
                        e.DefaultContextMenu.Items.Insert(0, removeInputPropertyMenu);
                    }
                    if (listedDistillations.Count > 0)
                    {
                        MenuItem removePropertyMenu = new MenuItem() { Command = RemovePropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent, CommandParameter = listedDistillations };
                        e.DefaultContextMenu.Items.Insert(0, removePropertyMenu);
                    }
                }
                else if (gridControl.SelectedColumns.Count() > 0 && gridControl.SelectedRows.Count() <= 0)
                {
                    if (cutObjList.Count > 0)
                    {
                        MenuItem removeCutMenu = new MenuItem() { Command = RemoveCutCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveCut, CommandParameter = cutObjList };
                        e.DefaultContextMenu.Items.Insert(0, removeCutMenu);
                    }
                    else
                    {
                        if (listedProperties.Count > 0)
                        {
                            MenuItem removeInputPropertyMenu = new MenuItem() { Command = RemoveInputPropertyCommnad, Header = VALVARIABasicScreensResource.MenuItem_RemoveProperty, CommandParameter = listedProperties };
                            e.DefaultContextMenu.Items.Insert(0, removeInputPropertyMenu);
                        }
                        if (listedDistillations.Count > 0)
                        {
                            MenuItem removePropertyMenu = new MenuItem() { Command = RemovePropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent, CommandParameter = listedDistillations };
                            e.DefaultContextMenu.Items.Insert(0, removePropertyMenu);
                        }
                    }
                }
                // Insert is offered whenever a yield was found. It is added after the removals, so
                // it sits at the top of the menu. Its parameter is the first yield, which is
                // either a property instance or an "ADD" string.
                if (listedDistillations.Count > 0)
                {
                    //insert a property                     
                    MenuItem insertPropertyMenu = new MenuItem() { Command = InsertPropertyCommand, Header = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent, CommandParameter = listedDistillations[0] };
                    e.DefaultContextMenu.Items.Insert(0, insertPropertyMenu);
                }
                
                    
            }
        
        }
               

        public ICommand SyncCutCommand { get; set; }
       
        /// <summary>
        /// Receives the List&lt;object&gt; of IValvariaPropertyInstance items that the context menu
        /// collects from DistillationInputProperty rows and columns.
        /// </summary>
        public ICommand RemoveInputPropertyCommnad { get; set; }

        /// <summary>
        /// BuildData runs after DistillationSyncCut so the rebuilt table shows the synced cuts. The
        /// view model is cast without a check and must be a HeavyStreamsViewModel.
        /// </summary>
        private void ExecuteSyncCutCommand(object args)
        {
            (ViewModel as HeavyStreamsViewModel).DistillationSyncCut();
            (ViewModel as HeavyStreamsViewModel).BuildData();
        }

        private bool CanExecuteSyncCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Creates every command the control exposes and binds ApplicationCommands.Delete to
        /// ExecuteDeleteCommand. Each CanExecute handler in this class returns true, so all of
        /// these commands start out enabled. Each call assigns new command objects to the
        /// properties.
        /// </summary>
        public void InitializeCommand()
        {
            RemoveInputPropertyCommnad = new DelegateCommand<object>(ExecuteRemoveInputPropertyCommand, CanExecuteRemoveInputPropertyCommand);
            AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand, CanExecuteAddNewColumnCommand);
            RemoveCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand, CanExecuteRemoveCutCommand);
            InsertPropertyCommand = new DelegateCommand<object>(ExecuteInsertPropertyCommand, CanExecuteInsertPropertyCommand);
            RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);
            // Delete is a routed command bound on this control, so pressing Delete while focus is
            // inside the grid bubbles up to ExecuteDeleteCommand.
            CommandBindings.Add(new CommandBinding(
                        ApplicationCommands.Delete,
                        ExecuteDeleteCommand,
                        CanExecuteDeleteCommand));
            SyncCutCommand = new DelegateCommand<object>(ExecuteSyncCutCommand, CanExecuteSyncCutCommand);
        }
        /// <summary>
        /// For a new view model the steps run in a fixed order: BuildData creates the table,
        /// SetColumnsTemplate assigns header templates to its columns, and then the property picker
        /// and the unit control's groups are filled. A null new value does nothing, and the old
        /// value is not used.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                HeavyStreamsViewModel heavyStreamsViewModel = newValue as HeavyStreamsViewModel;
                // newValue must be a HeavyStreamsViewModel; any other type leaves
                // heavyStreamsViewModel null, and this call throws.
                heavyStreamsViewModel.BuildData();                
                SetColumnsTemplate();
                LightAndHeavyStreamGridControl.FillPropertyPicker(GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl, heavyStreamsViewModel);
                VALVARIAUnitControl parameterUnitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                // GroupList is set only when the UnitControl composite is a VALVARIAUnitControl.
                if (parameterUnitControl != null)                
                    parameterUnitControl.GroupList = heavyStreamsViewModel.GetPropertyGroup();

            }
        }

        /// <summary>
        /// Chooses each column's header template by its tag type, looked up as a resource by key;
        /// columns of other types keep their current template. It is called again after data-source
        /// changes, new cuts and inserted rows. A column without a VALVARIADataTag throws on the
        /// DataType read, and FindResource throws when a key is missing.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            HeavyStreamsViewModel viewModel = ViewModel as HeavyStreamsViewModel;
            if (viewModel != null && viewModel.Table != null)
            {
                foreach (DataColumn dataColumn in viewModel.Table.Columns)
                {
                    VALVARIADataTag dataTag = dataColumn.Tag as VALVARIADataTag;
                    if (dataTag.DataType == VALVARIADataColumnType.Blank)
                        dataColumn.HeaderContentTemplate = FindResource("AddStreamColumnHeaderTemplate") as DataTemplate;
                    else if (dataTag.DataType == VALVARIADataColumnType.Cut)
                        dataColumn.HeaderContentTemplate = FindResource("EditableColumnHeaderTemplate") as DataTemplate;
                    else if (dataTag.DataType == VALVARIADataColumnType.Property)
                        dataColumn.HeaderContentTemplate = FindResource("BlankColumnHeaderTemplate") as DataTemplate;
                }
            }
        }

        /// <summary>
        /// Handles a paste into one cell. Read-only cells and cells that fail the type test are
        /// refused with e.Result set to false. Cut cells return without touching e.Result, so the
        /// grid's own paste goes ahead. For Property cells, the object at the clipboard's row and
        /// column index must be a VALVARIAPropertyParameter. It is copied into the row tag's
        /// PropertyParameter, and the cell text is set from it. Property cells always end with
        /// e.Result false, whether a parameter was applied or nothing matched.
        /// </summary>
        public virtual void MainGrid_CellPasting(object sender, GridControls.CellPastingEventArgs e)
        {
            if (!(VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Property) || !VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Blank)) || e.Cell.IsReadOnly)
            { 
                e.Result = false;
                return;
            }
            if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Cut))
            {
                return;
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Property))
            {
                if (Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    // The data under "ClipboardGridCellData" is what MainGrid_DataCopying writes;
                    // any other object gives null and nothing is pasted.
                    var gridData = Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;

                    if (gridData != null)
                    {
                        // Both index checks cover a paste area larger than the copied block. For
                        // example, with two copied records, ClipboardRowIndex 2 writes nothing,
                        // but e.Result is still set to false below.
                        if (gridData.DataRecords.Count > e.ClipboardRowIndex)
                        {
                            if (gridData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                            {
                                var sourceObj = gridData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                                if (sourceObj == null)
                                {
                                    e.Result = false;
                                    return;
                                }
                                var record = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                                var dataTag = record.Tag as VALVARIADataTag;
                                // Copy fills the row's existing parameter instead of replacing it,
                                // and Record is set afterwards so the parameter is tied to this
                                // row's record.
                                dataTag.PropertyParameter.Copy(sourceObj);
                                dataTag.PropertyParameter.Record = record;
                                // The cell shows the parameter's description text, while the
                                // parameter itself stays in the row tag.
                                e.Cell.Value = VALVARIAUtility.GetDescriptionStringFromParameter(sourceObj, null);
                            }
                        }
                    }
                }
                e.Result = false;
            }
        }

        /// <summary>
        /// Validates a cell edit by its value type. Double cells go to ValidateDoubleValue with the
        /// row's tag. For string cells, Property columns are first checked for a duplicate
        /// property. Then, for rows whose tag is neither Blank nor DistillationInputProperty, the
        /// text must parse as a number from 0 to 100. So "5" passes, while "150" or "abc" is
        /// refused.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            var heavyStreamsViewModel = ViewModel as HeavyStreamsViewModel;
            if (e.Cell.ValueType.Equals(DataRow.DoubleType))
            {
                // The row's tag is passed along, while ValidateDoubleValue reads the column's tag
                // itself to choose percentage or limit checking.
                ValidateDoubleValue(e, ((e.Cell.Row as GridControls.Bindings.BindingDataRow).DataItem as UI.Infrastructure.VALVARIADataRecord).Tag as VALVARIADataTag);
            }
            else if (e.Cell.ValueType.Equals(DataRow.StringType))
            {   //Process distillation yield here
                var dataRecord = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                if (dataRecord != null)
                {
                    if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Property))
                    {
                        heavyStreamsViewModel.GetCurrentUnitSet();
                        VALVARIADataTag dataTag = dataRecord.Tag as VALVARIADataTag;
                        var dbHasSameProperty = heavyStreamsViewModel.IsDuplicateProperty(dataTag);
                            
                        if (dbHasSameProperty)
                        {
                            MessageBox.Show(VALVARIABasicScreensResource.Message_PropertyAlreadyExist, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // On the last record, the entry row, a duplicate turns the tag back to
                            // Blank and clears every parameter field so the row is empty again. On
                            // any other row, the parameter is rebuilt from the row's existing
                            // PropertyInstance in the case's current units and reattached to the
                            // record.
                            if (heavyStreamsViewModel.RawData.DataRecords.IndexOf(dataRecord) == heavyStreamsViewModel.RawData.DataRecords.Count - 1)
                            {
                                dataTag.DataType = VALVARIADataColumnType.Blank;
                                dataTag.PropertyParameter.DimensionName = null;
                                dataTag.PropertyParameter.Group = null;
                                dataTag.PropertyParameter.ParameterUnit = null;
                                dataTag.PropertyParameter.ParameterUnitValue = null;
                                dataTag.PropertyParameter.ParameterValue = null;
                                dataTag.PropertyParameter.PropertyName = null;
                            }
                            else
                            {
                                dataTag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(dataTag.PropertyInstance, heavyStreamsViewModel.Case.CurrentUnits);
                                dataTag.PropertyParameter.Record = dataRecord;
                            }
                            // The edit is refused after the message and the reset, and the yield
                            // range check below is skipped.
                            e.Result = false;
                            return;
                        }
                    }
                    var dataTagForRecord = dataRecord.Tag as VALVARIADataTag;
                    if (dataTagForRecord != null && e.Value != null)
                    {
                        //check conflict when setting distillation yield, eg. 5%
                        if (!dataTagForRecord.DataType.Equals(VALVARIADataColumnType.Blank) && !dataTagForRecord.DataType.Equals(VALVARIADataColumnType.DistillationInputProperty))
                        {
                            Double doubleValue;
                            if (Double.TryParse(e.Value.ToString(), out doubleValue))
                            {
                                // Both bounds are inclusive: 0 and 100 pass, while -0.1 and 100.5
                                // are refused.
                                if (doubleValue < 0 || doubleValue > 100)
                                    e.Result = false;
                            }
                            else
                            {
                                e.Result = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a numeric cell in one of two ways. In a Property column the value is a
        /// percentage and must parse into the range 0 to 100, with a warning that shows 0 % and 100
        /// %. In other columns the value is converted to SI with a resolved unit and compared with
        /// the property's LowerLimit and UpperLimit; the warning then shows the limits in that
        /// unit. A missing tag, PropertyInstance or Property skips the limit check.
        /// </summary>
        private static void ValidateDoubleValue(CellValueValidateEventArgs e, VALVARIADataTag tag)
        {
            var dataTagFromCell = e.Cell.Column.Tag as VALVARIADataTag;
            if(dataTagFromCell.DataType == VALVARIADataColumnType.Property)
            {
                var dataRecord = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
                if (dataRecord != null)
                {
                    var dataTagForRecord = dataRecord.Tag as VALVARIADataTag;
                    if (dataTagForRecord != null && e.Value != null)
                    {
                        Double doubleValue;
                        if (Double.TryParse(e.Value.ToString(), out doubleValue))
                        {
                            if (doubleValue < 0 || doubleValue > 100)
                                e.Result = false;
                        }
                        else
                        {
                            e.Result = false;
                        }
                    }
                    else
                    {
                        // In a Property column, a record without a tag, or a null value, is
                        // refused outright.
                        e.Result = false;
                    }
                }
                // Checked after all branches, so any refusal above shows the 0 % to 100 % warning
                // once.
                if (!e.Result)
                {
                    string validationInfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, 0, "%", 100, "%");
                    MessageBox.Show(validationInfo, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {                
                if (tag == null)
                    return;
                if (tag.PropertyInstance == null || tag.PropertyInstance.Property == null)
                    return;
                // (e.Value as double?) is null for anything other than a boxed double, so values
                // of other types skip the limit check and leave e.Result unchanged.
                if (e.Value != null && (e.Value as double?).HasValue)
                {
                    // The unit is resolved in this order: the instance's UnitValue. Failing that,
                    // when the instance has a dimension, the property's DefaultUnit is used if the
                    // parameter's UnitValue is empty, otherwise the dimension's value with that
                    // name. With no dimension the unit stays null, and raw values are compared.
                    var unit = tag.PropertyInstance.UnitValue;
                    if (unit == null)
                    {
                        if (tag.PropertyInstance.UnitDimension != null)
                        {
                            if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                                unit = tag.PropertyInstance.Property.DefaultUnit;
                            else
                                unit = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                        }
                    }
                    string validationInfo = string.Empty;
                    if (unit == null)
                    {
                        // Without a unit the value is compared with the limits directly. With
                        // limits 0 and 500, 350 passes and 600 is refused, and the warning shows
                        // no unit names.
                        if ((e.Value as double?).Value > tag.PropertyInstance.Property.UpperLimit || (e.Value as double?).Value < tag.PropertyInstance.Property.LowerLimit)
                        {
                            validationInfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty, tag.PropertyInstance.Property.UpperLimit.ToString(), string.Empty);
                            e.Result = false;
                        }
                        else
                            e.Result = true;
                    }
                    else if (unit.ConvertToSI((e.Value as double?).Value) > tag.PropertyInstance.Property.UpperLimit || unit.ConvertToSI((e.Value as double?).Value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        // The limits are in SI, and the entry is converted to SI for the
                        // comparison. For the message, the limits are converted back into the
                        // entry's unit. For example, a unit whose ConvertSIToThis doubles values
                        // shows an SI UpperLimit of 500 as 1000 with unit.Name.
                        var upperLimitInInstanceUnit = unit.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        var lowerLimitInInstanceUnit = unit.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                        validationInfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, lowerLimitInInstanceUnit, unit.Name, upperLimitInInstanceUnit, unit.Name);
                        e.Result = false;
                    }
                    else
                    {
                        e.Result = true;
                    }

                    if (!string.IsNullOrEmpty(validationInfo))
                    {
                        MessageBox.Show(validationInfo, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Header templates are applied again whenever the grid gets a new data source.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();

        }

        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Chooses the pop-up editor for the cell being edited. It returns early when there is no
        /// current cell, when the cell has an ItemsSource, when the cell shows the Basis text, or
        /// when the cell is not in edit mode. Property cells that are not DistillationYield get the
        /// property parameter editor on user-property and blank rows, and a unit editor on other
        /// rows from column 1 on. Cut cells, and cells that are both DistillationYield and Cut, get
        /// the unit editor initialised from the cell's data-context tag.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {

            GridControl grid = sender as GridControl;
            if (grid == null)
                return;
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null)
                return;
            if (e.AdornedCell == null)
                return;
            if (e.AdornedCell.ItemsSource != null)
                return;
            if (e.AdornedCell.Value != null && e.AdornedCell.Value.Equals(VALVARIABasicScreensResource.TextBasis))
                return;
            GridControlCell gridControlCell = grid.CurrentCell.Data.HostControl;
            // The host control must already be in edit mode; otherwise the request is ignored and
            // e.AdorningEditor is left as it was.
            if (!gridControlCell.IsInEditMode)
                return;
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Property) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationYield))
            {
                var tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    if (VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.DistillationInputProperty) || VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.Blank))
                    {
                        IValvariaCompositeControl propertyControl = GetCompositeControl("ParameterControl");
                        if (propertyControl != null)
                        {
                            // AdorningCell ties the editor to the grid cell being edited;
                            // CompositeControl_HideControl ends edit mode on the cell reported
                            // when an editor hides.
                            propertyControl.InitializeControl(tag);
                            e.AdorningEditor = propertyControl as Control;
                            propertyControl.AdorningCell = gridControlCell;
                        }
                        else
                        {
                            AdorningEditorManager.HideEditor();
                            e.AdorningEditor = null;
                        }
                    }
                    else
                    {
                        // Only columns at display index 1 or later get a unit editor here; the
                        // first column of such rows sets no editor.
                        if (grid.CurrentCell.Column.DisplayIndex >= 1)
                        {
                            IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                            (unitControl as VALVARIAUnitControl).DataHandler = null;

                            // DataHandler is cleared and the control is initialised with null
                            // before it is reused, so it starts empty before the new tag is
                            // applied.
                            unitControl.InitializeControl(null);
                            tag = e.AdornedCell.Tag as VALVARIADataTag;
                            if (tag != null)
                            {
                                // A new parameter replaces the cell tag's PropertyParameter. It
                                // holds the property's dimension and the case's current unit for
                                // that dimension, so the unit editor starts from the current unit
                                // set. tag.PropertyInstance.Property is read without a check, so
                                // the cell tag must carry both.
                                VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter();
                                parameter.DimensionName = tag.PropertyInstance.Property.UnitDimensionName;
                                IValvariaUnitValue unitValue = (ViewModel as HeavyStreamsViewModel).Case.CurrentUnits.GetUnitValueForDimension(tag.PropertyInstance.Property.UnitDimensionName);
                                parameter.UnitValue = unitValue.Name;
                                tag.PropertyParameter = parameter;
                                unitControl.AdorningCell = gridControlCell;
                                unitControl.InitializeControl(tag);
                                VALVARIAUnitControl parameterUnitControl = unitControl as VALVARIAUnitControl;
                                // When CanShow is false, no editor is shown and AdorningCell is
                                // cleared so the control is not left attached to this cell.
                                if (parameterUnitControl != null && parameterUnitControl.CanShow())
                                {
                                    e.AdorningEditor = parameterUnitControl;
                                }
                                else
                                {
                                    e.AdorningEditor = null;
                                    parameterUnitControl.AdorningCell = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A Property cell with no data-context tag hides any open editor.
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Cut) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationYield))
            {
                // Cut cells use the unit editor initialised from the data-context tag. The
                // DistillationYield exclusion leaves cells that are both yield and cut to the next
                // branch, which runs the same steps.
                IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                (unitControl as VALVARIAUnitControl).DataHandler = null;

                unitControl.InitializeControl(null);
                var tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    unitControl.AdorningCell = gridControlCell;
                    unitControl.InitializeControl(tag);
                    VALVARIAUnitControl parameterUnitControl = unitControl as VALVARIAUnitControl;
                    if (parameterUnitControl != null && parameterUnitControl.CanShow())
                    {
                        e.AdorningEditor = parameterUnitControl;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        parameterUnitControl.AdorningCell = null;
                    }
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.DistillationYield) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Cut))
            {
                IValvariaCompositeControl unitControl = GetCompositeControl("UnitControl");
                (unitControl as VALVARIAUnitControl).DataHandler = null;

                unitControl.InitializeControl(null);
                var tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    unitControl.AdorningCell = gridControlCell;
                    unitControl.InitializeControl(tag);
                    VALVARIAUnitControl parameterUnitControl = unitControl as VALVARIAUnitControl;
                    if (parameterUnitControl != null && parameterUnitControl.CanShow())
                    {
                        e.AdorningEditor = parameterUnitControl;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        parameterUnitControl.AdorningCell = null;
                    }
                }
            }

        }

        /// <summary>
        /// When a composite editor hides, its cell leaves edit mode, committing or discarding the
        /// change according to isCommitChange.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        /// <summary>
        /// Passes the cut to the view model, and does nothing when the view model is not a
        /// HeavyStreamsViewModel.
        /// </summary>
        public override void UpdateCutData(IValvariaCutDescription cut)
        {
            if (ViewModel as HeavyStreamsViewModel == null) return;
            (ViewModel as HeavyStreamsViewModel).UpdateCutData(cut);
        }

        /// <summary>
        /// Returns null when the view model is not a HeavyStreamsViewModel; GetTemperatureProperty
        /// below follows the same rule.
        /// </summary>
        public override IValvariaUnitValue GetLUTempUnit()
        {
            if (ViewModel as HeavyStreamsViewModel == null) return null;
            else return (ViewModel as HeavyStreamsViewModel).GetLUTempUnit();
        }

        public override IValvariaProperty GetTemperatureProperty()
        {
            if (ViewModel as HeavyStreamsViewModel == null) return null;
            else return (ViewModel as HeavyStreamsViewModel).GetTemperatureProperty();
        }

        /// <summary>
        /// Changes the temperature unit in the view model, then passes it to each column's
        /// TemperatureDataColumnHeader so the headers update. Columns whose header control does not
        /// exist yet are skipped. A null unit does nothing.
        /// </summary>
        public override void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            if (unit == null) return;
            (ViewModel as HeavyStreamsViewModel).UpdateLUTempUnit(unit);

            foreach (DataColumn dataColumn in (ViewModel as HeavyStreamsViewModel).Table.Columns)
            {
                DataColumnHeaderControl headerControl = dataColumn.GetHeaderControl();
                if (headerControl == null)
                    continue;

                // The temperature header is found by searching the header control's children by
                // type; a column without one is left alone.
                TemperatureDataColumnHeader columnHeaderControl = VALVARIAUtility.GetChildByType(headerControl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (columnHeaderControl != null)
                {
                    columnHeaderControl.UpdateData(unit);
                }
            }
        }

        /// <summary>
        /// Saves column widths into the view model, lets each column's temperature header close,
        /// and then detaches the view model before base.Closing runs. The column loop casts to
        /// HeavyStreamsViewModel, so a VALVARIABasicViewModel of another type fails there.
        /// </summary>
        public override void Closing()
        {
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                BackupColumnWidth();
                (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
                foreach (DataColumn dataColumn in (ViewModel as HeavyStreamsViewModel).Table.Columns)
                {
                    DataColumnHeaderControl headerControl = dataColumn.GetHeaderControl();
                    if (headerControl == null)
                        continue;
                    TemperatureDataColumnHeader columnHeaderControl = VALVARIAUtility.GetChildByType(headerControl, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                    if (columnHeaderControl != null)
                    {
                        columnHeaderControl.Closing();
                    }
                    else
                    {
                        // Only columns without a TemperatureDataColumnHeader are searched for a
                        // TemperatureColumnHeader, so each column closes at most one of the two.
                        TemperatureColumnHeader headerControl2 = VALVARIAUtility.GetChildByType(headerControl, typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                        if (headerControl2 != null)
                        {
                            headerControl2.Closing();
                        }
                    }
                }
                // Cleared only after the column loop, because that loop reads the view model's
                // Table.
                ViewModel = null;
            }
            base.Closing();
        }

        public ICommand InsertPropertyCommand { get; set; }

        /// <summary>
        /// args is either a property instance, whose value text in current units becomes the key,
        /// or any other object whose ToString is the key, such as an "ADD" string from the menu.
        /// InsertBlankRow receives that key and BuildData refreshes the table. Header templates are
        /// applied again only for the instance case.
        /// </summary>
        private void ExecuteInsertPropertyCommand(object args)
        {
            var yieldInstance = args as IValvariaPropertyInstance;
            var yieldKey= args.ToString();
            if (yieldInstance != null)
            {
                if ((ViewModel as HeavyStreamsViewModel).Table == null)
                    return;
                // The key is the yield's value text in current units, the same form that
                // ExecuteRemovePropertyCommand passes to RemoveDistillationYield.
                string selPropertyStr = yieldInstance.Parameter.ValueInCurrentUnitsString;
                (ViewModel as HeavyStreamsViewModel).InsertBlankRow(selPropertyStr);
                (ViewModel as HeavyStreamsViewModel).BuildData();
                SetColumnsTemplate();
            }
            else if (!string.IsNullOrEmpty(yieldKey))
            {
                if ((ViewModel as HeavyStreamsViewModel).Table == null)
                    return;
                (ViewModel as HeavyStreamsViewModel).InsertBlankRow(yieldKey);
                (ViewModel as HeavyStreamsViewModel).BuildData();
            }
        }

        /// <summary>
        /// Removes each listed yield in turn, with the same key rules as
        /// ExecuteInsertPropertyCommand. BuildData runs after every removal, so removing three
        /// yields rebuilds the table three times.
        /// </summary>
        private void ExecuteRemovePropertyCommand(object args)
        {
            var selectKeys=args as List<object>;
            if(selectKeys!=null && selectKeys.Count>0)
            {
                foreach(var selectKey in selectKeys)
                {
                    var yieldInstance = selectKey as IValvariaPropertyInstance;
                    var yieldKey= selectKey.ToString();                    
                    if (yieldInstance != null)
                    {
                        string selPropertyStr = yieldInstance.Parameter.ValueInCurrentUnitsString;

                        (ViewModel as HeavyStreamsViewModel).RemoveDistillationYield(selPropertyStr);
                        (ViewModel as HeavyStreamsViewModel).BuildData();
                        SetColumnsTemplate();
                    }
                    else if (!string.IsNullOrEmpty(yieldKey))
                    {
                        (ViewModel as HeavyStreamsViewModel).RemoveDistillationYield(yieldKey);
                        (ViewModel as HeavyStreamsViewModel).BuildData();
                    }
                }
            }
        }

        /// <summary>
        /// Removes each listed user property instance through the view model; items of other types
        /// are ignored, and no BuildData or template call follows here.
        /// </summary>
        private void ExecuteRemoveInputPropertyCommand(object args)
        {
            var selectKeys = args as List<object>;
            if (selectKeys != null && selectKeys.Count > 0)
            {
                foreach (var selectKey in selectKeys)
                {
                    IValvariaPropertyInstance udp = selectKey as IValvariaPropertyInstance;
                    if (udp != null)
                    {
                        (ViewModel as HeavyStreamsViewModel).RemoveProperty(udp);
                    }
                }
            }
        }

        private bool CanExecuteRemoveInputPropertyCommand(object args)
        {
            return true;
        }

        private bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }

        private bool CanExecuteInsertPropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Adds a cut. Column widths are backed up and handed to the view model first, and any open
        /// edit in the focused column's temperature header is ended. Then AddNewCut creates the
        /// column with the localized new-cut name, and header templates are applied again.
        /// </summary>
        private void ExecuteAddNewColumnCommand(object args)
        {
            if ((ViewModel as HeavyStreamsViewModel).Table == null)
                return;
            BackupColumnWidth();
            IInputElement focusedControl = Keyboard.FocusedElement;
            // The focused element is walked up to its DataColumnHeaderControl; when focus is
            // elsewhere, ndc is null and no header edit is ended.
            var ndc = VALVARIAUtility.GetParentByType(focusedControl as DependencyObject, typeof(DataColumnHeaderControl));
            if (ndc != null)
            {
                TemperatureDataColumnHeader columnHeaderControl = VALVARIAUtility.GetChildByType(ndc, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (columnHeaderControl != null)
                {
                    columnHeaderControl.EndEditMode();
                }
            }
            (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
            (ViewModel as HeavyStreamsViewModel).AddNewCut(VALVARIABasicScreensResource.TextNewCut);
            SetColumnsTemplate();
        }

        private bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes each listed cut. Widths are backed up and passed to the view model before every
        /// removal, so with two cuts the backup happens twice, each time from the columns present
        /// at that moment.
        /// </summary>
        private void ExecuteRemoveCutCommand(object args)
        {
            var selectKeys=args as List<object>;
            if(selectKeys != null && selectKeys.Count>0)
            {
                foreach(var selectKey in selectKeys)
                {
                    var cut = selectKey as IValvariaCutDescription;
                    if (cut != null)
                    {
                        BackupColumnWidth();
                        (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
                        (ViewModel as HeavyStreamsViewModel).RemoveCut(cut);
                    }
                }                                
            }           
        }

        private bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Clears the values of selected cells and of every row in selected columns. Property
        /// columns are skipped in both loops, so their values stay. Rows themselves are never
        /// removed.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var cell in MainGrid.SelectedCells)
            {
                var dataTag = cell.Column.Tag as VALVARIADataTag;
                if (dataTag.DataType == VALVARIADataColumnType.Property)
                    continue;
                if (cell.Data != null)
                    cell.Data.Value = null;
            }
            foreach (var column in MainGrid.SelectedColumns)
            {
                var dataTag = column.Tag as VALVARIADataTag;
                if (dataTag.DataType == VALVARIADataColumnType.Property)
                {
                    continue;
                }
                // A selected column clears that column in every row of the data source; rows
                // without an item for the column are skipped.
                foreach (var row in MainGrid.DataSource.Rows)
                {
                    if(row[column]!=null)
                        row[column].Value = null;
                }
            }
            
        }

        /// <summary>
        /// Virtual so derived controls can override it; here Delete is always allowed.
        /// </summary>
        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// A cut's LT and UT are written in SI only when they are not blank; blank temperatures
        /// keep the VALVARIASerializableCut defaults.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            // Copies each cut's name and SI temperatures from the assay's distillation data into
            // the serializable table. DistillationCuts is replaced with a new list, so any earlier
            // entries are dropped; when the assay has no distillation data, the table is left
            // unchanged.
            IValvariaAssay assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
            if (assay.DistillationData != null)
            {
                IValvariaPropertiesForCutsTable heavytable = assay.DistillationData;
                st.DistillationCuts = new List<VALVARIASerializableCut>();
                               

                //lt, ut
                foreach (var cut in heavytable.Cuts.Cuts)
                {
                    VALVARIASerializableCut sCut = new VALVARIASerializableCut();
                    sCut.Name = cut.Name;
                    if (cut.LowerTemperature.VType != VALVARIATemperature.ValueType.Invalid) sCut.LT = cut.LowerTemperature.ValueSI;
                    if (cut.UpperTemperature.VType != VALVARIATemperature.ValueType.Invalid) sCut.UT = cut.UpperTemperature.ValueSI;
                    st.DistillationCuts.Add(sCut);
                }
            }
        }

        /// <summary>
        /// Rebuilds the data after a unit-set change while keeping column widths: widths are backed
        /// up and handed to the view model, the data is rebuilt, and the widths are then restored
        /// on the grid.
        /// </summary>
        public void UpdateGlobalUnitSet()
        {
            BackupColumnWidth();
            (ViewModel as HeavyStreamsViewModel).ColumnWidthSetting = ColumnWidthSetting;
            (ViewModel as HeavyStreamsViewModel).BuildData();
            RestoreColumnWidth();
        }

        /// <summary>
        /// Reports whether another cut has the same lower and upper temperatures as the strings lt
        /// and ut. Each cut's temperatures are read in one unit: the first cut's TemperatureUnit,
        /// or the case's current Temperature unit when that is null. The cut being edited is
        /// skipped by uuid, and both bounds must match. So 300 and 400 checked against an existing
        /// cut of 300 and 450 is not a duplicate.
        /// </summary>
        public override bool HasDuplicatedCut(VALVARIADataTag tag, string lt, string ut)
        {
            HeavyStreamsViewModel viewModel = ViewModel as HeavyStreamsViewModel;
            viewModel.UnityContainer.Resolve<IValvariaPropertyList>().Find("Temperature");
            IValvariaUnitValue unit = null;
            // Cuts[0] is read directly, so the table must hold at least one cut.
            if (viewModel.DistillationTable.Cuts[0].TemperatureUnit != null)
            {
                unit = viewModel.DistillationTable.Cuts[0].TemperatureUnit;
            }
            else
            {
                unit = viewModel.Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
            foreach (IValvariaCutDescription cut in viewModel.DistillationTable.Cuts.Cuts)
            {
                if (tag.CutDescription.uuid.Equals(cut.uuid))
                    continue;
                double lt1 = cut.LowerTemperature.GetValueInUnits(unit);
                // Both the number and its text form are passed to EqualsCutTemp, which compares
                // them with the typed string.
                string lts1 = VALVARIAUtility.ConvertSpecialValueToString(lt1);
                double ut1 = cut.UpperTemperature.GetValueInUnits(unit);
                string uts1 = VALVARIAUtility.ConvertSpecialValueToString(ut1);
                bool ltMatched = VALVARIAUtility.EqualsCutTemp(lt, lt1, lts1);
                bool utMatched = VALVARIAUtility.EqualsCutTemp(ut, ut1, uts1);
                // The single & evaluates both matches; the result is the same as with &&.
                if (ltMatched & utMatched)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the grid's own copy. The plain text is the cut header line from
        /// GetSelectColumnString followed by the grid's generated text. A second format,
        /// "ClipboardGridCellData", carries the same text plus per-cell objects from
        /// GetSelectedCellsData, and MainGrid_CellPasting reads it. The clipboard is cleared, then
        /// given both formats in one DataObject.
        /// </summary>
        public override void MainGrid_DataCopying(object sender, GridControlCopyEventArgs e)
        {
            // Handled is set so only the content built here goes to the clipboard.
            e.Handled = true;
            StringBuilder clipboardText = new StringBuilder();

            string selectColumnString = GetSelectColumnString();
            clipboardText.Append(selectColumnString);

            string generatedText = e.GenerateTextToCopy();
            clipboardText.Append(generatedText);

            var clipboardData = new DataObject();
            var gridCellData = new ClipboardGridCellData();
            gridCellData.Content = generatedText;
            gridCellData.Header = selectColumnString;
            GetSelectedCellsData(e, gridCellData.DataRecords);
            clipboardData.SetData(DataFormats.Text, clipboardText.ToString());
            clipboardData.SetData("ClipboardGridCellData", gridCellData);
            Clipboard.Clear();
            Clipboard.SetDataObject(clipboardData);
        }
        /// <summary>
        /// Builds one record per included row, in grid order, holding the values of the included
        /// columns in order. A cell is included when its row or column is wholly selected, or when
        /// the cell itself is selected; other positions are left out. For example, selecting cells
        /// (r1,c1) and (r2,c2) gives the records [v11] and [v22].
        /// </summary>
        public override void GetSelectedCellsData(GridControlCopyEventArgs e, System.Collections.ObjectModel.ObservableCollection<VALVARIADataRecord> datas)
        {
            var rawTable = MainGrid.DataSource;
            var selectedRows = MainGrid.SelectedRows.ToList();
            var selectedColumns = MainGrid.SelectedColumns.ToList();
            var selectedCells = MainGrid.SelectedCells.ToList();
            // These helpers return the rows and columns touched by any selection in grid order,
            // which sets the layout of the copied block.
            var orderedColumns = GridControlCopyEventArgs.GetOrderedIncludedColumns(rawTable, selectedRows, selectedColumns, selectedCells);
            var orderedRows = GridControlCopyEventArgs.GetOrderedIncludedRows(rawTable, selectedRows, selectedColumns, selectedCells);
            for (int i = 0; i < orderedRows.Count; i++)
            {
                DataRow row = orderedRows[i];

                bool isRowSelected = selectedRows.Contains(row);
                VALVARIADataRecord data = new VALVARIADataRecord();
                for (int j = 0; j < orderedColumns.Count; j++)
                {
                    DataColumn column = orderedColumns[j];
                    if (isRowSelected || column.IsColumnSelected || selectedCells.Contains(new DataCellInfo(row, column)))
                    {
                        var gridItem = row[column];
                        if (VALVARIAGridCellHelp.IsCellType(gridItem, VALVARIADataColumnType.Property))
                        {
                            var dataTag = VALVARIAGridCellHelp.GetTagFromRow(gridItem);
                            // For a user-property row, the Property cell stores the
                            // PropertyParameter object instead of its display text.
                            // MainGrid_CellPasting depends on this: it only accepts an
                            // VALVARIAPropertyParameter at the matching position.
                            if (dataTag != null && dataTag.DataType == VALVARIADataColumnType.DistillationInputProperty)
                                data.DataColumns.Add(dataTag.PropertyParameter);
                            else
                                data.DataColumns.Add(gridItem.Value);                            
                        }
                        else
                        {
                            data.DataColumns.Add(gridItem.Value);
                        }
                       
                    }
                }
                // A record is added for every ordered row even when none of its cells qualified,
                // so a record can be empty.
                datas.Add(data);
            }
        }
        /// <summary>
        /// Fills the property picker again after user properties are added or removed, using the
        /// same helper as OnViewModelChanged.
        /// </summary>
        public void OnAddRemoveUserProperty()
        {
            LightAndHeavyStreamGridControl.FillPropertyPicker(GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl, ViewModel as HeavyStreamsViewModel);
        }
       

    }
}
