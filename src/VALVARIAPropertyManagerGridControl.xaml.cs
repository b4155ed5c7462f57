/*
 * Provides the grid editor that lists properties from a VALVARIAPropertyManagerViewModel. The
 * constructor binds MainGrid's data source to ViewModel.Table, turns on record filtering and
 * refuses cut. Assigning a non-null view model calls BuildData and subscribes to
 * ResynchronizeGridFilterEvent, so column filter visibility is synced again after each rebuild and
 * once on Loaded. Double-clicking a cell in the property name column opens the detail editor
 * through EditPropertyDetailData. The cell context menu gains Delete user property, Edit Method
 * and Add Method items, each carrying the row's VALVARIAPropertyData and forwarding it to the view
 * model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UIExtend;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.ServiceLayer;
using BelneLia.TorroRex.Analytics;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAPropertyManagerGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPropertyManagerGridControl()
            : base()
        {
            // The binding source is this control with a path through ViewModel, so the grid's data
            // source is resolved from the assigned view model instead of being set directly.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table"),
            });
            InitializeCommands();
            this.Loaded += new RoutedEventHandler(GridControl_Loaded);
            this.MainGrid.AllowRecordFiltering = true;
            this.MainGrid.FilterHeaderVisibility = Visibility.Visible;
            this.MainGrid.MouseDoubleClick += new MouseButtonEventHandler(MainGrid_MouseDoubleClick);
            this.MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            this.MainGrid.CanCutChecking += MainGrid_CanCutChecking;
        }

        /// <summary>
        /// Sets CanCut to false on every check, so cut is never allowed in this grid.
        /// </summary>
        void MainGrid_CanCutChecking(object sender, GridControls.EventArgs.GridControlCanCutEventArgs e)
        {
            e.CanCut = false;
        }

        private void InitializeCommands()
        {
            this.RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);

            this.AddMethodCommand = new DelegateCommand<object>(ExecuteAddMethodCommand, CanExecuteAddMethodCommand);
            this.EditMethodCommand = new DelegateCommand<object>(ExecuteEditMethodCommand, CanExecuteEditMethodCommand);
        }

        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            // Assumes the cell's DataContext is a BindingDataRow whose DataItem is a
            // VALVARIADataRecord tagged with the property.
            if (e.IsOpenFromGridCell)
            {

                BindingDataRow row = e.SourceCell.DataContext as BindingDataRow;
                VALVARIADataRecord dataRecord = row.DataItem as VALVARIADataRecord;
                VALVARIAPropertyData propData = dataRecord.Tag as VALVARIAPropertyData;
                // Each item carries the clicked row's property as CommandParameter, so both
                // CanExecute and Execute receive that property.
                var removeUserPropertyMenu = new MenuItem
                {
                    Command = RemovePropertyCommand,
                    CommandTarget = this,
                    CommandParameter = propData,
                    Header = "Delete user property",
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                (RemovePropertyCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
                // Delete is inserted at index 0 so it appears above the default items, while the
                // two method items are appended at the end. Raising CanExecuteChanged right after
                // creating each item makes the menu query the predicate for this row's property.
                e.DefaultContextMenu.Items.Insert(0, removeUserPropertyMenu);

                var editMethodMenu = new MenuItem
                {
                    Command = this.EditMethodCommand,
                    CommandTarget = this,
                    CommandParameter = propData,
                    Header = "Edit Method",
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                (EditMethodCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
                e.DefaultContextMenu.Items.Add(editMethodMenu);

                e.DefaultContextMenu.Items.Add(new MenuItem
                {
                    Command = this.AddMethodCommand,
                    CommandTarget = this,
                    CommandParameter = propData,
                    Header = "Add Method",
                    HorizontalAlignment = HorizontalAlignment.Left
                });
         
            }
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// Subscribed in OnViewModelChanged; filter visibility must be synced again after the view
        /// model rebuilds its table.
        /// </summary>
        private void OnDataTableRebuild(object sender, System.EventArgs args)
        {
          
            //Need to setup filter again
            this.MainGrid.SyncColumnsFilterVisibility();
        }


        /// <summary>
        /// Opens the detail editor only when the click hit a cell, the current cell's column header
        /// text is exactly TextPropertyName, and the row has a Tag. Any other double-click returns
        /// with no effect.
        /// </summary>
        private void MainGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == null || !(e.OriginalSource is GridControlCell))
                return;
            GridControl gridControl = sender as GridControl;
            if (gridControl == null)
                return;
            IDataCell currentCell = gridControl.CurrentCell;
            if (currentCell == null || currentCell.Column == null)
                return;
            // The header is compared with the localized resource text, so a header that is not a
            // string, or that differs in any character, is ignored.
            if (string.IsNullOrEmpty(currentCell.Column.Header as string) || !currentCell.Column.Header.Equals(VALVARIABasicScreensResource.TextPropertyName))
                return;
            if (currentCell.Row == null || currentCell.Row.Tag == null)
                return;
            VALVARIAPropertyManagerViewModel viewModel = ViewModel as VALVARIAPropertyManagerViewModel;
            viewModel.EditPropertyDetailData(currentCell.Row.Tag as VALVARIAPropertyData);
        }

        /// <summary>
        /// Each non-null view model assigned here gets BuildData called and this control added as a
        /// handler of its resync event.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIAPropertyManagerViewModel vm = newValue as VALVARIAPropertyManagerViewModel;
                vm.BuildData();
                vm.ResynchronizeGridFilterEvent += OnDataTableRebuild;
               
            }
        }
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            //No code required here     
        }

        /// <summary>
        /// Hides the adorning editor first, then ends edit mode on the adorning cell, committing or
        /// discarding the edit according to isCommitChange.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            AdorningEditorManager.HideEditor();

            if (e.AdorningCell != null)
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
        }

        #region Remove Property Command

        private void ExecuteRemovePropertyCommand(object args)
        {
            VALVARIAPropertyData p = args as VALVARIAPropertyData;
            if (p != null)
                (ViewModel as VALVARIAPropertyManagerViewModel).RemoveProperty(p);
        }

        /// <summary>
        /// Only formula properties can be removed; a null argument or a non-formula property gives
        /// false, which disables the menu item.
        /// </summary>
        private bool CanExecuteRemovePropertyCommand(object args)
        {
            VALVARIAPropertyData p = args as VALVARIAPropertyData;
            if (p != null)
            {
                if (p.IsFormulaProp)
                    return true;
            }
            return false;
        }
        #endregion

        #region Add Method Command
        public ICommand AddMethodCommand { get; set; }

        private void ExecuteAddMethodCommand(object args)
        {
            VALVARIAPropertyData p = args as VALVARIAPropertyData;
            if (p != null)
                (ViewModel as VALVARIAPropertyManagerViewModel).AddMethod(p);
        }

        /// <summary>
        /// Always returns true, so Add Method is always enabled; Execute ignores arguments that are
        /// not a VALVARIAPropertyData.
        /// </summary>
        private bool CanExecuteAddMethodCommand(object args)
        {
            return true;
        }
        #endregion

        #region Edit Method Command
        public ICommand EditMethodCommand { get; set; }

        private void ExecuteEditMethodCommand(object args)
        {
            VALVARIAPropertyData p = args as VALVARIAPropertyData;
            if (p != null)
            {
                (ViewModel as VALVARIAPropertyManagerViewModel).EditMethod(p, false);

            }
        }

        /// <summary>
        /// Edit Method is enabled only when GroupDisplayName equals "Index" in an exact,
        /// case-sensitive comparison; a null argument gives false.
        /// </summary>
        private bool CanExecuteEditMethodCommand(object args)
        {
            VALVARIAPropertyData p = args as VALVARIAPropertyData;
            if (p != null && p.GroupDisplayName.Equals("Index"))
            {
                return true;

            }
            return false;

        }

        #endregion


    }

}
