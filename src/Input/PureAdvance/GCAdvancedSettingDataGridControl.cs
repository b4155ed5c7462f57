/*
 * A grid editor that shows one composite editor over the cell being edited. It refreshes that
 * editor from the view model and from the row's data tag before attaching it. When the editor is
 * hidden, it takes the cell back out of edit mode. Clicking the row header of a newly added row
 * starts editing that row's first cell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Columns;
using BelneLia.TorroRex.Helper;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.BasicScreens.ViewModel;
using BelneLia.TorroRex.Utility.AppDialogForm;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Data;

namespace BelneLia.TorroRex.BasicScreens.Input.PureAdvance
{
    public class GCAdvancedSettingDataGridControl : VALVARIACompositeEditorControl
    {
        public GCAdvancedSettingDataGridControl()
        {
            // The editor lookup in MainGrid_RequestAdorningEditor uses this same key.
            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());
            MainGrid.ShowLastRowAsNewlyAdded = true;

            // A Preview (tunneling) handler runs before child elements handle the mouse-up.
            MainGrid.PreviewMouseLeftButtonUp += 
                new MouseButtonEventHandler(MainGrid_PreviewMouseLeftButtonUp);
        }
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null)
            {
                return;
            } 
            var currentCell = grid.CurrentCell;
            // Each early return leaves e.AdorningEditor untouched. The column at display index 0
            // never gets this editor.
            if (currentCell.Row == null || currentCell.Data == null || currentCell.Column.DisplayIndex == 0)
            {
                return;
            }
            GridControlCell cell = grid.CurrentCell.Data.HostControl;
            // The editor is attached only to a cell that is already in edit mode.
            if (cell == null || cell.IsInEditMode == false)
            {
                return;
            }
            // The tag is read from the cell named in the event arguments, not from
            // grid.CurrentCell.
            VALVARIADataTag dataTag = VALVARIAGridCellHelp.GetTagFromRow(e.AdornedCell);
            if (dataTag == null)
            {
                return;
            }
            var CurrentCompositeControl = GetCompositeControl("ComponentControl");
            if (CurrentCompositeControl != null)
            {
                // Reset runs first, so the control already holds the current view model's map,
                // lists, case and filter when InitializeControl receives the tag.
                ResetComponentControl(CurrentCompositeControl as VALVARIAComponentControl);
                CurrentCompositeControl.InitializeControl(dataTag);
                e.AdorningEditor = CurrentCompositeControl as Control;
                CurrentCompositeControl.AdorningCell = cell;
            }
            else
            {
                // With no editor registered under the key, any visible editor is hidden and none
                // is offered.
                AdorningEditorManager.HideEditor();
                e.AdorningEditor = null;
            }
        }

        /// <summary>
        /// A null control is a no-op. If the view model is not a PureAdvancedSettingViewModel, the
        /// control keeps whatever values it already had.
        /// </summary>
        protected void ResetComponentControl(VALVARIAComponentControl control)
        {
            if (control == null)
            {
                return;
            }
            var viewModel = ViewModel as PureAdvancedSettingViewModel;
            if (viewModel != null)
            {
                // A new component map is built on every call from the view model's container.
                control.ComponentMap = new VALVARIAComponentMap(viewModel.UnityContainer);
                control.GroupList = viewModel.ComponentGroup;
                control.ComponentList = viewModel.ComponentList;
                control.CurrentCase = viewModel.Case;
                // The 'as' cast gives null when the view model does not implement IItemFilter.
                control.ItemFilter = ViewModel as IItemFilter;
            }
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            // With no cell in the event, nothing happens. Otherwise isCommitChange is passed
            // straight to EndEditModeIfPossible.
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }

        }
        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl control = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow row = control.DataContext as BindingDataRow;
                // Only rows flagged IsNewlyAdded react. Clicks on other rows' headers do nothing.
                if (row !=null && row.IsNewlyAdded)
                {
                    // Ensures row[0] is read only when the table has at least one column.
                    if (row.DataTable.Columns.Count > 0)
                    {
                        IDataCell cell = row[0];
                        if (cell !=null && cell.HostControl !=null && !cell.HostControl.IsInEditMode)
                        {
                            // Focus moves to the cell before edit mode is requested.
                            cell.HostControl.Focus();
                            cell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }
    }
}
