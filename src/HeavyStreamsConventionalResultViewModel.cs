/*
 * Shows the heavy-stream cuts table of a back-blended assay as an editable grid and keeps that
 * table in step with grid edits. DistillationTable fetches the table from the grandparent assay
 * and caches it. CreateBindingFields lays out a label column, one column per cut and a trailing
 * blank column. BuildBindingData fills RawData with header rows, yield rows, property rows and an
 * end row, and SetTableFormat then sets combos, read-only flags, masks and tooltips. Curve-type
 * and basis edits rebind distillation property instances cell by cell, new cuts come from dialogs
 * and lead to a recut and rebuild, and an assay-change subscription drops the cache and rebuilds
 * when cuts are updated.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Media;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Result grid for the heavy stream. RawData, Table, UnitTable, ColumnWidthSetting,
    /// _AddedDistYieldDic and the row offsets are used here but are not declared in this class, so
    /// they come from HeavyStreamsViewModel, which this class extends.
    /// </summary>
    public class HeavyStreamsConventionalResultViewModel : HeavyStreamsViewModel
    {
        /// <summary>
        /// Keeps the aggregator on the instance so that Clear, RegisterEvents and UnregisterEvents
        /// all reach the same VALVARIAAssayChangeEvent when they subscribe or unsubscribe
        /// OnAssayChanged.
        /// </summary>
        public HeavyStreamsConventionalResultViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
            this.Type = "HeavyStreamsConventionalResultViewModel";
            EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Removes the assay-change handler before the base clean-up runs. Without this, a cleared
        /// view would still rebuild its grid whenever cuts change on its assay.
        /// </summary>
        public override void Clear()
        {
            this.EventAggregator.GetEvent<UI.Infrastructure.VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);
            base.Clear();
        }

        /// <summary>
        /// Rebuilds only for a cut update on this view's own assay. The assay is found two levels
        /// up the parent chain. Changes to other assays, and other change types on this assay, are
        /// ignored.
        /// </summary>
        private void OnAssayChanged(VALVARIAAssayChangeEventArgs args)
        {
            if (Parent != null && Parent.Parent != null)
            {
                IValvariaAssay parentAssay = Parent.Parent.GetDataObject() as IValvariaAssay;
                if (parentAssay != null && args.AssaysID.Contains(parentAssay.uuid) && args.ChangedType == VALVARIAAssayChangedType.UPDATECUTS)
                {
                    // Clearing the cache forces the next DistillationTable read to fetch the heavy
                    // stream table from the assay again, and BuildData then lays the grid out from
                    // that table.
                    this._DistillationTable = null;
                    this.BuildData();
                }
            }
        }

        /// <summary>
        /// Empty override, as are the two after it. The font-style calls that SetTableFormat makes
        /// for cut headers, cut cells and yield cells therefore change nothing in this class.
        /// </summary>
        protected override void UpdateFontStyleCutColHeader(BelneLia.TorroRex.GridControls.DataColumn col)
        {
        }

        protected override void UpdateFontStyleCutDataCell(BelneLia.TorroRex.GridControls.IDataCell iDataCell)
        {
        }

        protected override void UpdateFontStyleYieldCell(BelneLia.TorroRex.GridControls.IDataCell iDataCell)
        {
        }

        /// <summary>
        /// Calls the base first, then drops this class's own assay-change handler. This mirrors
        /// RegisterEvents.
        /// </summary>
        protected override void UnregisterEvents(IEventAggregator aggregator)
        {
            base.UnregisterEvents(aggregator);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);
        }

        /// <summary>
        /// Adds OnAssayChanged after the base subscriptions. A view that is registered twice
        /// without being unregistered in between would get the handler twice.
        /// </summary>
        protected override void RegisterEvents(IEventAggregator aggregator)
        {
            base.RegisterEvents(aggregator);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnAssayChanged);
        }

        /// <summary>
        /// Lazily returns the heavy stream table of the grandparent assay. A table is found only
        /// when that assay is back-blended. Otherwise the result stays null.
        /// </summary>
        public override IValvariaPropertiesForCutsTable DistillationTable
        {
            get
            {
                // A null cache is looked up again on every read. A missing parent or a
                // non-back-blend assay therefore keeps returning null until the lookup succeeds.
                // RunCommand("SetAssay") and OnAssayChanged reset the cache to force this lookup.
                if (_DistillationTable == null)
                {
                    if (Parent != null && Parent.Parent != null)
                    {
                        IValvariaAssay ParentAssay = Parent.Parent.GetDataObject() as IValvariaAssay;
                        if (ParentAssay != null && ParentAssay.IsBackBlend)
                        {
                            _DistillationTable = ParentAssay.BackBlend.HeavyStreamTable;
                        }
                    }
                }
                return _DistillationTable;
            }
        }

        /// <summary>
        /// Builds the grid columns in the order BuildBindingData fills each record: label at
        /// position 0, then one column per cut, then a blank column. Example with two cuts: binding
        /// paths "[0]", "[1]", "[2]", "[3]". The assay argument is not read.
        /// </summary>
        public override IEnumerable<BindingDataColumn> CreateBindingFields(IValvariaAssay assay)
        {
            List<BindingDataColumn> fields = new List<BindingDataColumn>();
            VALVARIADataTag colTag = new VALVARIADataTag();
            colTag.DataType = VALVARIADataColumnType.Curve;
            colTag.UnitTable = this.UnitTable;
            
            // The label column is 180 wide unless ColumnWidthSetting holds a saved width under key
            // 0. Saved widths are keyed by column position.
            double dataColumnWidth = 180d;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(0))
            {
                dataColumnWidth = ColumnWidthSetting[0];
            }

            bool isLabelReadOnly = false;

            // The bracketed binding path selects a position in each record's values. "[0]" is the
            // label that every BuildBindingData row appends first.
            VALVARIADataColumnWithSetting labelColumn = new VALVARIADataColumnWithSetting("[0]");
            labelColumn.Header = VALVARIABasicScreensResource.TextHeavyStream;
            labelColumn.DefaultDataType = DataRow.DoubleType;
            labelColumn.Width = dataColumnWidth;
            labelColumn.Tag = colTag;
            // The Curve data type on this column's tag is how SetTableFormat later finds the label
            // column (FirstOrDefault on DataType == Curve) when it attaches tooltips.
            labelColumn.IsColumnSelected = true;
            labelColumn.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            labelColumn.IsFrozen = true;
            labelColumn.CanChangeVisibility = false;
            labelColumn.CanSorting = false;
            labelColumn.IsReadOnly = isLabelReadOnly;
            fields.Add(labelColumn);
            labelColumn.PropertyChanged += Column_PropertyChanged;

            // Cut columns start at position 1 because the label takes position 0. colIndex is used
            // both as the binding position and as the ColumnWidthSetting key.
            int colIndex = 1;
            foreach (IValvariaCutDescription cut in this.DistillationTable.Cuts.Cuts)
            {
                // Each cut column's tag carries its cut description, so a column can be mapped
                // back to its cut without relying on position.
                VALVARIADataTag dataCurveTag = new VALVARIADataTag();
                dataCurveTag.DataType = VALVARIADataColumnType.Data;
                dataCurveTag.CutDescription = cut;
                dataCurveTag.UnitTable = this.UnitTable;

                dataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
                if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(colIndex))
                {
                    dataColumnWidth = ColumnWidthSetting[colIndex];
                }

                VALVARIADataColumnWithSetting colCurve = new VALVARIADataColumnWithSetting("[" + colIndex.ToString() + "]");
                colCurve.Header = cut.Name;
                colCurve.DefaultDataType = DataRow.DoubleType;
                colCurve.Width = dataColumnWidth;
                colCurve.Tag = dataCurveTag;
                colCurve.BindingMode = System.Windows.Data.BindingMode.TwoWay;
                colCurve.CanSorting = false;
                fields.Add(colCurve);
                colCurve.PropertyChanged += Column_PropertyChanged;

                colIndex++;
            }

            // Trailing blank column. After the loop, fields.Count equals colIndex (for two cuts,
            // both are 3), so the width key and the binding position agree.
            VALVARIADataTag colBlankTag = new VALVARIADataTag();
            colBlankTag.DataType = VALVARIADataColumnType.String;

            dataColumnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(fields.Count))
            {
                dataColumnWidth = ColumnWidthSetting[fields.Count];
            }

            VALVARIADataColumnWithSetting colBlank = new VALVARIADataColumnWithSetting("[" + colIndex.ToString() + "]");
            colBlank.Header = VALVARIABasicScreensResource.TextBlankColumn;
            colBlank.DefaultDataType = DataRow.DoubleType;
            colBlank.Width = dataColumnWidth;
            colBlank.Tag = colBlankTag;
            colBlank.CanChangeVisibility = false;
            colBlank.CanSorting = false;
            fields.Add(colBlank);
            colBlank.PropertyChanged += Column_PropertyChanged;

            return fields;
        }

        /// <summary>
        /// Rebuilds RawData in a fixed row order: curve type, basis, units, distillation-percent
        /// label, yield rows, the "Property: " separator, one row per non-distillation property,
        /// and an empty end row. SetTableFormat and the edit handlers depend on this order.
        /// </summary>
        public override DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable(this.CreateBindingFields(null));
            // The label plus one value per cut. The blank last column is not counted, so the unit
            // and property rows give it no value. With three cuts this is 4.
            int dataColumnCount = this.DistillationTable.Cuts.Cuts.Count() + 1;

            // Emptied first so that each rebuild replaces the records instead of appending to
            // them. SetTableFormat later pairs table rows with RawData.DataRecords by position.
            this.RawData.Clear();

            Dictionary<int, string> colBasis = new Dictionary<int, string>();
            Dictionary<int, string> colCurves = new Dictionary<int, string>();

            // This call also refreshes _AddedDistYieldDic from the table's distillation instances,
            // and may seed default data. It must therefore run before the yield-row loop reads
            // that dictionary.
            List<IValvariaPropertyInstance> distillPropInstList = GetDistillationPropInstanceList();

            // Fills colCurves and colBasis keyed by zero-based cut index. The rows below append
            // their values in enumeration order, and yield matching reads them by index, so each
            // must hold one entry per cut, in cut order.
            ResetBasisAndCurvyType(distillPropInstList, colBasis, colCurves);

            // Label, then the curve type of each cut in cut order. This becomes the row
            // SetTableFormat turns into curve-type combos.
            VALVARIADataRecord curveTypeRow = new VALVARIADataRecord();
            curveTypeRow.Tag = null;
            curveTypeRow.DataColumns.Add(VALVARIABasicScreensResource.TextCurveType);
            foreach (var value in colCurves.Values)
            {
                curveTypeRow.DataColumns.Add(value);
            }
            this.RawData.DataRecords.Add(curveTypeRow);

            VALVARIADataRecord basisBlankRow = new VALVARIADataRecord();
            basisBlankRow.Tag = null;
            basisBlankRow.DataColumns.Add(VALVARIABasicScreensResource.TextBasis);
            foreach (var value in colBasis.Values)
            {
                basisBlankRow.DataColumns.Add(value);
            }
            this.RawData.DataRecords.Add(basisBlankRow);

            // The unit row shows one unit name in every cut column. The name is the case's
            // temperature unit, replaced by the unit of the first distillation instance when that
            // instance has one.
            VALVARIADataRecord unitRow = new VALVARIADataRecord();
            string defaultUnitName = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            if (distillPropInstList.Count > 0)
            {
                if (distillPropInstList.First().UnitValue != null)
                {
                    defaultUnitName = distillPropInstList.First().UnitValue.Name;
                }
            }
            unitRow.Tag = null;
            for (int i = 0; i < dataColumnCount; i++)
            {
                if (i == 0)
                {
                    unitRow.Tag = null;
                    unitRow.DataColumns.Add(VALVARIABasicScreensResource.TextUnits);
                }
                else
                {
                    unitRow.DataColumns.Add(defaultUnitName);
                }
            }
            this.RawData.DataRecords.Add(unitRow);

            // Label-only row. SetTableFormat finds it by its label prefix, makes it read-only and
            // greys its cells.
            VALVARIADataRecord row = new VALVARIADataRecord();
            row.Tag = null;
            row.DataColumns.Add(VALVARIABasicScreensResource.TextDistillationPercent);
            this.RawData.DataRecords.Add(row);

            // Outer key is the yield value of a row. The inner map goes from grid column index to
            // the distillation instance shown in that cell. SetTableFormat uses it to retag cells.
            Dictionary<double, Dictionary<int, IValvariaPropertyInstance>> yieldCellInstances = new Dictionary<double,Dictionary<int,IValvariaPropertyInstance>>();

            int addedCount = 0;
            // One grid row per entry in _AddedDistYieldDic. The label is the dictionary value, not
            // the key.
            foreach (string key in _AddedDistYieldDic.Keys)
            {
                // Keys starting with ADD stand for placeholder yield rows. Each has an empty
                // label, the key in CustomizedObject and a change handler, but no data cells and
                // no yieldCellInstances entry.
                if (key.StartsWith("ADD"))
                {
                    VALVARIADataRecord row1 = new VALVARIADataRecord();
                    row1.DataColumns.Add(null);
                    row1.Tag = new VALVARIADataTag() 
                    {
                        PropertyInstance = null,
                        PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits), 
                        Source = VALVARIAGridDataSource.Standard, 
                        CustomizedObject = key 
                    };
                    (row1.Tag as VALVARIADataTag).PropertyParameter.Record = row1;
                    row1.PropertyChanged += Blankrow_PropertyChanged;
                    this.RawData.DataRecords.Add(row1);
                }
                else
                {
                    // Yield row. Column 0 holds the yield value, then comes one value per cut,
                    // null where no distillation instance matches.
                    VALVARIADataRecord row1 = new VALVARIADataRecord();
                    row1.Tag = new VALVARIADataTag() { PropertyInstance = null, PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits), Source = VALVARIAGridDataSource.Standard };
                    row1.DataColumns.Add(_AddedDistYieldDic[key]);
                    // With no cuts, this null fills column 1, which is then the blank column, so
                    // the row still has a cell there.
                    if (DistillationTable.Cuts.Cuts.Count() == 0)
                    {
                        row1.DataColumns.Add(null);
                    }
                    Dictionary<int, IValvariaPropertyInstance> rowCellInstances = new Dictionary<int, IValvariaPropertyInstance>();
                    int columnIndex1 = 0;
                    foreach (IValvariaCutDescription cut in this.DistillationTable.Cuts.Cuts)
                    {
                        double? value = null;
                        // An instance matches a cut column when its parameter is within 0.0001 of
                        // the row's yield, its Method equals the column's curve type, and its
                        // description names the column's basis. Example: yield 50, column curve
                        // TBP and mass basis. Only a "Distillation Mass @ X Pct" instance at 50
                        // with Method TBP qualifies.
                        foreach (IValvariaPropertyInstance propInstance in distillPropInstList)
                        {
                            if (Math.Abs(_AddedDistYieldDic[key] - propInstance.Parameter.ValueInCurrentUnits) > 0.0001)
                            {
                                continue;
                            }

                            if (!string.Equals(colCurves[columnIndex1], propInstance.Method))
                            {
                                continue;
                            }

                            if (string.Equals(colBasis[columnIndex1], VALVARIABasicScreensResource.TextMassBasis))
                            {
                                if (!propInstance.Description.StartsWith("Distillation Mass @ X Pct"))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!propInstance.Description.StartsWith("Distillation Vol @ X Pct"))
                                {
                                    continue;
                                }
                            }

                            // The row tag keeps the first matched instance. Later columns may
                            // match other instances, which are kept per cell through yieldCellInstances.
                            if ((row1.Tag as VALVARIADataTag).PropertyInstance == null)
                            {
                                (row1.Tag as VALVARIADataTag).PropertyInstance = propInstance;
                            }

                            // The column index is read before the value is appended. The label
                            // sits in column 0, so the first cut lands in column 1 and the second
                            // in column 2. SetTableFormat uses these indices from yieldCellInstances to retag
                            // the cells.
                            int index = row1.DataColumns.Count;
                            // The cell value is the table value at this cut and instance, passed
                            // through GetValidateValue with the case units. The break keeps only
                            // the first match for each cell.
                            value = VALVARIAUtility.GetValidateValue(this.DistillationTable[cut, propInstance], propInstance, this.Case.CurrentUnits);
                            rowCellInstances.Add(index, propInstance);
                            break;
                        }
                        // A null is appended when nothing matched, so that each cut's value still
                        // lands in its own column.
                        row1.DataColumns.Add(value);
                        columnIndex1++;
                    }

                    // Only rows with at least one matched cell are recorded. Unmatched rows get no
                    // entry, so SetTableFormat makes their data cells read-only.
                    if (rowCellInstances.Count > 0)
                    {
                        yieldCellInstances.Add(_AddedDistYieldDic[key], rowCellInstances);
                    }

                    (row1.Tag as VALVARIADataTag).PropertyParameter.Record = row1;
                    this.RawData.DataRecords.Add(row1);
                    addedCount++;
                }
            }

            // When no yields were collected, default yields are added as label-only rows. They
            // have no yieldCellInstances entry, so SetTableFormat leaves their data columns read-only.
            if (_AddedDistYieldDic.Count == 0)
            {
                this.AddDefaultYield();
                foreach (string key in _AddedDistYieldDic.Keys)
                {
                    VALVARIADataRecord row1 = new VALVARIADataRecord();
                    // These tags carry a bare parameter named after the dictionary key instead of
                    // one derived from an instance, and the rows hold only the label.
                    row1.Tag = new VALVARIADataTag() { PropertyInstance = null, PropertyParameter = new VALVARIAPropertyParameter() { PropertyName = key }, Source = VALVARIAGridDataSource.Standard };
                    row1.DataColumns.Add(_AddedDistYieldDic[key]);
                    (row1.Tag as VALVARIADataTag).PropertyParameter.Record = row1;
                    this.RawData.DataRecords.Add(row1);
                }
            }
            // Separator row before the property rows. SetTableFormat finds it by the "Property:"
            // prefix, italicises it, greys it and makes it read-only.
            VALVARIADataRecord row5 = new VALVARIADataRecord();
            row5.DataColumns.Add("Property: ");
            row5.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.PropertyName,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits),
                Case = Case
            };
            (row5.Tag as VALVARIADataTag).PropertyParameter.Record = row5;
            row5.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EndRow_PropertyChanged);
            this.RawData.DataRecords.Add(row5);

            // Every property instance that is not a distillation point gets a row. Distillation
            // points are shown through the yield rows instead.
            foreach (IValvariaPropertyInstance propertyinstance in this.DistillationTable.Properties.PropertyInstances)
            {
                if (!(propertyinstance.Description.Contains("Distillation Vol @ X Pct")
                      || propertyinstance.Description.Contains("Distillation Mass @ X Pct")))
                {
                    VALVARIADataRecord row3 = new VALVARIADataRecord();
                    row3.Tag = new VALVARIADataTag() { UnitTable = this.UnitTable, DataType = VALVARIADataColumnType.PropertyValue, PropertyInstance = propertyinstance, PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(propertyinstance, Case.CurrentUnits), Case = Case };
                    (row3.Tag as VALVARIADataTag).PropertyParameter.Record = row3;
                    for (int i = 0; i < dataColumnCount; i++)
                    {
                        if (i == 0)
                        {
                            string displayString = string.Empty;
                            // If building the description from the tag throws, the plain property
                            // name is shown, so one bad description does not stop the rebuild.
                            try
                            {
                                displayString = VALVARIAUtility.GetDescriptionStringFromTag((row3.Tag as VALVARIADataTag), propertyinstance.Property);
                            }
                            catch (Exception)
                            {
                                displayString = propertyinstance.Property.Name;
                            }

                            row3.DataColumns.Add(displayString);
                        }
                        else
                        {
                            // Column i holds cut i - 1 because column 0 is the label.
                            IValvariaCutDescription cutdes = this.DistillationTable.Cuts[i - 1];
                            double? doublevalue = GetDoubleValue(propertyinstance, cutdes);
                            row3.DataColumns.Add(doublevalue);
                        }
                    }
                    this.RawData.DataRecords.Add(row3);
                }
            }

            // Empty-labelled end row with a String tag. SetTableFormat leaves only its label
            // editable. Its PropertyChanged goes to the same handler as the separator row.
            VALVARIADataRecord row2 = new VALVARIADataRecord();
            row2.DataColumns.Add(string.Empty);
            row2.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.String, PropertyInstance = null, PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits), Case = Case };
            (row2.Tag as VALVARIADataTag).PropertyParameter.Record = row2;
            row2.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EndRow_PropertyChanged);
            this.RawData.DataRecords.Add(row2);

            // The records are bound before formatting because SetTableFormat reads cells through
            // table.Rows and pairs them back to RawData.DataRecords by index.
            table.ItemsSource = this.RawData.DataRecords;
            SetTableFormat(table, yieldCellInstances);
            return table;
        }

        /// <summary>
        /// Applies per-cell behaviour in several passes. First, combos on the header rows of each
        /// cut column. Second, read-only rules chosen by each row's label text. Third, end-row,
        /// last-column, mask and tooltip rules. Later passes can override read-only flags set
        /// earlier.
        /// </summary>
        private void SetTableFormat(BindingDataTable table, Dictionary<double, Dictionary<int, IValvariaPropertyInstance>> yieldCellInstances)
        {
            // Choices offered in the curve-type and basis combos. Basis offers only mass and
            // volume here, although UpdatePropertyInstForBasisChange also maps a mole text.
            List<string> bottomCurveList = new List<string>();
            bottomCurveList.Add(VALVARIABasicScreensResource.TextTBP);
            bottomCurveList.Add(VALVARIABasicScreensResource.TextD86);
            bottomCurveList.Add(VALVARIABasicScreensResource.TextD2887);
            bottomCurveList.Add(VALVARIABasicScreensResource.TextD1160);
            List<string> bottomBasisList = new List<string>();
            bottomBasisList.Add(VALVARIABasicScreensResource.TextMassBasis);
            bottomBasisList.Add(VALVARIABasicScreensResource.TextVolumeBasis);

            for (int column = 0; column < table.Columns.Count; column++)
            {
                // The label column and the trailing blank column get no combos. Only the label
                // column is visited further, for yield-cell styling.
                if (column == 0 || column == table.Columns.Count - 1)
                {
                    if (column == 0)
                    {
                        for (int row = 0; row < table.Rows.Count; row++)
                        {
                            BindingDataRow datarow = table.Rows[row] as BindingDataRow;
                            VALVARIADataRecord datarowitem = datarow.DataItem as VALVARIADataRecord;
                            VALVARIADataTag datarowtag = datarowitem.Tag as VALVARIADataTag;
                            // The first four rows are the curve-type, basis, units and
                            // distillation-percent rows. Property rows are also skipped, so only
                            // yield and trailing rows with a double label reach the yield styling
                            // hook.
                            if (row < 4 || datarowtag != null && datarowtag.DataType.Equals(VALVARIADataColumnType.PropertyValue))
                            {
                                //do nothing
                            }
                            else
                            {
                                if (DataRow.DoubleType == table.Rows[row][table.Columns[0]].ValueType)
                                {
                                    UpdateFontStyleYieldCell(table.Rows[row][table.Columns[0]]);
                                }
                            }
                        }
                    }
                    continue;
                }

                // In every cut column, the curve-type cell becomes a combo over the four curve
                // names.
                table.Rows[_curveTypeRowOffset][table.Columns[column]].UIType = CellUIType.Combo;
                this.UpdateFontStyleCutDataCell(table.Rows[_curveTypeRowOffset][table.Columns[column]]);
                table.Rows[_curveTypeRowOffset][table.Columns[column]].ItemsSource = bottomCurveList;
                // A cut whose curve type is D2887 shows its basis as plain text instead of a
                // combo. UpdatePropertyInstForCurveTypeChange forces that basis to mass.
                if (string.Equals(table.Rows[_curveTypeRowOffset][table.Columns[column]].ValueAsString, VALVARIABasicScreensResource.TextD2887))
                {
                    table.Rows[BasisRowIndex][table.Columns[column]].UIType = CellUIType.AlwaysDisplayText;
                }
                else
                {
                    table.Rows[BasisRowIndex][table.Columns[column]].UIType = CellUIType.Combo;
                    this.UpdateFontStyleCutDataCell(table.Rows[BasisRowIndex][table.Columns[column]]);
                    table.Rows[BasisRowIndex][table.Columns[column]].ItemsSource = bottomBasisList;
                }

                // Every double cell in a cut column goes through the cut-cell style hook, whatever
                // row it is in.
                for(int row=0;row<table.Rows.Count;row++)
                {
                    if (table.Rows[row][table.Columns[column]] is DataCellDouble)
                        this.UpdateFontStyleCutDataCell(table.Rows[row][table.Columns[column]]);
                }

                this.UpdateFontStyleCutColHeader(table.Columns[column]);
            }

            // Sets rules by the label in column 0. The four header labels are matched by prefix,
            // and each header row skips the yield logic below through continue.
            foreach (DataRow row in table.Rows)
            {
                if (!string.IsNullOrEmpty(row[0].ValueAsString))
                {
                    if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextDistillationPercent))
                    {
                        // Label and all other cells of the distillation-percent row become
                        // read-only, and the other cells turn light grey.
                        row[0].ValueType = DataRow.StringType;
                        row[0].IsReadOnly = true;

                        for (int i = 1; i < table.Columns.Count; i++)
                        {
                            if (row[i] != null)
                            {
                                row[i].Background = Brushes.LightGray;
                                row[i].IsReadOnly = true;
                            }
                        }
                        continue;
                    }
                    else if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextCurveType))
                    {
                        row[0].ValueType = DataRow.StringType;
                        if (row[0] != null)
                        {
                            row[0].IsReadOnly = true;
                        }
                        continue;
                    }
                    else if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextUnits))
                    {
                        row[0].ValueType = DataRow.StringType;
                        // Here the units row's cells are made read-only from column 0 up to the
                        // column before the last. The last column is made read-only for all rows
                        // further down.
                        for (int i = 0; i < table.Columns.Count - 1; i++)
                        {
                            if (row[i] != null)
                            {
                                row[i].IsReadOnly = true;
                            }
                        }
                        continue;
                    }
                    else if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextBasis))
                    {
                        row[0].ValueType = DataRow.StringType;
                        if (row[0] != null)
                        {
                            row[0].IsReadOnly = true;
                        }
                        continue;
                    }
                }

                // Rows with an empty label, such as the ADD placeholder rows and the end row, get
                // read-only data cells at this point.
                if (string.IsNullOrEmpty(row[0].ValueAsString))
                {
                    for (int i = 1; i < table.Columns.Count; i++)
                    {
                        row[i].IsReadOnly = true;
                    }
                }
                else
                {
                    // A label that parses to a double and matches a collected yield gets its
                    // matched cells retagged. Example: label "50" with yieldCellInstances[50] =
                    // {1: instA}. Cell 1 then gets a tag for instA in the case units. Any other
                    // row gets read-only data cells.
                    double rowId;
                    var canParseToDouble = double.TryParse(row[0].ValueAsString, out rowId);

                    if (!canParseToDouble || !yieldCellInstances.ContainsKey(rowId))
                    {
                        for (int i = 1; i < table.Columns.Count; i++)
                        {
                            row[i].IsReadOnly = true;
                        }
                    }
                    else
                    {
                        foreach (var id in yieldCellInstances[rowId].Keys)
                        {
                            if (row[id] != null)
                            {
                                row[id].ValueType = DataRow.DoubleType;
                                row[id].Tag = new VALVARIADataTag()
                                {
                                    PropertyInstance = yieldCellInstances[rowId][id],
                                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(yieldCellInstances[rowId][id], Case.CurrentUnits),
                                    UnitTable = UnitTable,
                                    Source = VALVARIAGridDataSource.Standard
                                };
                            }
                        }
                    }
                }
            }

            // Runs only for a non-empty grid. It overrides read-only flags set above for the end
            // row and the blank column.
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                DataRow lastRow = table.Rows.Last();
                // The end row's label stays editable while its data cells are locked.
                lastRow[0].IsReadOnly = false;

                for (int i = 1; i < table.Columns.Count; i++)
                {
                    lastRow[i].IsReadOnly = true;
                }

                // The blank trailing column is locked in every row.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i][table.Columns.Count - 1].IsReadOnly = true;
                }

                // This is the label column, found through the Curve tag set in
                // CreateBindingFields. If none is found, no tooltips are set.
                var labelColumn = table.Columns.FirstOrDefault(c => c.Tag is VALVARIADataTag && (c.Tag as VALVARIADataTag).DataType == VALVARIADataColumnType.Curve);
                var i1 = -1;

                // i1 walks table rows and RawData.DataRecords in step. This relies on ItemsSource
                // being that same list in the same order.
                foreach (var row1 in table.Rows)
                {
                    ++i1;

                    var record = this.RawData.DataRecords[i1];
                    if (record == null)
                    {
                        continue;
                    }

                    var tag = record.Tag as VALVARIADataTag;
                    if (tag == null)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(row1[0].ValueAsString))
                    {
                        // The separator row is styled as a header and fully locked.
                        if (row1[0].ValueAsString.StartsWith("Property:"))
                        {
                            row1[0].FontStyle = System.Windows.FontStyles.Italic;
                            row1[0].FontWeight = System.Windows.FontWeights.Normal;
                            row1[0].Foreground = Brushes.Black;
                            row1.Background = Brushes.LightGray;
                            for (int i = 0; i < table.Columns.Count; i++)
                            {
                                row1[i].IsReadOnly = true;
                            }
                        }
                    }

                    // String-tagged rows are left as they are. A row whose tag has an instance
                    // gets that property's output format as a mask, and its data cells become
                    // read-only. Yield rows whose tag kept a matched instance are included, so
                    // their data cells also end read-only.
                    for (int i = 1; i < table.Columns.Count; i++)
                    {
                        if (tag.DataType.Equals(VALVARIADataColumnType.String))
                        {
                        }
                        else if (tag.PropertyInstance != null)
                        {
                            row1[i].Mask = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
                            row1[i].IsReadOnly = true;
                        }
                    }

                    // Property-value and String rows get a label tooltip. The three cut-yield
                    // properties get the yield-distillation tooltip, and the rest get the
                    // double-click-edit tooltip.
                    if (labelColumn != null && (tag.DataType == VALVARIADataColumnType.PropertyValue || tag.DataType == VALVARIADataColumnType.String))
                    {
                        if (tag.PropertyInstance != null && tag.PropertyInstance.Property != null
                            && (tag.PropertyInstance.Property.Name.Equals("CutYieldByMol") ||
                                tag.PropertyInstance.Property.Name.Equals("CutYieldByVol") ||
                                tag.PropertyInstance.Property.Name.Equals("CutYieldByWt")))
                            row1[labelColumn].Tooltip = VALVARIABasicScreensResource.TooltipYieldDistillationType;
                        else
                            row1[labelColumn].Tooltip = VALVARIAPimsWrapperResource.TooltipDoubleClickEdit;
                    }
                }
            }
        }

        /// <summary>
        /// Adds cuts chosen in the add-cuts dialog. For each new cut, distillation points are
        /// created along the grid's yield rows. The assay is then recut, the grid rebuilt and a
        /// change event published. The cutname argument is not read.
        /// </summary>
        public override void AddNewCut(string cutname)
        {
            IValvariaAssay assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
            {
                return;
            }

            // An empty list, whether from a cancelled dialog, no table or no checked rows, skips
            // the loop, but the recut, rebuild and publish below still run.
            List<IValvariaCutDescription> newCutsList = CreateNewCut();
            foreach (IValvariaCutDescription cutdes in newCutsList)
            {
                ObservableCollection<VALVARIADataRecord> rawdata = (this.Table as BindingDataTable).ItemsSource as ObservableCollection<VALVARIADataRecord>;
                int rowcount = 0;
                foreach (VALVARIADataRecord item in rawdata)
                {
                    // The last record, the end row, never gets a point. rowcount is incremented on
                    // every other path, so this check is true only on that last record.
                    if (rowcount == rawdata.Count - 1)
                    {
                        continue;
                    }
                    VALVARIADataTag tag = item.Tag as VALVARIADataTag;
                    // Header rows with a null tag, yield-percent rows and property rows get no
                    // distillation point.
                    if (tag == null || tag.DataType == VALVARIADataColumnType.YieldPercent
                        || tag.DataType == VALVARIADataColumnType.PropertyValue)
                    {
                        rowcount++;
                        continue;
                    }

                    // For a row with an instance, a mass instance is looked up whose current-unit
                    // text equals the label with "%" removed and trimmed. Example: label "50%"
                    // matches an instance whose ValueInCurrentUnitsString is "50".
                    if (tag.PropertyInstance != null)
                    {
                        IEnumerable<IValvariaPropertyInstance> props = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
                        IValvariaPropertyInstance propertyInstance = null;
                        foreach (IValvariaPropertyInstance propInstance in props)
                        {
                            if (propInstance.Parameter.ValueInCurrentUnitsString.CompareTo(item[0].ToString().Replace("%", "").Trim()) == 0)
                            {
                                propertyInstance = propInstance;
                                break;
                            }
                        }
                        if (propertyInstance == null)
                        {
                            // Counted like every other row, so the last-row check stays in step.
                            rowcount++;
                            continue;
                        }
                        // The found instance is switched to TBP, takes the row instance's value,
                        // and gets a Missing value at the new cut.
                        propertyInstance.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                        propertyInstance.Parameter.ValueInCurrentUnits = tag.PropertyInstance.Parameter.ValueInCurrentUnits;

                        IValvariaPropertyValue value = this.DistillationTable.CreateAt(cutdes, propertyInstance);
                        value.VType = Infrastructure.ValvariaValueType.Missing;
                    }
                    else
                    {
                        // Tagged rows without an instance get a fresh pair of mass and volume
                        // instances, both TBP with a Missing parameter, and both get a value at
                        // the new cut.
                        IValvariaPropertyInstance prop = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                        prop.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                        prop.Parameter.VType = Infrastructure.ValvariaValueType.Missing;

                        IValvariaPropertyInstance propvol = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                        propvol.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                        propvol.Parameter.VType = Infrastructure.ValvariaValueType.Missing;

                        // Both instances are placed at 50. When the case unit for the parameter is
                        // not "%", 50 is read in the case unit and converted to percent through
                        // SI.
                        string unitName = this.Case.CurrentUnits.GetUnitValueForDimension(prop.Property.ParameterUnitDimensionName).Name;
                        double value1 = 50d;
                        if (!unitName.Equals("%"))
                        {
                            IValvariaUnitDimension dimension = this.UnitTable.FindDimension(prop.Property.ParameterUnitDimensionName);
                            IValvariaUnitValue caseUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals(unitName));
                            IValvariaUnitValue percentUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals("%"));
                            double siValue = caseUnit.ConvertToSI(value1);
                            value1 = percentUnit.ConvertSIToThis(siValue);
                        }

                        prop.Parameter.ValueInCurrentUnits = value1;
                        IValvariaPropertyValue valuemass = this.DistillationTable.CreateAt(cutdes, prop);
                        valuemass.VType = Infrastructure.ValvariaValueType.Missing;

                        propvol.Parameter.ValueInCurrentUnits = value1;
                        this.DistillationTable.CreateAt(cutdes, propvol);
                    }

                    rowcount++;
                }
            }

            // The recut must follow the point creation so that the assay picks up the new cuts.
            // BuildData then redraws from the updated table.
            assay.ReCut(this.DistillationTable);
            this.BuildData();
            this.PublishChangeEvent();
        }

        /// <summary>
        /// Shows the add-cuts dialog and turns each checked, fully filled row into a new cut on the
        /// heavy stream table, with TBP curve and mass basis. Returns an empty list when there is
        /// no assay, no table, or the dialog is not confirmed.
        /// </summary>
        public List<IValvariaCutDescription> CreateNewCut()
        {
            List<IValvariaCutDescription> newCutsList = new List<IValvariaCutDescription>();
            IValvariaAssay parentAssay = this.Parent.GetDataObject() as IValvariaAssay;
            if (parentAssay == null)
            {
                return newCutsList;
            }
            // Case is set and dependencies are injected before the table and data object are given
            // to the dialog model.
            VALVARIAAddCutsViewModel addcutsvm = new VALVARIAAddCutsViewModel();
            addcutsvm.Case = this.Case;
            UnityContainer.BuildUp(addcutsvm);
            if (this.DistillationTable == null)
            {
                return newCutsList;
            }
            addcutsvm.CurrentCutsTable = this.DistillationTable;
            addcutsvm.SetDataObject(parentAssay);

            // The light-stream source depends on the blend state: back-blended assays use
            // LightStreamRaw, others use LightStreamTable.
            if (parentAssay != null)
            {
                if (parentAssay.IsBackBlend)
                {
                    addcutsvm.InputCutsTable = parentAssay.BackBlend.LightStreamRaw;
                }
                else
                {
                    addcutsvm.InputCutsTable = parentAssay.BackBlend.LightStreamTable;
                }
            }
            else
            {
                return newCutsList;
            }

            VALVARIAAddCutsGridControl addcutscontrol = new VALVARIAAddCutsGridControl();
            addcutscontrol.ViewModel = addcutsvm;
            GenericWindow addcutswindow = new GenericWindow();
            addcutswindow.SetButtonAlignment(HorizontalAlignment.Center);
            addcutswindow.Title = VALVARIABasicScreensResource.TitleAddCuts;
            addcutswindow.SetContent(addcutscontrol);

            // The dialog's Add button runs the model's AddButtonCommand. ShowDialog returns true
            // only when the window reports acceptance.
            addcutswindow.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextAdd, addcutsvm.AddButtonCommand);

            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
            addcutswindow.ShowInTaskbar = options.IsShowDialogOnTaskBar;
            addcutswindow.Owner = System.Windows.Application.Current.MainWindow;
            addcutswindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (addcutswindow.ShowDialog() != true)
            {
                return newCutsList;
            }

            // Unit used for the temperatures typed into the dialog. When it is null, typed values
            // are stored as SI.
            IValvariaUnitValue inUnitValueInTempr = addcutsvm.GetSummaryTableLUTempUnit();

            IValvariaPropertiesForCutsTable cutTable = this.DistillationTable;
            foreach (VALVARIADataRecord row in addcutsvm.RawData.DataRecords)
            {
                // Dialog rows are read as column 0 the check flag, 1 the name, 2 the lower
                // temperature and 3 the upper temperature. A row with any of columns 1 to 3 empty
                // is skipped.
                if (row.DataColumns[1].ToString() == string.Empty ||
                    row.DataColumns[2].ToString() == string.Empty ||
                    row.DataColumns[3].ToString() == string.Empty)
                {
                    continue;
                }

                // Only rows whose check flag is true make a cut. A cut is created on the table
                // before its name and temperatures are set.
                if (row.DataColumns[0] as bool? == true)
                {
                    IValvariaCutDescription cutdes = cutTable.Cuts.CreateCut();
                    SaveCutCurveAndBasis(cutdes, VALVARIABasicScreensResource.TextTBP, VALVARIABasicScreensResource.TextMassBasis);
                    cutdes.Name = row.DataColumns[1].ToString();


                    var LTString = row.DataColumns[2];
                    if (LTString != null)
                    {
                        double newValue = 0;
                        // A temperature that does not parse leaves that bound as CreateCut set it.
                        // The name is still applied and the cut still returned.
                        if (VALVARIAGetValueUtility.getPropertyValueFromsValue(LTString.ToString(), out newValue))
                        {
                            if (inUnitValueInTempr != null)
                                cutdes.LowerTemperature.SetValueInUnits(newValue, inUnitValueInTempr);
                            else
                                cutdes.LowerTemperature.ValueSI = newValue;
                        }
                    }

                    var UTString = row.DataColumns[3];
                    if (UTString != null)
                    {
                        double newValue = 0;
                        if (VALVARIAGetValueUtility.getPropertyValueFromsValue(UTString.ToString(), out newValue))
                        {
                            if (inUnitValueInTempr != null)
                                cutdes.UpperTemperature.SetValueInUnits(newValue, inUnitValueInTempr);
                            else
                                cutdes.UpperTemperature.ValueSI = newValue;
                        }
                    }
                    newCutsList.Add(cutdes);
                }

            }
            return newCutsList;
        }

        /// <summary>
        /// Adds a single cut through the cut-temperature dialog. The first cut seeds default
        /// distillation data. Later cuts get points along the grid rows, as in AddNewCut. The
        /// cutname argument is replaced by the dialog's name.
        /// </summary>
        public void AddNewCut1(string cutname)
        {
            if (this.DistillationTable == null) return;

            // The dialog opens only when CheckNullValueForDistillationCuts passes. Otherwise a
            // warning is shown and nothing changes.
            if (!CheckNullValueForDistillationCuts())
            {
                MessageBox.Show(VALVARIABasicScreensResource.TextWarningMessageForInValidDistillationCutName, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                CutTemperatureSetting cutTemperSetting = new CutTemperatureSetting();
                cutTemperSetting.IsCheckDuplicateName = true;
                this.UnityContainer.BuildUp(cutTemperSetting);
                cutTemperSetting.Case = this.Case;
                cutTemperSetting.CutsTable = this.DistillationTable;


                GenericWindow cutTemperWindow = new GenericWindow();
                cutTemperWindow.Title = VALVARIABasicScreensResource.TitleSetNewCut;
                cutTemperWindow.SetContent(cutTemperSetting);

                IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
                cutTemperWindow.ShowInTaskbar = options.IsShowDialogOnTaskBar;

                var application = UnityContainer.Resolve<IShellApplication>();
                cutTemperWindow.Owner = application.ActiveWindow as Window ;
                cutTemperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (cutTemperWindow.ShowDialog() != true)
                {
                    return;
                }

                // Both temperatures are converted to SI by the dialog and stored as ValueSI below.
                cutname = cutTemperSetting.CutName;
                double LT = cutTemperSetting.GetTemperSIValue(cutTemperSetting.LTString);
                double UT = cutTemperSetting.GetTemperSIValue(cutTemperSetting.UTString);


                IValvariaAssay parentAssay = this.Parent.GetDataObject() as IValvariaAssay;
                
                IValvariaCutDescription cutdes = this.DistillationTable.Cuts.CreateCut();
                if (cutdes == null) return;
                cutdes.Name = cutname;
                cutdes.LowerTemperature.ValueSI = LT;
                cutdes.UpperTemperature.ValueSI = UT;
                SaveCutCurveAndBasis(cutdes, VALVARIABasicScreensResource.TextTBP, VALVARIABasicScreensResource.TextMassBasis);

                // A count of one right after CreateCut means this is the table's only cut, so
                // default distillation data is created instead of walking the rows, before the
                // recut and rebuild.
                if (this.DistillationTable.Cuts.Cuts.Count() == 1)
                {
                    this.InitializeDefaultDistillationData();
                    parentAssay.ReCut(this.DistillationTable);
                    this.BuildData();
                }
                else
                {
                    // Same row walk as in AddNewCut, applied to this one cut. Afterwards the assay
                    // is recut and the grid rebuilt, but no change event is published.
                    ObservableCollection<VALVARIADataRecord> rawdata = (this.Table as BindingDataTable).ItemsSource as ObservableCollection<VALVARIADataRecord>;
                    int rowcount = 0;
                    foreach (VALVARIADataRecord item in rawdata)
                    {
                        if (rowcount == rawdata.Count - 1)
                        {
                            continue;
                        }
                        VALVARIADataTag tag = item.Tag as VALVARIADataTag;
                        if (tag == null || tag.DataType == VALVARIADataColumnType.YieldPercent
                            || tag.DataType == VALVARIADataColumnType.PropertyValue)
                        {
                            rowcount++;
                            continue;
                        }

                        if (tag.PropertyInstance != null)
                        {
                            IEnumerable<IValvariaPropertyInstance> props = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
                            IValvariaPropertyInstance propertyInstance = null;
                            foreach (IValvariaPropertyInstance propInstance in props)
                            {
                                if (propInstance.Parameter.ValueInCurrentUnitsString.CompareTo(item[0].ToString().Replace("%", "").Trim()) == 0)
                                {
                                    propertyInstance = propInstance;
                                    break;
                                }
                            }
                            if (propertyInstance == null)
                            {
                                // Counted like every other row, so the last-row check stays in step.
                                rowcount++;
                                continue;
                            }
                            propertyInstance.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                            string unitName = this.Case.CurrentUnits.GetUnitValueForDimension(propertyInstance.Property.ParameterUnitDimensionName).Name;
                            propertyInstance.Parameter.ValueInCurrentUnits = tag.PropertyInstance.Parameter.ValueInCurrentUnits;

                            IValvariaPropertyValue value = this.DistillationTable.CreateAt(cutdes, propertyInstance);
                            value.VType = Infrastructure.ValvariaValueType.Missing;
                        }
                        else
                        {
                            IValvariaPropertyInstance prop = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                            prop.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                            prop.Parameter.VType = Infrastructure.ValvariaValueType.Missing;

                            IValvariaPropertyInstance propvol = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                            propvol.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                            propvol.Parameter.VType = Infrastructure.ValvariaValueType.Missing;

                            string unitName = this.Case.CurrentUnits.GetUnitValueForDimension(prop.Property.ParameterUnitDimensionName).Name;
                            double value1 = 50d;
                            if (!unitName.Equals("%"))
                            {
                                IValvariaUnitDimension dimension = this.UnitTable.FindDimension(prop.Property.ParameterUnitDimensionName);
                                IValvariaUnitValue caseUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals(unitName));
                                IValvariaUnitValue percentUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals("%"));
                                double siValue = caseUnit.ConvertToSI(value1);
                                value1 = percentUnit.ConvertSIToThis(siValue);
                            }

                            prop.Parameter.ValueInCurrentUnits = value1;
                            IValvariaPropertyValue valuemass = this.DistillationTable.CreateAt(cutdes, prop);
                            valuemass.VType = Infrastructure.ValvariaValueType.Missing;

                            propvol.Parameter.ValueInCurrentUnits = value1;
                            this.DistillationTable.CreateAt(cutdes, propvol);
                        }

                        rowcount++;
                    }

                    parentAssay.ReCut(this.DistillationTable);
                    this.BuildData();

                }
            }
        }

        /// <summary>
        /// Converts the grid's display texts into the cut's stored curve type and basis. Both edit
        /// handlers and both add-cut paths go through it.
        /// </summary>
        private void SaveCutCurveAndBasis(IValvariaCutDescription cutdes, string curveTypeDisplayText, string basisDisplayText)
        {
            cutdes.CurveType = CurveType.DisplayTextToCurveType(curveTypeDisplayText);
            cutdes.LightBasis = Basis.DisplayTextToBasis(basisDisplayText);
        }

        /// <summary>
        /// Handles an edit in a curve-type cell. The basis is adjusted for D2887 or D86. Then each
        /// distillation cell in the column is rebound to the instance with the same percent, the
        /// new curve type and the current basis, and that instance is created if none exists.
        /// </summary>
        public override void UpdatePropertyInstForCurveTypeChange(int currentRowIndex, int currentColumnIndex)
        {
            if (this.DistillationTable == null) return;

            if (this.DistillationTable.Cuts.Cuts.Count() == 0)
            {

            }
            else
            {
                string curveType = this.Table.Rows[currentRowIndex][currentColumnIndex].ValueAsString;

                // BasisRowIndex is the basis row built by BuildBindingData; the write-back below
                // uses the same row.
                string basisString = this.Table.Rows[BasisRowIndex][currentColumnIndex].ValueAsString;

                // D2887 forces mass and D86 forces volume, whether the basis was empty or the
                // other choice. The new basis is written into the grid's basis cell. TBP and D1160
                // keep the basis as shown.
                if (curveType.Equals(VALVARIABasicScreensResource.TextD2887))
                {
                    if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        basisString = VALVARIABasicScreensResource.TextMassBasis;
                        this.Table.Rows[BasisRowIndex][currentColumnIndex].Value = basisString;
                    }
                }
                else if (curveType.Equals(VALVARIABasicScreensResource.TextD86))
                {
                    if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        basisString = VALVARIABasicScreensResource.TextVolumeBasis;
                        this.Table.Rows[BasisRowIndex][currentColumnIndex].Value = basisString;
                    }
                }

                // Both instance lists are fetched once before the loop, so instances created
                // inside the loop are not in them.
                IEnumerable<IValvariaPropertyInstance> massPropInstances = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
                IEnumerable<IValvariaPropertyInstance> volPropInstances = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
                foreach (BelneLia.TorroRex.GridControls.DataRow row in this.Table.Rows)
                {
                    // Only double cells tagged with a VALVARIADataTag are handled; header and
                    // label cells are skipped.
                    if (row[currentColumnIndex] == null || row[currentColumnIndex].ValueType != BelneLia.TorroRex.GridControls.DataRow.DoubleType || (row[currentColumnIndex].Tag as VALVARIADataTag) == null)
                    {
                        continue;
                    }

                    IValvariaPropertyInstance propertyInstance = (row[currentColumnIndex].Tag as VALVARIADataTag).PropertyInstance;
                    // Column index minus one gives the cut, because column 0 is the label.
                    IValvariaCutDescription cutDesInCutsTable = this.DistillationTable.Cuts[currentColumnIndex - 1];

                    // A tagged cell without an instance, or a missing cut, stops the whole method,
                    // so rows after it are not rebound.
                    if (propertyInstance == null || cutDesInCutsTable == null) return;

                    // Curve type and basis are stored on the cut once for each handled row. Every
                    // write gives the same result.
                    SaveCutCurveAndBasis(cutDesInCutsTable, curveType, basisString);

                    double value = 0;
                    if (propertyInstance != null)
                    {
                        value = propertyInstance.Parameter.ValueInCurrentUnits;
                        // The old instance's value at this cut is cleared. Its parameter value is
                        // carried over to the new instance.
                        if (this.DistillationTable[cutDesInCutsTable, propertyInstance] != null)
                        {
                            this.DistillationTable[cutDesInCutsTable, propertyInstance] = null;
                        }
                    }

                    IValvariaPropertyInstance curPropertyInstance = null;
                    IEnumerable<IValvariaPropertyInstance> curPropInstances = null;
                    // An empty or mass basis searches mass instances, and volume searches volume
                    // instances.
                    if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        curPropInstances = massPropInstances;
                    }
                    else if (basisString.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        curPropInstances = volPropInstances;
                    }
                    // A match needs the same percent text as the row label, with "%" stripped, and
                    // a Method equal to the new curve type's display text.
                    foreach (IValvariaPropertyInstance propInstance in curPropInstances)
                    {
                        if (propInstance.Parameter.ValueInCurrentUnitsString.CompareTo(row[0].ToString().Replace("%", "").Trim()) == 0
                            && propInstance.Method.CompareTo(curveType) == 0)
                        {
                            curPropertyInstance = propInstance;
                            break;
                        }
                    }

                    if (curPropertyInstance == null)
                    {
                        if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextMassBasis))
                        {
                            curPropertyInstance = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                        }
                        else if (basisString.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                        {
                            curPropertyInstance = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                        }
                        curPropertyInstance.Method = curveType;
                    }
                    curPropertyInstance.Parameter.ValueInCurrentUnits = value;
                    // A new point has no value at the cut yet: it gets one.
                    IValvariaPropertyValue pointValue = this.DistillationTable[cutDesInCutsTable, curPropertyInstance] ?? this.DistillationTable.CreateAt(cutDesInCutsTable, curPropertyInstance);
                    // A Void value is not copied, so the cell keeps the number it already showed.
                    if (pointValue.VType != ValvariaValueType.Void)
                    {
                        row[currentColumnIndex].Value = VALVARIAUtility.GetValidateValue(pointValue, curPropertyInstance,this.Case.CurrentUnits);
                    }
                    // The new tag has the instance, unit table and source but no
                    // PropertyParameter.
                    row[currentColumnIndex].Tag = new VALVARIADataTag() { PropertyInstance = curPropertyInstance, UnitTable = UnitTable, Source = VALVARIAGridDataSource.Standard };
                }
            }
        }

        /// <summary>
        /// Handles an edit in a basis cell. The cut's basis is stored, each distillation cell in
        /// the column is moved to the matching instance with its current number kept, and the grid
        /// is rebuilt.
        /// </summary>
        public override void UpdatePropertyInstForBasisChange(int currentRowIndex, int currentColumnIndex)
        {
            if (this.DistillationTable == null || this.DistillationTable.Cuts.Cuts.Count() == 0)
            {
                return;
            }

            string basisString = this.Table.Rows[currentRowIndex][currentColumnIndex].ValueAsString;
            // Display text maps to the stored strings "mole", "mass" or "volume". Anything that is
            // not mole or mass counts as volume.
            if (string.Equals(basisString, VALVARIABasicScreensResource.TextMoleBasis))
                this.DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "mole";
            else if (string.Equals(basisString, VALVARIABasicScreensResource.TextMassBasis))
                this.DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "mass";
            else
                this.DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "volume";

            string curveType = this.Table.Rows[_curveTypeRowOffset][currentColumnIndex].ValueAsString;
            IEnumerable<IValvariaPropertyInstance> massPropInstances = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            IEnumerable<IValvariaPropertyInstance> volPropInstances = this.DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            foreach (BelneLia.TorroRex.GridControls.DataRow row in this.Table.Rows)
            {
                if (row[currentColumnIndex] == null || row[currentColumnIndex].ValueType != BelneLia.TorroRex.GridControls.DataRow.DoubleType || (row[currentColumnIndex].Tag as VALVARIADataTag) == null)
                {
                    continue;
                }

                IValvariaPropertyInstance propertyInstance = (row[currentColumnIndex].Tag as VALVARIADataTag).PropertyInstance;
                IValvariaCutDescription cutDesInCutsTable = this.DistillationTable.Cuts[currentColumnIndex - 1];

                if (propertyInstance == null || cutDesInCutsTable == null) return;

                // For each handled row, SaveCutCurveAndBasis writes LightBasis again from the
                // display text, after the assignment above.
                SaveCutCurveAndBasis(cutDesInCutsTable, curveType, basisString);

                double value = 0;
                if (propertyInstance != null)
                {
                    value = propertyInstance.Parameter.ValueInCurrentUnits;
                    if (this.DistillationTable[cutDesInCutsTable, propertyInstance] != null)
                    {
                        this.DistillationTable[cutDesInCutsTable, propertyInstance] = null;
                    }
                }

                IValvariaPropertyInstance curPropertyInstance = null;
                IEnumerable<IValvariaPropertyInstance> curPropInstances = null;
                if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextMassBasis))
                {
                    curPropInstances = massPropInstances;
                }
                else if (basisString.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    curPropInstances = volPropInstances;
                }
                foreach (IValvariaPropertyInstance propInstance in curPropInstances)
                {
                    if (propInstance.Parameter.ValueInCurrentUnitsString.CompareTo(row[0].ToString().Replace("%", "").Trim()) == 0
                        && propInstance.Method.CompareTo(curveType) == 0)
                    {
                        curPropertyInstance = propInstance;
                        break;
                    }
                }

                if (curPropertyInstance == null)
                {
                    if (string.IsNullOrEmpty(basisString) || basisString.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        curPropertyInstance = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                    }
                    else if (basisString.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        curPropertyInstance = this.DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                    }
                    curPropertyInstance.Method = curveType;
                }
                curPropertyInstance.Parameter.ValueInCurrentUnits = value;
                // A value is always created at the cut here, unlike the curve-type handler, which
                // reuses an existing one.
                IValvariaPropertyValue pointValue = this.DistillationTable.CreateAt(cutDesInCutsTable, curPropertyInstance);
                double oldValue = VALVARIAPreDefineValue.FEMPTY;
                // The number already in the cell is copied to the new point. A blank or
                // non-numeric cell makes the point Void instead.
                if (row[currentColumnIndex].Value != null && double.TryParse(row[currentColumnIndex].Value.ToString(), out oldValue))
                {
                    pointValue.ValueInCurrentUnits = oldValue;
                }
                else
                {
                    pointValue.VType = ValvariaValueType.Void;
                }
                row[currentColumnIndex].Tag = new VALVARIADataTag() { PropertyInstance = curPropertyInstance, UnitTable = UnitTable, Source = VALVARIAGridDataSource.Standard };
            }
            // Rebuilt at the end because instances and values changed under every handled row.
            this.BuildData();
        }

        /// <summary>
        /// Returns the table's distillation instances that have a non-Void parameter, and adds
        /// their percent values to _AddedDistYieldDic as yield rows.
        /// </summary>
        public override List<IValvariaPropertyInstance> GetDistillationPropInstanceList()
        {
            // A table with cuts but no property instances is seeded with default yields and
            // distillation data. The yield dictionary is then cleared so that the loop refills it
            // from the new instances.
            if (this.DistillationTable.Properties.PropertyInstances.Count() == 0 && this.DistillationTable.Cuts.Cuts.Count() > 0)
            {
                this.AddDefaultYield();
                this.InitializeDefaultDistillationData();
                this._AddedDistYieldDic.Clear();
            }

            List<IValvariaPropertyInstance> distPropInstList = new List<IValvariaPropertyInstance>();
            foreach (IValvariaPropertyInstance propInst in this.DistillationTable.Properties.PropertyInstances)
            {
                if (!propInst.Description.StartsWith("Distillation Mass @ X Pct")
                    && !propInst.Description.StartsWith("Distillation Vol @ X Pct"))
                {
                    continue;
                }
                // Void points are left out of the list and give no yield row.
                if (propInst.Parameter != null && propInst.Parameter.VType == ValvariaValueType.Void)
                {
                    continue;
                }
                if (!distPropInstList.Contains(propInst))
                {
                    distPropInstList.Add(propInst);
                }

                string currentUnitName = this.Case.CurrentUnits.GetUnitValueForDimension(propInst.Property.ParameterUnitDimensionName).Name;
                double result = 0;

                // Yields are kept in percent. When the case unit is "%" the value is used as it
                // is. Otherwise it goes case unit, then SI, then percent.
                if (!currentUnitName.Equals("%"))
                {
                    IValvariaUnitDimension dimension = this.UnitTable.FindDimension(propInst.Property.ParameterUnitDimensionName);
                    IValvariaUnitValue caseUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals(currentUnitName));
                    IValvariaUnitValue percentUnit = dimension.Values.FirstOrDefault(u => u.Name.Equals("%"));
                    double siValue = caseUnit.ConvertToSI(propInst.Parameter.ValueInCurrentUnits);
                    result = percentUnit.ConvertSIToThis(siValue);
                }
                else
                {
                    result = propInst.Parameter.ValueInCurrentUnits;
                }

                // The key is the percent as text. Example: a mass and a volume instance, both at
                // 50, give key "50" once, because the second is skipped. A value that
                // FindValueInDistYield already reports is also skipped. The first entry is added
                // directly, and later ones go through InsertValueInAddedYieldDic.
                string key = result.ToString();
                bool isSame = FindValueInDistYield(result);

                if (!_AddedDistYieldDic.ContainsKey(key) && !isSame)
                {
                    if (_AddedDistYieldDic.Count == 0)
                    {
                        this._AddedDistYieldDic.Add(key, result);
                    }
                    else
                    {
                        InsertValueInAddedYieldDic(_AddedDistYieldDic, result);
                    }
                }
            }
            return distPropInstList;
        }

        /// <summary>
        /// Passes property selection commands to the parent view, when there is one. Unknown
        /// commands and empty names do nothing.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }

            switch (commandname)
            {
                case "SelectProperty":
                    if (this.Parent != null)
                    {
                        this.Parent.RunCommand("SelectProperty", args);
                    }
                    break;
                case "ClearSelectProperty":
                    if (this.Parent != null)
                        this.Parent.RunCommand("ClearSelectProperty", args);
                    break;
                // Dropping the cache makes the next DistillationTable read fetch the new assay's
                // heavy stream table.
                case "SetAssay":
                    this._DistillationTable = null;
                    break;
            }
        }

        /// <summary>
        /// True when another instance of the tag's property has the same method and the same
        /// parameter value. Values count as the same within TOL. When there is no parameter on
        /// either side, only the method is compared.
        /// </summary>
        public override bool IsDuplicateProperty(VALVARIADataTag tag)
        {
            if (this.DistillationTable == null) return false;

            // -1 when the tag has no instance, so no instance is excluded as the tag's own.
            int index = 0;
            if (tag.PropertyInstance != null)
                index = this.DistillationTable.Properties.IndexOf(tag.PropertyInstance);
            else
                index = -1;

            IEnumerable<IValvariaPropertyInstance> props = this.DistillationTable.Properties.PropertyInstancesForProperty(tag.PropertyParameter.PropertyName);
            foreach (IValvariaPropertyInstance propInst in props)
            {
                //exclude itself
                if (index == this.DistillationTable.Properties.IndexOf(propInst))
                    continue;

                // Neither side has a parameter: the method alone decides. When only one side has a
                // parameter, the instance is never a duplicate.
                if (propInst.Parameter == null && !tag.PropertyParameter.ParameterValue.HasValue)
                {
                    if (VALVARIAGridCellHelp.IsSameMethod(tag, propInst))
                    {
                        return true;
                    }
                    continue;
                }

                if (propInst.Parameter != null && tag.PropertyParameter.ParameterValue.HasValue)
                {
                    if (propInst.Parameter.VType == Infrastructure.ValvariaValueType.Void)
                    {
                        continue;
                    }

                    // The tag has no unit value, so its number is compared with the instance's SI
                    // value.
                    if (string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue))
                    {
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - propInst.Parameter.ValueSI) < VALVARIAPreDefineValue.TOL && VALVARIAGridCellHelp.IsSameMethod(tag, propInst))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Otherwise the instance's parameter is converted into the tag's unit
                        // before the comparison.
                        IValvariaUnitDimension unitdimension = this.UnitTable.FindDimension(tag.PropertyParameter.ParameterUnit);
                        IValvariaUnitValue unitValue = unitdimension.FindValue(tag.PropertyParameter.ParameterUnitValue);
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - propInst.Parameter.GetValueInUnits(unitValue)) < VALVARIAPreDefineValue.TOL && VALVARIAGridCellHelp.IsSameMethod(tag, propInst))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The base inserts the yield, then the assay is recut from this table so that results
        /// follow. Nothing is recut when no assay is set.
        /// </summary>
        public override void InsertNewDistillationYield(string sYield, string oldValue)
        {
            base.InsertNewDistillationYield(sYield, oldValue);
            if (this.Assay != null)
                this.Assay.ReCut(this.DistillationTable);
        }
    }
}
