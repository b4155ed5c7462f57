/*
 * Code-behind for a WPF user control that shows a case's assays in a composite grid and turns grid
 * gestures into view-model work. The ViewModel dependency property drives the control. Setting it
 * makes it the DataContext and, when its parent is a case, hands it to the inner grid. Grid
 * selection events rebuild the view model's SelectedAssays list and re-query most command states,
 * which read that list. Opening a context menu rewrites the grid's default menu with this
 * control's commands. Drag, freeze, unfreeze and chooser changes push the new column layout back
 * into the view model and back up the column settings. Closing detaches the handlers the
 * constructor attached.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;

    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;

    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using BelneLia.TorroRex.Localization;

    /// <summary>
    /// Interaction logic for AssaysControl.xaml
    /// </summary>
    public partial class AssaysControl : UserControl, IValvariaGenericWindowContent
    {
        /// <summary>
        /// The command objects exist before any grid event can reach a handler. The grid's
        /// ViewModel is bound to this control's ViewModel, so a later assignment flows down without
        /// more code. Each of the six handlers attached here has a matching removal in Closing, so
        /// a new subscription needs both.
        /// </summary>
        public AssaysControl()
        {
            InitializeComponent();
            InitializeCommand();

            // The binding's source is this control itself, not its DataContext, so the grid
            // follows the ViewModel property even before the DataContext is set.
            BindingOperations.SetBinding(this.MainGrid, VALVARIACompositeEditorControl.ViewModelProperty,
                new Binding { Source = this, Path = new PropertyPath("ViewModel") });

            this.MainGrid.MainGrid.SelectionChanged += MainGrid_SelectionChanged;
            this.MainGrid.MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            this.MainGrid.MainGrid.CellControlEditModeChanged += MainGrid_CellControlEditModeChanged;
            this.MainGrid.MainGrid.ColumnDragCompleted += MainGrid_ColumnDragCompleted;
            ((Control)this.MainGrid.MainGrid).MouseDoubleClick += MainGrid_MouseDoubleClick;
            this.MainGrid.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        // Use this to judge the click "OK" button or double click the grid cell
        public bool DoubleClickForPopup = true;

        #region Grid Events

        /// <summary>
        /// Handles the ColumnDragCompleted event of the MainGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BelneLia.TorroRex.GridControls.EventArgs.ColumnDragCompletedEventArgs"/> instance containing the event data.</param>
        private void MainGrid_ColumnDragCompleted(object sender, ColumnDragCompletedEventArgs e)
        {
            // A layout pass runs before DisplayIndex is read, so the index used below is taken
            // after the grid has laid out the moved column.
            this.MainGrid.MainGrid.UpdateLayout();

            // The first selected column is taken as the dragged one, and sender is assumed to be a
            // GridControl. With no selected column, nothing is synced, the filters are not
            // resynced and no settings are backed up.
            DataColumn column = (sender as GridControl).SelectedColumns.FirstOrDefault();
            if (column == null)
            {
                return;
            }

            // Drag passes false as the last argument; freeze and unfreeze pass true. The column's
            // Tag must be an VALVARIADataTag holding an VALVARIACutPropertyVM, or the cast chain throws.
            this.ViewModel.UpdateColumnIndexForChangeLayout(column.DisplayIndex,
                ((column.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).BindColumnIndex, false);

            // The filter visibility is resynced only after the view model has the new index, so it
            // follows the new column order.
            this.MainGrid.MainGrid.SyncColumnsFilterVisibility();

            //By backup user settings for this time adding a new column then it can be load next time when happen adding new columns
            this.ViewModel.BackupUserSettingOnOldColumns();
        }

        /// <summary>
        /// Every command is a DelegateCommand&lt;object&gt;. RaiseExecuteCommandChanged and
        /// ExecuteFreezeColumnCommand depend on that when they cast back to raise
        /// CanExecuteChanged. MainGrid_DefaultContextMenuOpening inserts the sub-menu commands into
        /// the grid's menu. The Plus Inp toolbar command is bound by AddExportInpItem.
        /// AddCutPropertyCommand runs the inner editor's add-new-column handler.
        /// </summary>
        private void InitializeCommand()
        {
            //sub menu
            AddCutPropertyCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand, CanExecuteAddCutPropertyCommand);
            EditCutPropertyCommand = new DelegateCommand<object>(ExecuteEditCutPropertyCommand, CanExecuteEditCutPropertyCommand);
            RemoveCutPropertyOrDescriptionCommand = new DelegateCommand<object>(ExecuteRemoveCutPropertyOrDescriptionCommand, CanExecuteRemoveCutPropertyOrDescriptionCommand);
            SaveToLibraryCommand = new DelegateCommand<object>(ExecuteSaveToLibraryCommand, CanExecuteSaveToLibraryCommand);
            DeleteAssayCommand = new DelegateCommand<object>(ExecuteDeleteAssayCommand, CanExecuteDeleteAssayCommand);
            CopyAssayCommand = new DelegateCommand<object>(ExecuteCopyAssayCommand, CanExecuteCopyAssayCommand);
            ExportAssayCommand = new DelegateCommand<object>(ExecuteExportAssayCommand, CanExecuteExportAssayCommand);
            DisplayColumnChooserCommand = new DelegateCommand<object>(ExecuteDisplayColumnChooserCommand, CanExecuteDisplayColumnChooserCommand);
            FreezeColumnCommand = new DelegateCommand<object>(ExecuteFreezeColumnCommand, CanExecuteFreezeColumnCommand);
            UnfreezeColumnCommand = new DelegateCommand<object>(ExecuteUnfreezeColumnCommand, CanExecuteUnfreezeColumnCommand);
            SelectedChangedCommand = new DelegateCommand<object>(ExecuteSelectedChangedCommand, CanExecuteSelectedChangedCommand);
            ExportPropertyTableToCSVCommand = new DelegateCommand<object>(ExecuteExportPropertyTableToCSVCommand, CanExecuteExportPropertyTableToCSVCommand);

            //tool bar menu
            ExportPropertyTableToPIMSCSVFileCommand = new DelegateCommand<object>(
                this.ExecuteExportAssayToPIMSCSVFileCommand, this.CanExportPropertyTableToPIMSCSVFileCommand);
            ExportPropertyTableToPlusInpFileCommand = new DelegateCommand<object>(
                this.ExecuteExportPropertyTableToPlusInpFileCommand, this.CanExportPropertyTableToPlusInpFileCommand);
        }
        #endregion

        /// <summary>
        /// Appends one item to the export split button. Its command binds, through a FindAncestor
        /// search at level 1, to the nearest AssaysControl above it, so it runs the Plus Inp export
        /// of whichever control hosts the button. Each call adds another item, and nothing checks
        /// for an earlier one.
        /// </summary>
        internal void AddExportInpItem()
        {
            CommandableSplitItem exportInpItem = new CommandableSplitItem();

            exportInpItem.Content = VALVARIABasicScreensResource.MenuItem_ExportToPlusInp;
            exportInpItem.ToolTip = VALVARIABasicScreensResource.MenuItem_ExportToPlusInp;

            Binding binding = new Binding();
            binding.Path = new PropertyPath("ExportPropertyTableToPlusInpFileCommand");
            binding.RelativeSource = new RelativeSource { AncestorType = typeof(AssaysControl), AncestorLevel = 1, Mode = RelativeSourceMode.FindAncestor };

            BindingOperations.SetBinding(exportInpItem, CommandableSplitItem.CommandProperty, binding);

            this.ExportSplitButton.Items.Add(exportInpItem);
        }
        
        /// <summary>
        /// True collapses the panel, so it takes no layout space. False makes it visible again.
        /// </summary>
        internal void HideFPPanel(bool ishide)
        {
            if (ishide)
                this.FPPanel.Visibility = Visibility.Collapsed;
            else
                this.FPPanel.Visibility = Visibility.Visible; 
        }

        /// <summary>
        /// Removes the same six grid handlers the constructor added, one for one, so the grid no
        /// longer calls into this control afterwards.
        /// </summary>
        public void Closing()
        {
            this.MainGrid.MainGrid.DefaultContextMenuOpening -= MainGrid_DefaultContextMenuOpening;
            this.MainGrid.MainGrid.SelectionChanged -= MainGrid_SelectionChanged;
            this.MainGrid.MainGrid.CellControlEditModeChanged -= MainGrid_CellControlEditModeChanged;

            this.MainGrid.MainGrid.ColumnDragCompleted -= MainGrid_ColumnDragCompleted;

            ((Control)this.MainGrid.MainGrid).MouseDoubleClick -= MainGrid_MouseDoubleClick;

            this.MainGrid.MainGrid.GridCellValidation -= MainGrid_GridCellValidation;
        }

        #region Data Validation
        /// <summary>
        /// Only the column whose DisplayIndex equals the assay-name property's BindColumnIndex is
        /// checked. A null value, or one whose text is empty, sets Result to false. Every other
        /// column and every non-empty name leaves Result as it was. Example: with the name bound at
        /// index 0, clearing a cell in display column 0 fails, while clearing one in column 3
        /// passes here.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord dataRecord = row.DataItem as VALVARIADataRecord;
            int colIndex = e.Cell.Column.DisplayIndex;

            if (this.ViewModel.GetAssayNameCutPropVM().BindColumnIndex == colIndex)
            {
                if (e.Value == null || string.IsNullOrEmpty(e.Value.ToString()))
                {
                    e.Result = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reacts only when the original source is exactly a GridControlCell, not a subclass. The
        /// row's record, its tag, the tag's object and an assay data object must all be present.
        /// Any missing link returns early without marking the event handled. Otherwise
        /// DoubleClickForPopup chooses between navigating into the assay and closing the host
        /// window.
        /// </summary>
        private void MainGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(GridControlCell))
            {
                GridControlCell gridControlCell = e.OriginalSource as GridControlCell;
                if (gridControlCell != null && gridControlCell.Cell != null)
                {
                    BindingDataRow row = gridControlCell.Cell.Row as BindingDataRow;
                    VALVARIADataRecord dataRecord = row.DataItem as VALVARIADataRecord;
                    if (dataRecord == null)
                    {
                        return;
                    }

                    VALVARIADataTag tag = dataRecord.Tag as VALVARIADataTag;
                    if (tag == null || tag.CustomizedObject == null)
                    {
                        return;
                    }

                    // The tag's object is taken to be an IValvariaViewModel. Any other type makes
                    // childView null, and the next call throws.
                    IValvariaViewModel childView = tag.CustomizedObject as IValvariaViewModel;
                    IValvariaAssay assay = childView.GetDataObject() as IValvariaAssay;
                    if (assay == null)
                    {
                        return;
                    }

                    //Case managing
                    if(DoubleClickForPopup)
                    {
                        // Picks the first matching child in Children order. TBP assays open their
                        // characterization or back-blending conventional result child; any other
                        // status opens the input or back-blending child. With no match, nothing is
                        // published, yet the event is still marked handled.
                        IValvariaViewModel assayViewModel = null;
                        if(assay.Description.Status == ValvariaAssayStatus.TBP)
                        {
                            assayViewModel = childView.Children.FirstOrDefault(
                                v => string.Equals(v.Type, "ValvariaCharacterizationViewModel") ||
                                     string.Equals(v.Type, "BackBlendingConventionalResultViewModel"));
                        }
                        else
                        {
                            assayViewModel = childView.Children.FirstOrDefault(
                                v => string.Equals(v.Type, "VALVARIAInputViewModel") ||
                                     string.Equals(v.Type, "BackBlendingViewModel"));
                        }

                        if (assayViewModel != null)
                        {
                            // The navigator event carries a one-element path: the target view's
                            // DataId as text.
                            VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
                            args.Path.Add(assayViewModel.DataId.ToString());

                            EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
                        }
                    }
                    // For TBP Embed
                    else
                    {
                        // Embedded mode: the double-click closes ParentWindow with a true
                        // DialogResult. Without a ParentWindow, the click only marks the event
                        // handled.
                        if(ParentWindow != null)
                        {
                            ParentWindow.DialogResult = true;
                            ParentWindow.Close();
                        }
                    }
                    
                }

                // Also reached when the clicked cell has no Cell, so such double-clicks are
                // swallowed too.
                e.Handled = true;
            }
        }

        #region ViewModel property
        /// <summary>
        /// Stored in a dependency property so the constructor's binding can feed it to the inner
        /// grid. Every assignment runs OnViewModelPropertyChanged.
        /// </summary>
        public VALVARIAAssaysViewModel ViewModel
        {
            get { return (VALVARIAAssaysViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register("ViewModel", typeof(VALVARIAAssaysViewModel), typeof(AssaysControl),
                new System.Windows.UIPropertyMetadata(null, new
                    System.Windows.PropertyChangedCallback(OnViewModelPropertyChanged)));

        /// <summary>
        /// A null new value leaves the old DataContext in place. A non-null one becomes the
        /// DataContext, so XAML bindings resolve against it. OnViewModelChanged runs in both cases,
        /// with both values cast, so a value of another type arrives there as null.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            AssaysControl assayControl = d as AssaysControl;

            if (args.NewValue != null) 
            {
                assayControl.DataContext = args.NewValue;

            }

            assayControl.OnViewModelChanged(args.OldValue as VALVARIAAssaysViewModel, args.NewValue as VALVARIAAssaysViewModel);
        }

        /// <summary>
        /// Only a non-null new view model is processed. The old one is not touched, so nothing is
        /// detached from it here.
        /// </summary>
        private void OnViewModelChanged(VALVARIAAssaysViewModel oldValue, VALVARIAAssaysViewModel newValue)
        {
            if (newValue != null)
            {
                UpdateAssaySummaryData(newValue);
            }
        }

        /// <summary>
        /// Both UI elements are collapsed and the grid is left untouched unless the parent is a
        /// case view model with a case data object. The second element is collapsed when the region
        /// filter is the entry for all regions.
        /// </summary>
        private bool UpdateAssaySummaryData(VALVARIAAssaysViewModel input)
        {
            var caseItem = input.Parent as VALVARIACaseViewModel;
            if (caseItem == null)
            {
                input.SetUIElementsVisibility(Visibility.Collapsed, Visibility.Collapsed);
                return false;
            }

            var currentCase = caseItem.GetDataObject() as IValvariaCase;
            if (currentCase == null)
            {
                input.SetUIElementsVisibility(Visibility.Collapsed, Visibility.Collapsed);
                return false;
            }

            // The second argument compares the region filter with the localized all-regions text;
            // an equal value collapses the second element. RegionFilterItem must not be null,
            // since Equals is called on it.
            input.SetUIElementsVisibility(Visibility.Visible, input.RegionFilterItem.Equals(VALVARIAShellResource.TextAllRegions)
                ? Visibility.Collapsed
                : Visibility.Visible);

            // The grid receives the view model only on this path. A view model without a case
            // parent is never assigned here, and OnViewModelChanged ignores the true or false
            // result.
            MainGrid.ViewModel = input;
            return true;
        }
        #endregion


        #region Events
        /// <summary>
        /// Rebuilds ViewModel.SelectedAssays from scratch on each grid selection change, skipping
        /// assays whose IsRefSYSSimEnv is true. Selection kinds are tried in order, and only the
        /// first present one counts. Any selected column selects every child assay. Otherwise
        /// selected rows are resolved by their assay-name cell. Otherwise selected cells are
        /// resolved through their row's tag. Afterwards dependent UI is told to refresh, and
        /// command states are re-queried.
        /// </summary>
        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Without a view model or its list there is nothing to fill. In that case command
            // states are not re-queried either, and no events are raised.
            if (null == ViewModel || ViewModel.SelectedAssays == null) return;

            ViewModel.SelectedAssays.Clear();

            GridControl grid = sender as GridControl;

            // A sender that isn't a GridControl leaves the list empty and only re-queries
            // commands. No refresh events or property notifications are raised.
            if (grid == null)
            {
                this.RaiseExecuteCommandChanged();
            }
            else
            {
                // A column selection stands for the whole table. Example: children A, B and C,
                // where C has IsRefSYSSimEnv set, give [A, B].
                if (grid.SelectedColumns.Count() > 0)
                {
                    if (ViewModel.Children != null && ViewModel.Children.Count > 0)
                    {
                        foreach (IValvariaViewModel assayView in ViewModel.Children)
                        {
                            IValvariaAssay assay = assayView.GetDataObject() as IValvariaAssay;
                            if (assay != null)
                            {
                                if (!assay.IsRefSYSSimEnv)
                                {
                                    ViewModel.SelectedAssays.Add(assay);
                                }
                            }
                        }
                    }
                }
                else if (grid.SelectedRows.Count() > 0)
                {
                    // Each row's name is read at the assay-name property's bind index and looked
                    // up in ViewModel.Case, which must be set. A null cell looks up an empty name.
                    // Unlike the cell branch, this branch adds each found assay without a Contains
                    // check.
                    int assayNameColIndex = ViewModel.GetAssayNameCutPropVM().BindColumnIndex;

                    foreach (var rowData in grid.SelectedRows)
                    {

                        string assayName = string.Empty;
                        if (rowData[assayNameColIndex].Value != null)
                        {
                            assayName = rowData[assayNameColIndex].Value.ToString();
                        }

                        IValvariaAssay assay = ViewModel.Case.FindAssay(assayName);
                        if (assay != null)
                        {
                            if (!assay.IsRefSYSSimEnv)
                            {
                                ViewModel.SelectedAssays.Add(assay);
                            }
                        }
                    }
                }
                else if (grid.SelectedCells.Count() > 0)
                {
                    // Several cells of one row map to the same assay, so Contains keeps each assay
                    // once. Example: three cells in row A and one in row B give [A, B].
                    foreach (DataCellInfo cellInfo in grid.SelectedCells)
                    {
                        IValvariaAssay assay = null;
                        BindingDataRow row = cellInfo.Row as BindingDataRow;
                        if (row != null)
                        {
                            VALVARIADataRecord dataRecord = row.DataItem as VALVARIADataRecord;
                            if (dataRecord != null)
                            {
                                VALVARIADataTag tag = dataRecord.Tag as VALVARIADataTag;
                                if (tag != null)
                                {
                                    IValvariaViewModel childView = tag.CustomizedObject as IValvariaViewModel;
                                    // As in the double-click handler, the tag's object must be a
                                    // view model, or this line throws.
                                    assay = childView.GetDataObject() as IValvariaAssay;
                                }
                            }
                        }

                        if (assay != null)
                        {
                            if (!assay.IsRefSYSSimEnv)
                            {
                                if (!ViewModel.SelectedAssays.Contains(assay))
                                    ViewModel.SelectedAssays.Add(assay);
                            }
                        }
                    }
                }

                // Listeners learn the selection changed. The characterize button is refreshed with
                // this view model attached, six selection-dependent properties are re-raised so
                // their bindings re-read, and the plot gallery is asked to update. Commands are
                // re-queried last, once the list is final.
                VALVARIARefreshCharacterizeButtonEventArgs argRefreshButton = new VALVARIARefreshCharacterizeButtonEventArgs();
                argRefreshButton.AttachObject = ViewModel;
                ViewModel.EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Publish(argRefreshButton);

                ViewModel.OnPropertyChanged("IsMolecularMethod");
                ViewModel.OnPropertyChanged("IsMcEnable");
                ViewModel.OnPropertyChanged("IsFineTune");

                ViewModel.OnPropertyChanged("SelectedMolecularLibrary");
                ViewModel.OnPropertyChanged("IsLibraryEnableEdit");
                ViewModel.OnPropertyChanged("MolecularMethodVisibility");

                this.ViewModel.EventAggregator.GetEvent<VALVARIAUpdatePlotGalleryEvent>().Publish(new VALVARIAUpdatePlotGalleryEventArgs());

                this.RaiseExecuteCommandChanged();
            }
        }

        /// <summary>
        /// Replaces the first default item whose Command is the same object as src with a new item
        /// at the same index. The new item keeps the header, parameter and target but runs dst.
        /// When no item uses src, the menu is unchanged.
        /// </summary>
        private void ReplaceCmdInDefaultContextMenuItem(DefaultContextMenuEventArgs e, ICommand src, ICommand dst)
        {
            foreach (var item in e.DefaultContextMenu.Items)
            {
                if (item is MenuItem && (item as MenuItem).Command == src)
                {
                    MenuItem repItem = new MenuItem
                    {
                        Header = (item as MenuItem).Header,
                        Command = dst,
                        CommandParameter = (item as MenuItem).CommandParameter,
                        CommandTarget = (item as MenuItem).CommandTarget
                    };

                    int index = e.DefaultContextMenu.Items.IndexOf(item);
                    e.DefaultContextMenu.Items.Remove(item);
                    e.DefaultContextMenu.Items.Insert(index, repItem);

                    // Stops at once, because the collection being enumerated has just been changed
                    // and must not be walked further.
                    break;
                }
            }
        }

        /// <summary>
        /// Removes only the first item that uses src. Later items with the same command stay.
        /// </summary>
        private void RemoveCmdInDefaultContextMenuItem(DefaultContextMenuEventArgs e, ICommand src)
        {
            foreach (var item in e.DefaultContextMenu.Items)
            {
                if (item is MenuItem && (item as MenuItem).Command == src)
                {
                    e.DefaultContextMenu.Items.IndexOf(item);
                    e.DefaultContextMenu.Items.Remove(item);
                    // Leaves the loop right after Remove, for the same reason as in the replace
                    // helper.
                    break;
                }
            }
        }

        /// <summary>
        /// Collects every separator directly preceded by another separator, then removes them after
        /// the scan, so the indexes stay valid while scanning. Example: [Sep, Sep, Sep, Copy]
        /// collects items 1 and 2, leaving [Sep, Copy]. A single leading or trailing separator is
        /// kept.
        /// </summary>
        private void ClearAdjacentSeparators(ContextMenu menu)
        {
            List<object> removeItems = new List<object>();
            int count = menu.Items.Count;
            for (int i = 0; i < count; i++)
            {
                if (menu.Items[i] is Separator)
                {
                    if (i - 1 >= 0)
                    {
                        if (menu.Items[i - 1] is Separator)
                        {
                            removeItems.Add(menu.Items[i]);
                        }
                    }
                }
            }

            foreach (object item in removeItems)
                menu.Items.Remove(item);
        }


        /// <summary>
        /// Display index of the column whose header last opened a context menu, or -1 until one
        /// does. The add, edit and remove property commands act on this index. It keeps its old
        /// value when a menu opens with no source column header.
        /// </summary>
        private int _SelectedColumnIndex = -1;

        /// <summary>
        /// The grid's own chooser, freeze and unfreeze items are replaced on every opening, whatever
        /// was clicked. Cell and row-header menus get Copy and Delete at the top. Column-header and
        /// other menus get property items, but only for columns at or past the frozen ones.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // The grid's own chooser, freeze and unfreeze items are swapped for this control's
            // wrappers, which also keep the view model's column layout in step.
            ReplaceCmdInDefaultContextMenuItem(e, GridControl.DisplayColumnChooserCommand, this.DisplayColumnChooserCommand);
            ReplaceCmdInDefaultContextMenuItem(e, GridControl.FreezeColumnCommand, this.FreezeColumnCommand);
            ReplaceCmdInDefaultContextMenuItem(e, GridControl.UnfreezeColumnCommand, this.UnfreezeColumnCommand);

            // Only a menu that names a source column header updates the remembered index.
            // Otherwise the earlier column stays in effect for the property commands.
            if (e.SourceColumnHeader != null)
            {
                _SelectedColumnIndex = e.SourceColumnHeader.DisplayIndex;
            }

            //by default context menu item must be shown
            if (e.IsOpenFromBlankArea)
            {
            }
            else if (e.IsOpenFromGridCell || e.IsOpenFromRowHeader)
            {
                // Any selected assay with TBP status adds Save-to-library as the third item.
                // Example: a selection of A (TBP) and B (other) gets Copy, Delete and Save; a
                // selection of B alone gets Copy and Delete. ViewModel must be set, since
                // SelectedAssays is read unguarded.
                bool hasWorkingStatus = false;

                foreach (var item in ViewModel.SelectedAssays)
                {
                    if (item.Description.Status == ValvariaAssayStatus.TBP)
                    {
                        hasWorkingStatus = true;
                        break;
                    }
                }

                if (hasWorkingStatus)
                {
                    int insertPoint = 0;

                    MenuItem copyMenu = new MenuItem()
                    {
                        Command = this.CopyAssayCommand,
                        CommandTarget = this,
                        Header = VALVARIABasicScreensResource.MenuItem_CopyAssays,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    e.DefaultContextMenu.Items.Insert(insertPoint, copyMenu);
                    ++insertPoint;

                    MenuItem deleteMenu = new MenuItem() { Command = this.DeleteAssayCommand, CommandTarget = this };
                    {
                        deleteMenu.Header = VALVARIABasicScreensResource.MenuItem_DeleteAssays;
                        deleteMenu.HorizontalAlignment = HorizontalAlignment.Left;
                    };
                    e.DefaultContextMenu.Items.Insert(insertPoint, deleteMenu);
                    ++insertPoint;

                    MenuItem saveToMenu = new MenuItem() { Command = this.SaveToLibraryCommand, CommandTarget = this };
                    {
                        saveToMenu.Header = VALVARIABasicScreensResource.MenuItem_SendtoAssayLibrary;
                        saveToMenu.HorizontalAlignment = HorizontalAlignment.Left;
                    };
                    e.DefaultContextMenu.Items.Insert(insertPoint, saveToMenu);
                    ++insertPoint;
                }
                else
                {
                    int insertPoint = 0;

                    MenuItem copyMenu = new MenuItem()
                    {
                        Command = this.CopyAssayCommand,
                        CommandTarget = this,
                        Header = VALVARIABasicScreensResource.MenuItem_CopyAssays,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    e.DefaultContextMenu.Items.Insert(insertPoint, copyMenu);
                    ++insertPoint;

                    MenuItem deleteMenu = new MenuItem() { Command = this.DeleteAssayCommand, CommandTarget = this };
                    {
                        deleteMenu.Header = VALVARIABasicScreensResource.MenuItem_DeleteAssays;
                        deleteMenu.HorizontalAlignment = HorizontalAlignment.Left;
                    };
                    e.DefaultContextMenu.Items.Insert(insertPoint, deleteMenu);
                }
            }
            else
            {
                #region Property column context menu 
                // Property items appear only at or past the frozen columns. With
                // FrozenColumnNumber 2, a header at display index 1 gets none, and one at index 2
                // or more gets them. The initial -1 never passes while FrozenColumnNumber is zero
                // or more.
                if (_SelectedColumnIndex >= ViewModel.FrozenColumnNumber)
                {
                    // Inserting at index 1 needs the default menu to hold at least one item, or
                    // Insert throws. The separator then follows the first default item, with Add
                    // property below it at 2.
                    e.DefaultContextMenu.Items.Insert(1, new Separator());
                    var menuitem = new MenuItem()
                    {
                        Command = this.AddCutPropertyCommand,
                        CommandTarget = this
                    };
                    {
                        menuitem.Header = VALVARIABasicScreensResource.TextColumnNameAddPropertyOrDescription;
                        menuitem.HorizontalAlignment = HorizontalAlignment.Left;
                    };
                    e.DefaultContextMenu.Items.Insert(2, menuitem);

                    if (e.IsOpenFromColumnHeader)
                    {
                        // Slot 3 holds Edit for a column that is neither default nor the assay
                        // description, and a separator otherwise. Remove is judged on its own:
                        // non-default and not IsAssayFromSource. So a description column can offer
                        // Remove without Edit.
                        int insertPoint = 3;
                        // Looked up by the remembered display index. A null result offers neither
                        // Edit nor Remove.
                        VALVARIACutPropertyVM prop = ViewModel.GetCutPropVM(_SelectedColumnIndex);
                        if (prop != null && !prop.IsAssayDescriptionProp && !prop.DefaultProperty)
                        {
                            menuitem = new MenuItem()
                            {
                                Command = this.EditCutPropertyCommand,
                                CommandTarget = this
                            };
                            {
                                menuitem.Header = VALVARIABasicScreensResource.MenuItem_EditCutProperty;
                                menuitem.HorizontalAlignment = HorizontalAlignment.Left;
                            };
                            e.DefaultContextMenu.Items.Insert(insertPoint, menuitem);
                            ++insertPoint;
                        }
                        else
                        {
                            e.DefaultContextMenu.Items.Insert(insertPoint, new Separator());
                            ++insertPoint;
                        }

                        if (prop != null && !prop.DefaultProperty && !prop.IsAssayFromSource)
                        {
                            menuitem = new MenuItem()
                            {
                                Command = this.RemoveCutPropertyOrDescriptionCommand,
                                CommandTarget = this
                            };
                            {
                                menuitem.Header = VALVARIABasicScreensResource.MenuItem_RemoveCutPropertyOrDescription;
                                menuitem.HorizontalAlignment = HorizontalAlignment.Left;
                            };
                            e.DefaultContextMenu.Items.Insert(insertPoint, menuitem);
                            ++insertPoint;
                        }
                    }
                    else if (!e.IsOpenFromHeaderPrefixArea)
                    {
                        // Outside a column header and outside the header prefix area, the property
                        // section is closed with a separator at slot 3.
                        e.DefaultContextMenu.Items.Insert(3, new Separator());
                    }
                }
                #endregion

                // Inserted and default separators can end up side by side, so each run is
                // collapsed to one. The cell, row-header and blank-area paths skip this step.
                ClearAdjacentSeparators(e.DefaultContextMenu);
            }
        }

        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
        }
        #endregion

        #region DisplayColumnChooserCommand
        public ICommand DisplayColumnChooserCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs the grid's built-in chooser against the inner grid, then backs up the column
        /// settings. Without a view model, only the grid changes.
        /// </summary>
        private void ExecuteDisplayColumnChooserCommand(object args)
        {
            GridControl.DisplayColumnChooserCommand.Execute(args, MainGrid.MainGrid);
            if(ViewModel!=null)
            {
                ViewModel.BackupUserSettingOnOldColumns();
            }
        }

        /// <summary>
        /// Enabled exactly when the grid's own chooser command would be, for the inner grid.
        /// </summary>
        private bool CanExecuteDisplayColumnChooserCommand(object args)
        {
            return GridControl.DisplayColumnChooserCommand.CanExecute(args, MainGrid.MainGrid);
        }
        #endregion

        #region FreezeColumnCommand

        public ICommand FreezeColumnCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// CanExecuteChanged is raised before the grid freezes. The args must be the
        /// BindingDataColumn being frozen. Anything else freezes the column in the grid but leaves
        /// the view model's column order unchanged. As in the drag handler, the column's Tag must
        /// hold a VALVARIADataTag with a VALVARIACutPropertyVM. BuildData then runs after the index
        /// sync and the backup.
        /// </summary>
        private void ExecuteFreezeColumnCommand(object args)
        {
            (FreezeColumnCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            GridControl.FreezeColumnCommand.Execute(args, MainGrid.MainGrid);

            if(ViewModel!=null)
            {
                BindingDataColumn dataColumn = args as BindingDataColumn;
                if (dataColumn == null)
                {
                    return;
                }

                ViewModel.UpdateColumnIndexForChangeLayout(dataColumn.DisplayIndex,
                    ((dataColumn.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).BindColumnIndex, true);
                ViewModel.BackupUserSettingOnOldColumns();

                // NOTE: the assay summary grid must bind to one VALVARIAAssaysViewModel, this ViewModel
                // children VALVARIAAssayViewModel's index is synced with ItemSource of Assay.Collection;
                ViewModel.BuildData();
            }
        }

        private bool CanExecuteFreezeColumnCommand(object args)
        {
            return GridControl.FreezeColumnCommand.CanExecute(args, MainGrid.MainGrid);
        }
        #endregion


        #region UnfreezeColumnCommand
        public ICommand UnfreezeColumnCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Same sequence as freezing, but without first raising CanExecuteChanged. The grid
        /// unfreezes, the view model's index is synced with the layout flag true, the settings are
        /// backed up and the data is rebuilt.
        /// </summary>
        private void ExecuteUnfreezeColumnCommand(object args)
        {
            GridControl.UnfreezeColumnCommand.Execute(args, MainGrid.MainGrid);

            if (ViewModel != null)
            {
                BindingDataColumn dataColumn = args as BindingDataColumn;
                if (dataColumn == null) return;

                ViewModel.UpdateColumnIndexForChangeLayout(dataColumn.DisplayIndex,
                    ((dataColumn.Tag as VALVARIADataTag).CustomizedObject as VALVARIACutPropertyVM).BindColumnIndex, true);
                ViewModel.BackupUserSettingOnOldColumns();

                // NOTE: the assay summary grid must bind to one VALVARIAAssaysViewModel, this ViewModel
                // children VALVARIAAssayViewModel's index is synced with ItemSource of Assay.Collection;
                ViewModel.BuildData();
            }
        }

        private bool CanExecuteUnfreezeColumnCommand(object args)
        {
            return GridControl.UnfreezeColumnCommand.CanExecute(args, MainGrid.MainGrid);
        }
        #endregion

        #region AddCutPropertyCommand
        public ICommand AddCutPropertyCommand
        {
            get;
            private set;
        }

        private void ExecuteAddCutPropertyCommand(object args)
        {
            VALVARIACutPropertyVM cutPropVM = new VALVARIACutPropertyVM(ViewModel.PropertyGroups, ViewModel.CurrentUnits,
                ViewModel.CompList, false, _SelectedColumnIndex+1, 
                new VALVARIAComponentMap(ViewModel.UnityContainer));

            cutPropVM.ButtonContent = VALVARIABasicScreensResource.TextButtonAddToGrid;
            if (this.ViewModel.LastEditCutProperty == null)
            {
                cutPropVM.CutName = VALVARIABasicScreensResource.TextCutNameWholeCrude;
                cutPropVM.CutIBPString = VALVARIABasicScreensResource.TextIBP;
                cutPropVM.CutFBPString = VALVARIABasicScreensResource.TextFBP;
            }
            else
            {
                cutPropVM.CutName = ViewModel.LastEditCutProperty.CutName;
                cutPropVM.CutIBPString = ViewModel.LastEditCutProperty.CutIBPString;
                cutPropVM.CutFBPString = ViewModel.LastEditCutProperty.CutFBPString;
            }

            VALVARIACutPropertyDialog dlg = new VALVARIACutPropertyDialog(cutPropVM);
            dlg.Owner = ViewModel.shellApp.ActiveWindow as Window;
            dlg.ShowDialog();

            if (cutPropVM.SaveThisProp == false)
                return;

            Cursor currentCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                ViewModel.AddNewCutProperty(this._SelectedColumnIndex, cutPropVM);
                ViewModel.LastEditCutProperty = cutPropVM;
                ViewModel.BackupUserSettingOnOldColumns();
            }
            catch (Exception)
            {
            }
            finally
            {
                Mouse.OverrideCursor = currentCursor;
            }
        }

        private bool CanExecuteAddCutPropertyCommand(object args)
        {
            return true;
        }
        #endregion

        #region EditCutPropertyCommand
        public ICommand EditCutPropertyCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Edits the property of the remembered column in place, through the same dialog type that
        /// adds properties. A null property for that index ends the command with no dialog.
        /// </summary>
        private void ExecuteEditCutPropertyCommand(object args)
        {
            VALVARIACutPropertyVM prop = ViewModel.GetCutPropVM(_SelectedColumnIndex);
            if (prop == null)
                return;

            // The initial data is backed up, and both flags are cleared before the dialog opens,
            // so only this session's choices count afterwards.
            prop.BackupInitialData();
            prop.ButtonContent = VALVARIABasicScreensResource.TextButtonUpdate;
            prop.Changed = false;
            prop.SaveThisProp = false;

            VALVARIACutPropertyDialog dlg = new VALVARIACutPropertyDialog(prop);
            dlg.Owner = ViewModel.shellApp.ActiveWindow as Window;
            dlg.ShowDialog();

            // The dialog must leave both flags set. Saving without changes, or changing and then
            // cancelling, does nothing. The duplicate check runs through the view model's
            // HasDuplicatedPropertyVM command, with the answer in Result. True shows a message and
            // skips the update; a missing or non-bool Result counts as no duplicate.
            if (prop.SaveThisProp && prop.Changed)
            {
                VALVARIACommandGeneralResult e = new VALVARIACommandGeneralResult();
                e.Parameter = prop;
                ViewModel.RunCommand("HasDuplicatedPropertyVM", e);
                bool? result = e.Result as bool?;
                if (result != null && result.Value == true)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageShouSelectPropertyExist, VALVARIAShellResource.Shell_ProductName);
                }
                else
                {
                    // The wait cursor replaces any existing override, and the saved one is put
                    // back in finally, even when the update throws.
                    Cursor currentCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        ViewModel.UpdateCutProperty(this._SelectedColumnIndex, prop);
                        ViewModel.LastEditCutProperty = prop;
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
        }

        private bool CanExecuteEditCutPropertyCommand(object args)
        {
            return true;
        }
        #endregion

        #region RemoveCutPropertyOrDescriptionCommand
        public ICommand RemoveCutPropertyOrDescriptionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Passes the remembered display index to the view model's RemoveColumnInAssaysSummary
        /// command. No confirmation is asked here.
        /// </summary>
        private void ExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            ViewModel.RunCommand("RemoveColumnInAssaysSummary", _SelectedColumnIndex);
        }

        private bool CanExecuteRemoveCutPropertyOrDescriptionCommand(object args)
        {
            return true;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Only these six commands are re-queried after a selection change.
        /// </summary>
        private void RaiseExecuteCommandChanged()
        {
            (DeleteAssayCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (CopyAssayCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (ExportAssayCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (SelectedChangedCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (ExportPropertyTableToCSVCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (ExportPropertyTableToPIMSCSVFileCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }
        #endregion

        #region SelectedChangedCommand
        public ICommand SelectedChangedCommand
        {
            get;
            private set;
        }

        private void ExecuteSelectedChangedCommand(object args)
        {
        }

        /// <summary>
        /// Enabled when at least one assay is selected. ViewModel must be set, since it is read
        /// unguarded.
        /// </summary>
        private bool CanExecuteSelectedChangedCommand(object args)
        {
            if (ViewModel.SelectedAssays.Count > 0)
                return true;
            else
                return false;
        }
        #endregion

        #region SaveToLibraryCommand
        public ICommand SaveToLibraryCommand
        {
            get;
            private set;
        }

        private void ExecuteSaveToLibraryCommand(object args)
        {
            ViewModel.SendAssayToLibrary();
        }

        /// <summary>
        /// Blocked only by DisableCommand. Unlike the other assay commands, it needs no selection.
        /// </summary>
        private bool CanExecuteSaveToLibraryCommand(object args)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region DeleteAssayCommand
        public ICommand DeleteAssayCommand
        {
            get;
            private set;
        }

        private void ExecuteDeleteAssayCommand(object args)
        {
            ViewModel.DeleteAssays();
        }

        /// <summary>
        /// Three checks in order: DisableCommand must be false, CanDeleteAssays must be true, and
        /// at least one assay must be selected.
        /// </summary>
        private bool CanExecuteDeleteAssayCommand(object args)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }
            else if (!ViewModel.CanDeleteAssays())
                return false;

            return ViewModel.SelectedAssays.Count > 0;
        }
        #endregion

        #region CopyAssayCommand
        public ICommand CopyAssayCommand
        {
            get;
            private set;
        }

        private void ExecuteCopyAssayCommand(object args)
        {
            ViewModel.CopyAssays();
        }

        /// <summary>
        /// Enabled when DisableCommand is false and the selection is not empty.
        /// </summary>
        private bool CanExecuteCopyAssayCommand(object args)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }

            return ViewModel.SelectedAssays.Count > 0;
        }
        #endregion

        #region ExportAssayCommand
        public ICommand ExportAssayCommand
        {
            get;
            private set;
        }

        private void ExecuteExportAssayCommand(object args)
        {
            ViewModel.ExportAssays();
        }

        /// <summary>
        /// Same check as copying: DisableCommand false and at least one selected assay.
        /// </summary>
        private bool CanExecuteExportAssayCommand(object args)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }

            return ViewModel.SelectedAssays.Count > 0;
        }
        #endregion

        #region ExportPropertyTableToPIMSCSVFileCommand
        public ICommand ExportPropertyTableToPIMSCSVFileCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Same check as the other export commands: DisableCommand false and a non-empty selection.
        /// </summary>
        private bool CanExportPropertyTableToPIMSCSVFileCommand(object arg)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }

            return ViewModel.SelectedAssays.Count > 0;
        }

        /// <summary>
        /// Sends every TBP assay of the current case whose IsRefSYSSimEnv is false, each flagged by
        /// whether it is selected, not the selection alone. Example: TBP assays A, B and C with B
        /// selected give A false, B true, C false. A selected assay without TBP status is left out.
        /// </summary>
        private void ExecuteExportAssayToPIMSCSVFileCommand(object obj)
        {
            Dictionary<string, bool> selectedAssayNames = GetSelectedAssaysDicForCSV();
            VALVARIAUtility.ExportAssaysToPIMSCSVFile(selectedAssayNames, this.UnityContainer);
        }
        #endregion

        public ICommand ExportPropertyTableToPlusInpFileCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// Same check as the PIMS export: DisableCommand false and a non-empty selection.
        /// </summary>
        private bool CanExportPropertyTableToPlusInpFileCommand(object arg)
        {
            if (ViewModel.DisableCommand())
            {
                return false;
            }

            return ViewModel.SelectedAssays.Count > 0;
        }

        /// <summary>
        /// Resolves the Plus Inp view model registered under that name and passes it the selection
        /// through its ExportInp command. A null resolution skips the export.
        /// </summary>
        private void ExecuteExportPropertyTableToPlusInpFileCommand(object obj)
        {
            IValvariaViewModel InpViewModel = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAToPlusInpFileViewModel");
            if (InpViewModel != null)
                InpViewModel.RunCommand("ExportInp", ViewModel.SelectedAssays);
        }

        #region ExportAssayToCSVCommand
        public ICommand ExportPropertyTableToCSVCommand
        {
            get;
            private set;
        }

        private void ExecuteExportPropertyTableToCSVCommand(object args)
        {
            // Builds the same name-to-selected map as the PIMS export, so unselected TBP assays
            // are included with false.
            Dictionary<string, bool> selectedAssays = GetSelectedAssaysDicForCSV();
            // An empty dictionary means the case has no characterized assays, so nothing is
            // exported and the warning is shown.
            if (selectedAssays.Count == 0)
            {
                MessageBox.Show(VALVARIABasicScreensResource.MsgWarningOfExportAssaysToCSV, VALVARIAShellResource.Shell_ProductName);
                return;
            }

            VALVARIAUtility.ExportAssaysToCSVFiles(selectedAssays, UnityContainer, EventAggregator);
        }

        /// <summary>
        /// Keys come from GetCharacterizedAssayNameList, so they are sorted and limited to TBP
        /// assays of the document's current case whose IsRefSYSSimEnv is false. Each value says
        /// whether an assay of that name is selected. Names must be distinct, since Dictionary.Add
        /// throws on a repeated key.
        /// </summary>
        private Dictionary<string, bool> GetSelectedAssaysDicForCSV()
        {
            List<string> assayNames = this.GetCharacterizedAssayNameList();
            List<string> selectedAssayNames = new List<string>();

            foreach (var item in ViewModel.SelectedAssays)
            {
                selectedAssayNames.Add(item.Name);
            }

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (var item in assayNames)
            {
                if (selectedAssayNames.Contains(item))
                    result.Add(item, true);
                else
                    result.Add(item, false);
            }

            return result;
        }

        private Dictionary<string, bool> GetSelectedAssaysDicForInp()
        {
            List<string> selectedAssayNames = new List<string>();

            foreach (var item in ViewModel.SelectedAssays)
            {
                selectedAssayNames.Add(item.Name);
            }

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (var item in selectedAssayNames)
            {
                result.Add(item, true);
            }

            return result;
        }

        /// <summary>
        /// Forwards the args to the inner editor's ExecuteAddNewColumnCommand. This is what the Add
        /// property context-menu item runs.
        /// </summary>
        private void ExecuteAddNewColumnCommand(object args)
        {
            MainGrid.ExecuteAddNewColumnCommand(args);
        }

        /// <summary>
        /// The result is true whenever the case has any characterized assay, whatever is selected.
        /// The warning for a case without one is shown when the command runs, not on this check.
        /// </summary>
        private bool CanExecuteExportPropertyTableToCSVCommand(object args)
        {
            List<string> assayNames = this.GetCharacterizedAssayNameList();
            List<string> selectedAssayNames = new List<string>();

            foreach (var item in ViewModel.SelectedAssays)
            {
                selectedAssayNames.Add(item.Name);
            }

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (var item in assayNames)
            {
                if (selectedAssayNames.Contains(item))
                {
                    result.Add(item, true); 
                }
                else
                {
                    result.Add(item, false);
                }
            }

            if (result.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves the options from the container on each read. It returns Visible only in the
        /// UNIT run mode and Collapsed in every other mode.
        /// </summary>
        public Visibility ExportPropertyTableToCSVVisibility
        {
            get
            {
                IValvariaOptions valvariaOptionsObj = this.UnityContainer.Resolve<IValvariaOptions>();
                if (valvariaOptionsObj.RunMode == VALVARIARunMode.UNIT)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the case from the document in the container, not from ViewModel.Case, so the
        /// current case must exist. Keeps assays with TBP status whose IsRefSYSSimEnv is false,
        /// then sorts the names with the default string comparer. Exports use that order.
        /// </summary>
        private List<string> GetCharacterizedAssayNameList()
        {
            List<string> assayNames = new List<string>();
            IValvariaDocument valvariaDocument = this.UnityContainer.Resolve<IValvariaDocument>();
            IValvariaCase valvariaCase = valvariaDocument.GetCurrentCase();
            if (valvariaCase.Assays != null && valvariaCase.Assays.Count() != 0)
            {
                foreach (var assay in valvariaCase.Assays)
                {
                    if (assay.Description.Status == ValvariaAssayStatus.TBP && !assay.IsRefSYSSimEnv)
                    {
                        assayNames.Add(assay.Name);
                    }
                }
            }

            assayNames.Sort();
            return assayNames;
        }
        #endregion

        /// <summary>
        /// Never blocks the host from closing.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }
        /// <summary>
        /// The control is its own window content.
        /// </summary>
        public Control GetUI()
        {
            return this;
        }

        /// <summary>
        /// Host window used by the double-click path when DoubleClickForPopup is false. If it is
        /// left null, that path closes nothing.
        /// </summary>
        public GenericWindow ParentWindow
        {
            get;
            set;
        }
    }
}
