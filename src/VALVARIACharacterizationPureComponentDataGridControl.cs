/*
 * Grid editor for pure-component characterization data. Rows carry VALVARIADataRecord items tagged
 * with a VALVARIADataTag, and each column's tag DataType (Text, Total, Temperature and others)
 * decides how the column behaves. The constructor registers the composite editors, grid handlers
 * and a Delete command binding. OnViewModelChanged then builds the view model's data, applies
 * header templates and subscribes to the column-width backup event, which Closing unsubscribes
 * again. Copying and dragging both put the same XML description of the selected cells under the
 * "WpfVALVARIADragDropFormat" format, and Text cells get their own rules for cut, paste and
 * delete.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Xml;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure.Events;
using DataColumn = BelneLia.TorroRex.GridControls.DataColumn;
using DataRow = BelneLia.TorroRex.GridControls.DataRow;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIACharacterizationPureComponentDataGridControl:VALVARIABasicPureComponentGridControl
    {
        /// <summary>
        /// Wires the grid before any view model arrives: commands first, then the two composite
        /// editors under the keys that GetCompositeControl looks up later, then the grid event
        /// handlers.
        /// </summary>
        public VALVARIACharacterizationPureComponentDataGridControl()
        {
            InitializeCommand();
            InsertCompositeControl("ComponentControl", new VALVARIAComponentControl());
            InsertCompositeControl("TemperatureUnitControl", new VALVARIATemperatureUnitControl());

            MainGrid.ShowLastRowAsNewlyAdded = true;
            MainGrid.AllowRecordFiltering = false;

            // The handlers attached here are defined outside this class; in this class only the
            // paste, cut, drag and validation checks and the Delete binding are defined.
            MainGrid.CellControlEditModeChanged += MainGrid_CellControlEditModeChanged;

            MainGrid.DefaultContextMenuOpening += MainGrid_DefaultContextMenuOpening;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));

            MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;

            MainGrid.CellPasting += MainGrid_CellPasting;
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;

            // The event aggregator is taken from the global container; the per-view-model
            // container is used separately for the column-width event.
            VALVARIAGlobalObjectAccessor globalAccessor = VALVARIAGlobalObjectAccessor.Instance;
            EventAggregator = globalAccessor.UnityContainer.Resolve<IEventAggregator>();

            MainGrid.CanPasteChecking += MainGrid_CanPasteChecking;
            MainGrid.CanCutChecking += MainGrid_CanCutChecking;
            MainGrid.DataPasting += MainGrid_DataPasting;
            // Dragging must be enabled for DataDragging to be raised at all.
            MainGrid.IsAllowDrag = true;
            MainGrid.DataDragging+= MainGrid_DataDragging;
        }

        /// <summary>
        /// Attaches the selection XML under the custom format so a drop target can read which cells
        /// were dragged; an empty string is stored when the selection cannot be described.
        /// </summary>
        private void MainGrid_DataDragging(object sender, GridControlDataDraggingEventArgs e)
        {
            var xml = GenerateHysysCopyData();
            e.DataObject.SetData("WpfVALVARIADragDropFormat", xml);
        }

        /// <summary>
        /// Builds a DragDropPackage element holding the process id, the parent assay's uuid and a
        /// fixed moniker. Under the moniker there is one Cut per column and one Property per
        /// selected cell. Any unusable cell aborts the whole package with an empty string, as does
        /// an empty selection or a parent that is not an IValvariaAssay.
        /// </summary>
        private string GenerateHysysCopyData()
        {
            XmlElement dragDropPackage = null;

            if (MainGrid.SelectedCells.Count() > 0)
            {
                VALVARIAXmlDataHelper helper = new VALVARIAXmlDataHelper();
                dragDropPackage = helper.CreateElement("DragDropPackage");
                dragDropPackage.SetAttribute("ProcessID", Process.GetCurrentProcess().Id.ToString());

                var assayObj = ViewModel.Parent.GetDataObject() as IValvariaAssay;
                if (assayObj == null)
                    return string.Empty;
                var guid = ((IValvariaObject)assayObj).uuid;
                XmlElement xmlEle = helper.CreateElement("Guid");
                xmlEle.SetAttribute("value", guid.ToString());
                dragDropPackage.AppendChild(xmlEle);

                XmlElement xmlMonikerElement = helper.CreateElement("Moniker");
                // Fixed moniker value; the Cut elements are appended under it.
                xmlMonikerElement.SetAttribute("value", "SimulationObject.396:ExtraData.104");
                xmlEle.AppendChild(xmlMonikerElement);


                foreach (DataCellInfo cell in MainGrid.SelectedCells)
                {
                    var columnTag = cell.Column.Tag as VALVARIADataTag;
                    // One Text, Total or untagged cell anywhere in the selection makes the whole
                    // result empty, not only that cell.
                    if (columnTag == null || columnTag.DataType == VALVARIADataColumnType.Text || columnTag.DataType == VALVARIADataColumnType.Total)
                    {
                        return string.Empty;
                    }
                    // Cut value is the column's display index minus one, e.g. a cell in display
                    // column 3 gets Cut "2".
                    var colindex = cell.Column.DisplayIndex - 1;

                    var dataRow = cell.Row as BindingDataRow;
                    if (dataRow == null)
                        return string.Empty;

                    // Finds the row's zero-based position among BoundRows by counting until the
                    // match, then subtracts 2. A cell in the fourth bound row counts to 3 and is
                    // written as Property "1". If no row matches, the count ends at the last
                    // index.
                    int rowIndex = -1;
                    foreach (var row in MainGrid.BoundRows)
                    {
                        rowIndex++;
                        if (cell.Row == row)
                        {
                            break;
                        }
                    }
                    rowIndex -= 2;

                    var dataRecord = dataRow.DataItem as VALVARIADataRecord;
                    if (dataRecord == null)
                        return string.Empty;
                    var dataTag = dataRecord.Tag as VALVARIADataTag;
                    if (dataTag == null)
                        return string.Empty;

                    // Records whose tag has no PropertyInstance are skipped without aborting.
                    if (dataTag.PropertyInstance != null)
                    {
                        List<XmlNode> cuts = helper.GetSubNodesByName(xmlMonikerElement, "Cut");
                        // Cells in the same column share one Cut element. Two selected cells in
                        // display column 2 give a single Cut "1" with two Property children.
                        var xmlCutElement = cuts.FirstOrDefault(n => string.Equals(helper.GetAttributesValue(n, "value"), colindex.ToString())) as XmlElement;
                        if (xmlCutElement == null)
                        {
                            xmlCutElement = helper.CreateElement("Cut");
                            xmlCutElement.SetAttribute("value", colindex.ToString());
                            xmlMonikerElement.AppendChild(xmlCutElement);
                        }
                        var propertyelement = helper.CreateElement("Property");
                        propertyelement.SetAttribute("value", rowIndex.ToString());
                        xmlCutElement.AppendChild(propertyelement);
                    }
                }

                return helper.ExportFormatXmlString(dragDropPackage);
            }
            return string.Empty;
        }

        /// <summary>
        /// While the first selected cell is being edited and is a Text cell, the grid-level paste
        /// is cancelled and marked handled. Otherwise the event is left untouched.
        /// </summary>
        private void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            if (MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    if (MainGrid.SelectedCells.First().Data.IsCellType(VALVARIADataColumnType.Text))
                    {
                        e.Cancel = true;
                        e.Handled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Paste is refused only when the first selected cell is a Text cell in edit mode; every
        /// other case, including an empty selection, allows it.
        /// </summary>
        private void MainGrid_CanPasteChecking(object sender, GridControlCanPasteEventArgs e)
        {
            if (MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    if (MainGrid.SelectedCells.First().Data.IsCellType(VALVARIADataColumnType.Text))
                    {
                        e.CanPaste = false;
                        return;
                    }
                }

            }
            e.CanPaste = true;
        }

        /// <summary>
        /// Same rule as the paste check, applied to cut.
        /// </summary>
        private void MainGrid_CanCutChecking(object sender, GridControlCanCutEventArgs e)
        {
            if (MainGrid.SelectedCells.Count() > 0)
            {
                GridControlCell cell = MainGrid.SelectedCells.First().Data.HostControl;
                if (cell != null && cell.IsInEditMode)
                {
                    if (MainGrid.SelectedCells.First().Data.IsCellType(VALVARIADataColumnType.Text))
                    {
                        e.CanCut = false;
                        return;
                    }
                }
            }
            e.CanCut = true;
        }

        /// <summary>
        /// The condition reads as (not Text and Total) or read-only, so Total cells and read-only
        /// cells reject the paste. A Text cell sends the pasted value to the view model's
        /// "GetGroup" command. A non-null result stores the value as the property name and the
        /// result as its group. Other cells, and Text cells with no group result, leave e.Result as
        /// it was.
        /// </summary>
        public override void MainGrid_CellPasting(object sender, CellPastingEventArgs e)
        {
            if (!VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Text) &&
                VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Total) || e.Cell.IsReadOnly)
            {
                e.Result = false;
                return;
            }
            if (VALVARIAGridCellHelp.IsCellType(e.Cell, VALVARIADataColumnType.Text))
            {
                var arg = new VALVARIACommandGeneralResult();
                arg.Parameter = e.Value;
                ViewModel.RunCommand("GetGroup", arg);
                if (arg.Result != null)
                {
                    // Result is set false first, so it stays false if the row, record or tag
                    // cannot be reached.
                    e.Result = false;

                    var r = e.Cell.Row as BindingDataRow;
                    if (r == null)
                        return;
                    var dataRecord = r.DataItem as VALVARIADataRecord;
                    if (dataRecord == null)
                        return;
                    var dataTag = (dataRecord.Tag as VALVARIADataTag);
                    if (dataTag == null)
                        return;

                    dataTag.PropertyParameter.PropertyName = e.Value.ToString();
                    dataTag.PropertyParameter.Group = arg.Result.ToString();
                    e.Result = true;
                }
            }
        }

        /// <summary>
        /// Moves the column width subscription from the old view model's container to the new one.
        /// A view model that is not VALVARIABasicPureComponentViewModel gets no subscription and no
        /// data build.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Removes the backup handler from the old view model's aggregator so a replaced view
            // model no longer drives this control.
            if (oldValue != null)
            {
                var container = ((VALVARIABasicPureComponentViewModel)oldValue).UnityContainer;
                var eventAggregator = container.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Unsubscribe(BackupColumnWidth);
            }

            if (newValue != null && newValue is VALVARIABasicPureComponentViewModel)
            {
                var vm = newValue as VALVARIABasicPureComponentViewModel;
                VALVARIAGlobalObjectAccessor globalAccessor = VALVARIAGlobalObjectAccessor.Instance;
                IEventAggregator eventAggregator = vm.UnityContainer.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Subscribe(BackupColumnWidth);
                // Data is built before the header templates are applied, so SetColumnsTemplate
                // works on the data source as it stands after the build.
                vm.BuildData();

                SetColumnsTemplate();

                var componentControl = GetCompositeControl("ComponentControl") as VALVARIAComponentControl;
                if (componentControl != null)
                {
                    // Clears the component editor so it does not keep state from the previous view
                    // model.
                    ResetComponentControl(componentControl);
                }

            }
        }

        /// <summary>
        /// Total columns get the add-column header, Temperature columns the temperature data
        /// header, Text columns TemperatureColumnHeaderTemplate. Other types keep their header.
        /// Every column's tag must be a VALVARIADataTag, and FindResource throws if a key is
        /// missing.
        /// </summary>
        protected override void SetColumnsTemplate()
        {
            if (MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                    if (tag.DataType == VALVARIADataColumnType.Total)
                        column.HeaderContentTemplate =
                                FindResource(
                                        "AddNewColumnHeaderTemplate") as
                                DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.Temperature)
                        column.HeaderContentTemplate =
                                FindResource(
                                        "TemperatureDataColumnHeaderTemplate") as
                                DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.Text)
                        column.HeaderContentTemplate =
                                FindResource(
                                        "TemperatureColumnHeaderTemplate") as
                                DataTemplate;
                }
            }
        }

        /// <summary>
        /// Chooses the floating editor for the current cell. Cells with an ItemsSource, or whose
        /// value starts with the TextBasis resource text, keep the default editor. Otherwise, only
        /// a cell in edit mode that is Text but not ConditionText is handled. For such a cell with
        /// a tag, the component control is shown only in display column 0. Without a tag, the
        /// editor is hidden.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            var dataGrid = sender as GridControl;
            if (dataGrid == null)
                return;
            if (dataGrid.CurrentCell.Row == null || dataGrid.CurrentCell.Data == null)
                return;
            if (e.AdornedCell == null)
                return;
            if (e.AdornedCell.ItemsSource != null || (e.AdornedCell.Value != null && e.AdornedCell.Value.ToString().StartsWith(VALVARIABasicScreensResource.TextBasis)))
            {
                return;
            }
            var currentGridCell = dataGrid.CurrentCell.Data.HostControl;

            if (currentGridCell.IsInEditMode)
            {
                if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Text) && !VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.ConditionText))
                {
                    VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                    if (tag != null)
                    {
                        if (dataGrid.CurrentCell.Column.DisplayIndex == 0)
                        {
                            IValvariaCompositeControl componentControl = GetCompositeControl("ComponentControl");
                            if (componentControl != null)
                            {
                                ResetComponentControl(componentControl as VALVARIAComponentControl);
                                // The control is reset before it is given the cell's tag, so it
                                // starts from that tag alone and is then bound to the hosting
                                // cell.
                                componentControl.InitializeControl((object)tag);
                                e.AdorningEditor = componentControl as Control;
                                componentControl.AdorningCell = currentGridCell;
                            }
                            else
                            {
                                AdorningEditorManager.HideEditor();
                                e.AdorningEditor = null;
                            }
                        }
                    }
                    else
                    {
                        AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
            }

        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Always reports paste as unavailable and marks the query handled so it does not route
        /// further.
        /// </summary>
        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Creates the add-column, remove-cut and remove-component commands. The constructor calls
        /// this before anything else, so the commands exist before the grid can raise events.
        /// </summary>
        public void InitializeCommand()
        {
            AddNewColumnCommand =
                    new DelegateCommand<object>(
                            ExecuteAddNewColumnCommand, CanExecuteAddNewColumnCommand);

            RemoveCutCommand = new DelegateCommand<object>(ExecuteRemoveCutCommand, CanExecuteRemoveCutCommand);
            RemoveComponentCommand = new DelegateCommand<object>(ExecuteRemoveComponentCommand, CanExecuteRemoveComponentCommand);
        }


        /// <summary>
        /// Clears values to an empty string, for selected cells and for every row of selected
        /// columns. Text columns are skipped so component names survive, and so are read-only
        /// cells. Each column's tag must be a VALVARIADataTag.
        /// </summary>
        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (DataCellInfo cell in MainGrid.SelectedCells)
            {
                var tag = cell.Column.Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.Text)
                {
                    continue;
                }
                if (cell.Data != null && !cell.Data.IsReadOnly)
                    cell.Data.Value = string.Empty;
            }

            // Whole selected columns are cleared across every row of the data source. A cell that
            // is both selected and inside a selected column is simply cleared twice.
            foreach (DataColumn column in MainGrid.SelectedColumns)
            {
                var tag = column.Tag as VALVARIADataTag;
                if (tag.DataType == VALVARIADataColumnType.Text)
                {
                    continue;
                }
                foreach (DataRow row in MainGrid.DataSource.Rows)
                {
                    if (row[column] != null && !row[column].IsReadOnly)
                        row[column].Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Always enabled; the Text-column and read-only filtering happens only when the command
        /// runs.
        /// </summary>
        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Saves column widths into the view model before anything is torn down, so the setting
        /// survives closing. For a GC data view model, each column header that contains a
        /// TemperatureDataColumnHeader or TemperatureColumnHeader gets Closing called, and the
        /// width event is unsubscribed. Base closing always runs last.
        /// </summary>
        public override void Closing()
        {
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                BackupColumnWidth();
                ((VALVARIABasicViewModel)ViewModel).ColumnWidthSetting = ColumnWidthSetting;
                if (ViewModel != null && ViewModel is VALVARIACharacterizationGCDataViewModel && ((VALVARIACharacterizationGCDataViewModel)ViewModel).Table != null)
                {
                    foreach (GridControls.DataColumn column in ((VALVARIACharacterizationGCDataViewModel)ViewModel).Table.Columns)
                    {
                        var headerControl = column.GetHeaderControl();
                        if (headerControl == null)
                            continue;
                        // The data-column header is checked before the plain column header, and
                        // continue ensures at most one of the two is closed per column.
                        var ddcHeader = headerControl.GetChildByType(typeof(TemperatureDataColumnHeader)) as TemperatureDataColumnHeader;
                        if (ddcHeader != null)
                        {
                            ddcHeader.Closing();
                            continue;
                        }
                        var tcHeader = headerControl.GetChildByType(typeof(TemperatureColumnHeader)) as TemperatureColumnHeader;
                        if (tcHeader != null)
                        {
                            tcHeader.Closing();
                            continue;
                        }
                    }
                    var container = ((VALVARIABasicPureComponentViewModel)ViewModel).UnityContainer;
                    var eventAggregator = container.Resolve<IEventAggregator>();
                    eventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Unsubscribe(BackupColumnWidth);
                }
            }
            base.Closing();
        }


        /// <summary>
        /// Adds no behaviour of its own; copying goes through the base implementation.
        /// </summary>
        public override void MainGrid_DataCopying(object sender, GridControlCopyEventArgs e)
        {
            base.MainGrid_DataCopying(sender, e);
        }

        /// <summary>
        /// Adds the same XML that dragging produces to copied data, so a paste target gets the same
        /// cell description as a drop target.
        /// </summary>
        public override void InsertAdditionalData(IDataObject newdata)
        {
            var xml = GenerateHysysCopyData();
            newdata.SetData("WpfVALVARIADragDropFormat", xml);
        }
    }

}
