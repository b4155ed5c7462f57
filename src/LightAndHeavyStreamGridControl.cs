using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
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
    /// The grid of the light and heavy streams (LightAndHeavyStreamViewModel): the header
    /// templates of its columns, its context menu (remove a cut, a distillation percent, a
    /// property or a component, insert a distillation percent), the add-cut column, the property
    /// picker of the property rows, deleting values, pasting and dragging columns. Every change
    /// goes to the view model's commands.
    /// </summary>
    public class LightAndHeavyStreamGridControl : VALVARIACompositeEditorControl
    {
        #region Constructor

        /// <summary>
        /// A grid with its templates, commands and context menu.
        /// </summary>
        public LightAndHeavyStreamGridControl()
        {
            Resources.Add("AddNewColumnHeaderTemplate", CreateAddNewColumnTemplate());
            Resources.Add("TemperatureDataColumnHeaderTemplate", CreateHeaderTemplate(typeof(TemperatureDataColumnHeader)));
            Resources.Add("TemperatureColumnHeaderTemplate", CreateHeaderTemplate(typeof(TemperatureColumnHeader)));
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });

            AddNewColumnCommand = new DelegateCommand<object>(ExecuteAddNewColumnCommand);
            RemoveCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand);
            RemovePropertyCommand = new DelegateCommand<object>(ExecuteRemovePropertyCommand);
            RemoveDistillationPercentCommand = new DelegateCommand<object>(ExecuteRemoveDistillationPercentCommand);
            RemoveComponentCommand = new DelegateCommand<object>(ExecuteRemoveComponentCommand);
            InsertDistillationPercentCommand = new DelegateCommand<object>(ExecuteInsertDistillationPercentCommand);
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));

            _contextMenuBuilder = new BackBlendingContextMenuBuilder()
            {
                RemoveEntireColumnCommand = RemoveCutCommand,
                RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut,
                GetCmdParamForRemoveEntireClm = GetSelectedCuts,
                InsertEntireRowCommand = InsertDistillationPercentCommand,
                InsertEntireRowHeader = VALVARIABasicScreensResource.MenuItem_InsertDistillationPercent,
                GetCmdParamForInsertEntireRow = GetSelectedPercent,
                RemoveDistillationPercentCommand = RemoveDistillationPercentCommand,
                RemoveDistillationPercentColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveDistillationPercent,
                GetCmdParamForRemoveDistillationPercent = GetSelectedPercent,
                RemoveInputPropertyCommnad = RemovePropertyCommand,
                RemoveInputPropertyColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCutPropertyOrDescription,
                GetCmdParamForRemoveInputProperty = GetSelectedProperty,
                RemoveComponentCommand = RemoveComponentCommand,
                RemoveComponentColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveComponent,
                GetCmdParamForRemoveComponent = GetSelectedComponent
            };
            MainGrid.DefaultContextMenuOpening += _contextMenuBuilder.BuildMainGridDefaultContextMenu;
            MainGrid.DataPasting += MainGrid_DataPasting;
            MainGrid.CellPasting += MainGrid_CellPasting;
            MainGrid.DataPasteCompleted += MainGrid_DataPasteCompleted;
            MainGrid.ColumnDragCompleted += MainGrid_ColumnDragCompleted;
        }

        #endregion

        #region Members

        private readonly BackBlendingContextMenuBuilder _contextMenuBuilder;

        /// <summary>
        /// Removes the selected distillation percents.
        /// </summary>
        public ICommand RemoveDistillationPercentCommand { get; set; }

        /// <summary>
        /// Removes the selected components.
        /// </summary>
        public ICommand RemoveComponentCommand { get; set; }

        /// <summary>
        /// Puts a blank distillation row before the selected one.
        /// </summary>
        public ICommand InsertDistillationPercentCommand { get; set; }

        #endregion

        #region Templates

        private DataTemplate CreateAddNewColumnTemplate()
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, VALVARIABasicScreensResource.TextNewCut);
            button.SetValue(Button.CommandProperty, AddNewColumnCommandProxy.Instance);
            button.SetValue(Button.CommandParameterProperty, this);
            return new DataTemplate() { VisualTree = button };
        }

        private static DataTemplate CreateHeaderTemplate(System.Type headerType)
        {
            return new DataTemplate() { VisualTree = new FrameworkElementFactory(headerType) };
        }

        /// <summary>
        /// The add-cut button of a template runs the add command of the grid it is given.
        /// </summary>
        private sealed class AddNewColumnCommandProxy : ICommand
        {
            public static readonly AddNewColumnCommandProxy Instance = new AddNewColumnCommandProxy();

            public event System.EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return parameter is LightAndHeavyStreamGridControl;
            }

            public void Execute(object parameter)
            {
                LightAndHeavyStreamGridControl grid = parameter as LightAndHeavyStreamGridControl;
                if (grid != null && grid.AddNewColumnCommand != null)
                    grid.AddNewColumnCommand.Execute(null);
            }
        }

        /// <summary>
        /// Sets each column's header template from its tag: the row labels, a cut, the add column.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            DataTable dataTable = MainGrid.DataSource;
            if (dataTable == null)
                return;
            foreach (DataColumn column in dataTable.Columns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                if (tag == null)
                    continue;
                if (tag.DataType == VALVARIADataColumnType.AddNewColumn)
                    column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.PropertyColumn)
                    column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.HeaderColumn)
                    column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
            }
        }

        /// <summary>
        /// A new data source brings new columns, which need their templates.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// The view model's grid is built when it is given to the grid.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue == null)
                return;
            newValue.BuildData();
            SetColumnsTemplate();
            LightAndHeavyStreamViewModel viewModel = newValue as LightAndHeavyStreamViewModel;
            if (viewModel != null)
            {
                FillPropertyPicker(GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl, viewModel);
            }
        }

        /// <summary>
        /// Gives a stream grid's property picker the view model's case, components and the
        /// properties it may offer; a missing picker is left alone.
        /// </summary>
        internal static void FillPropertyPicker(VALVARIAPropertyParameterControl parameterControl, LightAndHeavyStreamViewModel viewModel)
        {
            if (parameterControl != null)
            {
                parameterControl.ComponentMap = new VALVARIAComponentMap(viewModel.UnityContainer);
                parameterControl.CurrentCase = viewModel.Case;
                parameterControl.PropertyFilter = viewModel.PropFilter;
                parameterControl.DispContext = viewModel.DispContext;
                parameterControl.AvailableProperties = viewModel.GetAvailableProperties();
                parameterControl.ComponentList = viewModel.GetComponentList();
            }
        }

        /// <summary>
        /// The name cell of a property row, or of the blank row that adds one, being edited gets
        /// the property picker, as in the heavy streams grid.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null || e.AdornedCell == null || grid.CurrentCell.Data == null)
                return;
            GridControlCell gridControlCell = grid.CurrentCell.Data.HostControl;
            if (!gridControlCell.IsInEditMode || !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.HeaderColumn))
                return;
            VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
            if (tag != null && (VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.DistillationInputProperty) || VALVARIAGridCellHelp.IsCellRowType(e.AdornedCell, VALVARIADataColumnType.Blank)))
            {
                IValvariaCompositeControl propertyControl = GetCompositeControl("ParameterControl");
                propertyControl.InitializeControl(tag);
                e.AdorningEditor = propertyControl as Control;
                propertyControl.AdorningCell = gridControlCell;
            }
        }

        /// <summary>
        /// The zoom of the screen scales the grid.
        /// </summary>
        public void OnZoomChanged(double oldValue, double newValue)
        {
            MainGrid.LayoutTransform = new System.Windows.Media.ScaleTransform(newValue, newValue);
        }

        /// <summary>
        /// A user property was added or removed: the grid is built again.
        /// </summary>
        public void OnAddRemoveUserProperty()
        {
            if (ViewModel == null)
                return;
            ViewModel.BuildData();
            SetColumnsTemplate();
        }

        #endregion

        #region Commands

        private void ExecuteAddNewColumnCommand(object args)
        {
            if (ViewModel == null)
                return;
            BackupColumnWidth();
            (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = ColumnWidthSetting;
            ViewModel.RunCommand("AddNewCut", new VALVARIACommandGeneralResult() { Parameter = VALVARIABasicScreensResource.TextNewCut });
            SetColumnsTemplate();
        }

        private void ExecuteRemoveCutCommand(object args)
        {
            foreach (object item in AsList(args))
            {
                if (item is IValvariaCutDescription)
                    ViewModel.RunCommand("RemoveCut", item);
            }
            SetColumnsTemplate();
        }

        private void ExecuteRemovePropertyCommand(object args)
        {
            foreach (object item in AsList(args))
            {
                if (item is IValvariaPropertyInstance)
                    ViewModel.RunCommand("RemoveProperty", new VALVARIACommandGeneralResult() { Parameter = item });
            }
        }

        private void ExecuteRemoveDistillationPercentCommand(object args)
        {
            foreach (object item in AsList(args))
                ViewModel.RunCommand("RemoveDistillationYield", new VALVARIACommandGeneralResult() { Parameter = item as string });
        }

        private void ExecuteRemoveComponentCommand(object args)
        {
            foreach (object item in AsList(args))
            {
                if (item is IValvariaPropertyInstance)
                    ViewModel.RunCommand("RemoveComponent", item);
            }
        }

        private void ExecuteInsertDistillationPercentCommand(object args)
        {
            List<object> items = AsList(args);
            ViewModel.RunCommand("InsertBlankRow", new VALVARIACommandGeneralResult() { Parameter = items.Count > 0 ? items[0] as string : string.Empty });
        }

        private static List<object> AsList(object args)
        {
            return args as List<object> ?? new List<object>();
        }

        /// <summary>
        /// Empties the selected cells; the row labels stay. A cut left without its yield is
        /// reported.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            List<VALVARIADataTag> emptied = new List<VALVARIADataTag>();
            foreach (DataCellInfo info in MainGrid.SelectedCells)
            {
                VALVARIADataTag tag = info.Column.Tag as VALVARIADataTag;
                if (tag == null || tag.DataType != VALVARIADataColumnType.PropertyColumn || info.Data == null || info.Data.IsReadOnly)
                    continue;
                info.Data.Value = null;
                if (!emptied.Contains(tag))
                    emptied.Add(tag);
            }
            foreach (VALVARIADataTag tag in emptied)
            {
                string message = CheckYield(tag);
                if (!string.IsNullOrEmpty(message))
                    VALVARIAMessageService.HandleMessage(message);
            }
        }

        /// <summary>
        /// Deleting values is allowed on the input grid.
        /// </summary>
        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Context menu parameters

        /// <summary>
        /// The cuts of the selected columns.
        /// </summary>
        private bool GetSelectedCuts(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            List<object> cuts = new List<object>();
            foreach (DataColumn column in MainGrid.SelectedColumns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                if (tag != null && tag.CutDescription != null)
                    cuts.Add(tag.CutDescription);
            }
            param = cuts;
            return cuts.Count > 0;
        }

        /// <summary>
        /// The percents (as shown, or a blank row's key) of the selected distillation rows.
        /// </summary>
        private bool GetSelectedPercent(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            return GetSelectedRowValues(VALVARIADataColumnType.DistilationPctValue, t => t.CustomizedObject == null ? null : t.CustomizedObject.ToString(), out param);
        }

        /// <summary>
        /// The property instances of the selected property rows.
        /// </summary>
        private bool GetSelectedProperty(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            return GetSelectedRowValues(VALVARIADataColumnType.DistillationInputProperty, t => t.PropertyInstance, out param);
        }

        /// <summary>
        /// The composition instances of the selected component rows.
        /// </summary>
        private bool GetSelectedComponent(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            return GetSelectedRowValues(VALVARIADataColumnType.ComponentName, t => t.PropertyInstance, out param);
        }

        /// <summary>
        /// The values (those not null) that valueOf takes from the selected rows of that type;
        /// whether there is any.
        /// </summary>
        private bool GetSelectedRowValues(VALVARIADataColumnType dataType, System.Func<VALVARIADataTag, object> valueOf, out object param)
        {
            List<object> values = new List<object>();
            foreach (VALVARIADataTag tag in GetSelectedRowTags())
            {
                object value = tag.DataType == dataType ? valueOf(tag) : null;
                if (value != null)
                    values.Add(value);
            }
            param = values;
            return values.Count > 0;
        }

        /// <summary>
        /// The tags of the selected rows, and of the rows of the selected cells.
        /// </summary>
        private List<VALVARIADataTag> GetSelectedRowTags()
        {
            List<VALVARIADataTag> tags = new List<VALVARIADataTag>();
            foreach (DataRow row in MainGrid.SelectedRows)
            {
                VALVARIADataTag tag = row.Tag as VALVARIADataTag;
                if (tag != null && !tags.Contains(tag))
                    tags.Add(tag);
            }
            foreach (DataCellInfo info in MainGrid.SelectedCells)
            {
                VALVARIADataTag tag = info.Row == null ? null : info.Row.Tag as VALVARIADataTag;
                if (tag != null && !tags.Contains(tag))
                    tags.Add(tag);
            }
            return tags;
        }

        #endregion

        #region Grid events

        /// <summary>
        /// Pasting holds the view model's rebuilds until the paste completes.
        /// </summary>
        protected virtual void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            ViewModel.RunCommand("SetPasteStatus", true);
        }

        /// <summary>
        /// Cells of the row labels and of the add column take no pasted value.
        /// </summary>
        public virtual void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            if (e.Cell.IsReadOnly || VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.AddNewColumn))
                e.Result = false;
        }

        /// <summary>
        /// After a paste the grid is built once.
        /// </summary>
        protected virtual void MainGrid_DataPasteCompleted(object sender, GridControlPasteCompletedEventArgs e)
        {
            ViewModel.RunCommand("SetPasteStatus", false);
            ViewModel.BuildData();
        }

        /// <summary>
        /// A dragged cut column is checked by the view model to stay within its stream.
        /// </summary>
        private void MainGrid_ColumnDragCompleted(object sender, ColumnDragCompletedEventArgs e)
        {
            if (ViewModel != null && e.Column != null)
                ViewModel.RunCommand("OnColumnDragCompleted", e.Column);
        }

        /// <summary>
        /// The message for a cut column whose yield rows are all empty; null when the cut has a
        /// yield or the grid shows no yield row.
        /// </summary>
        protected virtual string CheckYield(VALVARIADataTag dataTag)
        {
            DataTable dataTable = MainGrid.DataSource;
            if (dataTable == null || dataTag == null || dataTag.CutDescription == null)
                return null;
            int column = -1;
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                VALVARIADataTag tag = dataTable.Columns[i].Tag as VALVARIADataTag;
                if (tag != null && tag.CutDescription != null && tag.CutDescription.uuid.Equals(dataTag.CutDescription.uuid))
                    column = i;
            }
            bool hasYieldRow = false;
            foreach (DataRow row in dataTable.Rows)
            {
                VALVARIADataTag tag = row.Tag as VALVARIADataTag;
                if (column < 0 || tag == null || tag.PropertyInstance == null || tag.PropertyInstance.Property == null
                    || tag.PropertyInstance.Property.GroupName != "Yields")
                    continue;
                hasYieldRow = true;
                if (row[column] != null && row[column].Value != null)
                    return null;
            }
            return hasYieldRow ? string.Format(VALVARIABasicScreensResource.MessageCutWithoutYield, dataTag.CutDescription.Name) : null;
        }

        /// <summary>
        /// The cuts' temperature unit, from the view model.
        /// </summary>
        public override IValvariaUnitValue GetLUTempUnit()
        {
            if (ViewModel == null)
                return null;
            VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
            ViewModel.RunCommand("GetLUTempUnit", result);
            return result.Result as IValvariaUnitValue;
        }

        #endregion
    }
}
