using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The distillation grid of an assay's input (VALVARIADistillationViewModel): add cuts through
    /// the add-cuts dialog, remove cuts or yields, insert a row for a new yield, copy the input
    /// cuts, clear cells and check values.
    /// </summary>
    public class VALVARIADistillationDataGridControl : VALVARIABasicDistillationGridControl
    {
        #region Constructor

        /// <summary>
        /// Sets up the commands and the grid's events.
        /// </summary>
        public VALVARIADistillationDataGridControl()
        {
            AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand, CanExecuteAddNewColumnCommand);
            RemoveCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand, CanExecuteRemoveCutCommand);
            RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);
            InsertPropertyCommand = new DelegateCommand<object>(ExecuteInsertPropertyCommand, CanExecuteInsertPropertyCommand);
            SyncCutCommand = new DelegateCommand<object>(ExecuteSyncCutCommand, CanExecuteSyncCutCommand);
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));

            MainGrid.AllowRecordFiltering = false;
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The command that inserts a row for a new yield.
        /// </summary>
        public ICommand InsertPropertyCommand { get; set; }

        /// <summary>
        /// The command that copies the input cuts into the distillation table.
        /// </summary>
        public ICommand SyncCutCommand { get; set; }

        #endregion

        #region View model

        /// <summary>
        /// A new distillation view model builds its table.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIADistillationViewModel model = newValue as VALVARIADistillationViewModel;
            if (model == null) return;
            model.BuildData();
            SetColumnsTemplate();
        }

        /// <summary>
        /// Fills the template's distillation cuts (names, and bounds in SI where set) from the
        /// assay's distillation table. Without that table the list is not touched.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            VALVARIABasicDistillationViewModel model = ViewModel as VALVARIABasicDistillationViewModel;
            IValvariaPropertiesForCutsTable table = (model == null) ? null : model.DistillationTable;
            if (table == null) return;
            st.DistillationCuts = VALVARIASerializableCut.FromCuts(table.Cuts.Cuts);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens the add-cuts dialog and adds the cuts checked there.
        /// </summary>
        private void ExecuteAddNewColumnCommand(object args)
        {
            VALVARIADistillationViewModel model = ViewModel as VALVARIADistillationViewModel;
            if (model == null) return;
            BackupColumnWidth();
            model.ColumnWidthSetting = ColumnWidthSetting;
            model.AddNewCut(VALVARIABasicScreensResource.TextNewCut);
        }

        /// <summary>
        /// Whether cuts may be added.
        /// </summary>
        public virtual bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes the cuts in the list, each the view model lets go; a refusal's reason is shown.
        /// </summary>
        private void ExecuteRemoveCutCommand(object args)
        {
            VALVARIADistillationViewModel model = ViewModel as VALVARIADistillationViewModel;
            List<object> cuts = args as List<object>;
            if (model == null || cuts == null) return;
            foreach (IValvariaCutDescription cut in cuts.OfType<IValvariaCutDescription>())
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult() { Parameter = cut };
                if (model.CanRunCommand("RemoveCut", result))
                    model.RemoveCut(cut);
                else if (result.Result != null)
                    VALVARIAMessageService.HandleMessage(result.Result.ToString());
            }
        }

        /// <summary>
        /// Whether cuts may be removed.
        /// </summary>
        public virtual bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Removes the yields of the chosen rows.
        /// </summary>
        private void ExecuteRemovePropertyCommand(object args)
        {
            VALVARIADistillationViewModel model = ViewModel as VALVARIADistillationViewModel;
            if (model == null || MainGrid.DataSource == null) return;
            List<int> rows = MainGrid.SelectedRows.Select(r => MainGrid.DataSource.Rows.IndexOf(r)).ToList();
            rows.AddRange(MainGrid.SelectedCells.Where(c => c.Row != null).Select(c => MainGrid.DataSource.Rows.IndexOf(c.Row)));
            // From the bottom up, so that removing a row leaves the indexes above it valid.
            foreach (int row in rows.Where(r => r >= 0).Distinct().OrderByDescending(r => r))
            {
                model.RunCommand("RemoveProperty", new VALVARIATableEditData() { RowIndex = row });
            }
        }

        /// <summary>
        /// Whether yields may be removed.
        /// </summary>
        public virtual bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Adds a row for typing a new yield.
        /// </summary>
        private void ExecuteInsertPropertyCommand(object args)
        {
            if (ViewModel != null) ViewModel.RunCommand("InsertBlankRow", 1);
        }

        /// <summary>
        /// Whether a row may be inserted.
        /// </summary>
        public virtual bool CanExecuteInsertPropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Copies the input cuts into the distillation table.
        /// </summary>
        private void ExecuteSyncCutCommand(object args)
        {
            VALVARIADistillationViewModel model = ViewModel as VALVARIADistillationViewModel;
            if (model != null) model.DistillationSyncCut();
        }

        /// <summary>
        /// Whether the input cuts may be copied.
        /// </summary>
        public virtual bool CanExecuteSyncCutCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Clears the selected cells, the percent labels and read-only cells excepted.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DataCellInfo cell in MainGrid.SelectedCells)
            {
                if (cell.Column == null || cell.Column.DisplayIndex == 0 || cell.Data == null || cell.Data.IsReadOnly) continue;
                cell.Data.Value = null;
            }
        }

        /// <summary>
        /// Whether Delete may clear cells.
        /// </summary>
        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Offers removing the chosen yields (rows) and cuts (columns) and inserting a row.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if (MainGrid.DataSource == null || MainGrid.DataSource.Columns.Count <= 1) return;
            GenericContextMenuBuilder builder = new GenericContextMenuBuilder();
            builder.RemoveEntireRowCommand = RemovePropertyCommand;
            builder.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveProperty;
            builder.RemoveEntireColumnCommand = RemoveCutCommand;
            builder.RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut;
            builder.InsertEntireRowCommand = InsertPropertyCommand;
            builder.InsertEntireRowHeader = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent;
            builder.GetCmdParamForRemoveEntireRow = VALVARIAUtility.GetCmdParamForRemoveEntireRowFuncInDistillationGrid;
            builder.GetCmdParamForRemoveEntireClm = VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc;
            builder.BuildMainGridDefaultContextMenu(sender, e);
        }

        #endregion

        #region Validation

        /// <summary>
        /// A cut value or percent must be a number or empty; the curve type, basis and unit rows
        /// take their lists' texts.
        /// </summary>
        protected virtual void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (e.Cell == null) return;
            string text = e.Value == null ? string.Empty : e.Value.ToString();
            if (e.Cell.ItemsSource != null)
            {
                e.Result = e.Cell.ItemsSource.Cast<object>().Any(i => string.Equals(i == null ? null : i.ToString(), text));
                return;
            }
            if (e.Cell.ValueType != DataRow.DoubleType) return;
            double number;
            e.Result = string.IsNullOrEmpty(text) || double.TryParse(text.Replace("%", string.Empty), out number);
        }

        #endregion
    }
}
