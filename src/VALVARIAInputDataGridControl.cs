using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
    /// The input summary grid of an assay's input (VALVARIAInputModel): add a cut, remove cuts or
    /// properties, clear cells, paste and check values.
    /// </summary>
    public class VALVARIAInputDataGridControl : VALVARIAInputSummaryControl
    {
        #region Constructor

        /// <summary>
        /// Sets up the commands and the grid's events.
        /// </summary>
        public VALVARIAInputDataGridControl()
        {
            AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand, CanExecuteAddNewColumnCommand);
            RemoveCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand, CanExecuteRemoveCutCommand);
            RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand, CanExecuteRemovePropertyCommand);
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));

            MainGrid.ShowLastRowAsNewlyAdded = true;
            MainGrid.AllowRecordFiltering = false;
            MainGrid.CellPasting += MainGrid_CellPasting;
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
        }

        #endregion

        #region View model

        /// <summary>
        /// A new input view model builds its table and the columns get their headers.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIAInputModel model = newValue as VALVARIAInputModel;
            if (model == null) return;
            model.BuildData();
            SetColumnsTemplate();
        }

        /// <summary>
        /// A new table gets its column headers.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Rebuilds the table after properties were added to or removed from the program,
        /// keeping the column widths, as a change of the unit set does.
        /// </summary>
        public void OnAddRemoveUserProperty()
        {
            UpdateGlobalUnitSet();
        }

        /// <summary>
        /// Rebuilds the table in the case's new unit set, keeping the column widths.
        /// </summary>
        public void UpdateGlobalUnitSet()
        {
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
            if (model == null) return;
            BackupColumnWidth();
            model.ColumnWidthSetting = ColumnWidthSetting;
            model.BuildData();
            RestoreColumnWidth();
        }

        /// <summary>
        /// Fills the template's input cuts (names, and bounds in SI where set) and input
        /// property names from the assay's "Input" table. Without that table the lists are
        /// not touched.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
            IValvariaPropertiesForCutsTable table = (model == null) ? null : model.ComponentsTable;
            if (table == null) return;
            st.InputCuts = VALVARIASerializableCut.FromCuts(table.Cuts.Cuts);
            // The names the grid's last row takes, one per row shown.
            st.InputProperties = new List<string>();
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
            {
                if (instance == null || instance.Property == null) continue;
                st.InputProperties.Add(instance.Property.Name);
            }
        }

        /// <summary>
        /// Gives the add-cut, cut and property columns their header templates, when the
        /// application has them.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            if (MainGrid.DataSource == null) return;
            foreach (DataColumn column in MainGrid.DataSource.Columns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                if (tag == null) continue;
                if (tag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                    column.HeaderContentTemplate = TryFindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                    column.HeaderContentTemplate = TryFindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                    column.HeaderContentTemplate = TryFindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Adds a cut.
        /// </summary>
        private void ExecuteAddNewColumnCommand(object args)
        {
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
            if (model == null) return;
            BackupColumnWidth();
            model.ColumnWidthSetting = ColumnWidthSetting;
            model.AddNewCut(VALVARIABasicScreensResource.TextNewCut);
        }

        /// <summary>
        /// Whether a cut may be added.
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
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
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
        /// Removes the property instances in the list.
        /// </summary>
        private void ExecuteRemovePropertyCommand(object args)
        {
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
            List<object> instances = args as List<object>;
            if (model == null || instances == null) return;
            foreach (IValvariaPropertyInstance instance in instances.OfType<IValvariaPropertyInstance>())
            {
                model.RemoveComponent(instance);
            }
        }

        /// <summary>
        /// Whether properties may be removed.
        /// </summary>
        public virtual bool CanExecuteRemovePropertyCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Clears the selected cells, property names excepted.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DataCellInfo cell in MainGrid.SelectedCells)
            {
                VALVARIADataTag tag = cell.Column == null ? null : cell.Column.Tag as VALVARIADataTag;
                if (tag == null || tag.DataType == VALVARIADataColumnType.PropertyNormal || cell.Data == null || cell.Data.IsReadOnly) continue;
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
        /// Offers removing the chosen properties (rows) and cuts (columns).
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if (MainGrid.DataSource == null || MainGrid.DataSource.Columns.Count <= 1) return;
            GenericContextMenuBuilder builder = new GenericContextMenuBuilder();
            builder.RemoveEntireRowCommand = RemovePropertyCommand;
            builder.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveProperty;
            builder.RemoveEntireColumnCommand = RemoveCutCommand;
            builder.RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut;
            builder.GetCmdParamForRemoveEntireRow = VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc;
            builder.GetCmdParamForRemoveEntireClm = VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc;
            builder.BuildMainGridDefaultContextMenu(sender, e);
        }

        #endregion

        #region Paste and validation

        /// <summary>
        /// A pasted value is taken by a cell that is not read-only.
        /// </summary>
        public virtual void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            e.Result = e.Cell != null && !e.Cell.IsReadOnly;
        }

        /// <summary>
        /// A value must be a number or empty; a property name typed into the last row must be a
        /// property of the program.
        /// </summary>
        protected virtual void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
            if (model == null || e.Cell == null || e.Cell.Column == null) return;
            VALVARIADataTag columnTag = e.Cell.Column.Tag as VALVARIADataTag;
            string text = e.Value == null ? string.Empty : e.Value.ToString();
            if (columnTag != null && columnTag.DataType == VALVARIADataColumnType.PropertyNormal)
            {
                VALVARIADataTag rowTag = VALVARIAGridCellHelp.GetTagFromRow(e.Cell);
                if (rowTag != null && rowTag.DataType == VALVARIADataColumnType.Empty)
                {
                    IValvariaPropertyList list = model.UnityContainer.Resolve<IValvariaPropertyList>();
                    e.Result = list != null && list.Find(text) != null;
                }
                return;
            }
            double number;
            VALVARIADataTag tempRowTag = VALVARIAGridCellHelp.GetTagFromRow(e.Cell);
            if (tempRowTag != null && tempRowTag.DataType == VALVARIADataColumnType.TemperatureEditRow)
            {
                e.Result = string.IsNullOrEmpty(text) || VALVARIAGetValueUtility.getPropertyValueFromsValue(text, out number);
                return;
            }
            e.Result = string.IsNullOrEmpty(text) || double.TryParse(text, out number);
        }

        #endregion
    }
}
