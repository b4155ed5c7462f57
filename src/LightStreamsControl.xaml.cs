/*
 * Hosts the light-streams grid editor and routes its grid events to a LightStreamsViewModel;
 * columns are cuts plus title-bar and property-parameter columns, and rows are property instances
 * such as components. The constructor registers pop-up editors under string keys and wires the
 * grid events, and OnViewModelChanged builds the data, applies the column header templates and
 * fills the pickers. While a cell is edited, MainGrid_RequestAdorningEditor picks the parameter,
 * component or unit pop-up from the column type, the display column and the row, and
 * CompositeControl_HideControl ends that cell's edit when the pop-up closes. Validation rejects
 * duplicate components and values outside the property limits, which are checked after converting
 * through the cell's unit. Commands add or remove cuts and components and clear values, and
 * WriteTemplate copies cuts and composition components from the assay into a serializable table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using System;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Nearly every member casts ViewModel to LightStreamsViewModel. Only GetTemperatureProperty,
    /// SetColumnsTemplate, Closing and OnViewModelChanged's null check tolerate another type, so
    /// the rest expect that view model to be set.
    /// </summary>
    public class LightStreamsControl : VALVARIACompositeEditorControl
    {
        #region constructor

        public LightStreamsControl()
        {
            // This runs first so that RemoveComponentCommand and the cut commands exist before
            // MainGrid_DefaultContextMenuOpening hands them to the menu builder.
            InitializeCommand();

            // These string keys are the names GetCompositeControl looks up in OnViewModelChanged
            // and MainGrid_RequestAdorningEditor, so a key renamed here must be renamed there too.
            // IsAllowChangeProperty is switched on only for the parameter picker.
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() {IsAllowChangeProperty = true });
            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            InsertCompositeControl("TemperatureUnitControl", new VALVARIATemperatureUnitControl());

            this.MainGrid.CellPasting += MainGrid_CellPasting;
            this.Loaded += new RoutedEventHandler(GridControl_Loaded);
            this.MainGrid.GridCellValidation += 
                new System.EventHandler<GridControls.CellValueValidateEventArgs>(MainGrid_GridCellValidation);
            // Record filtering is switched off and its header row is hidden; GridControl_Loaded
            // later syncs each column's filter visibility with this setting.
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.FilterHeaderVisibility = Visibility.Collapsed;
            this.MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            this.MainGrid.CellControlEditModeChanged += MainGrid_CellControlEditModeChanged;
            // The last row is shown as a newly added row. The row-header click handler below puts
            // that row straight into edit, and the duplicate check in MainGrid_GridCellValidation
            // resets the last record when a duplicate is entered there.
            this.MainGrid.ShowLastRowAsNewlyAdded = true;
            this.MainGrid.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(MainGrid_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// A left click released on the header of the newly added row opens the row's first cell
        /// for editing, if it is not already editing, so the user can pick a component at once. The
        /// check matches only when the original source is the row header control itself, not one of
        /// its children.
        /// </summary>
        void MainGrid_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl drh = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow bdr = drh.DataContext as BindingDataRow;
                if (bdr != null)
                {
                    if (bdr.IsNewlyAdded)
                    {
                        // The column count is checked first because bdr[0] would have no cell to
                        // return on a table with no columns.
                        if (bdr.DataTable.Columns.Count > 0)
                        {
                            IDataCell cell = bdr[0];
                            if (cell.HostControl != null && !cell.HostControl.IsInEditMode)
                                cell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region member methods
        /// <summary>
        /// Builds three text lines, each ending in Environment.NewLine: property-parameter columns,
        /// then cut names, then other tagged columns. Only the cut line gets any text, because the
        /// other two append string.Empty. A visible column counts when it is selected, has a
        /// selected cell, or any row is selected; with one row selected, every visible column
        /// counts. Example: two counted cuts named A and B give an empty line, then "AB", then an
        /// empty line. Cut names are joined with no separator.
        /// </summary>
        public override string GetSelectColumnString()
        {
            LightStreamsViewModel viewModel = ViewModel as LightStreamsViewModel;
            StringBuilder selectedProp = new StringBuilder();
            StringBuilder selectedCut = new StringBuilder();
            StringBuilder selectedBlank = new StringBuilder();
            StringBuilder[] stringBuilders = new[] { selectedProp, selectedCut, selectedBlank };

            foreach (DataColumn dc in viewModel.Table.Columns)
            {
                if (dc.Visibility == Visibility.Collapsed)
                    continue;

                if (dc.IsColumnSelected || MainGrid.SelectedRows.Count() > 0 || IsSelectedCellInCol(dc))
                {
                    VALVARIADataTag tag = dc.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        if (tag.DataType == VALVARIADataColumnType.PropertyParameter)
                        {
                            GetLUTempUnit();

                            selectedProp.Append(string.Empty);
                        }
                        else
                            if (tag.DataType == VALVARIADataColumnType.Cut)
                                selectedCut.Append(tag.CutDescription.Name);
                            else
                                selectedBlank.Append(string.Empty);
                    }
                }
            }

            // The builders are emitted in the fixed order property, cut, blank, so the result has
            // three line breaks even when no column qualified.
            StringBuilder copyStr = new StringBuilder();
            foreach (StringBuilder sb in stringBuilders)
            {
                copyStr.Append(sb.ToString());
                copyStr.Append(System.Environment.NewLine);
            }

            return copyStr.ToString();
        }

        /// <summary>
        /// Runs once the control is loaded, when MainGrid has its columns to sync against the
        /// collapsed filter header set in the constructor.
        /// </summary>
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }

        /// <summary>
        /// A null newValue does nothing, so the pop-up editors keep the lists from the previous
        /// view model. A non-null value is cast without a check and used at once.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                LightStreamsViewModel viewModel = newValue as LightStreamsViewModel;
                // BuildData runs before SetColumnsTemplate and the pickers because both read the
                // view model's Table and lists afterwards. SetColumnsTemplate reads this.ViewModel
                // rather than newValue, so the templates go to whatever table ViewModel holds at
                // this point.
                viewModel.BuildData();
                SetColumnsTemplate();

                LightAndHeavyStreamGridControl.FillPropertyPicker(GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl, viewModel);

                // The component picker gets a new component map over the view model's
                // UnityContainer, plus the group list, component list and case.
                // MainGrid_RequestAdorningEditor sets the same values again, along with an item
                // filter, each time it shows this picker.
                VALVARIAComponentControl componentControl = GetCompositeControl("ComponentControl") as VALVARIAComponentControl;
                if (componentControl != null)
                {
                    componentControl.ComponentMap = new VALVARIAComponentMap(viewModel.UnityContainer);
                    componentControl.GroupList = viewModel.GetComponentGroup();
                    componentControl.ComponentList = viewModel.ComponentList;
                    componentControl.CurrentCase = viewModel.Case;
                }

                // The unit picker receives the property groups; its per-cell parameter is set
                // later in MainGrid_RequestAdorningEditor.
                VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                    unitControl.GroupList = viewModel.GetPropertyGroup();
            }
        }

        /// <summary>
        /// Sets each column's header template from its type: TitleBar gets the add-stream header,
        /// Cut the editable header, PropertyParameter the blank header. Every column tag must be a
        /// VALVARIADataTag.
        /// </summary>
        public virtual void SetColumnsTemplate()
        {
            LightStreamsViewModel vm = ViewModel as LightStreamsViewModel;
            // The early return lets MainGrid_DataSourceChanged and the add-cut command call this
            // at any time without a view model or table. Column types other than the three listed
            // keep whatever header template they already had.
            if (vm == null || vm.Table == null)
                return;

            foreach (GridControls.DataColumn dc in vm.Table.Columns)
            {
                VALVARIADataTag tag = dc.Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.TitleBar)
                    dc.HeaderContentTemplate = this.FindResource("AddStreamColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.Cut)
                    dc.HeaderContentTemplate = this.FindResource("EditableColumnHeaderTemplate") as DataTemplate;
                else if (tag.DataType == VALVARIADataColumnType.PropertyParameter)
                    dc.HeaderContentTemplate = this.FindResource("BlankColumnHeaderTemplate") as DataTemplate;
            }
        }

        /// <summary>
        /// Re-applies the header templates whenever the grid is bound to a new data source, so a
        /// newly bound table's columns get the same headers.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Returns null when ViewModel is not a LightStreamsViewModel; otherwise the view model
        /// supplies the property.
        /// </summary>
        public override BelneLia.TorroRex.Infrastructure.IValvariaProperty GetTemperatureProperty()
        {
            if (ViewModel as LightStreamsViewModel == null)
                return null;

            return (ViewModel as LightStreamsViewModel).GetTemperatureProperty();
        }

        /// <summary>
        /// A null unit is ignored. Otherwise the unit goes to the view model first, then to each
        /// column header that holds a TemperatureDataColumnHeader. Columns whose header control is
        /// null are skipped and get no update from this call.
        /// </summary>
        public override void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            if (unit == null)
                return;

            (ViewModel as LightStreamsViewModel).UpdateLUTempUnit(unit);

            foreach (GridControls.DataColumn dc in (ViewModel as LightStreamsViewModel).Table.Columns)
            {
                GridControls.DataColumnHeaderControl celHeader = dc.GetHeaderControl();
                if (celHeader == null)
                {
                    continue;
                }

                TemperatureDataColumnHeader unitHeader = VALVARIAUtility.GetChildByType(celHeader, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (unitHeader != null)
                {
                    unitHeader.UpdateData(unit);
                }
            }
        }

        /// <summary>
        /// Unlike GetTemperatureProperty, this has no fallback: it requires ViewModel to be a
        /// LightStreamsViewModel.
        /// </summary>
        public override IValvariaUnitValue GetLUTempUnit()
        {
            return (ViewModel as LightStreamsViewModel).GetLUTempUnit();
        }

        /// <summary>
        /// Decides which pop-up editor, if any, adorns the cell being edited. The first checks
        /// leave e.AdorningEditor untouched when there is no grid, current cell or adorned cell,
        /// and when the cell has its own item list. They also stop when the cell's text starts with
        /// the basis resource text, or when the current cell is not in edit mode. After that the
        /// column type chooses the branch.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            VALVARIADataTag tag;
            GridControl gridCtrl = sender as GridControl;
            if (gridCtrl == null)
                return;

            if (gridCtrl.CurrentCell.Row == null || gridCtrl.CurrentCell.Data == null)
                return;

            if (e.AdornedCell == null)
                return;

            if(e.AdornedCell.ItemsSource != null || (e.AdornedCell.Value != null && e.AdornedCell.Value.ToString().StartsWith(VALVARIABasicScreensResource.TextBasis)))
                return;

            // The pop-up is attached to the host control of the grid's current cell, not to
            // e.AdornedCell. This is the cell that CompositeControl_HideControl ends editing on
            // when the pop-up closes.
            GridControlCell adornedCell = gridCtrl.CurrentCell.Data.HostControl;
            if (!adornedCell.IsInEditMode)                      
                return;

            // A writable property-parameter cell opens a pop-up chosen by position. Display column
            // 0 in row 0 opens the parameter picker, display column 0 in any other row opens the
            // component picker, and display column 1 or more opens the unit picker. Example: row
            // 3, column 0 opens ComponentControl; row 3, column 2 opens UnitControl.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.PropertyParameter) &&
                !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly))
            {
                tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    if (gridCtrl.CurrentCell.Column.DisplayIndex == 0)
                    {
                        if (gridCtrl.DataSource.Rows.IndexOf(gridCtrl.CurrentCell.Row) == 0)
                        {
                            IValvariaCompositeControl control = GetCompositeControl("ParameterControl");
                            if (control != null)
                            {
                                control.InitializeControl(tag);
                                e.AdorningEditor = control as System.Windows.Controls.Control;
                                control.AdorningCell = adornedCell;
                            }
                            else
                            {
                                AdorningEditorManager.HideEditor();
                                e.AdorningEditor = null;
                            }
                        }
                        else
                        {
                            // The component picker is refreshed from the view model before each
                            // show, including ItemFilter from the view model when it implements
                            // IItemFilter, so the choices reflect the current components and case.
                            IValvariaCompositeControl control = GetCompositeControl("ComponentControl");
                            if (control != null)
                            {
                                (control as VALVARIAComponentControl).ComponentMap =
                                    new VALVARIAComponentMap((ViewModel as LightStreamsViewModel).UnityContainer);
                                (control as VALVARIAComponentControl).GroupList =
                                    (ViewModel as LightStreamsViewModel).GetComponentGroup();
                                (control as VALVARIAComponentControl).ComponentList =
                                    (ViewModel as LightStreamsViewModel).ComponentList;
                                (control as VALVARIAComponentControl).CurrentCase =
                                    (ViewModel as LightStreamsViewModel).Case;
                                (control as VALVARIAComponentControl).ItemFilter = ViewModel as IItemFilter;
                                control.InitializeControl(tag);
                                e.AdorningEditor = control as System.Windows.Controls.Control;
                                control.AdorningCell = adornedCell;
                            }
                            else
                            {
                                AdorningEditorManager.HideEditor();
                                e.AdorningEditor = null;
                            }
                        }
                    }
                    else
                        if (gridCtrl.CurrentCell.Column.DisplayIndex >= 1)
                        {
                            // Clearing DataHandler and calling InitializeControl(null) resets the
                            // unit picker before it is filled for this cell. The tag used below is
                            // re-read from the cell's Tag rather than its data context.
                            IValvariaCompositeControl control = GetCompositeControl("UnitControl");
                            (control as VALVARIAUnitControl).DataHandler = null;
                            control.InitializeControl(null);
                            tag = e.AdornedCell.Tag as VALVARIADataTag;
                            if (tag != null)
                            {
                                // The tag gets a fresh PropertyParameter whose only fields set are
                                // the property's dimension name and the name of the case's current
                                // unit for that dimension. Whatever parameter the tag held before
                                // is replaced.
                                VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter();
                                parameter.DimensionName = tag.PropertyInstance.Property.UnitDimensionName;
                                IValvariaUnitValue unit = (ViewModel as LightStreamsViewModel).Case.CurrentUnits
                                    .GetUnitValueForDimension(tag.PropertyInstance.Property.UnitDimensionName);
                                parameter.UnitValue = unit.Name;
                                tag.PropertyParameter = parameter;
                                // AdorningCell is set before InitializeControl(tag). When
                                // CanShow() refuses, the pop-up is withheld and the link to the
                                // cell is cleared again, so a hidden picker stays detached from
                                // this cell.
                                control.AdorningCell = adornedCell;
                                control.InitializeControl(tag);
                                VALVARIAUnitControl unitControl = control as VALVARIAUnitControl;
                                if (unitControl != null && unitControl.CanShow())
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
                else
                {
                    // A property-parameter cell with no data-context tag hides any pop-up that is
                    // still open.
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Cut) &&
                    !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly))
            {
                // A writable cut cell opens the unit picker directly with the cell's data-context
                // tag, after the same reset of DataHandler and contents.
                IValvariaCompositeControl control = GetCompositeControl("UnitControl");
                (control as VALVARIAUnitControl).DataHandler = null;
                control.InitializeControl(null);
                tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    control.AdorningCell = adornedCell;
                    control.InitializeControl(tag);
                    VALVARIAUnitControl unitControl = control as VALVARIAUnitControl;
                    if (unitControl != null && unitControl.CanShow())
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

            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Cut) &&
                    VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ReadOnly))
            {
                // A read-only cut cell also gets the unit picker. Unlike the writable cut branch,
                // DataHandler is left as it is here.
                IValvariaCompositeControl control = GetCompositeControl("UnitControl");
                control.InitializeControl(null);
                tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    control.AdorningCell = adornedCell;
                    control.InitializeControl(tag);
                    VALVARIAUnitControl unitControl = control as VALVARIAUnitControl;
                    if (unitControl != null && unitControl.CanShow())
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

        /// <summary>
        /// When a pop-up closes, the cell it was attached to leaves edit mode, keeping or dropping
        /// the edit as isCommitChange says. A pop-up whose AdorningCell was cleared leaves no cell
        /// to end.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        /// <summary>
        /// Column widths are copied to the view model before ViewModel is cleared. A view model
        /// that is not a VALVARIABasicViewModel gets only the base close.
        /// </summary>
        public override void Closing()
        {
            if (ViewModel == null || ViewModel as VALVARIABasicViewModel == null)
            {
                base.Closing();
                return;
            }
            // Widths are backed up and copied before the header loop. Each column then closes at
            // most one temperature header, the data-column kind taking precedence, because of the
            // continue statements.
            base.BackupColumnWidth();
            (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            foreach (GridControls.DataColumn dc in (ViewModel as LightStreamsViewModel).Table.Columns)
            {
                GridControls.DataColumnHeaderControl celHeader = dc.GetHeaderControl();
                if (celHeader == null)
                {
                    continue;
                }

                TemperatureDataColumnHeader unitHeader = VALVARIAUtility.GetChildByType(celHeader, 
                    typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (unitHeader != null)
                {
                    unitHeader.Closing();
                    continue;
                }

                TemperatureColumnHeader unitColHeader = VALVARIAUtility.GetChildByType(celHeader,
                    typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                if (unitColHeader != null)
                {
                    unitColHeader.Closing();
                    continue;
                }
            }

            // ViewModel is cleared only after the loop, which reads the table through it, and
            // before base.Closing runs.
            ViewModel = null;

            base.Closing();
        }
        #endregion

        #region RelayCommand
        /// <summary>
        /// All three DelegateCommands pair with CanExecute methods that return true, so they are
        /// enabled whenever they can be invoked.
        /// </summary>
        public void InitializeCommand()
        {
            this.AddNewColumnCommand = new DelegateCommand<object>(this.ExecuteAddNewColumnCommand,
                this.CanExecuteAddNewColumnCommand);
            this.RemoveCutCommand = new DelegateCommand<object>(this.ExecuteRemoveCutCommand,
                this.CanExecuteRemoveCutCommand);
            this.RemoveComponentCommand = new DelegateCommand<object>(this.ExecuteRemoveComponentCommand,
                this.CanExecuteRemoveComponentCommand);

            // ApplicationCommands.Delete is bound on this control, so its default Delete key
            // gesture inside the control runs ExecuteDeleteCommand.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete,
                                                         ExecuteDeleteCommand, CanExecuteDeleteCommand));
        }

        private void ExecuteAddNewColumnCommand(object args)
        {
            if ((ViewModel as LightStreamsViewModel).Table == null)
                return;

            // because need refresh column width,so must remember current column width before show the add cut form.
            BackupColumnWidth();
            

            // When keyboard focus is inside a column header, that header's temperature editor
            // leaves edit mode, so an edit in progress is closed before the table changes.
            IInputElement focusedEle = Keyboard.FocusedElement;
            DependencyObject dataHeader = VALVARIAUtility.GetParentByType(focusedEle as DependencyObject, typeof(DataColumnHeaderControl));
            if (dataHeader != null)
            {
                TemperatureDataColumnHeader temperatureDataColumnHeader = VALVARIAUtility.GetChildByType(dataHeader, typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                if (temperatureDataColumnHeader != null)
                {
                    temperatureDataColumnHeader.EndEditMode();
                }
            }
            (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            (ViewModel as LightStreamsViewModel).AddNewCut(VALVARIABasicScreensResource.TextNewCut);
            
            SetColumnsTemplate();
        }
        private bool CanExecuteAddNewColumnCommand(object args)
        {
            return true;
        }
        /// <summary>
        /// args is the List&lt;object&gt; of selected cuts from the context menu. Entries that are
        /// not cut descriptions are skipped. Widths are backed up and copied before each removal,
        /// so every RemoveCut call sees the widths current at that moment. A null or empty list
        /// does nothing.
        /// </summary>
        private void ExecuteRemoveCutCommand(object args)
        {
            List<object> selectedCuts = args as List<object>;
            if (selectedCuts != null && selectedCuts.Count > 0)
            {
                foreach (object obj in selectedCuts)
                {
                    IValvariaCutDescription cutDescription = obj as IValvariaCutDescription;
                    if (cutDescription != null)
                    {
                        BackupColumnWidth();
                        (ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
                        (ViewModel as LightStreamsViewModel).RemoveCut(cutDescription);
                    }
                }
            }
        }
        private bool CanExecuteRemoveCutCommand(object args)
        {
            return true;
        }
        /// <summary>
        /// Removes each selected property instance through the view model. Unlike cut removal, no
        /// column widths are saved, since rows are removed and not columns. Non-instance entries
        /// are ignored.
        /// </summary>
        private void ExecuteRemoveComponentCommand(object args)
        {
            List<object> selectedComponents = args as List<object>;
            if (selectedComponents != null && selectedComponents.Count > 0)
            {
                foreach (object obj in selectedComponents)
                {
                    IValvariaPropertyInstance propertyInstance = obj as IValvariaPropertyInstance;
                    if (propertyInstance != null)
                    {
                        (ViewModel as LightStreamsViewModel).RemoveComponent(propertyInstance);
                    }
                }
            }
        }
        private bool CanExecuteRemoveComponentCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Clears values in the selected cells and in every cell of the selected columns. The
        /// PropertyParameter column is skipped, so component and unit choices stay. Every column
        /// tag must be a VALVARIADataTag.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Selected cells are cleared first and then whole selected columns. A cell with null
            // Data is skipped. Example: two selected cut columns over five rows clear ten values.
            foreach (DataCellInfo dataCellInfo in this.MainGrid.SelectedCells)
            {
                VALVARIADataTag tag = dataCellInfo.Column.Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.PropertyParameter)
                {
                    continue;
                }
                if (dataCellInfo.Data != null)
                    dataCellInfo.Data.Value = null;
            }
            foreach (GridControls.DataColumn dataColumn in this.MainGrid.SelectedColumns)
            {
                VALVARIADataTag tag = dataColumn.Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.PropertyParameter)
                {
                    continue;
                }
                foreach (DataRow dataRow in this.MainGrid.DataSource.Rows)
                {
                    if (dataRow[dataColumn] != null)
                        dataRow[dataColumn].Value = null;
                }
            }

        }
        /// <summary>
        /// Delete is enabled at all times here; the method is virtual so a derived screen can limit
        /// it.
        /// </summary>
        public virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Handed to the context menu builder as the remove-entire-row command, with parameters
        /// filtered by GetCmdParamForRemoveEntireRowFunc.
        /// </summary>
        public ICommand RemoveComponentCommand { get; set; }
        #endregion

        #region write template
        /// <summary>
        /// Reads the assay from the parent of ViewModel. When it has no component data, st is left
        /// untouched; otherwise st.ComponentCuts and st.Components are replaced with new lists, not
        /// appended to.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
            if (assay.ComponentData != null)
            {
                IValvariaPropertiesForCutsTable componentData = assay.ComponentData;
                #region read data
                #region cuts data
                st.ComponentCuts = new List<VALVARIASerializableComponentCut>();
                st.Components = new List<VALVARIASerializableComponent>();
                List<string> compTexts = new List<string>();
                // Each cut yields one serialized cut. Only mass and volume composition values are
                // read, and mole composition is not. Each component name enters st.Components once
                // across all cuts, matched with case-sensitive Equals.
                foreach (IValvariaCutDescription c in componentData.Cuts.Cuts)
                {
                    string method = string.Empty;
                    foreach (KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue> valPair in componentData.ValuesForCut(c))
                    {
                        if(!valPair.Key.Description.Contains("MassComposition") &&
                            !valPair.Key.Description.Contains("VolumeComposition"))
                        {
                            continue;
                        }
                        // method ends up as the description of the last composition value in the
                        // cut. Example: mass then volume entries give volume basis. A cut with no
                        // composition value leaves method empty, which also maps to volume basis
                        // below.
                        method = valPair.Key.Description;

                        if ((st.Components.Count == 0 || st.Components.FirstOrDefault(d => d.ComponentName.Equals(valPair.Key.Parameter.StringValue)) ==
                                null))
                        {
                            VALVARIASerializableComponent comp = new VALVARIASerializableComponent();
                            comp.ComponentName = valPair.Key.Parameter.StringValue;
                            st.Components.Add(comp);
                        }
                    }
                    VALVARIASerializableComponentCut cut = new VALVARIASerializableComponentCut();
                    cut.Name = c.Name;
                    // Temperatures are stored in SI units, and only when valid; an invalid bound
                    // leaves LT or UT at the serialized type's default.
                    if (c.LowerTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                        cut.LT = c.LowerTemperature.ValueSI;
                    if (c.UpperTemperature.VType != VALVARIATemperature.ValueType.Invalid)
                        cut.UT = c.UpperTemperature.ValueSI;

                    cut.Method = method.Contains("Mass") ? VALVARIABasicScreensResource.TextMassBasis : VALVARIABasicScreensResource.TextVolumeBasis;
                    st.ComponentCuts.Add(cut);

                }
                #endregion
                #endregion
            }
        }
        #endregion

        #region event handle
        private void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {

        }

        /// <summary>
        /// Cells whose value type is not double go through the duplicate-component check and then
        /// an optional range check; double cells go straight to the range check. The tag comes from
        /// the record in the first path and from the cell in the second.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            BindingDataRow gridRow = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord record = gridRow.DataItem as VALVARIADataRecord;
            LightStreamsViewModel viewModel = ViewModel as LightStreamsViewModel;
            if (!e.Cell.ValueType.Equals(DataRow.DoubleType))
            {
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;

                #region duplicate check
                // On a property-parameter cell a duplicate component shows a message and is
                // rejected. The tag is then repaired so the row does not keep the rejected choice;
                // other column types are accepted here.
                if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyParameter))
                {
                    (ViewModel as LightStreamsViewModel).GetCurrentUnitSet();

                    bool isDuplicateComponent = viewModel.IsDuplicateComponent(record);
                    if (isDuplicateComponent)
                    {
                        MessageBox.Show(VALVARIABasicScreensResource.Message_PropertyAlreadyExist,
                             VALVARIAShellResource.Shell_ProductName,
                              System.Windows.MessageBoxButton.OK,
                              System.Windows.MessageBoxImage.Asterisk);

                        // When the duplicate is in the last record, its tag turns back into a
                        // TitleBar. Every parameter field and the property instance are cleared,
                        // so the row returns to an empty entry row.
                        if (viewModel.RawData.DataRecords.IndexOf(record) == viewModel.RawData.DataRecords.Count - 1)
                        {
                            tag.DataType = VALVARIADataColumnType.TitleBar;

                            tag.PropertyParameter.DimensionName = null;
                            tag.PropertyParameter.Group = null;
                            tag.PropertyParameter.ParameterUnit = null;
                            tag.PropertyParameter.ParameterUnitValue = null;
                            tag.PropertyParameter.ParameterValue = null;
                            tag.PropertyParameter.PropertyName = null;
                            tag.PropertyInstance = null;
                        }
                        else
                        {
                            // An existing composition row gets its previous component restored
                            // from the property instance. The name is upper-cased, for example
                            // "abc" becomes "ABC", and the group is looked up by that name. Other
                            // rows are rolled back through the view model instead.
                            if (tag.PropertyInstance != null &&
                                    (tag.PropertyInstance.Description.Contains("MassComposition") ||
                                        tag.PropertyInstance.Description.Contains("VolumeComposition") ||
                                        tag.PropertyInstance.Description.Contains("MoleComposition")))
                            {
                                string propertyName = tag.PropertyInstance.Parameter.StringValue.ToUpperInvariant();
                                tag.PropertyParameter.Group = viewModel.GetGroupByComponentName(propertyName);
                                tag.PropertyParameter.PropertyName = propertyName;
                                tag.PropertyParameter.Record = record;
                            }
                            else
                            {
                                // delete added property param
                                viewModel.RollbackPropertyParamByAddedComponentsDic(tag.PropertyParameter);
                                tag.PropertyParameter.Record = record;
                            }
                        }
                        // Returning here rejects the value and skips the range check.
                        e.Result = false;
                        return;
                    }
                }
                else
                    e.Result = true;
                #endregion

                // No range check is made while the host cell is still in edit mode; e.Result keeps
                // what the duplicate check set.
                if (e.Cell.HostControl != null && e.Cell.HostControl.IsInEditMode)
                    return;

                if (e.Value != null)
                {
                    // e.Value as double? is null unless the value is a boxed double, and
                    // ValidateCellValue returns true for null, so most non-numeric values pass
                    // this step.
                    e.Result = ValidateCellValue(gridRow, record, tag, viewModel, e.Cell, e.Value as double?);
                }
            }
            else
            {
                // Without a tag or a property there are no limits to test, so e.Result is left as
                // the grid passed it.
                VALVARIADataTag tag = e.Cell.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    return;
                }
                if (tag.PropertyInstance == null || tag.PropertyInstance.Property == null)
                    return;
                e.Result = ValidateCellValue(gridRow, record, tag, viewModel, e.Cell, e.Value as double?);
            }
        }

        /// <summary>
        /// Returns true for a null value. The unit is resolved in this order: the instance's own
        /// unit, otherwise the property's default unit when the parameter names no unit, otherwise
        /// the unit the parameter names within the dimension. Limits are compared in SI, and equal
        /// values pass because the tests are strict. Example: unit kPa, upper limit 1,000,000 Pa,
        /// value 2000 kPa gives 2,000,000 Pa, so the message shows the upper limit as 1000 kPa and
        /// returns false.
        /// </summary>
        private bool ValidateCellValue(BindingDataRow row, VALVARIADataRecord rd, VALVARIADataTag tag, LightStreamsViewModel vm, IDataCell Cell, double? Value)
        {
            bool result = true;
            if (Value != null)
            {
                IValvariaUnitValue unitValue = tag.PropertyInstance.UnitValue;
                if (unitValue == null)
                {

                    if (tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) &&
                            tag.PropertyInstance.Property != null &&
                            tag.PropertyInstance.Property.DefaultUnit != null)
                            unitValue = tag.PropertyInstance.Property.DefaultUnit;

                        else
                            unitValue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                    }
                }
                string info = string.Empty;

                // Without a resolved unit, the raw value is compared with the limits as they
                // stand, and the warning shows the limits with empty unit names.
                if (unitValue == null)
                {
                    if (Value.Value > tag.PropertyInstance.Property.UpperLimit ||
                        Value.Value < tag.PropertyInstance.Property.LowerLimit)
                    {
                        info = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                            tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty,
                            tag.PropertyInstance.Property.UpperLimit.ToString(),
                            string.Empty);

                        result = false;
                    }
                }
                else if (unitValue.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit ||
                    unitValue.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                {

                    double upperlimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                    double lowerlimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);

                    info = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                        lowerlimit,
                        unitValue.Name,
                        upperlimit, unitValue.Name);

                    result = false;
                }

                // The warning box is modal and appears before the result is returned to the
                // validation handler.
                if (!string.IsNullOrEmpty(info))
                {
                    MessageBox.Show(info,
                        VALVARIAShellResource.Shell_ProductName,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation);
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps the shared row-parameter parser and drops cut-yield rows (volume, mole and weight)
        /// from the selection, so they cannot be removed through the menu. Returns true only when
        /// some row is left. Example: three rows with two cut yields leave one row and true; all
        /// cut yields give false and a null param.
        /// </summary>
        public static bool GetCmdParamForRemoveEntireRowFunc(object sender, DefaultContextMenuEventArgs e, out object param)
        {
            param = null;
            if (VALVARIAUtility.GetCmdParamForRemoveEntireRowFunc(sender, e, out param))
            {
                List<object> selectedComponents = param as List<object>;
                if (selectedComponents != null && selectedComponents.Count > 0)
                {
                    foreach (object obj in selectedComponents.ToList())
                    {
                        if (obj is IValvariaPropertyInstance)
                        {
                            IValvariaPropertyInstance propertyInstance = obj as IValvariaPropertyInstance;
                            if (propertyInstance.Property.Name == "CutYieldByVol" || propertyInstance.Property.Name == "CutYieldByMol" || propertyInstance.Property.Name == "CutYieldByWt")
                            {
                                // The loop walks a copy of the list, so every cut-yield row is
                                // dropped from it.
                                selectedComponents.Remove(obj);
                            }
                        }
                    }
                    if (selectedComponents.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        param = null;
                        return false;
                    }
                }
                else
                {
                    param = null;
                    return false;
                }
            }
            else
            {
                param = null;
                return false;
            }
        }

        /// <summary>
        /// With one column or fewer, no custom menu is built. Otherwise row removal maps to
        /// removing components and column removal to removing cuts, each with its own parameter
        /// parser.
        /// </summary>
        private void MainGrid_DefaultContextMenuOpening(object sender, DefaultContextMenuEventArgs e)
        {
            if ((ViewModel as LightStreamsViewModel).Table.Columns.Count <= 1)
                return;

            GenericContextMenuBuilder builder = new GenericContextMenuBuilder();
            builder.RemoveEntireRowCommand = this.RemoveComponentCommand;
            builder.RemoveEntireRowHeader = VALVARIABasicScreensResource.MenuItem_RemoveComponent;
            builder.RemoveEntireColumnCommand = this.RemoveCutCommand;
            builder.RemoveEntireColumnHeader = VALVARIABasicScreensResource.MenuItem_RemoveCut;
            builder.GetCmdParamForRemoveEntireRow = new GenericContextMenuBuilder.ParseCmdParamHandler(GetCmdParamForRemoveEntireRowFunc);
            builder.GetCmdParamForRemoveEntireClm = new GenericContextMenuBuilder.ParseCmdParamHandler(VALVARIAUtility.GetCmdParamForRemoveEntireClmFunc);
            builder.BuildMainGridDefaultContextMenu(sender, e);
        }

        /// <summary>
        /// The first test rejects title-bar cells that are not property-parameter cells, and any
        /// read-only cell. Writable cut cells then return without touching e.Result, and other cell
        /// types fall through with e.Result as the grid passed it.
        /// </summary>
        public virtual void MainGrid_CellPasting(object sender, BelneLia.TorroRex.GridControls.CellPastingEventArgs e)
        {
            if (!(VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyParameter) ||
                !VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.TitleBar)) || e.Cell.IsReadOnly)
            {
                e.Result = false;
                return;
            }

            if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Cut))
            {
                return;
            }

            if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.PropertyParameter))
            {
                // Only the grid's own clipboard format is used. The clipboard row and column
                // indices must fall inside the copied block, and the source entry must be a
                // property parameter; otherwise nothing is copied.
                if (System.Windows.Clipboard.ContainsData("ClipboardGridCellData"))
                {
                    ClipboardGridCellData gridData = System.Windows.Clipboard.GetData("ClipboardGridCellData") as ClipboardGridCellData;
                    if (gridData != null)
                    {

                        if (gridData.DataRecords.Count > e.ClipboardRowIndex)
                        {
                            if (gridData.DataRecords[e.ClipboardRowIndex].DataColumns.Count > e.ClipboardColumnIndex)
                            {
                                VALVARIAPropertyParameter sourceParameter = gridData.DataRecords[e.ClipboardRowIndex].DataColumns[e.ClipboardColumnIndex] as VALVARIAPropertyParameter;
                                if (sourceParameter == null)
                                {
                                    e.Result = false;
                                    return;
                                }
                                // The whole parameter is copied into the destination record's tag
                                // and linked back to that record before the cell value is set.
                                VALVARIADataRecord destRecord = ((e.Cell.Row as BelneLia.TorroRex.GridControls.Bindings.BindingDataRow).DataItem) as VALVARIADataRecord;
                                VALVARIADataTag destTag = destRecord.Tag as VALVARIADataTag;
                                destTag.PropertyParameter.Copy(sourceParameter);
                                destTag.PropertyParameter.Record = destRecord;
                                e.Cell.Value = e.Value;
                            }
                        }
                    }
                }
                // e.Result is false for every property-parameter cell, so its value changes only
                // through the copy above.
                e.Result = false;
            }
        }
        #endregion

        #region Data Validation
        /// <summary>
        /// Applies the same unit resolution and SI limit rules as the private overload.
        /// MainGrid_GridCellValidation passes the view model and so calls that overload; this one
        /// is open to derived screens.
        /// </summary>
        protected bool ValidateCellValue(BelneLia.TorroRex.GridControls.Bindings.BindingDataRow row,
                           VALVARIADataRecord rd, VALVARIADataTag tag, IDataCell Cell, double? Value)
        {
            bool result = true;
            if (Value != null)
            {
               IValvariaUnitValue unitValue = tag.PropertyInstance.UnitValue;
                if (unitValue == null)
                {

                    if (tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) &&
                            tag.PropertyInstance.Property != null &&
                            tag.PropertyInstance.Property.DefaultUnit != null)
                            unitValue = tag.PropertyInstance.Property.DefaultUnit;

                        else
                            unitValue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                    }
                }
                string info = string.Empty;

                // With no unit, the value is compared with the raw limits and the message shows
                // empty unit names. With a unit, the limits are converted back into it for
                // display.
                if (unitValue == null)
                {
                    if (Value.Value > tag.PropertyInstance.Property.UpperLimit ||
                        Value.Value < tag.PropertyInstance.Property.LowerLimit)
                    {
                        info = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                            tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty,
                            tag.PropertyInstance.Property.UpperLimit.ToString(), string.Empty);

                        result = false;
                    }
                }
                else if (unitValue.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit ||
                    unitValue.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                {

                    double upperlimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                    double lowerlimit = unitValue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);

                    info = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning,
                        lowerlimit, unitValue.Name, upperlimit, unitValue.Name);

                    result = false;
                }

                if (!string.IsNullOrEmpty(info))
                {
                    MessageBox.Show(info,
                        VALVARIAShellResource.Shell_ProductName,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Exclamation);
                }
            }
            return result;
        }

        #endregion
    }
}
