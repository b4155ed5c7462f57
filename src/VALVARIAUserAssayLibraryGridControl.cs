/*
 * Shows a user assay library as a filterable grid bound to the view model's Table, and keeps the
 * view model's list of selected assay names in step with the grid selection. Context menus offer
 * send to case, delete and copy for selected assays, or add, edit and remove for cut property and
 * description columns. Column actions read _SelectedColumnIndex, which the context menu handler
 * sets from the header that opened it and a left mouse press resets to -1. Each column change runs
 * a named view-model command, backs up column widths, saves cut property options, then makes every
 * sibling view model under the same parent reload options and rebuild data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Grid editor for a user assay library. Selection, menus and commands cast ViewModel to
    /// VALVARIAUserAssayLibraryViewModel, and the width backup casts it to VALVARIABasicViewModel.
    /// </summary>
    public class VALVARIAUserAssayLibraryGridControl : VALVARIACompositeEditorControl
    {

        #region /// ctor

        /// <summary>
        /// Creates the commands before any context menu can reference them, binds the grid to the
        /// view model's Table and subscribes the grid events that Closing later detaches.
        /// </summary>
        public VALVARIAUserAssayLibraryGridControl()
        {
            // -1 means no column is targeted. The add command binds a column only when the index
            // differs from -1, and the header menu shows column items only for 1 or more.
            _SelectedColumnIndex = -1;
            InitializeCommand();
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") }); // Use Table, MainGrid.DataSource will not be pass to the library.
            Loaded += GridControl_Loaded;
            // Record filtering with a visible filter header; SyncColumnsFilterVisibility is rerun
            // on Loaded and on every data source change so columns match this setting.
            MainGrid.AllowRecordFiltering = true;
            MainGrid.FilterHeaderVisibility = Visibility.Visible;
            MainGrid.SelectionChanged += MainGrid_SelectionChanged;
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            MainGrid.DataSourceChanged += MainGrid_DataSourceChanged;
            MainGrid.PreviewMouseLeftButtonDown += MainGrid_PreviewMouseLeftButtonDown;
        }

        #endregion

        #region /// fields

        /// <summary>
        /// Index of the column that the last header context menu targeted. Edit, remove, add and
        /// insert read it; a left mouse press and the end of an add reset it to -1.
        /// </summary>
        private int _SelectedColumnIndex;

        #endregion

        #region /// Event handler

        /// <summary>
        /// Clears the targeted column on every left press, so a command run later does not reuse a
        /// column picked by an earlier header menu.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _SelectedColumnIndex = -1;
        }

        /// <summary>
        /// Syncs column filter visibility once the control has been loaded.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Rebuilds SelectedAssays from scratch on each change. Whole-row selection takes
        /// precedence; otherwise only selected cells in the first displayed column contribute.
        /// Blank names are skipped, and repeated names are not filtered here.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            (ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Clear();
            // If the sender is not a GridControl, SelectedAssays stays empty.
            var mainGrid = sender as GridControl;
            if (mainGrid == null)
                return;
            if (mainGrid.SelectedRows.Count() > 0)
            {
                foreach (var item in mainGrid.SelectedRows)
                {
                    // The name comes from the row's first value; for example, selected rows
                    // holding "A" and an empty name leave SelectedAssays with just "A".
                    var name = item[0].ValueAsString;
                    if (string.IsNullOrEmpty(name)) continue;
                    (ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Add(name);
                }
            }
            else if (mainGrid.SelectedCells.Count() > 0)
            {
                foreach (var item in mainGrid.SelectedCells)
                {
                    // The visual display index, not the source column position, decides which cell
                    // supplies the name.
                    if (item.Column.DisplayIndex != 0)  //just add the first column data
                        continue;
                    var name = string.Empty;
                    // A cell without data gives an empty name and is skipped below.
                    if (item.Data != null)
                    {
                        name = item.Data.ValueAsString;
                    }

                    if (string.IsNullOrEmpty(name)) continue;
                    (ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Add(name);
                }
            }
        }

        /// <summary>
        /// Builds one of two menu layouts. With assays selected and a source cell, send, delete and
        /// copy go to the top of the default menu. Otherwise, for a header menu, column items are
        /// inserted from position 1, chosen by the targeted column and its cut property.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Needs both a non-empty selection and a source cell; if either is missing, the column
            // branch runs instead.
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count != 0 && e.SourceCell != null)
            {
                MenuItem sendToCaseMenu = new MenuItem
                {
                    Command = SendToCaseCommand,
                    CommandTarget = this,
                    Header = VALVARIABasicScreensResource.Command_SendToCase,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    IsEnabled = true
                };
                // Insert positions 0, 1 and 2 keep Send to case, Delete and Copy to in that order
                // above the default items.
                e.DefaultContextMenu.Items.Insert(0, sendToCaseMenu);
                MenuItem deleteMenu = new MenuItem
                {
                    Command = DeleteCommand,
                    CommandTarget = this,
                    Header = VALVARIABasicScreensResource.MenuItem_Delete,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                e.DefaultContextMenu.Items.Insert(1, deleteMenu);
                MenuItem CopyToMenu = new MenuItem
                {
                    Command = CopyToCommand,
                    CommandTarget = this,
                    Header = VALVARIABasicScreensResource.MenuItem_CopyTo,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                e.DefaultContextMenu.Items.Insert(2, CopyToMenu);
            }
            else
            {
                // The header's display index is taken first. It is replaced below when the
                // header's binding path parses to an integer.
                if (e.SourceColumnHeader != null)
                {
                    _SelectedColumnIndex = e.SourceColumnHeader.DisplayIndex;
                }

                int index = -1;

                // Without a header no column items are added, and _SelectedColumnIndex keeps its
                // previous value.
                if (e.SourceColumnHeader == null)
                {
                    return;
                }
                BindingDataColumn bindingDataColumn = e.SourceColumnHeader.Column.Header as BelneLia.TorroRex.GridControls.Bindings.BindingDataColumn;
                if (bindingDataColumn != null)
                {
                    string bindingPath = bindingDataColumn.BindingPath;
                    if (!string.IsNullOrEmpty(bindingPath))
                    {
                        // Drops the first and last characters and parses the rest. For example, a
                        // path "[4]" becomes "4" and sets _SelectedColumnIndex to 4.
                        bindingPath = bindingPath.Remove(0, 1);
                        bindingPath = bindingPath.Remove(bindingPath.Count() - 1, 1);
                    }
                    // TryParse writes 0 when it fails, so index is reset to -1; the display index
                    // chosen above then stays in place.
                    if (!string.IsNullOrEmpty(bindingPath) && !int.TryParse(bindingPath, out index))
                        index = -1;
                    if (index != -1)
                        _SelectedColumnIndex = index;
                }

                // n starts at 1, so the column items follow the first default menu item in the
                // order they are added.
                int n = 1;
                // Column 0 is the one the selection handler reads assay names from, so column
                // items appear only for index 1 and above.
                if (_SelectedColumnIndex >= 1)
                {
                    e.DefaultContextMenu.Items.Insert(n, new Separator());
                    ++n;
                    var columnMenu = new MenuItem
                    {
                        Command = AddNewColumnCommand,
                        CommandTarget = this,
                        Header = VALVARIABasicScreensResource.TextColumnNameAddPropertyOrDescription,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    e.DefaultContextMenu.Items.Insert(n, columnMenu);
                    ++n;
                    // Edit and remove depend on the column's cut property. It is fetched through
                    // "GetCutPropVM" with the column index, and only when the menu opened from a
                    // column header.
                    if (e.IsOpenFromColumnHeader)
                    {
                        VALVARIACommandGeneralResult d = new VALVARIACommandGeneralResult();
                        d.Parameter = _SelectedColumnIndex;
                        ViewModel.RunCommand("GetCutPropVM", d);
                        var vm = d.Result as VALVARIALimitedCutPropertyVM;
                        // Edit is offered only for a property that is neither an assay description
                        // property nor a default property.
                        if (vm != null && !vm.IsAssayDescriptionProp && !vm.DefaultProperty)
                        {
                            MenuItem editMenu = new MenuItem
                            {
                                Command = EditCutPropertyCommand,
                                CommandTarget = this,
                                Header = VALVARIABasicScreensResource.MenuItem_EditProperty,
                                HorizontalAlignment = HorizontalAlignment.Left
                            };
                            e.DefaultContextMenu.Items.Insert(n, editMenu);
                            ++n;
                        }
                        // Remove is offered for any non-default column except the assay column and
                        // the UOPK and observation date-time descriptions. When vm is null,
                        // neither edit nor remove appears.
                        if (vm != null && (!string.Equals(vm.PropSelectItem, VALVARIABasicScreensResource.TextAssay) && (vm.DescriptionType != ValvariaDescriptionItemType.ObservationDateTime) && (vm.DescriptionType != ValvariaDescriptionItemType.UOPK) && (!vm.DefaultProperty)))
                        {
                            MenuItem removeMenu = new MenuItem
                            {
                                Command = RemoveCutPropertyOrDescriptionCommand,
                                CommandTarget = this,
                                Header = VALVARIABasicScreensResource.MenuItem_RemoveCutPropertyOrDescription,
                                HorizontalAlignment = HorizontalAlignment.Left
                            };
                            e.DefaultContextMenu.Items.Insert(n, removeMenu);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Resyncs filter visibility after the data table is rebuilt.
        /// </summary>
        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }

        #endregion

        #region /// View initializing and updating

        /// <summary>
        /// ViewModel change handler
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null view model is ignored; otherwise data is built as soon as the new view model
            // is attached.
            if (newValue == null)
                return;
            var _Model = newValue as VALVARIAUserAssayLibraryViewModel;
            _Model.BuildData();
        }

        /// <summary>
        /// Main Grid DataSourceChanged event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Header templates are applied before the filter sync, since a new data source brings
            // a new set of columns.
            SetColumnsTemplate();
            MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Set columns template.
        /// </summary>
        public void SetColumnsTemplate()
        {
            // Custom columns get the add-property header template. For a Property column, the
            // added cut properties are searched for one whose display name equals the header. A
            // match that is not a description property and offers more than one unit gets the unit
            // selector template.
            var _Model = ViewModel as VALVARIAUserAssayLibraryViewModel;
            if (_Model == null)
                return;
            if (_Model.Table == null)
                return;

            foreach (var item in _Model.Table.Columns)
            {
                // Each column's kind comes from the VALVARIADataTag stored in its Tag.
                VALVARIADataTag dataTag = item.Tag as VALVARIADataTag;
                if (dataTag.DataType == VALVARIADataColumnType.Custom)
                    item.HeaderContentTemplate = FindResource("AddPropertyOrDescriptionTemplete") as DataTemplate;

                if (dataTag.DataType == VALVARIADataColumnType.Property)
                {
                    // Walks AddedCutProperty by position through GetCutPropVM and skips positions
                    // that yield no view model.
                    for (int i = 0; i < _Model.AddedCutProperty.Count; i++)
                    {
                        VALVARIALimitedCutPropertyVM cut = _Model.GetCutPropVM(i);
                        if (cut == null)
                            continue;
                        string columnHeader = _Model.GetColumnHeaderDisplayName(cut);
                        if (string.Equals(item.Header, columnHeader))
                        {
                            if (!cut.IsAssayDescriptionProp)
                            {
                                //unit
                                if (cut.PropUnitList.Count > 1)
                                {
                                    item.HeaderContentTemplate = FindResource("LimitedPropertyCutAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                                    // Leaves the loop at the first qualifying match so the
                                    // selector template is kept.
                                    break;
                                }
                            }
                        }
                        item.HeaderContentTemplate = null;


                    }
                }
            }

        }

        /// <summary>
        /// Main Grid RequestAdorningEditor event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {

        }

        /// <summary>
        /// This method is called to indicate that the composite Control should be hidden.  In your composite Control
        /// you should handle this by ending the editing of any AdorningCell that is not in the specified layer
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Ends editing of the adorning cell, committing or discarding the edit according to
            // isCommitChange.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        #endregion

        #region///Command


        /// <summary>
        /// Initialize comand.
        /// </summary>
        public void InitializeCommand()
        {
            // Each command pairs an execute method with a can-execute method.
            DeleteCommand = new DelegateCommand<object>(ExecuteDeleteCommand, CanExecuteDeleteCommand);
            SendToCaseCommand = new DelegateCommand<object>(ExecuteSendToCaseCommand, CanExecuteSendToCaseCommand);
            CopyToCommand = new DelegateCommand<object>(ExecuteCopyToCommand, CanExecuteCopyToCommand);
            AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddCutPropertyCommand, CanExecuteAddCutPropertyCommand);
            RemoveCutPropertyOrDescriptionCommand = new DelegateCommand<object>(ExecuteRemoveCutPropertyOrDescriptionCommand, CanExecuteRemoveCutPropertyOrDescriptionCommand);
            EditCutPropertyCommand = new DelegateCommand<object>(ExecuteEditCutPropertyCommand, CanExecuteEditCutPropertyCommand);
        }


        public ICommand RemoveCutPropertyOrDescriptionCommand { get; private set; }

        public ICommand EditCutPropertyCommand { get; private set; }

        /// <summary>
        /// The view model removes the column at _SelectedColumnIndex. Widths are then backed up and
        /// options saved, and every sibling view model other than this one reloads options and
        /// rebuilds data.
        /// </summary>
        private void ExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            ViewModel.RunCommand("RemoveColumnInAssayLibrary", _SelectedColumnIndex);
            Backup();
            ViewModel.RunCommand("SaveCutPropertyOptions", null);
            if (ViewModel.Parent.Children != null && ViewModel.Parent.Children.Count != 0)
            {
                foreach (var item in ViewModel.Parent.Children)
                {
                    if (item != ViewModel)
                    {
                        item.RunCommand("LoadCutPropertyOptionsAndBuildData", null);
                    }
                }
            }

        }
        /// <summary>
        /// Always enabled; the context menu shows this item only for eligible columns.
        /// </summary>
        private bool CanExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            return true;
        }

        private bool CanExecuteEditCutPropertyCommand(object arg)
        {
            return true;
        }
        /// <summary>
        /// Fetches the column's cut property by _SelectedColumnIndex and shows the property dialog.
        /// A repeated property is rolled back, and a saved change is applied.
        /// </summary>
        private void ExecuteEditCutPropertyCommand(object obj)
        {
            VALVARIACommandGeneralResult c = new VALVARIACommandGeneralResult();
            c.Parameter = _SelectedColumnIndex;
            ViewModel.RunCommand("GetVALVARIACutPropertyVM", c);
            // The edit is abandoned unless the view model returns a VALVARIALimitedCutPropertyVM.
            if (c.Result == null || !(c.Result is VALVARIALimitedCutPropertyVM))
                return;
            var vm = c.Result as VALVARIALimitedCutPropertyVM;
            // Saves the initial values so RestoreInitialData can roll back if the edit duplicates
            // an existing property.
            vm.BackupInitialData();
            vm.ButtonContent = VALVARIABasicScreensResource.TextButtonUpdate;
            // Changed and SaveThisProp are cleared before the dialog opens, so only what the
            // dialog sets decides the outcome.
            vm.Changed = false;
            vm.SaveThisProp = false;

            VALVARIALimitedPropertyDialog dialog = new VALVARIALimitedPropertyDialog(vm);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            // A changed property that repeats another is restored and reported. Otherwise the
            // update runs only when the dialog both changed the property and asked to save it;
            // with no change nothing happens.
            if (IsPropertyRepeated(vm) && vm.Changed == true)
            {
                vm.RestoreInitialData();
                vm.ClearTemporaryData();
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
            }
            else if (vm.SaveThisProp && vm.Changed)
            {
                // The wait cursor is shown during the update, and the previous cursor is restored
                // in finally even if a step throws.
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    VALVARIACommandComplexResult result = new VALVARIACommandComplexResult();
                    // UpdateCutProperty receives the column index first and the property view
                    // model second.
                    result.Parameters.Add(_SelectedColumnIndex);
                    // Copies the selected unit into the user unit value before the view model is
                    // passed on.
                    vm.PropUnitValueByUser = vm.PropUnitSelectItem;
                    result.Parameters.Add(vm);
                    ViewModel.RunCommand("UpdateCutProperty", result);
                    Backup();
                    ViewModel.RunCommand("SaveCutPropertyOptions", null);
                    if (ViewModel.Parent.Children != null && ViewModel.Parent.Children.Count != 0)
                    {
                        foreach (var item in ViewModel.Parent.Children)
                        {
                            if (item != ViewModel)
                            {
                                item.RunCommand("LoadCutPropertyOptionsAndBuildData", null);
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
        }

        /// <summary>
        /// Gets a new cut property view model and a description view model, then shows both in one
        /// dialog. After OK, a property is added when SaveThisProp is set and a description is
        /// inserted when Insert is set; both can happen in one run.
        /// </summary>
        private void ExecuteAddCutPropertyCommand(object obj)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();

            ViewModel.RunCommand("CreateNewCutPropertyVM", result);
            var vm = result.Result as VALVARIALimitedCutPropertyVM;
            if (vm == null)
                return;
            vm.ButtonContent = VALVARIABasicScreensResource.TextButtonAddToGrid;

            // The description view model is built from the UOPK and observation date-time item
            // types, then initialized by the view model.
            var descVM = new VALVARIAAssayDescriptionVM(new List<ValvariaDescriptionItemType>() { ValvariaDescriptionItemType.UOPK, ValvariaDescriptionItemType.ObservationDateTime });
            ViewModel.RunCommand("InitializeDescriptionItem", descVM);
            // Insert is cleared after initialization, so only the dialog can request a description
            // insert.
            descVM.Insert = false;
            var dialog = new VALVARIALimitedPropertyOrDescriptionDialog(vm, descVM);
            GenericWindow win = new GenericWindow();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.Title = VALVARIAShellResource.Shell_ProductName;
            win.SetContent(dialog);
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.SetButtonCation(0, VALVARIABasicScreensResource.btnOk, dialog.OKCommand);
            win.SetHelpId("561");
            var result2 = win.ShowDialog();

            // Cancelling or closing the window without OK skips both the add and the insert; the
            // index is still reset at the end.
            if (result2.HasValue && result2.Value)
            {
                if (vm.SaveThisProp)
                {

                    // Descriptions that are both changed and checked are unchecked and marked
                    // unchanged before the property is added.
                    foreach (VALVARIAAssayDescriptionViewModel item in descVM.AssayDescriptions)
                    {
                        if (item.IsChanged && item.IsChecked)
                        {
                            item.IsChecked = false;
                            item.IsChanged = false;
                        }
                    }

                    // A repeated property shows a message and returns at once, which also skips
                    // the description insert and leaves _SelectedColumnIndex unchanged.
                    if (IsPropertyRepeated(vm))
                    {
                        System.Windows.MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
                        return;
                    }

                    Cursor oldCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        result = new VALVARIACommandGeneralResult();
                        result.Parameter = vm;
                        // With a targeted column the new property is bound to it; otherwise
                        // BindColumnIndex keeps the value the view model gave it.
                        if (_SelectedColumnIndex != -1)
                            vm.BindColumnIndex = _SelectedColumnIndex;

                        ViewModel.RunCommand("AddNewCutProperty", result);
                        Backup();
                        ViewModel.RunCommand("SaveCutPropertyOptions", null);

                        if (ViewModel.Parent.Children != null && ViewModel.Parent.Children.Count != 0)
                        {
                            foreach (var item in ViewModel.Parent.Children)
                            {
                                if (item != ViewModel)
                                    item.RunCommand("LoadCutPropertyOptionsAndBuildData", null);
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Mouse.OverrideCursor = oldCursor;
                    }

                }
                if (descVM.Insert)
                {
                    Cursor oldCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        // InsertAssayDescription receives the description view model first and the
                        // column index second; the index may be -1.
                        VALVARIACommandComplexResult d = new VALVARIACommandComplexResult();
                        d.Parameters.Add(descVM);
                        d.Parameters.Add(_SelectedColumnIndex);
                        ViewModel.RunCommand("InsertAssayDescription", d);
                        Backup();
                        ViewModel.RunCommand("SaveCutPropertyOptions", null);
                        if (ViewModel.Parent.Children != null && ViewModel.Parent.Children.Count != 0)
                        {
                            foreach (var item in ViewModel.Parent.Children)
                            {
                                if (item != ViewModel)
                                {
                                    item.RunCommand("LoadCutPropertyOptionsAndBuildData", null);
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Mouse.OverrideCursor = oldCursor;
                    }
                }
            }
            // Clears the targeted column so the next add does not reuse it.
            _SelectedColumnIndex = -1;
        }
        /// <summary>
        /// Returns true only when the view model's "IsPropertyRepeated" command puts a bool true
        /// into Result; a missing or non-bool result counts as false.
        /// </summary>
        private bool IsPropertyRepeated(VALVARIALimitedCutPropertyVM vm)
        {
            VALVARIACommandGeneralResult d = new VALVARIACommandGeneralResult();
            d.Parameter = vm;
            ViewModel.RunCommand("IsPropertyRepeated", d);
            if (d.Result != null && d.Result is bool)
            {
                return ((bool?)d.Result).Value;
            }
            return false;
        }
        private bool CanExecuteAddCutPropertyCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Saves the grid layout before RefreshData and restores it afterwards, so the refresh
        /// keeps the current layout. After the width backup, every child of the parent, including
        /// this view model, gets SetUnitOfCutUnit with the property name and the unit name.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {

            string layoutSetting = MainGrid.SaveLayoutSettings(true);
            MainGrid.RefreshData();
            MainGrid.LoadLayoutSettings(layoutSetting);
            VALVARIACommandComplexResult ccr = new VALVARIACommandComplexResult();
            ccr.Parameters.Add(PropName);
            ccr.Parameters.Add(UnitName);
            Backup();
            if (ViewModel.Parent.Children != null && ViewModel.Parent.Children.Count != 0)
            {
                foreach (var item in ViewModel.Parent.Children)
                {
                    item.RunCommand("SetUnitOfCutUnit", ccr);
                }
            }
        }
        /// <summary>
        /// Copies the current column widths into the view model's ColumnWidthSetting so a later
        /// save or rebuild can use them.
        /// </summary>
        private void Backup()
        {
            BackupColumnWidth();
            (ViewModel as UI.Infrastructure.VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
        }

        /// <summary>
        /// Detaches the grid and Loaded handlers, backs up widths, and saves cut property options
        /// when widths and a view model are present, before the base class closes.
        /// </summary>
        public override void Closing()
        {
            MainGrid.DefaultContextMenuOpening -= MainGrid_DefaultContextMenuOpening;
            Loaded -= GridControl_Loaded;
            MainGrid.SelectionChanged -= MainGrid_SelectionChanged;
            MainGrid.DefaultContextMenuOpening -= MainGrid_DefaultContextMenuOpening;
            MainGrid.DataSourceChanged -= MainGrid_DataSourceChanged;
            MainGrid.PreviewMouseLeftButtonDown -= MainGrid_PreviewMouseLeftButtonDown;
            Backup();
            if (ColumnWidthSetting != null && ViewModel != null)
            {
                (ViewModel as UI.Infrastructure.VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
                ViewModel.RunCommand("SaveCutPropertyOptions", null);
            }
            // base.Closing runs only when the view model is absent or is a VALVARIABasicViewModel.
            if (ViewModel == null || ViewModel is UI.Infrastructure.VALVARIABasicViewModel)
            {
                base.Closing();
            }
        }


        #region  ///SendAssayCommand

        public ICommand SendToCaseCommand { get; private set; }

        /// <summary>
        /// Runs two document checks, first making sure a fluid package exists and then checking it
        /// for the added assays. In UserAssayLibrary run mode, a failure of either check cancels
        /// the send; in other run modes the assays are sent anyway.
        /// </summary>
        private void ExecuteSendToCaseCommand(object args)
        {
            bool fpResult = true;
            bool stoResult = true;
            IValvariaDocument unitydocument = UnityContainerExtensions.Resolve<IValvariaDocument>(VALVARIAGlobalObjectAccessor.Instance.UnityContainer);
            VALVARIACommandGeneralResult arg = new VALVARIACommandGeneralResult();
            // The same arg object serves both document commands, so the second check reads
            // whatever Result holds after it runs.
            unitydocument.RunCommand("CreateFluidPackageWhenNoDefaultFP", arg);
            var tempresult = arg.Result as bool?;
            if (!tempresult.HasValue || !tempresult.Value)
                fpResult = false;


            unitydocument.RunCommand("CheckFluidPackageWhenAddAssays", arg);
            tempresult = arg.Result as bool?;
            if (!tempresult.HasValue || !tempresult.Value)
                stoResult = false;


            IValvariaOptions options = UnityContainerExtensions.Resolve<IValvariaOptions>(VALVARIAGlobalObjectAccessor.Instance.UnityContainer);
            if (options.RunMode == VALVARIARunMode.UserAssayLibrary &&
                ((!stoResult || !fpResult)))
                return;

            (ViewModel as VALVARIAUserAssayLibraryViewModel).SendLibraryAssaysToCase();

        }

        /// <summary>
        /// Disabled with no selection; otherwise the view model's enableSendAssayToCase decides.
        /// </summary>
        private bool CanExecuteSendToCaseCommand(object args)
        {
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count == 0)
                return false;

            return (ViewModel as VALVARIAUserAssayLibraryViewModel).enableSendAssayToCase();
        }

        /// <summary>
        /// Asks for confirmation. Only OK deletes the selected assays and raises a status change.
        /// </summary>
        private void ExecuteDeleteCommand(object args)
        {
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count == 0)
                return;
            var oResult = VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.TextDeleteSelectedAssay, VALVARIAMessageBoxWindowButton.OKButton, VALVARIAMessageBoxWindowImage.QuestionMark);
            if (oResult == MessageBoxResult.OK)
            {

                (ViewModel as VALVARIAUserAssayLibraryViewModel).DeleteAssayFromUserLibrary();
                ViewModel.RaiseStatusChanged();
                return;
            }
        }

        /// <summary>
        /// Enabled only when the library config is loaded, has not failed and can change, assays
        /// are selected, and enableSendAssayToCase returns true.
        /// </summary>
        private bool CanExecuteDeleteCommand(object args)
        {
            UI.Infrastructure.LibraryConfig config = ViewModel.GetDataObject() as UI.Infrastructure.LibraryConfig;
            if (config == null)
                return false;
            if (!config.IsLoaded || config.IsFail)
                return false;
            if (!config.CanChange())
                return false;
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count == 0)
                return false;
            return (ViewModel as VALVARIAUserAssayLibraryViewModel).enableSendAssayToCase();
        }
        #endregion

        public ICommand CopyToCommand { get; private set; }
        /// <summary>
        /// Copies the selected assays to another library; with no selection nothing happens.
        /// </summary>
        private void ExecuteCopyToCommand(object args)
        {
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count == 0)
                return;
            (ViewModel as VALVARIAUserAssayLibraryViewModel).CopytoOtherLibrary();
        }
        /// <summary>
        /// Same conditions as delete except CanChange, so copy stays available from a library
        /// config whose CanChange is false.
        /// </summary>
        private bool CanExecuteCopyToCommand(object args)
        {
            UI.Infrastructure.LibraryConfig config = ViewModel.GetDataObject() as UI.Infrastructure.LibraryConfig;
            if (config == null)
                return false;
            if (!config.IsLoaded || config.IsFail)
                return false;
            if ((ViewModel as VALVARIAUserAssayLibraryViewModel).SelectedAssays.Count == 0)
                return false;
            return (ViewModel as VALVARIAUserAssayLibraryViewModel).enableSendAssayToCase();
        }
        #endregion
    }
}
