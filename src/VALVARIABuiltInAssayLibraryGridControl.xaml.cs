/*
 * Hosts the built-in assay library grid and binds it to the view model's Table. It turns grid
 * selection and context-menu actions into view-model commands. Each selection change rebuilds the
 * view model's SelectedAssays list from the first column, and that list decides which context menu
 * opens: send-to-case and copy items on a cell, or add, edit and remove column items on a header.
 * The header menu stores a column index in _SelectedColumnIndex, which the add, edit and remove
 * commands read afterwards. Each column change ends the same way: column widths are backed up, the
 * view model is asked to save cut property options, and the sibling view models under the same
 * parent are told to reload.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Presentation.Commands;

    /// <summary>
    /// Grid control for the built-in assay library
    /// </summary>
    public class VALVARIABuiltInAssayLibraryGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Column the header menu was last opened on, taken from its display index or from the
        /// number in its binding path; -1 means no column. The context-menu handler sets it. A
        /// left-button release and the end of the add command reset it. The add, edit and remove
        /// commands read it.
        /// </summary>
        private int _SelectedColumnIndex = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public VALVARIABuiltInAssayLibraryGridControl()
        {
            #region grid datasource binding

            // The grid's data source is bound to ViewModel.Table on this control, so a new view
            // model or a new table feeds the grid again and raises DataSourceChanged, which
            // reapplies the header templates.
            System.Windows.Data.BindingOperations.SetBinding(
                this.MainGrid,
                GridControl.DataSourceProperty,
                new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });

            // Filter visibility is synced once the control has loaded and its columns exist.
            this.Loaded += new System.Windows.RoutedEventHandler(this.GridControl_Loaded);

            #endregion

            // The commands are created before any context menu can open, because the menu items
            // take these command objects directly.
            this.InitializeCommand();

            // enable column filter
            this.MainGrid.AllowRecordFiltering = true;
            // Record filtering and the filter header row are turned on together, so each column's
            // filter can show.
            this.MainGrid.FilterHeaderVisibility = Visibility.Visible;

            // Context-menu items are built on each opening, so they follow the current selection
            // and the column that was clicked.
            this.MainGrid.DefaultContextMenuOpening += this.MainGrid_DefaultContextMenuOpening;

            // add handler for outside selection gathering
            this.MainGrid.SelectionChanged += MainGrid_SelectionChanged;

            // A left-button release clears the remembered header column, so a column picked
            // through an earlier header menu does not carry over to later clicks.
            this.MainGrid.PreviewMouseLeftButtonUp += this.MainGrid_PreviewMouseLeftButtonUp;

            // Starts empty; Backup fills it through BackupColumnWidth and hands it to the view
            // model.
            this.ColumnWidthSetting = new Dictionary<int, double>();
        }

        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // -1 is the "no column" value that the add command tests before it sets
            // BindColumnIndex.
            this._SelectedColumnIndex = -1;
        }

        /// <summary>
        /// Initialize command
        /// </summary>
        private void InitializeCommand()
        {
            // create command for sending assays to case
            this.SendToCaseCommand = new DelegateCommand<object>(this.ExecuteSendToCaseCommand, this.CanExecuteSendToCaseCommand);

            // create command for copying assays to another library
            this.CopyToCommand = new DelegateCommand<object>(this.ExecuteCopyToCommand, this.CanExecuteCopyToCommand);

            // AddNewColumnCommand runs the add cut property or description flow in
            // ExecuteAddCutPropertyCommand.
            this.AddNewColumnCommand = new DelegateCommand<object>(this.ExecuteAddCutPropertyCommand, this.CanExecuteAddCutPropertyCommand);

            this.RemoveCutPropertyOrDescriptionCommand = new DelegateCommand<object>(this.ExecuteRemoveCutPropertyOrDescriptionCommand, this.CanExecuteRemoveCutPropertyOrDescriptionCommand);

            this.EditCutPropertyCommand = new DelegateCommand<object>(this.ExecuteEditCutPropertyCommand, this.CanExecuteEditCutPropertyCommand);
        }

        #region event handler
        private void GridControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Syncs the filter visibility of each column with the grid's filter settings after
            // load.
            this.MainGrid.SyncColumnsFilterVisibility();
        }

        private void OnDataTableRebuild(object sender, EventArgs args)
        {
            // Syncs the filter visibility again after the data table is rebuilt, in the same way
            // as on load.
            this.MainGrid.SyncColumnsFilterVisibility();
        }

        #region overrides
        /// <summary>
        /// Override view model changed handler
        /// </summary>
        /// <param name="oldValue">old value</param>
        /// <param name="newValue">new value</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // When the new view model is null, nothing is built. Otherwise it is taken as a
            // VALVARIABuiltInAssayLibraryViewModel and its data is built.
            if (newValue != null)
            {
                VALVARIABuiltInAssayLibraryViewModel vm = newValue as VALVARIABuiltInAssayLibraryViewModel;
                vm.BuildData();
            }
        }

        /// <summary>
        /// True DataSourceChanged event handler
        /// </summary>
        /// <param name="sender">sender objedct</param>
        /// <param name="e">The data source changed event args.</param>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Header templates are reapplied first, because the new table brings new columns.
            // Filter visibility is then synced for those columns.
            this.SetColumnsTemplate();

            this.MainGrid.SyncColumnsFilterVisibility();
        }

        #endregion

        /// <summary>
        /// Request adorning editor event handler
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RequestAdorningEditorRoutedEventArgs</param>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handle when need hide for give cell model
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The editor hide event args.</param>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // Only a cell that is being adorned can end edit mode; isCommitChange decides whether
            // the edit is kept.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds SelectedAssays from scratch on every selection change. Cell selection wins over
        /// row selection: if any cell is selected, only cells in display column 0 add a key, and
        /// rows are looked at only when no cell is selected. Null or empty keys are skipped. For
        /// example, selecting three cells of one row adds that row's key once, from its column-0
        /// cell.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Clear();

            // The list is cleared before the sender check, so a sender that is not a grid leaves
            // SelectedAssays empty.
            GridControl grid = sender as GridControl;
            if (null == grid)
            {
                return;
            }

            if (grid.SelectedCells.Count() > 0)
            {
                foreach (var dataCell in grid.SelectedCells)
                {
                    // only get the first column of assay
                    if (dataCell.Column.DisplayIndex != 0)
                    {
                        continue;
                    }

                    // Get value of data rows
                    string key = string.Empty;
                    // A cell without data gives an empty key, which the next check skips.
                    if (dataCell.Data != null)
                    {
                        key = dataCell.Data.ValueAsString;
                    }

                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }

                    (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Add(key);
                }
            }
            else if (grid.SelectedRows.Count() > 0)
            {
                // In row mode the key is read from the row's item at index 0, while the cell
                // branch picks cells by display index 0.
                foreach (var dataRow in grid.SelectedRows)
                {
                    // Get value of data rows
                    string key = dataRow[0].ValueAsString;

                    if (string.IsNullOrEmpty(key))
                    {
                        continue;
                    }

                    (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Add(key);
                }
            }
        }

        /// <summary>
        /// Builds one of two menus. With assays selected and the menu opened on a cell,
        /// send-to-case and copy-to items go to the top. Otherwise only a menu opened on a column
        /// header goes further. It records the column index and, for an index of 1 or more, adds a
        /// separator and an add item after the first default item. It can also add edit and remove
        /// items, chosen from the column's cut property view model.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Both conditions must hold; a header click while assays are selected goes to the
            // header branch instead.
            if ((this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Count != 0
                && e.SourceCell != null)
            {
                // Add case send menu item
                MenuItem sendToCaseMenuItem = new MenuItem { Command = this.SendToCaseCommand, CommandTarget = this };
                sendToCaseMenuItem.Header = VALVARIABasicScreensResource.Command_SendToCase;
                sendToCaseMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                sendToCaseMenuItem.IsEnabled = true;
                // Positions 0 and 1 put send-to-case and copy-to ahead of the grid's default
                // items.
                e.DefaultContextMenu.Items.Insert(0, sendToCaseMenuItem);

                // Copy Assay to Other Library.
                MenuItem copyToMenuItem = new MenuItem { Command = this.CopyToCommand, CommandTarget = this };
                copyToMenuItem.Header = VALVARIABasicScreensResource.MenuItem_CopyTo;
                copyToMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                e.DefaultContextMenu.Items.Insert(1, copyToMenuItem);
            }
            else
            {
                // The header's display index is the first value stored; a menu opened without a
                // header keeps only the default items.
                if (e.SourceColumnHeader != null)
                {
                    this._SelectedColumnIndex = e.SourceColumnHeader.DisplayIndex;
                }
                else
                {
                    return;
                }

                // get column index
                int columnIndex = -1;
                // When the header is a BindingDataColumn, its binding path is trimmed of its first
                // and last characters and parsed as a number. For a path of the form "[3]", the
                // two removals leave "3", and 3 replaces the display index.
                BindingDataColumn cols = e.SourceColumnHeader.Column.Header as BindingDataColumn;
                if (cols != null)
                {
                    string path = cols.BindingPath;
                    if (!string.IsNullOrEmpty(path))
                    {
                        path = path.Remove(0, 1);
                        path = path.Remove(path.Count() - 1, 1);
                    }

                    if (!string.IsNullOrEmpty(path))
                    {
                        // An unparsable path keeps columnIndex at -1, so the display index
                        // taken above stays the fallback.
                        if (!int.TryParse(path, out columnIndex)) columnIndex = -1;
                    }

                    // Only a parsed number replaces the display index stored above.
                    if (columnIndex != -1)
                    {
                        this._SelectedColumnIndex = columnIndex;
                    }
                }

                // Insertion starts at position 1, so the grid's first default item stays on top
                // and the new items follow it in order.
                int index = 1;

                // when opened from column header menu only to add/remove/edit
                if (this._SelectedColumnIndex >= 1)
                {
                    // add a Bar between other two menu items
                    e.DefaultContextMenu.Items.Insert(index, new Separator());
                    index++;

                    // Add a Add New Cut/Property menu items
                    MenuItem addCutPropertyMenuItem = new MenuItem { Command = this.AddNewColumnCommand, CommandTarget = this };
                    addCutPropertyMenuItem.Header = VALVARIABasicScreensResource.TextColumnNameAddPropertyOrDescription;
                    addCutPropertyMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                    e.DefaultContextMenu.Items.Insert(index, addCutPropertyMenuItem);
                    index++;

                    // Edit and remove depend on the column's cut property view model, fetched with
                    // the "GetCutPropVM" command and the column index. If that command returns
                    // anything else, only the add item is offered.
                    if (e.IsOpenFromColumnHeader)
                    {
                        VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                        result.Parameter = this._SelectedColumnIndex;
                        this.ViewModel.RunCommand("GetCutPropVM", result);
                        VALVARIALimitedCutPropertyVM cutPropertyVM = result.Result as VALVARIALimitedCutPropertyVM;

                        if (cutPropertyVM != null)
                        {
                            // Add edit property menu items.
                            if (!cutPropertyVM.IsAssayDescriptionProp && !cutPropertyVM.DefaultProperty)
                            {
                                // Edit is offered only for a column that is neither an assay
                                // description property nor a default property.
                                MenuItem editCutPropertyMenuItem = new MenuItem { Command = this.EditCutPropertyCommand, CommandTarget = this };
                                editCutPropertyMenuItem.Header = VALVARIABasicScreensResource.MenuItem_EditProperty;
                                editCutPropertyMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                                e.DefaultContextMenu.Items.Insert(index, editCutPropertyMenuItem);
                                index++;
                            }

                            // Add remove cut property or Desc menu items Menu items.
                            if (!string.Equals(cutPropertyVM.PropSelectItem, VALVARIABasicScreensResource.TextAssay) &&
                                    cutPropertyVM.DescriptionType != ValvariaDescriptionItemType.ConversionResult &&
                                    cutPropertyVM.DescriptionType != ValvariaDescriptionItemType.ValueBasis &&
                                    !cutPropertyVM.DefaultProperty)
                            {
                                // Remove is withheld for the column whose selected item equals the
                                // TextAssay text, for conversion-result and value-basis
                                // description columns, and for default properties. It is the last
                                // item, so index is not advanced.
                                MenuItem removeCutPropertyOrDescriptionMenuItem = new MenuItem { Command = this.RemoveCutPropertyOrDescriptionCommand, CommandTarget = this };
                                removeCutPropertyOrDescriptionMenuItem.Header = VALVARIABasicScreensResource.MenuItem_RemoveCutPropertyOrDescription;
                                removeCutPropertyOrDescriptionMenuItem.HorizontalAlignment = HorizontalAlignment.Left;
                                e.DefaultContextMenu.Items.Insert(index, removeCutPropertyOrDescriptionMenuItem);
                            }
                        }
                    }
                }
            }
        }

        #region columns Content templete
        /// <summary>
        /// set columns template
        /// </summary>
        public void SetColumnsTemplate()
        {
            // Picks a header template for each column from its tag's DataType. Description columns
            // get the add-property-or-description template. For a cut property column, the loop
            // walks AddedCutProperty by index and clears the template on each entry that does not
            // fit. It stops with the selector template on the first entry whose display name
            // equals the header, that is not an assay description property, and that has more than
            // one unit. For example, with entries A and B where only B fits, A clears the template
            // and B sets the selector template. Columns of other types are left unchanged.
            VALVARIABuiltInAssayLibraryViewModel vm = this.ViewModel as VALVARIABuiltInAssayLibraryViewModel;
            if (vm != null && vm.Table != null)
            {
                foreach (var col in vm.Table.Columns)
                {
                    // Every column must carry a VALVARIADataTag, because the tag is used without a
                    // null check.
                    VALVARIADataTag tag = col.Tag as VALVARIADataTag;

                    if (tag.DataType == VALVARIADataColumnType.Description)
                    {
                        col.HeaderContentTemplate = this.FindResource("AddPropertyOrDescriptionTemplete") as DataTemplate;
                    }

                    if (tag.DataType == VALVARIADataColumnType.CutProperty)
                    {
                        // for cut property limited workflow
                        for (int i = 0; i < vm.AddedCutProperty.Count; i++)
                        {
                            VALVARIALimitedCutPropertyVM cutPropertyVM = vm.GetCutPropVM(i);

                            // An entry without a cut property view model is skipped.
                            if (cutPropertyVM == null)
                            {
                                continue;
                            }

                            // The header text is compared with the display name the view model
                            // builds for this cut property.
                            string ColumnHeaderDisplayName = vm.GetColumnHeaderDisplayName(cutPropertyVM);

                            if (string.Equals(col.Header, ColumnHeaderDisplayName) && !cutPropertyVM.IsAssayDescriptionProp && cutPropertyVM.PropUnitList.Count > 1)
                            {
                                col.HeaderContentTemplate = this.FindResource("LimitedPropertyCutAndUnitSelectorColumnHeaderTemplate") as DataTemplate;
                                break;
                            }
                            else
                            {
                                col.HeaderContentTemplate = null;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region command
        /// <summary>
        /// Get or set SendToCaseCommand
        /// </summary>
        public ICommand SendToCaseCommand
        {
            get;
            // Set only once, in InitializeCommand.
            private set;
        }

        /// <summary>
        /// Whether this runs is decided by CanExecuteSendToCaseCommand below.
        /// </summary>
        private void ExecuteSendToCaseCommand(object args)
        {
            (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SendLibraryAssaysToCase();
        }

        private bool CanExecuteSendToCaseCommand(object args)
        {
            // Send to case needs at least one selected assay and also needs enableSendAssayToCase
            // to return true.
            if ((this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Count == 0)
            {
                return false;
            }

            return (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).enableSendAssayToCase();
        }

        /// <summary>
        /// Get or set CopytoCommand
        /// </summary>
        public ICommand CopyToCommand
        {
            get;
            // Set only once, in InitializeCommand.
            private set;
        }

        private void ExecuteCopyToCommand(object args)
        {
            // Copy checks for an empty selection when it runs, because its CanExecute checks only
            // enableSendAssayToCase, the same test that gates send to case.
            if ((this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).SelectedAssays.Count == 0)
            {
                return;
            }

            (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).CopytoOtherLibrary();
        }

        private bool CanExecuteCopyToCommand(object args)
        {
            return (this.ViewModel as VALVARIABuiltInAssayLibraryViewModel).enableSendAssayToCase();
        }

        /// <summary>
        /// Gets a new cut property view model through "CreateNewCutPropertyVM", prepares
        /// description items, and shows one modal dialog for both. After OK there are two separate
        /// outcomes, and both can happen. If SaveThisProp is set, the property is checked for
        /// repeats and then added with "AddNewCutProperty". If Insert is set on the description
        /// model, the descriptions are inserted with "InsertAssayDescription". The remembered
        /// column is cleared at the end.
        /// </summary>
        private void ExecuteAddCutPropertyCommand(object args)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            this.ViewModel.RunCommand("CreateNewCutPropertyVM", result);
            VALVARIALimitedCutPropertyVM vm = result.Result as VALVARIALimitedCutPropertyVM;

            // Without a new cut property view model no dialog is shown.
            if (vm == null)
            {
                return;
            }

            vm.ButtonContent = VALVARIABasicScreensResource.TextButtonAddToGrid;

            // Insert description items.
            VALVARIAAssayDescriptionVM descriptionDialog = new VALVARIAAssayDescriptionVM(new List<ValvariaDescriptionItemType>() { ValvariaDescriptionItemType.ConversionResult, ValvariaDescriptionItemType.ValueBasis });
            // The description model is built with the conversion-result and value-basis types and
            // then filled through the "InitializeDescriptionItem" command.
            this.ViewModel.RunCommand("InitializeDescriptionItem", descriptionDialog);
            // Insert is cleared after the view model fills the items, so the insert block below
            // runs only if the dialog sets it again.
            descriptionDialog.Insert = false;

            // Create the property or description dialog
            VALVARIALimitedPropertyOrDescriptionDialog dialog = new VALVARIALimitedPropertyOrDescriptionDialog(vm, descriptionDialog);

            GenericWindow dlg = new GenericWindow();
            dlg.Owner = Application.Current.MainWindow;
            dlg.Title = VALVARIAShellResource.Shell_ProductName;
            dlg.SetContent(dialog);
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The OK button is wired to the dialog's own OKCommand.
            dlg.SetButtonCation(ButtonDefinition.OK, VALVARIABasicScreensResource.btnOk, dialog.OKCommand);

            dlg.SetHelpId("561");
            var res = dlg.ShowDialog();

            // ShowDialog gives a nullable bool; only true counts, so cancelling or closing the
            // window skips both blocks.
            if (res.HasValue && res.Value && vm.SaveThisProp)
            {
                foreach (var descr in descriptionDialog.AssayDescriptions)
                {
                    // Descriptions that are both changed and checked are unchecked and marked
                    // unchanged before the property is added.
                    if (descr.IsChanged && descr.IsChecked)
                    {
                        descr.IsChecked = false;
                        descr.IsChanged = false;
                    }
                }

                // A repeated property shows a message and returns at once, so descriptions from
                // the same dialog are not inserted and _SelectedColumnIndex is not reset.
                bool isRepeated = this.IsPropertyRepeated(vm);
                if (isRepeated)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
                    return;
                }

                // The earlier cursor is kept and put back in finally, so the wait cursor goes away
                // even when a command throws.
                Cursor currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    result = new VALVARIACommandGeneralResult();
                    result.Parameter = vm;
                    // With no header column recorded, BindColumnIndex keeps whatever value the new
                    // view model already had.
                    if (this._SelectedColumnIndex != -1)
                    {
                        vm.BindColumnIndex = this._SelectedColumnIndex;
                    }

                    this.ViewModel.RunCommand("AddNewCutProperty", result);

                    // Widths are backed up before the save, so the saved options include the
                    // current column widths.
                    this.Backup();
                    this.ViewModel.RunCommand("SaveCutPropertyOptions");

                    // notify other control when updated
                    if (this.ViewModel.Parent.Children != null
                        && this.ViewModel.Parent.Children.Count != 0)
                    {
                        foreach (var viewModel in this.ViewModel.Parent.Children)
                        {
                            // The own view model is skipped; every sibling is told to reload its
                            // cut property options and rebuild its data.
                            if (viewModel == this.ViewModel)
                            {
                                continue;
                            }

                            // call command to force  to update data on itself.
                            viewModel.RunCommand("LoadCutPropertyOptionsAndBuildData");
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = currentCursor;
                }
            }

            if (res.HasValue && res.Value && descriptionDialog.Insert)
            {
                Cursor currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    VALVARIACommandComplexResult complexResult = new VALVARIACommandComplexResult();
                    complexResult.Parameters.Add(descriptionDialog);
                    // The description insert gets the dialog model and the column index, which can
                    // still be -1.
                    complexResult.Parameters.Add(this._SelectedColumnIndex);
                    this.ViewModel.RunCommand("InsertAssayDescription", complexResult);

                    this.Backup();
                    this.ViewModel.RunCommand("SaveCutPropertyOptions");

                    // notify other control when updated
                    if (this.ViewModel.Parent.Children != null
                        && this.ViewModel.Parent.Children.Count != 0)
                    {
                        foreach (var viewModel in this.ViewModel.Parent.Children)
                        {
                            if (viewModel == this.ViewModel)
                            {
                                continue;
                            }

                            // call command to force  to update data on itself.
                            viewModel.RunCommand("LoadCutPropertyOptionsAndBuildData");
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = currentCursor;
                }
            }

            // Clears the column index in every case that reaches the end of the method.
            this._SelectedColumnIndex = -1;
        }

        /// <summary>
        /// Check whether the property already exists.
        /// </summary>
        /// <param name="vm">vm</param>
        /// <returns> result </returns>
        private bool IsPropertyRepeated(VALVARIALimitedCutPropertyVM vm)
        {
            // The view model answers through "IsPropertyRepeated". A result that is not a boolean
            // counts as not repeated.
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            result.Parameter = vm;
            this.ViewModel.RunCommand("IsPropertyRepeated", result);

            if (result.Result != null && result.Result is bool)
            {
                return (result.Result as bool?).Value;
            }

            return false;
        }

        private bool CanExecuteAddCutPropertyCommand(object args)
        {
            // Adding is always available.
            return true;
        }

        /// <summary>
        /// RemoveCutPropertyCommand
        /// </summary>
        public ICommand RemoveCutPropertyOrDescriptionCommand
        {
            // Set only once, in InitializeCommand.
            get;
            private set;
        }

        /// <summary>
        /// EditPropertyCommand
        /// </summary>
        public ICommand EditCutPropertyCommand
        {
            // Set only once, in InitializeCommand.
            get;
            private set;
        }

        private bool CanExecuteEditCutPropertyCommand(object arg)
        {
            // Editing is always available; the header menu decides whether the item is shown.
            return true;
        }

        /// <summary>
        /// Fetches the cut property view model for the remembered column with
        /// "GetVALVARIACutPropertyVM". It backs up its data and clears Changed and SaveThisProp, so
        /// only edits made in this dialog count. The dialog's own result is not read. Afterwards, a
        /// repeated property that was changed is rolled back with a message. Otherwise, a changed
        /// property that is marked for saving is sent with "UpdateCutProperty".
        /// </summary>
        private void ExecuteEditCutPropertyCommand(object obj)
        {
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            result.Parameter = this._SelectedColumnIndex;
            this.ViewModel.RunCommand("GetVALVARIACutPropertyVM", result);

            // Any result that is not a cut property view model ends the edit with nothing shown.
            if (result.Result == null || !(result.Result is VALVARIALimitedCutPropertyVM))
            {
                return;
            }

            VALVARIALimitedCutPropertyVM vm = result.Result as VALVARIALimitedCutPropertyVM;

            // backup the vm
            vm.BackupInitialData();

            vm.ButtonContent = VALVARIABasicScreensResource.TextButtonUpdate;
            vm.Changed = false;
            vm.SaveThisProp = false;

            VALVARIALimitedPropertyDialog dlg = new VALVARIALimitedPropertyDialog(vm);
            dlg.Owner = Application.Current.MainWindow;

            dlg.ShowDialog();

            // The repeat check runs even when nothing changed, but it only acts together with
            // Changed.
            bool isRepeated = this.IsPropertyRepeated(vm);
            if (isRepeated && vm.Changed)
            {
                // Rollback restores the backed-up values and drops temporary data before the
                // message is shown.
                vm.RestoreInitialData();
                vm.ClearTemporaryData();
                MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
            }
            else if (vm.SaveThisProp && vm.Changed)
            {
                Cursor currentCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    VALVARIACommandComplexResult complexResult = new VALVARIACommandComplexResult();
                    complexResult.Parameters.Add(this._SelectedColumnIndex);
                    // The unit chosen in the dialog is copied into PropUnitValueByUser before the
                    // model goes to the view model.
                    vm.PropUnitValueByUser = vm.PropUnitSelectItem;
                    complexResult.Parameters.Add(vm);
                    this.ViewModel.RunCommand("UpdateCutProperty", complexResult);

                    this.Backup();
                    this.ViewModel.RunCommand("SaveCutPropertyOptions");

                    // notify other control when updated
                    if (this.ViewModel.Parent.Children != null
                        && this.ViewModel.Parent.Children.Count != 0)
                    {
                        foreach (var viewModel in this.ViewModel.Parent.Children)
                        {
                            if (viewModel == this.ViewModel)
                            {
                                continue;
                            }

                            // call command to force  to update data on itself.
                            viewModel.RunCommand("LoadCutPropertyOptionsAndBuildData");
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Mouse.OverrideCursor = currentCursor;
                }
            }
        }

        /// <summary>
        /// Removal passes the column index itself as the parameter, not wrapped in a result object.
        /// The menu offers this item only for an index of 1 or more.
        /// </summary>
        private void ExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            this.ViewModel.RunCommand("RemoveColumnInAssayLibrary", this._SelectedColumnIndex);

            this.Backup();
            this.ViewModel.RunCommand("SaveCutPropertyOptions");

            // notify other control when updated
            if (this.ViewModel.Parent.Children != null
                && this.ViewModel.Parent.Children.Count != 0)
            {
                foreach (var viewModel in this.ViewModel.Parent.Children)
                {
                    if (viewModel == this.ViewModel)
                    {
                        continue;
                    }

                    // call command to force  to update data on itself.
                    viewModel.RunCommand("LoadCutPropertyOptionsAndBuildData");
                }
            }
        }

        private bool CanExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Saves the grid layout, refreshes the data and loads the layout back, so the column
        /// settings survive the refresh. It then backs up the widths. "SetUnitOfCutUnit" gets the
        /// property and unit names and is sent to every child of the parent; unlike the other
        /// loops, this one does not skip this control's own view model.
        /// </summary>
        public override void UpdatePropertyData(string PropName, string UnitName)
        {
            VALVARIACommandComplexResult complexResult = new VALVARIACommandComplexResult();
            complexResult.Parameters.Add(PropName);
            complexResult.Parameters.Add(UnitName);

            // update grid setting
            string strPath = this.MainGrid.SaveLayoutSettings(true);
            // Refresh comes between the layout save and load so that the loaded layout is applied
            // to the refreshed columns.
            this.MainGrid.RefreshData();
            this.MainGrid.LoadLayoutSettings(strPath);

            this.Backup();

            // notify link vm to compute
            if (this.ViewModel.Parent.Children != null
                && this.ViewModel.Parent.Children.Count != 0)
            {
                foreach (var viewModel in this.ViewModel.Parent.Children)
                {
                    viewModel.RunCommand("SetUnitOfCutUnit", complexResult);
                }
            }
        }

        /// <summary>
        /// BackupColumnWidth fills ColumnWidthSetting. The same dictionary object is then given to
        /// the view model, so later changes to it are seen by both.
        /// </summary>
        private void Backup()
        {
            this.BackupColumnWidth();

            // backup column width
            (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
        }

        /// <summary>
        /// Closing.
        /// </summary>
        public override void Closing()
        {
            // Detaches the handlers added in the constructor, then backs up and saves the column
            // settings before the base closing.
            this.MainGrid.DefaultContextMenuOpening -= this.MainGrid_DefaultContextMenuOpening;
            // A new delegate on the same method and target counts as equal to the one added, so
            // this removes the Loaded handler.
            this.Loaded -= new System.Windows.RoutedEventHandler(this.GridControl_Loaded);
            this.MainGrid.SelectionChanged -= this.MainGrid_SelectionChanged;
            this.MainGrid.PreviewMouseLeftButtonUp -= this.MainGrid_PreviewMouseLeftButtonUp;

            this.Backup();

            // Options are saved only when there are widths and a view model to save them to.
            if (this.ColumnWidthSetting != null && this.ViewModel != null)
            {
                (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
                this.ViewModel.RunCommand("SaveCutPropertyOptions");
            }

            if (this.ViewModel == null || (this.ViewModel is VALVARIABasicViewModel))
            {
                // The base closing runs only with no view model or with a VALVARIABasicViewModel.
                base.Closing();
            }
        }
    }
}
