/*
 * Shows pure component data in a grid and lets the user edit it, drag it, copy it and delete from
 * it, with floating editors for components and units. The constructor registers three composite
 * editors under string keys, sets grid options and attaches the grid handlers. When a view model
 * arrives, the control builds the data, assigns column header templates and looks the editors up
 * again to prepare them. Drag and copy both put the same XML package of selected cells into the
 * outgoing data. Closing saves column widths, closes the header controls and drops the view model.
 * WriteTemplate copies component names and cuts from the assay into a serializable table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Events;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;



namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAPureComponentDataGridControl : VALVARIABasicPureComponentGridControl
    {

        #region Constructor

        /// <summary>
        /// Performs initialization of the window
        /// </summary>
        public VALVARIAPureComponentDataGridControl()
        {
            // Creates the three delegate commands and the Delete command binding before the
            // composite editors are registered and the grid handlers are attached.
            this.InitializeCommand();
            // The string keys used here are the ones GetCompositeControl looks up in
            // OnViewModelChanged and MainGrid_RequestAdorningEditor, so a key renamed here breaks
            // those lookups.
            base.InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());
            base.InsertCompositeControl("UnitControl", new VALVARIAUnitControl());
            base.InsertCompositeControl("TemperatureUnitControl", new VALVARIATemperatureUnitControl());

            this.MainGrid.ShowLastRowAsNewlyAdded = true;
            this.MainGrid.AllowRecordFiltering = false;

            // Entering and leaving edit mode switches assay change event suppression on and off.
            // See MainGrid_CellControlEditModeChanged.
            this.MainGrid.CellControlEditModeChanged += new EventHandler<GridControlCellEventArgs> ( MainGrid_CellControlEditModeChanged);
           
            this.Loaded += new RoutedEventHandler(GridControl_Loaded);
            this.MainGrid.GridCellValidation += new EventHandler<CellValueValidateEventArgs> ( this.MainGrid_GridCellValidation);
            this.MainGrid.DefaultContextMenuOpening += new EventHandler<DefaultContextMenuEventArgs>(this.MainGrid_DefaultContextMenuOpening);
            // The Delete binding is added once, in InitializeCommand.

            this.MainGrid.CellPasting += new EventHandler<CellPastingEventArgs>(MainGrid_CellPasting) ;
            
            this.MainGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(MainGrid_PreviewMouseLeftButtonUp);

            // OnViewModelChanged and Closing use this aggregator to subscribe and unsubscribe
            // BackupColumnWidth, so it has to be resolved before a view model is assigned.
            VALVARIAGlobalObjectAccessor accessor = VALVARIAGlobalObjectAccessor.Instance;
            this.EventAggregator = accessor.UnityContainer.Resolve<IEventAggregator>();

            this.SetValue(VALVARIAHelpProvider.HelpIdProperty, "199");
            
            // The paste, cut and data-pasting handlers below all apply one test: the first
            // selected cell is hosted, is in edit mode and is of type PropertyNormal.
            this.MainGrid.CanPasteChecking += new EventHandler<GridControlCanPasteEventArgs>(MainGrid_CanPasteChecking);
            this.MainGrid.CanCutChecking += new EventHandler<GridControlCanCutEventArgs>(MainGrid_CanCutChecking);
            this.MainGrid.DataPasting += new EventHandler<GridControlPastingEventArgs>(MainGrid_DataPasting);


            // With dragging on, DataDragging puts into the drag data the same package that
            // InsertAdditionalData adds when copying.
            this.MainGrid.IsAllowDrag = true;
           
            this.MainGrid.DataDragging += new EventHandler<GridControlDataDraggingEventArgs>(MainGrid_DataDragging);
            

            
        }

        /// <summary>
        /// Stores the package under the format name "WpfVALVARIADragDropFormat", which
        /// InsertAdditionalData also uses. The data is stored even when the package string is
        /// empty.
        /// </summary>
        private void MainGrid_DataDragging(object sender, GridControlDataDraggingEventArgs e)
        {
            string datax = this.GenerateHysysCopyData();
            e.DataObject.SetData("WpfVALVARIADragDropFormat", datax);
            
        }


        /// <summary>
        /// Builds an XML package with root DragDropPackage, which carries the current process ID.
        /// Under the root is a Guid element with the assay uuid, under that a Moniker element, and
        /// under the Moniker one Cut per distinct column index, each holding Property elements that
        /// give row positions. The result is empty when nothing is selected, when the parent's data
        /// object is not an IValvariaAssay, or when any one selected cell fails a check below. A
        /// single failing cell discards the whole package.
        /// </summary>
        private string GenerateHysysCopyData()
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                VALVARIAXmlDataHelper xmlDataHelper = new VALVARIAXmlDataHelper();
                XmlElement packageElement = xmlDataHelper.CreateElement("DragDropPackage");
                packageElement.SetAttribute("ProcessID", Process.GetCurrentProcess().Id.ToString());
                IValvariaAssay assayObj = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
                if (assayObj == null)
                    return string.Empty;
                Guid objectGuid = assayObj.uuid;
                XmlElement guidElement = xmlDataHelper.CreateElement("Guid");
                guidElement.SetAttribute("value", objectGuid.ToString());
                packageElement.AppendChild(guidElement);
                XmlElement monikerElement = xmlDataHelper.CreateElement("Moniker");
                monikerElement.SetAttribute("value", "SimulationObject.396:ExtraData.101");
                guidElement.AppendChild(monikerElement);
                foreach(DataCellInfo cell in this.MainGrid.SelectedCells)
                {
                    var colTag = cell.Column.Tag as VALVARIADataTag;
                    // A cell that is untagged, or that sits in a PropertyNormal or
                    // AddNewPropertyColumn column, ends the method. A selection that mixes those
                    // columns with data columns therefore gives an empty string.
                    if (colTag == null || colTag.DataType == VALVARIADataColumnType.PropertyNormal || colTag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                    {
                        return string.Empty;
                    }
                    // The Cut value is the display index minus one. For example, a cell in display
                    // column 3 is written as Cut value "2".
                    int colindex = cell.Column.DisplayIndex - 1;
                    BindingDataRow bindrow = cell.Row as BindingDataRow;
                    if (bindrow == null)
                    {
                        return string.Empty;
                    }
                    // The loop counts the row's zero-based position in BoundRows, starting from -1
                    // and adding one per row until the cell's row matches. Two is then subtracted.
                    // Example: a cell in the third bound row gives 2, then 0. A row not found in
                    // BoundRows leaves the count at the last row's position before the
                    // subtraction.
                    int propindex = -1;
                    foreach(DataRow drow in this.MainGrid.BoundRows)
                    {
                        
                        propindex = propindex + 1;
                        if (cell.Row == drow)
                        {
                            break;

                        }

                    }
                    propindex = propindex - 2;
                    VALVARIADataRecord rowdata = bindrow.DataItem as VALVARIADataRecord;
                    if (rowdata == null)
                    {
                        return string.Empty;
                    }
                    VALVARIADataTag rowtag = rowdata.Tag as VALVARIADataTag;
                    if (rowtag == null)
                    {
                        return string.Empty;
                    }
                    // Rows whose tag has no PropertyInstance add nothing to the package, but they
                    // do not abort it.
                    if (rowtag.PropertyInstance !=null )
                    {
                        
                        // Reuses an existing Cut with the same column index, so all selected cells
                        // in one column share one Cut element, with Property children in
                        // SelectedCells order. Example: cells at column 2 rows 0 and 1 give one
                        // Cut with value 2 and two Property children.
                        List<XmlNode> cutNodes = xmlDataHelper.GetSubNodesByName(monikerElement,"Cut");
                        XmlNode filterNode = cutNodes.FirstOrDefault(n => string.Equals(xmlDataHelper.GetAttributesValue(n, "value"), colindex.ToString()));
                        XmlElement cutelement = filterNode as XmlElement;
                        if (cutelement == null)
                        {
                            cutelement = xmlDataHelper.CreateElement("Cut");
                            cutelement.SetAttribute("value", colindex.ToString());
                            monikerElement.AppendChild(cutelement);
                        }
                        XmlElement propElement = xmlDataHelper.CreateElement("Property");
                        propElement.SetAttribute("value", propindex.ToString());
                        cutelement.AppendChild(propElement);
                    }
                    
                }
                // Only the root is exported, and it already contains the Guid element, which holds
                // the Moniker and its Cuts.
                return xmlDataHelper.ExportFormatXmlString(packageElement);
            }
            else
            {
                return string.Empty;
            }
            
        }

        /// <summary>
        /// Cancels and handles the paste only when the first selected cell is a PropertyNormal cell
        /// in edit mode. Other selected cells are not examined, and every other paste goes ahead
        /// unchanged.
        /// </summary>
        void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell currentCell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (currentCell != null && currentCell.IsInEditMode && VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.PropertyNormal))
                {
                    e.Cancel = true;
                    e.Handled = true;
                }
            
            }
        }

        /// <summary>
        /// Reports that paste is not possible under the same edit-mode PropertyNormal condition,
        /// and possible in every other case, including an empty selection.
        /// </summary>
        void MainGrid_CanPasteChecking(object sender, GridControlCanPasteEventArgs e)
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell currentCell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (currentCell != null && currentCell.IsInEditMode && VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.PropertyNormal))
                {
                    e.CanPaste = false;
                    return;
                }

            }
            e.CanPaste = true;
        }

        /// <summary>
        /// Applies the same rule to cut: not possible only while the first selected cell is a
        /// PropertyNormal cell in edit mode.
        /// </summary>
        void MainGrid_CanCutChecking(object sender, GridControlCanCutEventArgs e)
        {
            if (this.MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell currentCell = this.MainGrid.SelectedCells.First().Data.HostControl;
                if (currentCell != null && currentCell.IsInEditMode && VALVARIAGridCellHelp.IsCellType(this.MainGrid.SelectedCells.First().Data, VALVARIADataColumnType.PropertyNormal))
                {
                    e.CanCut = false;
                    return;
                }

            }
            e.CanCut = true;
        }


        /// <summary>
        /// VALVARIAPureComponentDataGridControl Cell Edit Mode Changed
        /// </summary>
        /// <param name="sender">CellContent object</param>
        /// <param name="e">EventData</param>
        protected override void MainGrid_CellControlEditModeChanged(object sender, GridControlCellEventArgs e)
        {
            // Entering edit mode asks the view model to suppress assay change events. Leaving edit
            // mode lifts the suppression and, if the parent is dirty, queues
            // PublishAssayChangedEvent on the dispatcher at Normal priority, so it runs after this
            // handler returns rather than inside it. The queued lambda reads this.ViewModel when
            // it runs, not when it is queued.
            if (e.GridControlCell.IsInEditMode)
            {
                if (this.ViewModel != null)
                {
                    this.ViewModel.RunCommand("SuppressAssayChangeEvent", true);
                }
            }
            else
            {
                if (this.ViewModel != null)
                {
                    this.ViewModel.RunCommand("SuppressAssayChangeEvent", false);
                    if (this.ViewModel.Parent != null && this.ViewModel.Parent.IsDirty)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.ViewModel.RunCommand("PublishAssayChangedEvent", null);
                        }), System.Windows.Threading.DispatcherPriority.Normal);
                    }
                }
            }
        }
        
        private void tbdo_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Reports that paste cannot execute and marks the query handled, so no further handler
        /// decides it.
        /// </summary>
        void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }
        void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Moves the BackupColumnWidth subscription from the old view model to the new one. The new
        /// value is cast to VALVARIABasicPureComponentViewModel and used without a null check, so a
        /// new view model must be of that type. BuildData runs before SetColumnsTemplate, which
        /// reads the grid's DataSource columns. After that the component editor is reset and the
        /// unit editor receives the property groups.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (oldValue != null)
            {
                this.EventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Unsubscribe(this.BackupColumnWidth);
            }

            if (newValue != null)
            {
                VALVARIABasicPureComponentViewModel bpViewModel = newValue as VALVARIABasicPureComponentViewModel;

                this.EventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Subscribe(this.BackupColumnWidth);
                bpViewModel.BuildData();
                this.SetColumnsTemplate();
                VALVARIAComponentControl comComponentControl = this.GetCompositeControl("ComponentControl") as VALVARIAComponentControl;
                if (comComponentControl != null)
                {
                    this.ResetComponentControl(comComponentControl);
                }

                VALVARIAUnitControl unitControl = this.GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                    unitControl.GroupList = bpViewModel.GetPropertyGroup();
            }
        }

        
        protected override void SetColumnsTemplate()
        {

            // Nothing changes while there is no data source.
            if (this.MainGrid.DataSource != null)
            {
                foreach (BelneLia.TorroRex.GridControls.DataColumn column in this.MainGrid.DataSource.Columns)
                {
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                    // Every column is expected to carry a VALVARIADataTag. PropertyNormal columns
                    // take the temperature column header and PropertyTemperature columns the
                    // temperature data header. Other types keep their current header.
                    if (tag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                        column.HeaderContentTemplate = this.FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                        column.HeaderContentTemplate = this.FindResource("TemperatureDataColumnHeaderTemplate") as DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyNormal )
                        column.HeaderContentTemplate = this.FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;

                }
            }
        }

        /// <summary>
        /// Picks the floating editor for the current cell. No editor is chosen when the sender is
        /// not a GridControl, when the current cell has no row or data, when there is no adorned
        /// cell, when the cell has an ItemsSource, when its value text starts with the TextBasis
        /// resource, or when its host is not in edit mode. After those checks, three branches
        /// follow, chosen by column type and whether the cell is a TemperatureEditRow.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null)
                return;
            DataCellInfo dataCellInfo = grid.CurrentCell;
            if (dataCellInfo.Row == null || dataCellInfo.Data == null)
                return;
            if (e.AdornedCell == null)
                return;

            if (e.AdornedCell == null)
                return;
            if (e.AdornedCell.ItemsSource != null || (e.AdornedCell.Value != null && e.AdornedCell.Value.ToString().StartsWith(VALVARIABasicScreensResource.TextBasis)))
            {
                return;
            }


            //Only identify comboBox editor.
            GridControlCell currentCell = dataCellInfo.Data.HostControl;
            if (!currentCell.IsInEditMode)
                return;

            // This branch handles PropertyNormal cells outside the temperature edit row. Display
            // index 0 gets the component editor, and display index 1 or higher gets the unit
            // editor.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.PropertyNormal) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.TemperatureEditRow))
            {
                VALVARIADataTag cellDataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (cellDataTag != null)
                {
                    if (grid.CurrentCell.Column.DisplayIndex == 0)
                    {
                        IValvariaCompositeControl comCompositeControl = this.GetCompositeControl("ComponentControl");
                        if (comCompositeControl != null)
                        {
                            this.ResetComponentControl(comCompositeControl as VALVARIAComponentControl);
                            comCompositeControl.InitializeControl(cellDataTag);
                            e.AdorningEditor = comCompositeControl as Control;
                            comCompositeControl.AdorningCell = currentCell;
                        }
                        else
                        {
                            this.AdorningEditorManager.HideEditor();
                            e.AdorningEditor = null;
                        }
                    }
                    else if (grid.CurrentCell.Column.DisplayIndex >= 1)
                    {
                        // The unit editor is cleared, with its DataHandler set to null and
                        // InitializeControl called with null, before it is set up again for this
                        // cell. At this point cellDataTag is taken again from the adorned cell's
                        // Tag rather than its data context.
                        IValvariaCompositeControl unitCompositeControl = this.GetCompositeControl("UnitControl");
                        (unitCompositeControl as VALVARIAUnitControl).DataHandler = null;
                        unitCompositeControl.InitializeControl(null);
                        cellDataTag = e.AdornedCell.Tag as VALVARIADataTag;
                        if (cellDataTag != null)
                        {
                            VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter();
                            parameter.DimensionName = cellDataTag.PropertyInstance.Property.UnitDimensionName;
                            // The unit starts as the case's current unit for the property's
                            // dimension. It is replaced by the property instance's own unit when
                            // that unit is not null, and the chosen unit's name goes into the new
                            // property parameter.
                            IValvariaUnitValue unitValue = (this.ViewModel as VALVARIAPureComponentViewModel).Case.CurrentUnits.GetUnitValueForDimension(cellDataTag.PropertyInstance.Property.UnitDimensionName);
                            IValvariaUnitValue propInstanceUnit = GetPropInstanceUnitValue(cellDataTag);
                            if (propInstanceUnit != null)
                                unitValue = propInstanceUnit;

                            parameter.UnitValue = unitValue.Name;
                            cellDataTag.PropertyParameter = parameter;

                            unitCompositeControl.AdorningCell = currentCell;

                            unitCompositeControl.InitializeControl(cellDataTag);
                            VALVARIAUnitControl controlUnit = unitCompositeControl as VALVARIAUnitControl;
                            // The editor is shown only if CanShow agrees. Otherwise no editor is
                            // set and the unit editor's AdorningCell is cleared, so it stays
                            // detached from this cell.
                            if (controlUnit != null && controlUnit.CanShow())
                            {
                                e.AdorningEditor = controlUnit;
                            }
                            else
                            {
                                e.AdorningEditor = null;
                                controlUnit.AdorningCell = null;
                            }
                        }
                    }
                }
                else
                {
                    // A PropertyNormal cell without a data tag hides any open editor.
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.PropertyTemperature) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.TemperatureEditRow))
            {
                IValvariaCompositeControl unitCompositeControl = this.GetCompositeControl("UnitControl");
                (unitCompositeControl as VALVARIAUnitControl).DataHandler = null;
                unitCompositeControl.InitializeControl(null);
                VALVARIADataTag cellDataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (cellDataTag != null)
                {
                    unitCompositeControl.AdorningCell = currentCell;
                    unitCompositeControl.InitializeControl(cellDataTag);
                    VALVARIAUnitControl controlUnit = unitCompositeControl as VALVARIAUnitControl;
                    if (controlUnit != null && controlUnit.CanShow())
                    {
                        e.AdorningEditor = controlUnit;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        controlUnit.AdorningCell = null;
                    }

                }
            }
            else if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.TemperatureEditRow) && VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.PropertyTemperature))
            {
                // Temperature edit-row cells follow the same steps, except that the unit editor's
                // DataHandler is not reset here.
                IValvariaCompositeControl unitCompositeControl = this.GetCompositeControl("UnitControl");
                unitCompositeControl.InitializeControl(null);
                VALVARIADataTag cellDataTag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (cellDataTag != null)
                {
                    unitCompositeControl.AdorningCell = currentCell;
                    unitCompositeControl.InitializeControl(cellDataTag);
                    VALVARIAUnitControl controlUnit = unitCompositeControl as VALVARIAUnitControl;
                    if (controlUnit != null && controlUnit.CanShow())
                    {
                        e.AdorningEditor = controlUnit;
                    }
                    else
                    {
                        e.AdorningEditor = null;
                        controlUnit.AdorningCell = null;
                    }

                }
            }

        }

        public override void MainGrid_DataCopying(object sender, GridControlCopyEventArgs e)
        {
            // Copying is left entirely to the base class. The extra package is added through
            // InsertAdditionalData.
            base.MainGrid_DataCopying(sender, e);
        }
       
        public override void InsertAdditionalData(IDataObject newdata)
        {
            // Adds the selected-cell package to the outgoing data under the same format name that
            // dragging uses.
            string datax = this.GenerateHysysCopyData();
            newdata.SetData("WpfVALVARIADragDropFormat", datax);
        }
        #endregion

        #region Command
        /// <summary>
        /// Command Initialization.
        /// </summary>
        public void InitializeCommand()
        {
            this.AddNewColumnCommand = new DelegateCommand<object>(this.ExecuteAddNewColumnCommand, this.CanExecuteAddNewColumnCommand);
            this.RemoveCutCommand = new DelegateCommand<object>(this.ExecuteRemoveCutCommand, this.CanExecuteRemoveCutCommand);
            this.RemoveComponentCommand = new DelegateCommand<object>(this.ExecuteRemoveComponentCommand, this.CanExecuteRemoveComponentCommand);
            // ApplicationCommands.Delete routes to ExecuteDeleteCommand. CanExecuteDeleteCommand
            // is virtual and allows the command in every case.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.ExecuteDeleteCommand, this.CanExecuteDeleteCommand));
        }

        /// <summary>
        /// Clears values in two passes. The first pass covers the selected cells. The second covers
        /// every row of each selected column. Both passes skip PropertyNormal columns and read-only
        /// cells, and set each cleared cell's Value to null.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DataCellInfo cell in this.MainGrid.SelectedCells)
            {
                var columnTag = cell.Column.Tag as VALVARIADataTag;
                if (columnTag.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    continue;
                }

                if (cell.Data != null && !cell.Data.IsReadOnly)
                    cell.Data.Value = null;
            }

            foreach (DataColumn columnInfo in this.MainGrid.SelectedColumns)
            {
                var columnTag = columnInfo.Tag as VALVARIADataTag;
                if (columnTag.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    continue;
                }
                foreach (DataRow row in this.MainGrid.DataSource.Rows)
                {
                    if (row[columnInfo] != null && !row[columnInfo].IsReadOnly)
                        row[columnInfo].Value = null;
                }
            }

        }

        protected virtual void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region Cleanup
        /// <summary>
        /// Closing View.
        /// </summary>
        public override void Closing()
        {
            // Without a VALVARIABasicViewModel, only the base class closing runs.
            if (this.ViewModel == null || this.ViewModel as VALVARIABasicViewModel == null)
            {
                base.Closing();
                return;
            }
            // Column widths are backed up and copied to the view model before ViewModel is set to
            // null further down.
            this.BackupColumnWidth();
            (this.ViewModel as VALVARIABasicViewModel).ColumnWidthSetting = this.ColumnWidthSetting;
            if (this.MainGrid != null && this.MainGrid.DataSource != null && this.MainGrid.DataSource.Columns != null)
            {
                // Each header is checked first for a TemperatureDataColumnHeader and then for a
                // TemperatureColumnHeader. Only the first one found is closed, and headers without
                // a control are skipped.
                foreach (DataColumn column in this.MainGrid.DataSource.Columns)
                {
                    DataColumnHeaderControl headerControl = column.GetHeaderControl();
                    if (headerControl == null)
                    {
                        continue;
                    }
                    TemperatureDataColumnHeader header = headerControl.GetChildByType(typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                    if (header != null)
                    {
                        header.Closing();
                        continue;
                    }
                    TemperatureColumnHeader tempHeader = headerControl.GetChildByType(typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                    if (tempHeader != null)
                    {
                        tempHeader.Closing();
                        continue;
                    }
                }
            }
            // The unsubscribe happens while the aggregator is still reachable, and the view model
            // is released before the base class closes.
            this.EventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Unsubscribe(this.BackupColumnWidth);
            this.ViewModel = null;
            base.Closing();
        }
        #endregion

        #region Validation
        /// <summary>
        /// Returns true when the value is null or within the property's limits. Otherwise it shows
        /// a warning box and returns false. The unit is the property instance's own unit if it has
        /// one. Failing that, when the instance has a dimension, the property's default unit is
        /// used if the parameter's unit text is empty and a default exists, and otherwise the unit
        /// text is looked up in the dimension. With no unit, the raw value is compared to the
        /// limits and the message carries no unit names.
        /// </summary>
        private bool ValidateCellValue(BindingDataRow row, VALVARIADataRecord rd, VALVARIADataTag tag, VALVARIAPureComponentViewModel vm, IDataCell Cell, double? Value)
        {
            bool valid = true;
            if (Value.HasValue && Value != null)
            {
                IValvariaUnitValue currentUnitValue = tag.PropertyInstance.UnitValue;
                if (currentUnitValue == null)
                {
                    if (tag.PropertyInstance.UnitDimension != null)
                    {
                        if (string.IsNullOrEmpty(tag.PropertyParameter.UnitValue) && tag.PropertyInstance.Property != null && tag.PropertyInstance.Property.DefaultUnit != null)
                            currentUnitValue = tag.PropertyInstance.Property.DefaultUnit;
                        else
                            currentUnitValue = tag.PropertyInstance.UnitDimension.FindValue(tag.PropertyParameter.UnitValue);
                    }

                }
                string warningInfo = string.Empty;
                if (currentUnitValue == null)
                {
                    if (Value.Value > tag.PropertyInstance.Property.UpperLimit || Value.Value < tag.PropertyInstance.Property.LowerLimit)
                    {
                        warningInfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, tag.PropertyInstance.Property.LowerLimit.ToString(), string.Empty, tag.PropertyInstance.Property.UpperLimit.ToString(), string.Empty);
                       
                        valid = false;
                    }
                }
                else
                {
                    // The limits are held in SI. Example: for a unit where ConvertToSI(x) is x +
                    // 273.15, a value of 500 becomes 773.15, which exceeds an upper limit of 700.
                    // The message then shows the upper limit converted back, 426.85, followed by
                    // the unit name.
                    if (currentUnitValue.ConvertToSI(Value.Value) > tag.PropertyInstance.Property.UpperLimit || currentUnitValue.ConvertToSI(Value.Value) < tag.PropertyInstance.Property.LowerLimit)
                    {
                        double upperBase = currentUnitValue.ConvertSIToThis(tag.PropertyInstance.Property.UpperLimit);
                        
                        double lowerBase = currentUnitValue.ConvertSIToThis(tag.PropertyInstance.Property.LowerLimit);
                        warningInfo = string.Format(VALVARIABasicScreensResource.TextLimitValidationWarning, lowerBase, currentUnitValue.Name, upperBase, currentUnitValue.Name);
                        valid = false;
                    }
                }
                if (!string.IsNullOrEmpty(warningInfo))
                {
                    MessageBox.Show(warningInfo, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    
                }
            }
            return valid;
        }
        #endregion

        #region Misc Code
        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes every TextBox found inside each column bold, using GetInnerControlByName. Columns
        /// with no result are skipped.
        /// </summary>
        private void SetFont()
        {
            VALVARIAPureComponentViewModel viewModel = this.ViewModel as VALVARIAPureComponentViewModel;
            if (this.MainGrid.DataSource != null)
            {
                foreach (DataColumn column in this.MainGrid.DataSource.Columns)
                {
                    DataColumnHeaderControl header = column.GetHeaderControl();
                    IList<object> result = column.GetInnerControlByName(typeof(TextBox));
                    if (result != null)
                    {
                        foreach (object item in result)
                        {
                            TextBox headertb = item as TextBox;
                            
                            headertb.FontWeight = System.Windows.FontWeights.Bold;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns the property instance's own unit. A null result makes
        /// MainGrid_RequestAdorningEditor keep the case's unit for the dimension.
        /// </summary>
        private static IValvariaUnitValue GetPropInstanceUnitValue(VALVARIADataTag tag)
        {
            return tag.PropertyInstance.UnitValue;
        }
        #endregion


        /// <summary>
        /// Rebuilds the table's Components and ComponentCuts lists from the assay's component data.
        /// The table is left untouched when ComponentData is null. Each cut adds one entry with its
        /// name, its temperatures in SI (set only when they are valid) and a basis text.
        /// </summary>
        public void WriteTemplate(VALVARIASerializableTable st)
        {
            var assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
            if(assay.ComponentData !=null )
            {
                var compData = assay.ComponentData;
                st.ComponentCuts = new List<VALVARIASerializableComponentCut>();
                st.Components = new List<VALVARIASerializableComponent>();
                List<string> rCompNames = new List<string>() ;
                foreach(var cut in compData.Cuts.Cuts)
                {
                    string CompositionKind = string.Empty;
                    foreach(var valPair in compData.ValuesForCut(cut))
                    {
                        // Only values whose key Description contains MassComposition or
                        // VolumeComposition count, both for the component names and for the basis.
                        if(!valPair.Key.Description.Contains("MassComposition") && !valPair.Key.Description.Contains("VolumeComposition"))
                        {
                            continue;
                        }
                        CompositionKind = valPair.Key.Description;
                        // Component names are matched exactly across all cuts, so a component
                        // appears once, in the order it is first seen.
                        if (st.Components.Count == 0 || st.Components.FirstOrDefault(c => c.ComponentName.Equals(valPair.Key.Parameter.StringValue)) == null)
                        {
                            VALVARIASerializableComponent comp = new VALVARIASerializableComponent();
                            comp.ComponentName = valPair.Key.Parameter.StringValue;
                            st.Components.Add(comp);

                        }
                    }
                    VALVARIASerializableComponentCut temp = new VALVARIASerializableComponentCut();
                    temp.Name = cut.Name;
                    if(cut.LowerTemperature.VType != BelneLia.TorroRex.Infrastructure.VALVARIATemperature.ValueType.Invalid)
                        temp.LT = cut.LowerTemperature.ValueSI;
                    if(cut.UpperTemperature.VType != BelneLia.TorroRex.Infrastructure.VALVARIATemperature.ValueType.Invalid)
                        temp.UT = cut.UpperTemperature.ValueSI;
                    // The basis comes from the last composition key seen for this cut. A
                    // description containing "Mass" gives the mass basis text, and anything else
                    // gives the volume basis text, including a cut with no composition values.
                    temp.Method = CompositionKind.Contains("Mass")? VALVARIABasicScreensResource.TextMassBasis: BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.TextVolumeBasis;
                    st.ComponentCuts.Add(temp);

                }

            }

        }
    }
}
