/*
 * Shows an assay's distillation data as an editable grid and writes the user's edits back into the
 * distillation table of property instances and cut values. BuildData is the entry point. It
 * recovers the saved column widths and calls BuildBindingData, which regenerates DataFields and
 * RawData from DistillationTable, wraps them in a BindingDataTable, and sets combo boxes, font
 * styles, read-only flags, tags and masks. Cell edits come back through RawData_PropertyChanged
 * and the row handlers. These pick the affected cut and yield percentage by grid position, create,
 * move or clear property values, and then usually rebuild the grid and publish an assay-change
 * event. The tempDic field is filled during GenerateDataRows and read and cleared by
 * BuildBindingData, so rows must be regenerated before the cells are tagged. Subscriptions to
 * assay and unit-set events follow whatever aggregator is assigned to EventAggregator.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Events;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Localization;



namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The methods below address the grid by position. Column 0 holds row labels and yield
    /// percentages, column n (n ≥ 1) shows cut n−1 of DistillationTable.Cuts, and one trailing
    /// column is the add column. GenerateDataRows creates rows 0–3 as curve type, basis, units and
    /// the distillation-percent header. Yield rows follow, and the last record is the end row,
    /// where a new percentage is typed.
    /// </summary>
    class VALVARIADistillationViewModel : VALVARIABasicDistillationViewModel
    {
        /// <summary>
        /// Backing store for EventAggregator. It is changed only through that property's setter, so
        /// subscriptions are always moved from the old aggregator to the new one.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Nine reference percentages used only by IsDefaultYieldValue to choose the font of a
        /// yield label. A value within TOL of any entry, such as 50.0, counts as a default; 45.0
        /// does not.
        /// </summary>
        public static readonly List<Double> DefaultYieldList = new List<Double>{0.0, 5.0, 10.0, 30.0, 50.0, 70.0, 90.0, 95.0, 100.0};
        /// <summary>
        /// Distillation table in select case
        /// </summary>
        private IValvariaPropertiesForCutsTable _DistillationTable = null;

        #region yield-temperature relationship data in grid

        /// <summary>
        /// Maps a yield percentage to a map from grid column index to the property instance shown
        /// in that cell. It is cleared at the start of GenerateDataRows and handed to
        /// CreateRowForDistYield, the only place in this file that can fill it. BuildBindingData
        /// reads it to tag numeric cells and then clears it. An empty map tells BuildBindingData
        /// that there are no yield cells to tag.
        /// </summary>
        private Dictionary<double, Dictionary<int, IValvariaPropertyInstance>> tempDic = new Dictionary<double, Dictionary<int, IValvariaPropertyInstance>>();  

        #endregion

        #region constructor
        /// <summary>
        /// Needs both the container and the aggregator. The aggregator is assigned first, so the
        /// instance is subscribed to assay and unit-set events before any data is built.
        /// </summary>
        public VALVARIADistillationViewModel(IUnityContainer container,IEventAggregator eventAggregator)
        {
            // Assigning through the property rather than the field runs RegisterEvents for the new
            // aggregator.
            EventAggregator = eventAggregator;
            UnityContainer = container;
            // AddNewCut compares this exact string to refuse adding cuts to a single-stream assay.
            // A derived view model that sets a different Type skips that refusal.
            Type = "VALVARIADistillationViewModel";
            // The unit table is resolved through _container after UnityContainer is assigned, and
            // it is put into every cell tag built later.
            UnitTable = _container.Resolve<IValvariaUnitTable>();

            // Hooked once for the life of the view model. The handler expects the changed
            // VALVARIADataRecord as sender and a property name from which a column index can be
            // read.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }
        #endregion

        #region IViewModel
        /// <summary>
        /// Re-reads DistillationData from the parent's assay on every access, so switching assays
        /// is picked up without extra work. When the parent's data object is not an assay, the last
        /// cached table is returned, which is null after ClearData or the SetAssay command.
        /// UpdateCutData and GetDoubleValue read _DistillationTable directly, so they depend on
        /// this getter having run first.
        /// </summary>
        public override IValvariaPropertiesForCutsTable DistillationTable
        {
            get
            {
                var assay = Parent.GetDataObject() as IValvariaAssay;
                if (assay != null)
                {
                    _DistillationTable = assay.DistillationData;
                }
                return _DistillationTable;
            }
        }

        /// <summary>
        /// Initialize Yield-Temperature Table with default percent yield curve if no this data in project.
        /// </summary>
        private void InitializeDefaultDistillationData()
        {
            // Seeds the table with one TBP yield per entry in _AddedDistYieldDic. For each
            // percentage it gets the mass and volume instances for that percentage from
            // GetYieldPropertyInstance and creates a value for both at every cut. It then removes
            // the volume value, so each cut starts on a mass basis. It is called when the table
            // has cuts but no instances, and when the first cut is added.
            foreach (String key in _AddedDistYieldDic.Keys)
            {
                Double pct = this._AddedDistYieldDic[key];
                IValvariaPropertyInstance distMassPercentCurve = this.GetYieldPropertyInstance(DistillationTable, "Distillation Mass @ X Pct", CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP), pct);
                IValvariaPropertyInstance distVolPercentCurve = this.GetYieldPropertyInstance(DistillationTable, "Distillation Vol @ X Pct", CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP), pct);

                foreach (IValvariaCutDescription cut in this.DistillationTable.Cuts.Cuts)
                {
                    IValvariaPropertyValue ppv = this.DistillationTable.CreateAt(cut, distMassPercentCurve);
                    IValvariaPropertyValue vppv = this.DistillationTable.CreateAt(cut, distVolPercentCurve);
                    // Clearing the volume slot after creating it leaves mass as the starting basis
                    // for this percentage at this cut. The volume instance itself is still in the
                    // property list.
                    this.DistillationTable[cut, distVolPercentCurve] = null;
                }
            }
        }

        /// <summary>
        /// Build grid value and input range
        /// </summary>
        public override void BuildData()
        {

            #region backup grid column width
            //when bind rawdata to grid, column is reset to defalut , stored column width and recover from it
            VALVARIAGridBackUpColumnWidthEventArgs e = new VALVARIAGridBackUpColumnWidthEventArgs();
            // The event is published with this view model's DataId, and ColumnWidths is read as
            // soon as Publish returns. Only a subscriber that fills it before then has any effect.
            // When no subscriber fills it, the previous ColumnWidthSetting stays and
            // GenerateDataFields falls back to default widths for missing keys.
            e.VmId = DataId;
            EventAggregator.GetEvent<VALVARIAGridBackUpColumnWidthEvent>().Publish(e);
            if (null != e.ColumnWidths)
                ColumnWidthSetting = e.ColumnWidths;
            #endregion

            // Replaces the whole bound table. Every cell's type, style and tag is rebuilt from
            // DistillationTable, so settings made directly on the old Table are lost.
            Table = this.BuildBindingData();

            // The grid now mirrors the model exactly, so nothing in it is pending.
            IsDirty = false;

            // An empty virtual hook here. It runs after all read-only flags are set, so an
            // override gets the last word on which cells can be edited.
            SetGridReadOnlyProperty();
        }

        /// <summary>
        /// Generate columns and rows and bind data
        /// </summary>
        /// <returns></returns>
        public DataTable BuildBindingData()
        {
            // Must come first: CreateBindingFields enumerates DataFields, and ItemsSource is set
            // from RawData.DataRecords, both of which this call regenerates.
            this.RebuildRawData();

            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            
            //Creates a data table
            BindingDataTable unTypedTable = new BindingDataTable(CreateBindingFields());
            // Row j of the table is built from DataRecords[j]. SetTableFormat and several handlers
            // rely on that one-to-one index match.
            unTypedTable.ItemsSource = RawData.DataRecords;

            // The four curve-type choices offered in row 0 of each cut column.
            // UpdatePropertyInstForCurveTypeChange compares the chosen text with the same resource
            // strings.
            List<string> YieldList= new List<string>();            
            YieldList.Add(VALVARIABasicScreensResource.TextTBP);
            YieldList.Add(VALVARIABasicScreensResource.TextD86);
            YieldList.Add(VALVARIABasicScreensResource.TextD2887);
            YieldList.Add(VALVARIABasicScreensResource.TextD1160);

            List<string> BasisList = new List<string>();            
            BasisList.Add(VALVARIABasicScreensResource.TextMassBasis);
            BasisList.Add(VALVARIABasicScreensResource.TextVolumeBasis);

            // Only cut columns get combo boxes and styling. Column 0 gets only the yield-label
            // font, and the last column, the add column, is skipped.
            for (int i = 0; i < unTypedTable.Columns.Count; i++)
            {
                if (i == 0 || i == unTypedTable.Columns.Count - 1)
                {
                    if (i == 0)
                    {
                        for(int j =0; j<unTypedTable.Rows.Count;j++)
                        {
                            // Rows 0–3 are the four header rows, so yield labels start at index 4.
                            // Only numeric labels are styled: default percentages in the
                            // application style and user-entered ones in the modifiable style.
                            if (j < 4) continue;
                            if (DataRow.DoubleType != unTypedTable.Rows[j][unTypedTable.Columns[0]].ValueType) continue;

                            UpdateFontStyleYieldCell(unTypedTable.Rows[j][unTypedTable.Columns[0]]);
                        }
                    }
                    continue;
                }

                #region Test

                // Row 0 of every cut column becomes the curve-type combo, showing the value that
                // GetDistillationPropInstanceList derived for that cut.
                unTypedTable.Rows[0][unTypedTable.Columns[i]].UIType = CellUIType.ComboBox;
                VALVARIAUtility.SetUserModifiableFontStyle(unTypedTable.Rows[0][unTypedTable.Columns[i]]);
                unTypedTable.Rows[0][unTypedTable.Columns[i]].ItemsSource = YieldList;

                // For D2887, D86 and D1160 the basis is forced by
                // UpdatePropertyInstForCurveTypeChange: mass for D2887, volume for the other two.
                // The basis cell is therefore a plain label. Only TBP, or any text not listed
                // here, gets the mass/volume combo.
                if (unTypedTable.Rows[0][unTypedTable.Columns[i]].ValueAsString.Equals(VALVARIABasicScreensResource.TextD2887) ||
                    unTypedTable.Rows[0][unTypedTable.Columns[i]].ValueAsString.Equals(VALVARIABasicScreensResource.TextD86) ||
                    unTypedTable.Rows[0][unTypedTable.Columns[i]].ValueAsString.Equals(VALVARIABasicScreensResource.TextD1160))
                {
                    unTypedTable.Rows[1][unTypedTable.Columns[i]].UIType = CellUIType.Label;
                }
                else
                {
                    unTypedTable.Rows[1][unTypedTable.Columns[i]].UIType = CellUIType.ComboBox;
                    VALVARIAUtility.SetUserModifiableFontStyle(unTypedTable.Rows[1][unTypedTable.Columns[i]]);
                    unTypedTable.Rows[1][unTypedTable.Columns[i]].ItemsSource = BasisList;
                }
                // Every numeric cell in a cut column, whether a header row or a yield row, is
                // marked as editable by the user.
                for (int j = 0; j < unTypedTable.Rows.Count; j++)
                {
                    if (unTypedTable.Rows[j][unTypedTable.Columns[i]] is DataCellDouble )
                    { 
                        UpdateFontStyleCutDataCell(unTypedTable.Rows[j][unTypedTable.Columns[i]]);
                    }
                }

                // Only columns created as VALVARIADataColumnWithSetting change style, which
                // CreateBindingFields guarantees.
                UpdateFontStyleCutColHeader(unTypedTable.Columns[i]);

                #endregion
                    
            }

            // For each yield percentage the code walks every row. The header-row formatting is
            // therefore repeated once per key, and only the code after the TryParse acts on the
            // one key being processed.
            if (tempDic.Count > 0)
            {
                foreach(double sKey in tempDic.Keys)
                {                    
                    foreach (var row in unTypedTable.Rows)
                    {
                        if (!string.IsNullOrEmpty(row[0].ValueAsString))
                        {
                            // The distillation-percent header row is display only. Its label and
                            // every cut cell become gray, read-only strings, and the row is never
                            // matched against a percentage.
                            if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextDistillationPercent))
                            {
                                row[0].ValueType = DataRow.StringType;
                                row[0].IsReadOnly = true;
                                for (int i = 1; i < unTypedTable.Columns.Count; i++)
                                {
                                    if (row[i] != null)
                                    {
                                        row[i].Background = Brushes.LightGray;
                                        row[i].IsReadOnly = true;
                                        row[i].ValueType = DataRow.StringType;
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
                                    for (int i = 1; i < unTypedTable.Columns.Count; i++)
                                    {
                                        row[i].ValueType = DataRow.StringType;
                                    }
                                }
                            }
                            else if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextUnits))
                            {
                                row[0].ValueType = DataRow.StringType;
                                row[0].IsReadOnly = true;

                                // Stops one short of the last column, so the add column gets no
                                // unit combo.
                                for (int i = 1; i < (unTypedTable.Columns.Count - 1); i++)
                                {
                                    if (row[i] != null)
                                    {
                                        
                                        UpdateFontStyleCutDataCell(row[i]);
                                        row[i].IsReadOnly = false;
                                        row[i].ItemsSource = GetTemperatureUnits();
                                        row[i].ValueType = DataRow.StringType;
                                    }
                                }
                            }
                            else if (row[0].ValueAsString.StartsWith(VALVARIABasicScreensResource.TextBasis))
                            {
                                row[0].ValueType = DataRow.StringType;
                                if(row[0] != null)
                                {
                                    row[0].IsReadOnly = true;
                                    for (int i = 1; i < unTypedTable.Columns.Count; i++)
                                    {
                                        row[i].ValueType = DataRow.StringType;
                                    }
                                }
                            }
                        }

                        // Rows with an empty label, such as the end row, cannot take values in cut
                        // columns. Only the label cell accepts input, which EndRow_PropertyChanged
                        // turns into a new yield.
                        if (string.IsNullOrEmpty(row[0].ValueAsString))
                        {
                        	for (int i = 1; i < unTypedTable.Columns.Count; i++)
                            {
                            	row[i].IsReadOnly = true;
                            }
                        }

                            double dPercent;
                            // Links a row to this key when its label parses as a number within TOL
                            // of the key. Header rows fail the parse and are skipped here. With
                            // key 50.0, a row labelled "50" matches, and rows labelled "30" or
                            // "Units" do not.
                            if (! double.TryParse(row[0].ValueAsString, out dPercent) || Math.Abs(dPercent - sKey) > VALVARIAPreDefineValue.TOL) continue;

                            // Each column index recorded for this percentage gets a double cell
                            // tagged with its instance. UpdatePropertyInstForCurveTypeChange later
                            // reads PropertyInstance from these tags to find the value to move.
                            foreach (int iKey in tempDic[sKey].Keys)
                            {
                                if (row[iKey] != null)
                                {
                                    row[iKey].ValueType = DataRow.DoubleType;
                                    row[iKey].Tag = new VALVARIADataTag()
                                        {
                                            PropertyInstance = tempDic[sKey][iKey],
                                            PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(tempDic[sKey][iKey], Case.CurrentUnits),
                                            UnitTable = UnitTable,
                                            Source = VALVARIAGridDataSource.Case
                                        };
                                }
                            }
                    }
                }


            }
            else
            {
                // Without yield data, only the four header labels are locked. GenerateDataRows
                // always creates these four rows plus the end row, so the indexes exist.
                unTypedTable.Rows[0][0].IsReadOnly = true;
                unTypedTable.Rows[1][0].IsReadOnly = true;
                unTypedTable.Rows[2][0].IsReadOnly = true;
                unTypedTable.Rows[3][0].IsReadOnly = true;
            }

            // Set this is mandatory
            SetTableFormat(unTypedTable);

            // Emptied so the next build starts from what GenerateDataRows produces, not from stale
            // instances.
            tempDic.Clear();

            return unTypedTable;
        }

        /// <summary>
        /// Collects the unit names of the Temperature dimension, keeps their order and drops
        /// repeated names. Returns an empty list when the dimension or its values are missing,
        /// which leaves the units combo empty.
        /// </summary>
        private List<string> GetTemperatureUnits()
        {
            List<string> units = new List<string>();
            var unitTable = _container.Resolve<IValvariaUnitTable>();

            var temperatureDimension = unitTable.FindDimension("Temperature");
            if (temperatureDimension != null && temperatureDimension.Values != null)
            {
                temperatureDimension.Values.ToList().ForEach(x =>
                    {
                        string sName = x.Name;
                        if (!units.Contains(sName)) units.Add(x.Name);
                    });
            }
            
            return units;
        }
        /// <summary>
        /// Add cell tag
        /// </summary>
        /// <param name="table"></param>
        private void SetTableFormat(BindingDataTable table)
        {
            // Makes the last column read-only in every row. For each record tagged with a property
            // instance, it then sets a display mask on all cut cells from that property's
            // OutputFormat. Record i is paired with table row i, which holds because the table was
            // bound to RawData.DataRecords.
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                for (int j = 0; j < table.Rows.Count; j++)
                {
                    table.Rows[j][table.Columns.Count - 1].IsReadOnly = true;
                }

                int i = -1;
                
                foreach (var row in table.Rows)
                {
                    i++;
                    
                    var record = RawData.DataRecords[i];
                    if (record == null) continue;

                    
                    var objTag = record.Tag as VALVARIADataTag;
                    if (objTag == null) { continue; }

                    for (int j = 1; j < table.Columns.Count; j++)
                    {
                        if (objTag.DataType.Equals(VALVARIADataColumnType.BlankColumn)) continue;
                        if (objTag.PropertyInstance == null) continue;
                        row[j].Mask = VALVARIAUtility.ConvertFormat(objTag.PropertyInstance.Property.OutputFormat);
                    }
                }
            }
        }
        
        

        /// <summary>
        /// Create cell according to current unit in case
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // Each field is wrapped in a column type that raises PropertyChanged, so
            // Column_PropertyChanged sees header and width changes. UpdateFontStyleCutColHeader
            // also only styles columns of this wrapper type.
            List<BindingDataColumn> fields = new List<BindingDataColumn>();
            foreach (VALVARIADataField field in DataFields)
            {
                var fieldWithSetting = new VALVARIADataColumnWithSetting(field);
                fieldWithSetting.PropertyChanged += Column_PropertyChanged;//add datacolumn propertychanged eventhandler
                fields.Add(fieldWithSetting);
            }
            return fields;
        }
        /// <summary>
        /// rebuild cells
        /// </summary>
        private List<VALVARIADataField> GenerateDataFields()
        {
            // Builds the column set. First comes a frozen label column (default width 180), then
            // one column per cut, and last the add column. Binding paths are "[n]" indexes into a
            // record's columns. With three cuts the fields are [0], [1], [2], [3] for label and
            // cuts, and [4] for the add column. Saved widths are looked up by the same index, so
            // the add column's key is 4, equal to dataFields.Count at that point.
            List<VALVARIADataField> dataFields = new List<VALVARIADataField>();
            VALVARIADataTag tag = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.PPName,
                UnitTable = UnitTable
            };

            double width = 180;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(0))
            {
                width = ColumnWidthSetting[0];
            }


            // All columns are created editable. Read-only flags are set per cell later in
            // BuildBindingData and SetTableFormat.
            bool IsReadOnly = false;

            VALVARIADataField firstColumn = new VALVARIADataField("[0]")
                {
                    Header = VALVARIABasicScreensResource.Text_AssayCharacterizatonCtl_Distillation,
                    DefaultDataType = DataRow.DoubleType,
                    Width = width,
                    Tag = tag,//Store the original data.
                    IsColumnSelected = true,
                    BindingMode = BindingMode.TwoWay,
                    IsFrozen = true,//Freezes the PPName columns into the left part of the table, that splits the whole table.
                    CanSorting = false,
                    CanChangeVisibility = false,
                    IsReadOnly = IsReadOnly
                };
            
            dataFields.Add(firstColumn);

            int colnum = 1;
            // Columns are created in the order of DistillationTable.Cuts.Cuts, which is what lets
            // other methods map column n to Cuts[n − 1].
            foreach (IValvariaCutDescription cut in DistillationTable.Cuts.Cuts)
            {
                VALVARIADataTag cutTag = new VALVARIADataTag
                {
                    DataType = VALVARIADataColumnType.CutColumn,
                    CutDescription = cut,
                    UnitTable = UnitTable
                };

                width = VALVARIAPreDefineValue.DataColumnWidth;
                if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(colnum))
                {
                    width = ColumnWidthSetting[colnum];
                }

                var cutField = new VALVARIADataField("[" + colnum.ToString() + "]")
                    {
                        Header = cut.Name,
                        DefaultDataType = DataRow.DoubleType,
                        Width = width,
                        Tag = cutTag,
                        BindingMode = BindingMode.TwoWay,
                        CanSorting = false,
                        IsReadOnly = IsReadOnly
                    };

                dataFields.Add(cutField);

                colnum += 1;

            }

            // Add Blank Column.
            VALVARIADataTag firstBlankTag = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.AddNewItem
            };

            width = VALVARIAPreDefineValue.DataColumnWidth;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(dataFields.Count))
            {
                width = ColumnWidthSetting[dataFields.Count];
            }


            var blankField = new VALVARIADataField("[" + colnum.ToString() + "]")
                {
                    Header = VALVARIABasicScreensResource.TextBlankColumn,
                    DefaultDataType = DataRow.DoubleType,
                    Width = width,
                    Tag = firstBlankTag,
                    CanSorting = false,
                    CanChangeVisibility = false,
                    IsReadOnly = IsReadOnly
                };

            dataFields.Add(blankField);

            return dataFields;
        }

        /// <summary>
        /// Generate default data value, include default cut temperature.
        /// </summary>
        private void GenerateDataRows()
        {

            // One label cell plus one cell per cut. With three cuts, colCount is 4, so the units
            // row and end row each get four cells and none for the add column.
            int colCount = this.DistillationTable.Cuts.Cuts.Count() + 1;

            // Emptying RawData here means every row below is rebuilt from the model on each
            // BuildData.
            RawData.Clear();

            IValvariaPropertyList pl = _container.Resolve<IValvariaPropertyList>();

            Dictionary<int,string> basisDic = new Dictionary<int,string>();
            Dictionary<int,string> curveTypeDic = new Dictionary<int, string>();

            // Returns the yield instances and fills both maps with one entry per cut, keyed 0..n−1
            // and added in cut order. The header rows append their Values in enumeration order,
            // which the code takes to be cut order.
            List<IValvariaPropertyInstance> list = GetDistillationPropInstanceList(ref basisDic, ref curveTypeDic);
            
            #region copy curve type into grid
            // Header rows carry a null Tag. RawData_PropertyChanged and ImplementAddCut tell them
            // apart from yield rows by that null and by their first-cell text.
            VALVARIADataRecord curveTypeRow = new VALVARIADataRecord();

            curveTypeRow.Tag = null;
            curveTypeRow.DataColumns.Add(VALVARIABasicScreensResource.TextCurveType);

            foreach (string curveType in curveTypeDic.Values)
            {
                curveTypeRow.DataColumns.Add(curveType);
            }

            RawData.DataRecords.Add(curveTypeRow);
            #endregion

            #region copy basis into grid
            VALVARIADataRecord baseNameRow = new VALVARIADataRecord();
            baseNameRow.Tag = null;
            baseNameRow.DataColumns.Add(VALVARIABasicScreensResource.TextBasis);
            foreach (string basis in basisDic.Values)
            {
                baseNameRow.DataColumns.Add(basis);
            }
            RawData.DataRecords.Add(baseNameRow);
            #endregion

            #region copy unit into grid
            VALVARIADataRecord unitRow = new VALVARIADataRecord();

            // All cut columns share one unit: the case's current temperature unit, or the
            // UnitValue of the first yield instance when one is set. If the case shows one unit
            // but the first instance carries another, the row shows the instance's unit.
            IValvariaUnitValue unit = Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            
            if(list.Count > 0)
            {
                if (list.First().UnitValue != null)
                {
                    unit = list.First().UnitValue;
                }
            }

            string sUnit = unit.Name;
            
            unitRow.Tag = null;
            for (int i = 0; i < colCount; i++)
            {
                if (i == 0)
                {
                    unitRow.Tag = null;
                    unitRow.DataColumns.Add(VALVARIABasicScreensResource.TextUnits);
                }
                else unitRow.DataColumns.Add(sUnit);
            }

            RawData.DataRecords.Add(unitRow);
            #endregion

            #region copy distillation % into grid
            // A label-only row. BuildBindingData grays it out, and it separates the settings rows
            // from the yield rows.
            VALVARIADataRecord pctRow = new VALVARIADataRecord();

            pctRow.Tag = null;
            pctRow.DataColumns.Add(VALVARIABasicScreensResource.TextDistillationPercent);

            RawData.DataRecords.Add(pctRow);
            #endregion
            
            tempDic.Clear();
            // Appends one row per yield percentage after the four header rows, and records in
            // tempDic which instance belongs to which cell.
            this.CreateRowForDistYield(basisDic,curveTypeDic,list, tempDic, unit);

            // The end row has an empty label and empty cut cells. Its tag has no instance, but its
            // PropertyParameter points back at the row itself, so code holding only the tag can
            // rewrite the row's cells. Its own handler runs on the first edit and detaches itself.
            VALVARIADataRecord endRow = new VALVARIADataRecord();
            for (int i = 0; i < colCount; i++)
                endRow.DataColumns.Add(string.Empty);            
            endRow.Tag =
                new VALVARIADataTag()
                {
                    PropertyInstance = null,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits),
                    Source = VALVARIAGridDataSource.Case
                };
            (endRow.Tag as VALVARIADataTag).PropertyParameter.Record = endRow;

            endRow.PropertyChanged += EndRow_PropertyChanged;

            RawData.DataRecords.Add(endRow);
        }

        /// <summary>
        /// Returns the unit name of the table's first property instance, or an empty string when
        /// there is no table, no instance or no unit.
        /// </summary>
        private string GetFirstInstanceUnit()
        {
            string dimensionname = string.Empty;
            if(DistillationTable != null && DistillationTable.Properties.PropertyInstances != null && DistillationTable.Properties.Length>0)
            {
                IValvariaPropertyInstance first = DistillationTable.Properties.PropertyInstances.FirstOrDefault();
                if (first != null && first.UnitValue != null)
                {
                    dimensionname = first.UnitValue.Name;
                }
            } 
            return dimensionname;
        }

        /// <summary>
        /// Regenerate columns and rows of the raw data.
        /// </summary>
        protected void RebuildRawData()
        {
            // Fields are built before rows. Both walk DistillationTable.Cuts.Cuts in the same
            // order, which keeps column n and cut n−1 aligned in headers, tags and cells.
            DataFields = GenerateDataFields();
            GenerateDataRows();
        }

        #endregion

        #region distillation table

        /// <summary>
        /// Create grid columns and get all property instances.
        /// </summary>
        /// <returns>instance list for percentile data.</returns>
        private List<IValvariaPropertyInstance> GetDistillationPropInstanceList(ref Dictionary<int,string> basisDic, ref Dictionary<int,string> curveTypeDic)
        {
            // A table with cuts but no instances gets default yields.
            // InitializeDefaultDistillationData turns the entries of _AddedDistYieldDic into mass
            // TBP values at every cut, and the map is then emptied so the collection below starts
            // from a clean list.
            if (DistillationTable.Properties.PropertyInstances.Count() == 0 && this.DistillationTable.Cuts.Cuts.Count() > 0)
            {                
                this.AddDefaultYield();

                this.InitializeDefaultDistillationData();

                this._AddedDistYieldDic.Clear();
            }
            List<IValvariaPropertyInstance> list = new List<IValvariaPropertyInstance>();

            #region get distillation yield
            
            foreach (IValvariaPropertyInstance pi in DistillationTable.Properties.PropertyInstances)
            {
                // Broken entries are reported through the message service and skipped, so one bad
                // instance does not stop the grid from building.
                if ((pi == null) || (pi.Description == null))
                {
                    if (pi != null) VALVARIAMessageService.HandleMessage(pi.Property.Name + " " + Parent.Name);
                    else VALVARIAMessageService.HandleMessage(Parent.Name + " property instance error");
                    continue;
                }

                // Only mass and volume percent-yield instances are shown, compared by Description
                // prefix. Other properties in the same table are ignored.
                if (!pi.Description.StartsWith("Distillation Mass @ X Pct") && !pi.Description.StartsWith("Distillation Vol @ X Pct")) continue;

                // A yield with no parameter, or an unknown one, has no percentage to place in a
                // row, so it is left out.
                if ((pi.Parameter == null) || (pi.Parameter.VType == ValvariaValueType.vaf_UNKNOWN)) continue;

                if (!list.Contains(pi)) list.Add(pi);

                // The percentage is read in the case's current parameter unit. If that unit is not
                // "%", the value goes to SI and then back out in "%", so the row labels always
                // show percentages.
                String parameterUnitName = this.Case.CurrentUnits.GetUnitValueForDimension(pi.Property.ParameterUnitDimensionName).Name;

                Double parameterInPercent = 0; //The value of parameter, using this value to display
                if (!parameterUnitName.Equals("%"))
                {
                    //Create an instance which units are %.
                    IValvariaUnitDimension parameterUnitDimension = this.UnitTable.FindDimension(pi.Property.ParameterUnitDimensionName);

                    IValvariaUnitValue parameterUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals(parameterUnitName));
                    IValvariaUnitValue percentUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals("%"));

                    double diParameterInSI = parameterUnitValue.ConvertToSI(pi.Parameter.ValueInCurrentUnits);
                    parameterInPercent = percentUnitValue.ConvertSIToThis(diParameterInSI);
                }
                else
                {
                    parameterInPercent = pi.Parameter.ValueInCurrentUnits;
                }
                // The key is the plain ToString of the percentage.
                // UpdatePropertyInstanceDistillationYield and InsertNewDistillationYield build
                // their lookup keys the same way, so a percentage is found again by the same text.
                string key_p = parameterInPercent.ToString();

                bool isInYieldDic = this.FindValueInDistYield(parameterInPercent);


                // A percentage already in _AddedDistYieldDic or found by FindValueInDistYield is
                // not added again. This gives one entry per percentage even when mass, volume and
                // several curve types share it.
                if (!this._AddedDistYieldDic.ContainsKey(key_p) && !isInYieldDic)
                {
                    // The first entry goes in directly. Later ones go through
                    // InsertValueInAddedYieldDic.
                    if (this._AddedDistYieldDic.Count == 0)
                    {
                        this._AddedDistYieldDic.Add(key_p, parameterInPercent);
                    }
                    else
                    {
                        this.InsertValueInAddedYieldDic(this._AddedDistYieldDic, parameterInPercent);
                    }

                }
            }
            #endregion

            #region get basis & curve type from data property instance list
            // Second pass: for each cut, the first listed instance that has a value at that cut
            // decides the cut's basis and curve type. Cut index i becomes the dictionary key and,
            // plus one, the grid column.
            int i = 0;
            foreach (IValvariaCutDescription cut in DistillationTable.Cuts.Cuts)
            {
                foreach (IValvariaPropertyInstance pi in list)
                {
                    // Instances with no value at this cut say nothing about it. A cut where no
                    // instance has a value gets the mass/TBP defaults after the loop.
                    if (null == DistillationTable[cut,pi]) continue;

                    if (!basisDic.ContainsKey(i))
                    {
                        #region init basis
                        if (null != pi.Description)
                        {
                            string basis = string.Empty;
                            // Basis rule: a description containing "Mass" means mass. A D2887
                            // method also means mass, even on a volume instance. Anything else is
                            // volume. A volume instance with method D86 therefore shows volume.
                            if (pi.Description.Contains("Mass"))
                            {
                                basis = VALVARIABasicScreensResource.TextMassBasis;
                            }
                            else if (null != pi.Method && pi.Method.Equals(CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextD2887)))
                            {
                                basis = VALVARIABasicScreensResource.TextMassBasis;
                            }
                            else
                            {
                                basis = VALVARIABasicScreensResource.TextVolumeBasis;
                            }
                            basisDic.Add(i, basis);

                            // The basis is stored on the cut as well. UpdateData later picks the
                            // mass or the volume list by comparing this LightBasis with "mass".
                            cut.LightBasis = Basis.DisplayTextToBasis(basis);
                        }
                        #endregion
                    }

                    if (!curveTypeDic.ContainsKey(i))
                    {
                        // The display text goes to the grid. The method is stored on the cut so
                        // UpdateData can match instances by cut.CurveType.
                        curveTypeDic.Add(i, CurveType.CurveTypeToDisplayText(pi.Method));
                        // pi.Method is already the engine's code, so it is stored as it is.
                        cut.CurveType = pi.Method;
                    }

                }

                // Cuts without any yield value default to mass basis and TBP, and those defaults
                // are written back to the cut.
                if (!basisDic.ContainsKey(i))
                {
                    basisDic.Add(i, VALVARIABasicScreensResource.TextMassBasis);
                    cut.LightBasis = Basis.DisplayTextToBasis(VALVARIABasicScreensResource.TextMassBasis);
                }

                if (!curveTypeDic.ContainsKey(i))
                {
                    curveTypeDic.Add(i, VALVARIABasicScreensResource.TextTBP);
                    cut.CurveType = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                }

                // Advances once per cut, never per instance, so keys stay 0..n−1 in cut order.
                i++;
            }
            #endregion

            return list;
        }

        /// <summary>
        /// Set method column's items source to available values.
        /// </summary>
        public void SetMethodToCell()
        {
            // Needs the label column, at least one cut column and the add column, so two or fewer
            // columns means there is nothing to set. For each cut column, it turns the cell in the
            // Basis row into a mass/volume combo and fills it when empty.
            if (!(Table.Columns.Count > 2))
                return;

            List<string> basisItemSource = new List<string>();
            basisItemSource.Add(VALVARIABasicScreensResource.TextMassBasis);
            basisItemSource.Add(VALVARIABasicScreensResource.TextVolumeBasis);
            
            foreach (DataColumn column in Table.Columns)
            {
                // The skip test reads: header is not a non-empty string, and DisplayIndex is 0,
                // 9999999 or equal to the column count.
                if (string.IsNullOrEmpty(column.Header as string) && (!(column.DisplayIndex != 9999999 && column.DisplayIndex != 0) || column.DisplayIndex == Table.Columns.Count))
                {
                    continue;
                }

                IDataCell baseNameCell = null;
                bool isMethodCell = false;

                // Stops at the first row that is either the label column's "Basis" cell or a null
                // cell, which marks the column as not a cut column, or the Basis row of a cut
                // column. A null basis text there is first replaced with mass.
                foreach (DataRow row in Table.Rows)
                {
                    //First column Or second Row has done for Method Basis
                    if (null == row[column] ||
                        (null != row[column].ValueAsString &&
                            row[column].ValueAsString.Equals(VALVARIABasicScreensResource.TextBasis)))
                    {
                        isMethodCell = true;
                        break;
                    }

                    if (!row[0].ValueAsString.Equals(VALVARIABasicScreensResource.TextBasis))
                        continue;

                    if (row[column].ValueAsString == null)
                    {
                        row[column].Value = VALVARIABasicScreensResource.TextMassBasis;
                    }
                    baseNameCell = row[column];
                    break;
                }

                if (isMethodCell)
                {
                    continue;
                }

                var txt = string.Empty;

                if (baseNameCell != null && !string.IsNullOrEmpty(baseNameCell.ValueAsString))
                    txt = baseNameCell.ValueAsString;

                // With no basis text, the basis is inferred from the first tagged cell whose tag
                // is not a cut temperature and has an instance: "Mass" in the description gives
                // mass, "Vol" gives volume.
                if (string.IsNullOrEmpty(txt))
                {
                    IDataCell oldCell = null;
                    foreach (DataRow row in Table.Rows)
                    {
                        oldCell = row[column];

                        if (!(null != oldCell && null != oldCell.Tag && oldCell.Tag is VALVARIADataTag && (oldCell.Tag as VALVARIADataTag).DataType != VALVARIADataColumnType.CutTemperature))
                        {
                            continue;
                        }
                        else if ((oldCell.Tag as VALVARIADataTag).PropertyInstance == null)
                        {
                            continue;
                        }

                        var propInstance = (oldCell.Tag as VALVARIADataTag).PropertyInstance;

                        if (propInstance.Description.Contains("Mass"))
                        {
                            txt = VALVARIABasicScreensResource.TextMassBasis;
                        }
                        else if (propInstance.Description.Contains("Vol"))
                        {
                            txt = VALVARIABasicScreensResource.TextVolumeBasis;
                        }

                        break;
                    }
                }

                // Last fallback is mass, which matches the default used in
                // GetDistillationPropInstanceList.
                if (string.IsNullOrEmpty(txt))
                {
                    txt = VALVARIABasicScreensResource.TextMassBasis;
                }

                // Only a found basis cell is changed, and an existing value in it is kept.
                if (null != baseNameCell)
                {
                    baseNameCell.UIType = CellUIType.ComboBox;
                    baseNameCell.ItemsSource = basisItemSource;
                    if (baseNameCell.Value == null || string.IsNullOrEmpty(baseNameCell.Value.ToString()))
                        baseNameCell.Value = txt;
            }
        }
        }

        /// <summary>
        /// Update curve's property instance.
        /// </summary>
        public void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Central edit handler. It reads the column index from the property name, finds the
            // row by its position in RawData, and chooses an update by the row's tag type or, for
            // untagged header rows, by the text of the first cell. Handled edits mark the parent
            // dirty and publish an assay change, unless publishing is suppressed.
            var args = e as PropertyChangedWithValueEventArgs;
            var record = sender as VALVARIADataRecord;

            if (null == record) return;

            //"Column0", "Column1", "Column2"...
            int currentColumnIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName); 

            // A property name with no column index is not a cell edit.
            if (currentColumnIndex < 0) return;

            var targetcolumnindex = currentColumnIndex;

            int currentRowIndex = RawData.DataRecords.IndexOf(record);
            
            // The record is not in this table.
            if (currentRowIndex < 0) return;

            // Yield rows carry a tag; header rows (curve type, basis, units) do not.
            var tag = record.Tag as VALVARIADataTag;
            if (tag != null)
            {
                // A yield row. Editing column 0 renames or adds a percentage. Editing a cut column
                // writes that cut's value through UpdateData.
                if (tag.DataType == VALVARIADataColumnType.PPName)
                {
                    if (currentColumnIndex == 0)
                    {
                        if (null != tag.PropertyInstance)
                        {
                            // The old percentage is the one still stored on the row's instance.
                            // Every mass and volume instance at that value is moved to the number
                            // just typed.
                            UpdatePropertyInstanceDistillationYield(tag.PropertyInstance.Parameter.ValueInCurrentUnits, currentRowIndex);
                            // During a paste, rebuilding after every cell would throw away the
                            // rows still being pasted, so the rebuild waits. The SetPasteStatus
                            // command turns this flag on and off.
                            if(!IsPasting)
                                this.BuildData();
                        }
                        else
                        {
                            double parameter;
                            if (double.TryParse(this.RawData.DataRecords[currentRowIndex][currentColumnIndex].ToString(),out parameter))
                            {
                                if (tag.CustomizedObject != null)//This is the blank row
                                {
                                    // For a blank row, CustomizedObject holds the previous label,
                                    // and it replaces the typed number as the old yield. If it
                                    // does not parse, TryParse sets parameter to 0.
                                    double.TryParse(tag.CustomizedObject.ToString(), out parameter);
                                    this.UpdatePropertyInstanceDistillationYield(parameter, currentRowIndex);
                                }
                                else
                                {
                                    // A numeric label on a row with no instance and no previous
                                    // label becomes a brand-new yield.
                                    this.InsertNewDistillationYield((record.DataColumns[0] != null)? record.DataColumns[0].ToString(): string.Empty,
                                                                    string.Empty);
                                }
                                
                                if(!IsPasting)
                                    this.BuildData();
                            }
                        }
                    }
                    else if (currentColumnIndex > 0)
                    {
                        this.UpdateData(currentRowIndex, currentColumnIndex);
                    }
                }
                else if (tag.DataType == VALVARIADataColumnType.CutTemperature)
                {
                    // A cut-temperature row. IsLowerTemp treats record 0 as the lower temperature.
                    // The column index minus one is the cut index, and UpdateCutTemperature adds
                    // the one back.
                    if (currentColumnIndex > 0)
                    {
                        //update cut temperature
                        bool isLowTemp = IsLowerTemp(record);
                        UpdateCutTemperature(currentColumnIndex - 1, record, isLowTemp);
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Untagged rows are identified by their label text. A basis change needs the old
                // value, because the old value is used to find the instance being replaced.
                if (!string.IsNullOrEmpty((record[0]).ToString()) && string.Equals((record[0]).ToString(), VALVARIABasicScreensResource.TextBasis))
                {
                    if (args != null && args.OldValue != null)
                    {
                        this.UpdatePropertyInstForBasisChange(record, currentColumnIndex, args.OldValue.ToString());
                    }
                }
                else if (!string.IsNullOrEmpty((record[0]).ToString()) && string.Equals((record[0]).ToString(), VALVARIABasicScreensResource.TextCurveType))
                {
                    this.UpdatePropertyInstForCurveTypeChange(record, currentColumnIndex);
                }
                else if (!string.IsNullOrEmpty((record[0]).ToString()) && string.Equals((record[0]).ToString(), VALVARIABasicScreensResource.TextUnits))
                {
                    // Converting needs the previous unit. Without it the edit is dropped and
                    // nothing is marked dirty.
                    if (null == args || args.OldValue == null)
                        return;

                    IValvariaPropertiesForCutsTable table = DistillationTable;

                    #region update distillation yield temperature value according to distillation curve temperature unit changed.
                    string newUnit = args.NewValue.ToString();
                    var unittable = _container.Resolve<IValvariaUnitTable>();

                    // Both units are looked up by name in the Temperature dimension of a freshly
                    // resolved unit table.
                    var newUnitValue = unittable.FindDimension("Temperature").FindValue(newUnit);

                    var oldUnitValue = unittable.FindDimension("Temperature").FindValue(args.OldValue.ToString());

                    if (null != newUnitValue)
                    {
                        // Here the yield instances are matched by Property.Name rather than by
                        // Description. Each one takes the new unit as its UnitValue.
                        foreach (IValvariaPropertyInstance pi in DistillationTable.Properties.PropertyInstances)
                        {
                            if (!string.Equals(pi.Property.Name, "Distillation Mass @ X Pct") && !string.Equals(pi.Property.Name, "Distillation Vol @ X Pct")) continue;

                            pi.UnitValue = newUnitValue;
                            //Change instance in distilation table
                            var ieInstance = table.ValuesForProperty(pi);
                            foreach (var kv in ieInstance)
                            {
                                // Unknown values have no number to carry over.
                                if ((kv.Value.VType == ValvariaValueType.vaf_UNKNOWN)) continue;
                                
                                // The number read in the old unit is written back as the same
                                // number in the new unit, so the grid figure stays and now means
                                // the new unit. A value shown as 100 before the switch is stored
                                // as 100 in the new unit.
                                double oldvalue = kv.Value.GetValueInUnits(oldUnitValue);
                                kv.Value.SetValueInUnits(oldvalue, newUnitValue);
                            }
                        }

                        // Goes through the command path to call SuppressAssayChangeEvent(false),
                        // so the change below is published.
                        this.RunCommand("SuppressAssayChangeEvent", false);
                    }
                    #endregion
                }
                else
                {
                    return;
                }
            }

            // Reached only by edits handled above; unhandled rows have already returned. The
            // parent is marked dirty and, unless suppressed, the ribbon and other screens are told
            // through an assay-change event.
            if (targetcolumnindex >= 0)
            {
                if (!Parent.IsDirty) Parent.IsDirty = true;
                //If VALVARIADistillationViewModel, also to Publish simulation change event.
                //Operation unit should update Assay instances on the ribbon in time.
                if (!IsSuppressAssayChangeEvent) PublishChangeEvent();
            }
        }

        /// <summary>
        /// updated property instance for basis changed 
        /// </summary>
        /// <param name="record"></param>
        /// <param name="currentColumnIndex"></param>
        /// <param name="oldbasis"></param>
        /// <remarks>
        /// If basis from massbasis changed to vol basis
        /// All yield which is mass basis will be clear and create new instance for vol basis.
        /// vice versa.
        /// </remarks>
        private void UpdatePropertyInstForBasisChange(VALVARIADataRecord record, int currentColumnIndex, string oldbasis)
        {
            // When a cut's basis changes from mass to volume or back, each yield value in that
            // column is moved from the instance for the old basis to one for the new basis. The
            // cell number, curve type and percentage are kept, and the cell tag is updated. A
            // table with no cuts has nothing to move.
            if (DistillationTable.Cuts.Cuts.Count() == 0) return;


            string lightbasis = ((record[currentColumnIndex]).ToString());
            // LightBasis takes lowercase codes. UpdateData compares it with "mass", so anything
            // other than the mass text sends that cut to the volume instances.
            if (string.Equals(lightbasis, VALVARIABasicScreensResource.TextMoleBasis)) DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "mole";
            else if (string.Equals(lightbasis, VALVARIABasicScreensResource.TextMassBasis)) DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "mass";
            else DistillationTable.Cuts[currentColumnIndex - 1].LightBasis = "volume";

            // The curve type of the column is read from grid row 0. It is needed to find the
            // matching instance, since instances are separate per curve type.
            string curveType = Table.Rows[0][currentColumnIndex].ValueAsString;

            var massinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            var volinstances  = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            foreach (DataRow row in Table.Rows)
            {
                // Only numeric cells are yield values; header rows and the end row are skipped.
                if (DataRow.DoubleType != row[currentColumnIndex].ValueType)
                {
                    continue;
                }

                if (null == row[0] || string.IsNullOrEmpty(row[0].ToString()))
                {
                    continue;
                }

                IValvariaCutDescription cutdescription = DistillationTable.Cuts[currentColumnIndex - 1];

                // The label with "%" and surrounding spaces removed is compared as text with
                // ValueInCurrentUnitsString. "50" matches an instance showing "50", but not one
                // showing "50.0".
                IValvariaPropertyInstance oldinstance = GetExistingPropertyInstance(oldbasis, curveType, row[0].ToString().Replace("%", "").Trim());

                // The old instance's percentage is copied to the new one. If no old instance is
                // found, pct stays 0 and the new instance's parameter is set to 0.
                double pct = 0;
                if (null != oldinstance)
                {

                    pct = oldinstance.Parameter.ValueInCurrentUnits;

                    if (DistillationTable[cutdescription, oldinstance] != null)
                    {
                        DistillationTable[cutdescription, oldinstance] = null;
                    }
                }

                IValvariaPropertyInstance newinstance = null;

                newinstance = GetExistingPropertyInstance(lightbasis, curveType, row[0].ToString().Replace("%", "").Trim());

                // An existing instance for the new basis, percentage and method is reused.
                // Otherwise a new one is created, unless the basis text is neither mass, empty nor
                // volume, in which case the row gets no new value.
                if (null == newinstance)
                {
                   if (string.IsNullOrEmpty(lightbasis) || lightbasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        newinstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                    }
                    else if (lightbasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        newinstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                    }
                    else
                    {
                        continue;
                    }

                    newinstance.Method = CurveType.DisplayTextToCurveType(curveType);
                }

                //Keep Pct for new instance.
                newinstance.Parameter.ValueInCurrentUnits = pct;

                // The cell's number becomes the value at this cut. A cell that does not parse
                // leaves the value present but unknown.
                IValvariaPropertyValue ppv = DistillationTable.CreateAt(cutdescription, newinstance);

                double dValue = VALVARIAPreDefineValue.FEMPTY;
                if (null != row[currentColumnIndex].Value  
                    && double.TryParse(row[currentColumnIndex].Value.ToString(), out dValue))
                {
                    ppv.ValueInCurrentUnits = dValue;
                }
                else
                {
                    ppv.VType = ValvariaValueType.vaf_UNKNOWN;
                }

                // The cell is retagged, so a later curve-type change moves this new instance and
                // not the cleared one.
                row[currentColumnIndex].Tag = new VALVARIADataTag()
                {
                    PropertyInstance = newinstance,
                    UnitTable = UnitTable,
                    Source = VALVARIAGridDataSource.Case
                };
            }

        }

        /// <summary>
        /// Get instance in existing property instances.
        /// </summary>
        /// <param name="sBasis"></param>
        /// <param name="curveType"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private IValvariaPropertyInstance GetExistingPropertyInstance(string sBasis,string curveType,string parameter)
        {
            // Looks up an existing yield instance by basis, percentage text and curve type. An
            // empty or mass basis searches the mass instances and volume searches the volume
            // instances. Any other basis text returns null. The first instance whose parameter
            // text equals the percentage text and whose method equals the code for the curve type
            // wins.
            IValvariaPropertyInstance ppInstance = null;

            #region get distillation yield.
            //Distillation Data instance list for mass Basis.
            var massinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            //Distillation Data instance list for vol Basis.
            var volinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            #endregion

            IEnumerable<IValvariaPropertyInstance> instances = null;
            if (string.IsNullOrEmpty(sBasis) || sBasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
            {
                instances = massinstances;
            }
            else if (sBasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
            {
                instances = volinstances;
            }

            if (null != instances)
            {
                foreach (IValvariaPropertyInstance instance in instances)
                {
                    if (instance.Parameter.ValueInCurrentUnitsString.CompareTo(parameter) == 0 &&
                                instance.Method.CompareTo(CurveType.DisplayTextToCurveType(curveType)) == 0)
                    {
                        ppInstance = instance;
                        break;
                    }
                }
            }
            return ppInstance;
        }

        /// <summary>
        /// updated property instance for curve type changed
        /// </summary>
        /// <param name="record"></param>
        /// <param name="currentColumnIndex"></param>
        /// <remarks>
        /// If curve type from TBP to D86(D86->D2887)
        /// create new instance, clear old instance 
        /// </remarks>
        private void UpdatePropertyInstForCurveTypeChange(VALVARIADataRecord record, int currentColumnIndex)
        {
            // When the curve type of a cut column changes, each tagged yield cell is moved to an
            // instance with the new method. The basis can be forced in the process, and the grid
            // is rebuilt at the end.
            if (DistillationTable.Cuts.Cuts.Count() == 0) return;

            string newcurvetype = ((record[currentColumnIndex]).ToString());
            string newbasis = Table.Rows[1][currentColumnIndex].ValueAsString;

            // D2887 is kept on mass: an empty or volume basis becomes mass. D86 and D1160 are kept
            // on volume. TBP keeps whatever basis the row shows. The basis cell itself is not
            // written here; after the rebuild it shows the basis that
            // GetDistillationPropInstanceList derives from the new instances.
            if (newcurvetype.Equals(VALVARIABasicScreensResource.TextD2887))
            {
                if (string.IsNullOrEmpty(newbasis) || newbasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    newbasis = VALVARIABasicScreensResource.TextMassBasis;
                }
            }
            //Mass not supported in D86 and D1160
            else if (newcurvetype.Equals(VALVARIABasicScreensResource.TextD86) || newcurvetype.Equals(VALVARIABasicScreensResource.TextD1160))
            {
                if (string.IsNullOrEmpty(newbasis) || newbasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                {
                    newbasis = VALVARIABasicScreensResource.TextVolumeBasis;
                }
            }

            var massinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            var volinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            foreach (DataRow row in Table.Rows)
            {
                // Only numeric cells tagged with a VALVARIADataTag are moved. The tags were set by
                // BuildBindingData or by an earlier basis or curve-type change.
                if (null == row[currentColumnIndex] || row[currentColumnIndex].ValueType != DataRow.DoubleType ||
                        (null == row[currentColumnIndex].Tag as VALVARIADataTag))
                {
                    continue;
                }

                // The old value at this cut is cleared, but its percentage is kept for the
                // replacement. A tag without an instance leaves pct at 0.
                var oldinstance = (row[currentColumnIndex].Tag as VALVARIADataTag).PropertyInstance;

                IValvariaCutDescription cutdescription = DistillationTable.Cuts[currentColumnIndex - 1];
                double pct = 0;
                if (null != oldinstance)
                {

                    pct = oldinstance.Parameter.ValueInCurrentUnits;

                    if (DistillationTable[cutdescription, oldinstance] != null)
                    {

                        DistillationTable[cutdescription, oldinstance] = null;
                    }
                }

                //for new property instance
                IValvariaPropertyInstance newinstance = null;

                IEnumerable<IValvariaPropertyInstance> instances = null;

                if (string.IsNullOrEmpty(newbasis) || newbasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                {
                    instances = massinstances;
                }
                else if (newbasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    instances = volinstances;
                }

                // The replacement is matched by the label text (with "%" removed) and the new
                // method code, the same rule GetExistingPropertyInstance uses.
                foreach (IValvariaPropertyInstance instance in instances)
                {
                    if (instance.Parameter.ValueInCurrentUnitsString.CompareTo((row[0]).ToString().Replace("%", "").Trim()) == 0 &&
                                instance.Method.CompareTo(CurveType.DisplayTextToCurveType(newcurvetype)) == 0)
                    {
                        newinstance = instance;
                        break;
                    }
                }

                if (null == newinstance)
                {
                    if (string.IsNullOrEmpty(newbasis) || newbasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        newinstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                    }
                    else if (newbasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        newinstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                    }

                    // A newly created instance gets the new curve type as its method.
                    newinstance.Method = CurveType.DisplayTextToCurveType(newcurvetype);
                }

                //Keep Pct for new instance.
                newinstance.Parameter.ValueInCurrentUnits = pct;

                //Distillatin yield property value. i.e. preVal of pdepDistillation Data 
                IValvariaPropertyValue ppv = DistillationTable.CreateAt(cutdescription, newinstance);

                // A cell that does not parse leaves the new value unknown rather than zero.
                double dValue = VALVARIAPreDefineValue.FEMPTY;
                if (null != row[currentColumnIndex].Value
                    && double.TryParse(row[currentColumnIndex].Value.ToString(), out dValue))
                {
                    ppv.ValueInCurrentUnits = dValue;
                }
                else
                {
                    ppv.VType = ValvariaValueType.vaf_UNKNOWN;
                }


                row[currentColumnIndex].Tag = new VALVARIADataTag()
                {
                    PropertyInstance = newinstance,
                    UnitTable = UnitTable,
                    Source = VALVARIAGridDataSource.Case
                };


            }

            // Rebuilding refreshes labels, the basis row, the combos and the styles from the new
            // instances.
            BuildData();

        }

        /// <summary>
        /// Insert property instance for new default yield.
        /// </summary>
        /// <param name="oldYield"></param>
        /// <param name="currentRowIndex"></param>
        public void UpdatePropertyInstanceDistillationYield(double oldYield, int currentRowIndex)
        {
            //Get the current value of the distillaion percent
            string value = this.RawData.DataRecords[currentRowIndex][0].ToString();//Parameter
            // Renames a yield percentage. The new value comes from the row's label. It is rejected
            // if it does not parse, lies outside 0–100, or is already in _AddedDistYieldDic.
            double percentYield = 0.0;

            if (!Double.TryParse(value, out percentYield)) return;
            if (percentYield > 100 || percentYield < 0) return;
            if (_AddedDistYieldDic.ContainsKey(percentYield.ToString())) return;

            // _AddedDistYieldDic is rebuilt in order. Keys starting with "ADD" are kept as they
            // are, and the entry equal to oldYield (within 0.0001) is dropped. The new value goes
            // in just before the first larger entry. With entries 10, 30 and 50, renaming 30 to 40
            // gives 10, 40, 50.
            bool bInsertNew = true;
            Dictionary<string, double> newDataDic = new Dictionary<string, double>();
            foreach (string key in _AddedDistYieldDic.Keys)
            {
                if (key.StartsWith("ADD"))//default data
                {
                    newDataDic.Add(key, this._AddedDistYieldDic[key]);
                    continue;
                }
                
                if (Math.Abs(this._AddedDistYieldDic[key] - oldYield) <= 0.0001)
                {
                    continue;
                }
                
                if (_AddedDistYieldDic[key] > percentYield)
                {
                    if (bInsertNew)
                    {
                        if (!newDataDic.ContainsKey(percentYield.ToString())) newDataDic.Add(percentYield.ToString(), percentYield);
                        bInsertNew = false;
                    }
                }
                newDataDic.Add(key, this._AddedDistYieldDic[key]);
            }

            this._AddedDistYieldDic.Clear();
            this._AddedDistYieldDic = newDataDic;

            var massinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            var volinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            // With no mass instances, no instance is renamed, not even volume ones.
            if (massinstances.Count() == 0) return;

            #region update distillation yield to instances

            // The typed number is taken to be in the case's parameter unit and converted to "%"
            // through SI, the reverse of what GetDistillationPropInstanceList does when it builds
            // labels.
            string parameterUnitName = this.Case.CurrentUnits.GetUnitValueForDimension(massinstances.First().Property.ParameterUnitDimensionName).Name;

            if (!parameterUnitName.Equals("%"))
            {
                //Update old yield value With New Unit
                IValvariaUnitDimension parameterUnitDimension = this.UnitTable.FindDimension(massinstances.First().Property.ParameterUnitDimensionName);

                IValvariaUnitValue parameterUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals(parameterUnitName));
                IValvariaUnitValue percentUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals("%"));

                double parameterInSI = parameterUnitValue.ConvertToSI(percentYield);
                percentYield = percentUnitValue.ConvertSIToThis(parameterInSI);
            }

            // Every mass and volume instance at the old percentage is moved, whatever its curve
            // type, so all cuts follow the rename.
            foreach (IValvariaPropertyInstance pi in massinstances)
            {
                if (Math.Abs(pi.Parameter.ValueInCurrentUnits - oldYield) <= 0.0001)
                {
                    pi.Parameter.ValueInCurrentUnits = percentYield;
                }
            }

            foreach (IValvariaPropertyInstance pi in volinstances)
            {
                if (Math.Abs(pi.Parameter.ValueInCurrentUnits - oldYield) <= 0.0001)
                {
                    pi.Parameter.ValueInCurrentUnits = percentYield;
                }
            }
            #endregion
        }

        /// <summary>
        /// Insert a new yield when the end row is edited.
        /// </summary>
        public void EndRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Detaches itself on the first change, so one edit adds one yield. The rebuild creates
            // a fresh end row with a new subscription.
            var record = sender as VALVARIADataRecord;
            if (record != null)
            {
                record.PropertyChanged -= EndRow_PropertyChanged;
            }

            this.InsertNewDistillationYield((record.DataColumns[0] != null) ? record.DataColumns[0].ToString() : string.Empty,
                                            string.Empty);
            // As in RawData_PropertyChanged, rebuilding is put off while pasting.
            if (!IsPasting)
                this.BuildData();
        }

        /// <summary>
        /// Insert a new yield when a blank row is edited.
        /// </summary>
        public override void Blankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A blank row stops listening once its label has content. Without a tag that carries
            // the previous label in CustomizedObject, nothing is inserted.
            var record = sender as VALVARIADataRecord;
            if (record != null && record.DataColumns[0] != null)
            {
                record.PropertyChanged -= Blankrow_PropertyChanged;
            }

            var tag = record.Tag as VALVARIADataTag;
            if (tag == null || tag.CustomizedObject == null) return;

            if (record.DataColumns[0] != null && tag.CustomizedObject != null)
                this.InsertNewDistillationYield(record.DataColumns[0].ToString(), tag.CustomizedObject.ToString());

            // Unlike the end row, this path rebuilds even during a paste and always publishes the
            // change.
            BuildData();
            PublishChangeEvent();
        }

        /// <summary>
        /// Add a distillation yield and create its property values for each cut.
        /// </summary>
        /// <param name="sYield"></param>
        /// <param name="oldValue"></param>
        private void InsertNewDistillationYield(string sYield, string oldValue)
        {
            // Adds a yield percentage to every cut. "%" is stripped, and the text must parse to a
            // number between 0 and 100 that is not already in _AddedDistYieldDic. The old key is
            // removed first; removing a key that is not present does nothing.
            if (!string.IsNullOrEmpty(sYield))
            {
                sYield = sYield.Replace("%", "");
            }

            double yield = 0;
            if (!double.TryParse(sYield, out yield)) return;
            if (yield > 100 || yield < 0) return;
            if (_AddedDistYieldDic.ContainsKey(yield.ToString())) return;

            _AddedDistYieldDic.Remove(oldValue);
            UpdateAddedDistillationPercentDic(sYield, yield);

            // The curve type and basis of each column are read from grid rows 0 and 1, so Table
            // must already have been built for the current cuts.
            if (DistillationTable.Cuts.Cuts.Count() > 0)
            {
                int colCount = DistillationTable.Cuts.Cuts.Count() + 1;
                for (int col = 1; col < colCount; col++)
                {
                    string curveType = Table.Rows[0][col].ValueAsString;
                    IValvariaCutDescription cut = DistillationTable.Cuts[col - 1];

                    IValvariaPropertyInstance massInstance = this.GetYieldPropertyInstance(DistillationTable, "Distillation Mass @ X Pct", CurveType.DisplayTextToCurveType(curveType), yield);
                    IValvariaPropertyInstance volInstance = this.GetYieldPropertyInstance(DistillationTable, "Distillation Vol @ X Pct", CurveType.DisplayTextToCurveType(curveType), yield);

                    // Both mass and volume values are created, and then the one that does not
                    // match the column's basis is cleared. In a column showing Volume basis only
                    // the volume value stays. An empty or mass basis keeps mass.
                    DistillationTable.CreateAt(cut, massInstance);
                    DistillationTable.CreateAt(cut, volInstance);

                    string basis = Table.Rows[1][col].ValueAsString;
                    if (string.IsNullOrEmpty(basis) || basis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                    {
                        DistillationTable[cut, volInstance] = null;
                    }
                    else if (basis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        DistillationTable[cut, massInstance] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Add a cut from cut data.
        /// </summary>
        /// <param name="cutdata"></param>
        protected void AddCutInRawData(VALVARIACutData cutdata)
        {
            // The check must pass before anything is changed. The temperature helper gets its
            // services from the container and converts the entered temperatures to SI for
            // ImplementAddCut.
            if (!CheckNullValueForDistillationCuts()) return;

            CutTemperatureSetting setting = new CutTemperatureSetting();
            UnityContainer.BuildUp(setting);
            setting.Case = Case;
            setting.CutsTable = DistillationTable;

            string cutName = cutdata.CutName;
            double lowerTemperature = setting.GetTemperSIValue(cutdata.LowerTemplerature);
            double upperTemperature = setting.GetTemperSIValue(cutdata.UpperTemperature);

            ImplementAddCut(cutName, lowerTemperature, upperTemperature);
        }

        /// <summary>
        /// Create a cut in distillation table and its property values.
        /// </summary>
        /// <param name="cutname"></param>
        /// <param name="ltv">lower temperature in SI</param>
        /// <param name="utv">upper temperature in SI</param>
        private void ImplementAddCut(string cutname, double ltv, double utv)
        {
            // Adds one cut with SI temperatures and gives it a value for every yield row. When an
            // IBP–FBP cut exists, the new cut copies that cut's basis and curve type; otherwise it
            // uses mass/TBP with unknown values.
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;

            //find the IBP-FBP cut
            IValvariaCutDescription wholeCut = null;
            int wholeCutIndex = 0;
            foreach (IValvariaCutDescription cut in DistillationTable.Cuts.Cuts)
            {
                // The IBP–FBP cut is the one whose bounds, in current units, lie within TOL of the
                // predefined IBP and FBP constants. wholeCutIndex is only used when such a cut was
                // found.
                if (Math.Abs(cut.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL &&
                    Math.Abs(cut.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
                {
                    wholeCut = cut;
                    break;
                }
                wholeCutIndex++;
            }

            IValvariaCutDescription newCut = DistillationTable.Cuts.CreateCut();
            if (null == newCut) return;

            newCut.Name = cutname;
            newCut.LowerTemperature.ValueSI = ltv;
            newCut.UpperTemperature.ValueSI = utv;

            // The new cut is the only one, so there are no yield rows in the grid to copy from.
            // The defaults in _AddedDistYieldDic are seeded instead, the grid is rebuilt and an
            // assay change is published.
            if (DistillationTable.Cuts.Cuts.Count() == 1)
            {
                this.InitializeDefaultDistillationData();
                BuildData();

                if (null != Assay)
                {
                    EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                        new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.VALVARIAAssayModified, new List<Guid>() { Assay.uuid }, Case.uuid));
                }
            }
            else
            {
                var records = (Table as BindingDataTable).ItemsSource as ObservableCollection<VALVARIADataRecord>;

                int i = 0;
                // The last record is the end row and is skipped. i counts the records handled so
                // far so that the end row can be recognised.
                foreach (VALVARIADataRecord record in records)
                {
                    //skip the end row
                    if (i == records.Count - 1) continue;

                    var tag = record.Tag as VALVARIADataTag;
                    // Header rows have no tag and cut-temperature rows have a different tag type,
                    // so only yield rows go on. A yield row whose label does not parse is skipped
                    // as well.
                    if (tag == null || tag.DataType == VALVARIADataColumnType.CutTemperature)
                    {
                        i++;
                        continue;
                    }

                    double pct = 50;
                    if (!double.TryParse(record[0].ToString(), out pct))
                    {
                        i++;
                        continue;
                    }

                    if (null != tag.PropertyInstance)
                    {
                        var massinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
                        var volinstances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
                        IValvariaPropertyInstance instance = null;
                        string sPct = record[0].ToString().Replace("%", "").Trim();

                        // The basis is read from record 1 and the curve type from record 0 at the
                        // IBP–FBP cut's column, following the header order that GenerateDataRows
                        // sets up.
                        if (null != wholeCut)
                        {
                            //follow basis and curve type of the IBP-FBP cut
                            string basis = records[1].DataColumns[wholeCutIndex + 1].ToString();
                            string curveType = records[0].DataColumns[wholeCutIndex + 1].ToString();

                            // Only the exact volume text selects the volume instances; anything
                            // else searches mass.
                            var candidates = basis.Equals(VALVARIABasicScreensResource.TextVolumeBasis) ? volinstances : massinstances;
                            foreach (IValvariaPropertyInstance pi in candidates)
                            {
                                if (pi.Parameter.ValueInCurrentUnitsString.CompareTo(sPct) == 0 &&
                                    string.Equals(pi.Method, CurveType.DisplayTextToCurveType(curveType)))
                                {
                                    instance = pi;
                                    break;
                                }
                            }

                            // With no matching instance, a mass and a volume instance are created.
                            // Only the mass one gets the method and the row's percentage, and it
                            // is the one used for the new cut.
                            if (null == instance)
                            {
                                instance = DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                                DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                                instance.Method = CurveType.DisplayTextToCurveType(curveType);
                                instance.Parameter.ValueInCurrentUnits = tag.PropertyInstance.Parameter.ValueInCurrentUnits;
                            }

                            DistillationTable.CreateAt(newCut, instance);
                        }
                        else
                        {
                            // Without an IBP–FBP cut, the new cut reuses a mass TBP instance at
                            // this percentage, or creates one. Its value stays unknown until the
                            // user enters it.
                            foreach (IValvariaPropertyInstance pi in massinstances)
                            {
                                if (pi.Parameter.ValueInCurrentUnitsString.CompareTo(sPct) == 0 &&
                                    string.Equals(pi.Method, CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP)))
                                {
                                    instance = pi;
                                    break;
                                }
                            }

                            if (null == instance)
                            {
                                instance = DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                                DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                                instance.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                                instance.Parameter.ValueInCurrentUnits = tag.PropertyInstance.Parameter.ValueInCurrentUnits;
                            }

                            IValvariaPropertyValue ppv = DistillationTable.CreateAt(newCut, instance);
                            ppv.VType = ValvariaValueType.vaf_UNKNOWN;
                        }
                    }
                    else
                    {
                        // A yield row whose tag has no instance gets new mass and volume TBP
                        // instances. The percentage is converted to "%" when the case's parameter
                        // unit differs. The mass value is unknown and the volume slot is cleared,
                        // so the new cut starts on a mass basis.
                        IValvariaPropertyInstance massInstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                        massInstance.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                        massInstance.Parameter.VType = ValvariaValueType.vaf_REAL;

                        IValvariaPropertyInstance volInstance = DistillationTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                        volInstance.Method = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);
                        volInstance.Parameter.VType = ValvariaValueType.vaf_REAL;

                        string parameterUnitName = this.Case.CurrentUnits.GetUnitValueForDimension(massInstance.Property.ParameterUnitDimensionName).Name;
                        if (!parameterUnitName.Equals("%"))
                        {
                            IValvariaUnitDimension parameterUnitDimension = this.UnitTable.FindDimension(massInstance.Property.ParameterUnitDimensionName);

                            IValvariaUnitValue parameterUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals(parameterUnitName));
                            IValvariaUnitValue percentUnitValue = parameterUnitDimension.Values.FirstOrDefault(u => u.Name.Equals("%"));

                            double pctInSI = parameterUnitValue.ConvertToSI(pct);
                            pct = percentUnitValue.ConvertSIToThis(pctInSI);
                        }

                        massInstance.Parameter.ValueInCurrentUnits = pct;
                        IValvariaPropertyValue massValue = DistillationTable.CreateAt(newCut, massInstance);
                        massValue.VType = ValvariaValueType.vaf_UNKNOWN;

                        volInstance.Parameter.ValueInCurrentUnits = pct;
                        DistillationTable.CreateAt(newCut, volInstance);
                        DistillationTable[newCut, volInstance] = null;
                    }

                    i++;
                }

                // Rebuilding adds the new column to the grid.
                BuildData();
            }
        }

        /// <summary>
        /// Show add cuts dialog and add the selected cuts.
        /// </summary>
        /// <param name="cutname"></param>
        public void AddNewCut(string cutname)
        {
            // Shows the add-cuts dialog for the parent's assay. A single-stream assay is refused
            // with a message, but only when Type is this class's own name.
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (null == assay) return;

            if (assay.IsSingleStream && string.Equals(Type, "VALVARIADistillationViewModel"))
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageSingleStreamAssayAddCut);
                return;
            }

            VALVARIAAddCutsViewModel addCutsViewModel = new VALVARIAAddCutsViewModel();
            addCutsViewModel.Case = Case;
            UnityContainer.BuildUp(addCutsViewModel);

            if (null == DistillationTable) return;

            addCutsViewModel.CurrentCutsTable = DistillationTable;
            addCutsViewModel.SetDataObject(assay);

            // The dialog is given the assay's "Input" table. If none exists, one is created and
            // filled by merging in the assay's merged raw data.
            if (assay.namedRawDataCuts.ContainsKey("Input"))
            {
                addCutsViewModel.InputCutsTable = assay.namedRawDataCuts["Input"];
            }
            else
            {
                addCutsViewModel.InputCutsTable = assay.CreateRawDataTable("Input");
                addCutsViewModel.InputCutsTable.MergeAndOverwrite(assay.MergedRawData);
            }

            VALVARIAAddCutsGridControl gridControl = new VALVARIAAddCutsGridControl();
            gridControl.ViewModel = addCutsViewModel;

            GenericWindow window = new GenericWindow();
            window.Title = VALVARIABasicScreensResource.TitleAddCuts;
            window.SetButtonCation(0, VALVARIABasicScreensResource.ButtonTextAdd, addCutsViewModel.AddButtonCommand);
            window.SetContent(gridControl);

            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
            window.ShowInTaskbar = options.IsShowDialogOnTaskBar;
            IShellApplication shell = UnityContainer.Resolve<IShellApplication>();
            // The dialog is owned by the shell's active window and centred on it. Whether it shows
            // in the taskbar follows the application options.
            window.Owner = shell.ActiveWindow as Window;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ShowDialog returns a nullable bool; only an explicit true adds cuts.
            if (window.ShowDialog() != true) return;

            IValvariaUnitValue temperatureUnit = addCutsViewModel.GetSummaryTableLUTempUnit();

            foreach (VALVARIADataRecord record in addCutsViewModel.RawData.DataRecords)
            {
                // A row with an empty name or temperature is skipped, and later rows are still
                // read.
                if (record.DataColumns[1].ToString() == string.Empty ||
                    record.DataColumns[2].ToString() == string.Empty ||
                    record.DataColumns[3].ToString() == string.Empty)
                {
                    continue;
                }

                // Column 0 is the selection check box. Only rows ticked exactly true are added.
                bool? isSelected = record.DataColumns[0] as bool?;
                if (isSelected != true) continue;

                // A temperature text that is not empty but does not parse falls back to IBP or
                // FBP.
                double lowerTemperature = VALVARIAPreDefineValue.IBP;
                double upperTemperature = VALVARIAPreDefineValue.FBP;
                string name = record.DataColumns[1].ToString();

                object lowerText = record.DataColumns[2];
                if (lowerText != null)
                {
                    double value = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(lowerText.ToString(), out value))
                    {
                        // Values are converted to SI from the dialog's summary temperature unit.
                        // Without that unit the number is taken as SI already.
                        lowerTemperature = (null != temperatureUnit) ? temperatureUnit.ConvertToSI(value) : value;
                    }
                }

                object upperText = record.DataColumns[3];
                if (upperText != null)
                {
                    double value = 0;
                    if (VALVARIAGetValueUtility.getPropertyValueFromsValue(upperText.ToString(), out value))
                    {
                        upperTemperature = (null != temperatureUnit) ? temperatureUnit.ConvertToSI(value) : value;
                    }
                }

                // Each selected row is added separately, and each addition rebuilds the grid.
                ImplementAddCut(name, lowerTemperature, upperTemperature);
            }
        }

        /// <summary>
        /// Remove a cut.
        /// </summary>
        /// <param name="cut"></param>
        public void RemoveCut(IValvariaCutDescription cut)
        {
            // The cut's display index is a grid column index, so RemoveCutFromRawData subtracts
            // one to reach the cut.
            int index = GetCutDisplayIndex(cut);
            RemoveCutFromRawData(index);
        }

        /// <summary>
        /// Remove the cut of a grid column.
        /// </summary>
        /// <param name="colindex"></param>
        protected void RemoveCutFromRawData(int colindex)
        {
            // Column n maps to cut n−1, so removing from column 1 removes the first cut. The
            // rebuild and the event happen after the model changes.
            DistillationTable.Cuts.RemoveCutAt(colindex - 1);
            BuildData();
            PublishChangeEvent();
        }

        /// <summary>
        /// Modify name and temperatures of a cut.
        /// </summary>
        /// <param name="cutdata"></param>
        private void ModifyCutInRawData(VALVARIACutData cutdata)
        {
            // Only columns tagged with a cut can be changed; the label and add columns return
            // early. Temperatures are converted to SI as in AddCutInRawData.
            if (!(DataFields.Count > cutdata.ColIndex)) return;

            CutTemperatureSetting setting = new CutTemperatureSetting();
            UnityContainer.BuildUp(setting);
            setting.Case = Case;
            setting.CutsTable = DistillationTable;

            double lowerTemperature = setting.GetTemperSIValue(cutdata.LowerTemplerature);
            double upperTemperature = setting.GetTemperSIValue(cutdata.UpperTemperature);

            VALVARIADataField field = DataFields[cutdata.ColIndex];
            var tag = field.Tag as VALVARIADataTag;
            if (tag == null || tag.CutDescription == null) return;

            IValvariaCutDescription cut = tag.CutDescription;
            cut.Name = cutdata.CutName;
            cut.LowerTemperature.ValueSI = lowerTemperature;
            cut.UpperTemperature.ValueSI = upperTemperature;

            // Refreshes the column in place; no full rebuild happens here.
            UpdateCutData(cut);
        }

        /// <summary>
        /// Refresh the grid column of a cut.
        /// </summary>
        /// <param name="cut"></param>
        public void UpdateCutData(IValvariaCutDescription cut)
        {
            // Finds the column whose tag has the cut's uuid and rewrites its cells in yield rows
            // from the model. Rows from index 4 on are visited, which skips the four header rows.
            // Only the first matching column is updated.
            int colIndex = 0;
            foreach (VALVARIADataField field in DataFields)
            {
                var fieldTag = field.Tag as VALVARIADataTag;
                if (fieldTag.CutDescription != null && cut.uuid.Equals(fieldTag.CutDescription.uuid))
                {
                    var records = RawData.DataRecords;
                    for (int row = 4; row < records.Count; row++)
                    {
                        VALVARIADataRecord record = records[row];
                        var tag = record.Tag as VALVARIADataTag;
                        // Rows without an instance, such as the end row, are emptied in this
                        // column.
                        if (tag == null || tag.PropertyInstance == null)
                        {
                            record[colIndex] = null;
                            continue;
                        }

                        double? value = null;
                        // Reads _DistillationTable directly, so the DistillationTable getter must
                        // have filled it before this runs.
                        IValvariaPropertyValue ppv = _DistillationTable[cut, tag.PropertyInstance];
                        if (ppv != null)
                        {
                            if (ppv.VType == ValvariaValueType.vaf_UNKNOWN)
                            {
                                record[colIndex] = null;
                                continue;
                            }
                            value = GetDoubleValue(tag.PropertyInstance, cut);
                        }
                        else
                        {
                            // When the cut has no value for this instance yet, one is created. It
                            // is seeded from the cell if the cell holds a number; non-numeric text
                            // makes it unknown.
                            ppv = _DistillationTable.CreateAt(cut, tag.PropertyInstance);
                            if (record[colIndex] != null && !string.IsNullOrEmpty(record[colIndex].ToString()))
                            {
                                double dValue = VALVARIAPreDefineValue.FEMPTY;
                                if (double.TryParse(record[colIndex].ToString(), out dValue))
                                {
                                    value = dValue;
                                }
                                else
                                {
                                    ppv.VType = ValvariaValueType.vaf_UNKNOWN;
                                }
                            }
                        }

                        // A value whose magnitude is within TOL of FEMPTY's magnitude, of either
                        // sign, counts as empty. It is shown as a blank cell and the model value
                        // is marked unknown.
                        if (value.HasValue &&
                            Math.Abs(Math.Abs(value.Value) - Math.Abs(VALVARIAPreDefineValue.FEMPTY)) <= VALVARIAPreDefineValue.TOL)
                        {
                            value = null;
                            ppv.VType = ValvariaValueType.vaf_UNKNOWN;
                        }

                        record[colIndex] = value;
                    }
                    break;
                }
                colIndex++;
            }
        }

        /// <summary>
        /// Check whether a command can run.
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public override bool CanRunCommand(string commandname, object args)
        {
            // A missing command name counts as runnable. Only RemoveCut is limited: a
            // single-stream assay must keep at least one cut, so with one cut the command is
            // refused and a message is put in the result.
            if (string.IsNullOrEmpty(commandname)) return true;

            switch (commandname)
            {
                case "RemoveCut":
                    {
                        var result = args as VALVARIACommandGeneralResult;
                        var assay = Parent.GetDataObject() as IValvariaAssay;
                        bool isSingleStream = (assay != null) && assay.IsSingleStream;

                        //a single stream assay must keep one cut
                        if (isSingleStream && !(DistillationTable.Cuts.Cuts.Count() > 1))
                        {
                            result.Result = VALVARIABasicScreensResource.MessageSingleStreamAssayRemoveOnlyCut;
                            return false;
                        }
                        return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Run a command.
        /// </summary>
        /// <param name="commandname"></param>
        /// <param name="args"></param>
        public override void RunCommand(string commandname, object args)
        {
            // Routes commands by name. Editing commands first call UpdateDataWhenNeed and then
            // change RawData or the table. Unknown names do nothing.
            if (string.IsNullOrEmpty(commandname)) return;

            switch (commandname)
            {
                case "SetAssay":
                    // Clearing the cache makes the next DistillationTable access read the new
                    // assay's data.
                    Assay = args as IValvariaAssay;
                    _DistillationTable = null;
                    return;
                case "PublishAssayChangedEvent":
                    PublishChangeEvent();
                    return;
                case "SuppressAssayChangeEvent":
                    {
                        bool? suppress = args as bool?;
                        if (suppress.HasValue) SuppressAssayChangeEvent(suppress.Value);
                        return;
                    }
                case "ExportTableModel":
                    {
                        // The grid is rebuilt before export, so the exported model matches the
                        // current data.
                        BuildData();
                        var result = args as VALVARIACommandGeneralResult;
                        if (result != null)
                        {
                            TableModel model = new TableModel();
                            ExportTableModel(Table as BindingDataTable, model);
                            result.Result = model;
                        }
                        return;
                    }
                case "ModifyValue":
                    {
                        var editData = args as VALVARIATableEditData;
                        if (editData != null)
                        {
                            UpdateDataWhenNeed();
                            ModifyValue(editData);
                        }
                        return;
                    }
                case "AddCut":
                    {
                        var cutData = args as VALVARIACutData;
                        if (cutData != null)
                        {
                            UpdateDataWhenNeed();
                            AddCutInRawData(cutData);
                        }
                        return;
                    }
                case "ModifyCut":
                    {
                        var cutData = args as VALVARIACutData;
                        if (cutData != null)
                        {
                            UpdateDataWhenNeed();
                            ModifyCutInRawData(cutData);
                        }
                        return;
                    }
                case "RemoveCut":
                    {
                        int? colIndex = args as int?;
                        if (colIndex.HasValue)
                        {
                            UpdateDataWhenNeed();
                            RemoveCutFromRawData(colIndex.Value);
                        }
                        return;
                    }
                case "RemoveProperty":
                    {
                        var editData = args as VALVARIATableEditData;
                        if (editData != null)
                        {
                            UpdateDataWhenNeed();
                            RemoveProperty(editData.RowIndex);
                        }
                        return;
                    }
                case "GetDistillationInputData":
                    {
                        // Parameters are sorted by type: a property instance, a cut, and anything
                        // else as the unit set name. If several of one kind are given, the last
                        // one wins. The unit set defaults to "SI".
                        var complexResult = args as VALVARIACommandComplexResult;
                        IValvariaPropertyInstance pi = null;
                        IValvariaCutDescription cut = null;
                        string unitset = "SI";
                        foreach (object parameter in complexResult.Parameters)
                        {
                            var instance = parameter as IValvariaPropertyInstance;
                            if (instance != null) pi = instance;
                            var cutDescription = parameter as IValvariaCutDescription;
                            if (cutDescription != null) cut = cutDescription;
                            if (instance == null && cutDescription == null) unitset = parameter.ToString();
                        }

                        double? value = GetInputData(pi, cut, unitset);
                        if (value.HasValue) complexResult.Results.Add(value.Value);
                        return;
                    }
                case "SetPasteStatus":
                    {
                        bool? isPasting = args as bool?;
                        // A missing or non-bool argument switches paste mode off.
                        IsPasting = isPasting.HasValue && isPasting.Value;
                        return;
                    }
                case "InsertBlankRow":
                    {
                        int? count = args as int?;
                        if (count.HasValue)
                        {
                            // Each blank row gets one null cell per displayed cut after the cells
                            // from GenerateBlankRow, and is appended after the existing end row.
                            for (int i = 0; i < count.Value; i++)
                            {
                                VALVARIADataRecord blankRow = GenerateBlankRow();
                                List<IValvariaCutDescription> cuts = GetAllDisplayCut();
                                for (int j = 0; j < cuts.Count; j++)
                                {
                                    blankRow.DataColumns.Add(null);
                                }
                                RawData.DataRecords.Add(blankRow);
                            }
                        }
                        return;
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Get input value of an instance at a cut.
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="cut"></param>
        /// <param name="unitset">"SI" for SI value, else current units</param>
        /// <returns></returns>
        private double? GetInputData(IValvariaPropertyInstance pi, IValvariaCutDescription cut, string unitset)
        {
            // Looks up the caller's instance and cut among this table's own objects, using
            // ComparePropertyInstance and IsSameCut, so equal objects from elsewhere still match.
            // Returns the value in SI when unitset is "SI", otherwise in current units. Returns
            // null if either object is missing or the value is unknown.
            if (pi != null && cut != null)
            {
                IValvariaPropertyInstance instance = null;
                IValvariaCutDescription cutDescription = null;

                foreach (IValvariaPropertyInstance item in DistillationTable.Properties.PropertyInstances)
                {
                    if (VALVARIAUtility.ComparePropertyInstance(item, pi))
                    {
                        instance = item;
                        break;
                    }
                }

                if (instance != null)
                {
                    foreach (IValvariaCutDescription item in DistillationTable.Cuts.Cuts)
                    {
                        if (VALVARIAUtility.IsSameCut(item, cut))
                        {
                            cutDescription = item;
                            break;
                        }
                    }

                    if (cutDescription != null)
                    {
                        IValvariaPropertyValue value = DistillationTable[cutDescription, instance];
                        if (value != null && value.VType != ValvariaValueType.vaf_UNKNOWN)
                        {
                            if (string.Equals(unitset, "SI")) return value.ValueSI;
                            return value.ValueInCurrentUnits;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Set a value into raw data.
        /// </summary>
        /// <param name="editdata"></param>
        private void ModifyValue(VALVARIATableEditData editdata)
        {
            // The column decides how text is stored. The label column takes only numbers and
            // ignores other text, while cut columns keep non-numeric text as a string.
            VALVARIADataField field = DataFields[editdata.ColIndex];
            var tag = field.Tag as VALVARIADataTag;

            double value;
            if (tag != null && tag.DataType == VALVARIADataColumnType.PPName)
            {
                if (double.TryParse(editdata.Value, out value))
                {
                    RawData.DataRecords[editdata.RowIndex][editdata.ColIndex] = value;
                }
            }
            else
            {
                if (double.TryParse(editdata.Value, out value))
                {
                    RawData.DataRecords[editdata.RowIndex][editdata.ColIndex] = value;
                }
                else
                {
                    RawData.DataRecords[editdata.RowIndex][editdata.ColIndex] = editdata.Value;
                }
            }
        }

        /// <summary>
        /// Update cut info when input temperature
        /// </summary>
        /// <param name="index"></param>
        /// <param name="record"></param>
        /// <param name="isLowTemp"></param>
        public void UpdateCutTemperature(int index, VALVARIADataRecord record, bool isLowTemp)
        {
            // index is the cut index; the cut is taken from DataFields[index + 1], and the text is
            // read from the same record column. Parsing order is: a plain number is stored in
            // default units as real; then the relational form is parsed, giving type, relationship
            // and relative value in current units; then a bare number through the second parser;
            // anything else makes the temperature unknown.
            VALVARIADataTag tag_d = DataFields[index + 1].Tag as VALVARIADataTag;
            IValvariaCutDescription cut = tag_d.CutDescription;
            IValvariaPropertyValue temperature = isLowTemp ? cut.LowerTemperature : cut.UpperTemperature;
            
            ValvariaValueType valueType;
            ValvariaRelative relativeType;
            double dValueLeftRightTemp;

            double dValue;
            if (double.TryParse(record.DataColumns[index + 1].ToString(), out dValue))
            {
                temperature.VType = ValvariaValueType.vaf_REAL;
                temperature.ValueInDefaultUnits = dValue;
                return;
            }

            if (VALVARIAGetValueUtility.GetPropertyValueFromsValue(record.DataColumns[index + 1].ToString(), out valueType, out relativeType, out dValueLeftRightTemp))
            {
                temperature.VType = valueType;
                temperature.Relationship = relativeType;
                temperature.RelativeValueInCurrentUnits = dValueLeftRightTemp;
            }
            else if(VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[index + 1].ToString(),out dValueLeftRightTemp))//without "<" or ">"
            {
                temperature.VType = ValvariaValueType.vaf_REAL;
                temperature.ValueInDefaultUnits = dValueLeftRightTemp;
            }
            else
            {
                temperature.VType = ValvariaValueType.vaf_UNKNOWN;
            }
        }


        /// <summary>
        /// unit event handler
        /// </summary>
        /// <param name="args"></param>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // Ignores changes for other cases; with no case, only an event for the empty Guid
            // matches. The unit table is refreshed in every case, but the grid is rebuilt only
            // when the change came from the case and the screen is open.
            Guid caseUUId = (null == Case) ? Guid.Empty : Case.uuid;
            if (!Equals(args.CaseId, caseUUId))
            {
                return;
            }

            this.UnitTable = _container.Resolve<IValvariaUnitTable>();
            if (args.ChangeFromCase && ScreenOpened)
            {
                BuildData();
            }
        }

        /// <summary>
        /// assay changed event handler
        /// </summary>
        /// <param name="args"></param>
        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            //only handle assay modifed and event sender is not self
            if (args.ChangedType != VALVARIAAssayChangedType.VALVARIAAssayModified) return;
            // Only modifications made from a screen by another sender cause a rebuild.
            // PublishChangeEvent marks its own events with this sender, so publishing does not
            // rebuild this grid again in a loop.
            if (args.InputChangeSource != VALVARIAAssayInputChangeSource.VALVARIAAssayChangeSourceScreen) return;
            if (object.Equals(args.Sender, this)) return;
            var assay = Parent.GetDataObject() as IValvariaAssay;

            if (null != assay && args.AssaysID.Contains(assay.uuid)) BuildData();
        }

        /// <summary>
        /// Register Event handler through event aggrator
        /// </summary>
        [Unity.Dependency]
        public IEventAggregator EventAggregator
        {
            get 
            { 
                return _eventAggregator; 
            }
            set
            {
                // Assigning the same aggregator again does nothing, which avoids a second
                // subscription. Assigning null only unsubscribes, which Clear uses.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null) UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null) RegisterEvents(_eventAggregator);
                }
            }
        }
        /// <summary>
        /// Removes both subscriptions that RegisterEvents adds.
        /// </summary>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
        }

        /// <summary>
        /// The two subscriptions RegisterEvents adds: the assay-change and global unit-set-change
        /// events.
        /// </summary>
        private void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
        }

        /// <summary>
        /// Clear Data
        /// </summary>
        public override void ClearData()
        {
            // The grid's ItemsSource is cleared before RawData is emptied, and the cached table is
            // dropped, so the next DistillationTable access reads the assay again.
            BindingDataTable bindingTable = Table as BindingDataTable;
            if (bindingTable != null)
            {
                bindingTable.ItemsSource = null;
            }
            Table = null;
            DataFields.Clear();
            RawData.Clear();
            _DistillationTable = null;
        }

        /// <summary>
        /// Clean up
        /// </summary>
        public override void Clear()
        {
            // Clears the data and then drops the aggregator, which unsubscribes both handlers.
            ClearData();
            EventAggregator = null;
        }

        #region update font style interface

        /// <summary>
        /// Update font style to indicate cut col header is user modifiable
        /// </summary>
        /// <param name="col"></param>
        private void UpdateFontStyleCutColHeader(DataColumn col)
        {
            // Blue bold headers mark cut columns as editable. Other column types are left as they
            // are.
            var dataColSetting = col as VALVARIADataColumnWithSetting;
            if (dataColSetting != null)
            {
                dataColSetting.FontColor = Brushes.Blue;
                dataColSetting.FontWeight = System.Windows.FontWeights.Bold;
            }
        }
        /// <summary>
        /// Update font style for user modifiable
        /// </summary>
        /// <param name="iDataCell"></param>
        private void UpdateFontStyleCutDataCell(IDataCell iDataCell)
        {
            VALVARIAUtility.SetUserModifiableFontStyle(iDataCell);
        }

        /// <summary>
        /// Update font style for non user modifiable
        /// </summary>
        /// <param name="iDataCell"></param>
        private void UpdateFontStyleYieldCell(IDataCell iDataCell)
        {
            // Default percentages are shown in the application style and any other yield label in
            // the user style. A non-double value counts as user-entered.
            if (IsDefaultYieldValue(iDataCell.Value))
            {
                VALVARIAUtility.SetApplicationDefaultFontStyle(iDataCell);
            }
            else
            {
                VALVARIAUtility.SetUserModifiableFontStyle(iDataCell);
            }
        }

        /// <summary>
        /// Only a boxed double can count as a default. The string "50" returns false, while 50.0
        /// returns true because it is within TOL of a list entry.
        /// </summary>
        public static bool IsDefaultYieldValue(object p)
        {
            if (p == null || !(p is double)) return false;

            var v = (double)p;
            foreach (double percent in DefaultYieldList)
            {
                if (Math.Abs(percent - v) <= VALVARIAPreDefineValue.TOL)
                {
                    return true;
                }
            }

            return false;

        }

        
        #endregion

        #region IPublishable

        /// <summary>
        /// Publisher
        /// </summary>
        public override void PublishChangeEvent()
        {
            // Builds an assay-modified event for this assay; the list is empty when the parent
            // holds no assay. The sender and source are set so OnHandleAssayChangedEvent in this
            // instance skips it.
            var assay = Parent.GetDataObject() as IValvariaAssay;
            VALVARIAAssayChangedType changeType = VALVARIAAssayChangedType.VALVARIAAssayModified;
            List<Guid> modifiesAssayList = new List<Guid>();
            if (null != assay)modifiesAssayList.Add(assay.uuid);
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(changeType, modifiesAssayList, Case.uuid);
            args.InputChangeSource = VALVARIAAssayInputChangeSource.VALVARIAAssayChangeSourceScreen;
            args.Sender = this;
            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
        }
        #endregion    
   
        /// <summary>
        /// Check whether update low/up temper
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        public bool IsLowerTemp(VALVARIADataRecord record)
        {
            // Only the first record is treated as the lower-temperature row. Any other index,
            // including −1 for a record not in RawData, means upper.
            int rownum = RawData.DataRecords.IndexOf(record);
            if (rownum != 0) return false;

            return true;
        }

        /// <summary>
        /// Get value from EngineObject then update display gird.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="record"></param>
        public void UpdateRecord(int index, VALVARIADataRecord record)
        {
            // Writes the formatted model value of the row's instance at the cut of
            // DataFields[index] into the record, or an empty string when the value is missing or
            // unknown. Rows or columns without an instance or cut are left as they are.
            IValvariaAssay assay = VALVARIAUtility.GetCurrentAssay(this);

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null) return;

            IValvariaPropertyInstance instance = tag.PropertyInstance;
            if (null == instance) return;

            VALVARIADataTag tag_d = DataFields[index].Tag as VALVARIADataTag;
            IValvariaCutDescription cutDescription = tag_d.CutDescription;
            if (null == cutDescription) return;

            IValvariaPropertyValue val = DistillationTable[cutDescription, instance];

            if (val == null || val.VType == ValvariaValueType.vaf_UNKNOWN) record[index] = string.Empty;
            else
            {
                var str = VALVARIAGetValueUtility.GetPropertyValueStringFromEngineWithFormat(Case, instance, val).ToString();
                record[index] = str;
            }
        }




        /// <summary>
        /// Get value from EngineObject then update display gird.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="record"></param>
        public void ReadData(int index, VALVARIADataRecord record)
        {
            IValvariaAssay assay = VALVARIAUtility.GetCurrentAssay(this);

            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if(tag==null) return;

            IValvariaPropertyInstance instance = tag.PropertyInstance;
            if(null==instance) return;

            // Unlike UpdateRecord, the cut comes from the bound table's column tag. The record's
            // column list is grown when it is shorter than index.
            VALVARIADataTag tag_d = Table.Columns[index].Tag as VALVARIADataTag;
            IValvariaCutDescription cutDescription = tag_d.CutDescription;
            if(null==cutDescription) return;

            IValvariaPropertyValue val = DistillationTable[cutDescription,instance];
            if (null == val)
            {
                if (record.DataColumns.Count > index) record.DataColumns[index] = string.Empty;
                else
                {
                    // Pads with empty strings up to and including index. With two existing columns
                    // and index 4, positions 2, 3 and 4 are added.
                    for (int i = record.DataColumns.Count; i <= index; i++)
                        record.DataColumns.Add(string.Empty);
                }
            }
            else
            {
                var data = VALVARIAGetValueUtility.GetPropertyValueStringFromEngineWithFormat(Case, instance, val).ToString();
                if (record.DataColumns.Count > index) record.DataColumns[index] = data;
                else
                {
                    // Pads up to index − 1 and then appends the data, so it lands at index. With
                    // two columns and index 4, blanks go at 2 and 3 and the data at 4.
                    for (int i = record.DataColumns.Count; i < index; i++)
                        record.DataColumns.Add(string.Empty);

                    record.DataColumns.Add(data);
                }
            }
        }
        


        /// <summary>
        /// Update data for Distillation
        /// </summary>
        /// <param name="currentRowIndex"></param>
        /// <param name="currentColumnIndex"></param>
        public void UpdateData(int currentRowIndex, int currentColumnIndex)
        {
            // Writes one edited yield cell into the model. The cut's LightBasis picks the mass or
            // volume instances ("mass" versus anything else). The row's percentage, within TOL,
            // and the cut's CurveType then pick the instance. If the cut has no basis, no instance
            // matches or there is no value at the cut, nothing is changed.
            IValvariaCutDescription cutdescription = DistillationTable.Cuts[currentColumnIndex - 1];

            if (null == cutdescription) return;

            if (string.IsNullOrEmpty(cutdescription.LightBasis)) return;

            VALVARIADataRecord record = RawData.DataRecords[currentRowIndex];
            if (null == record[0]) return;

            IValvariaPropertyInstance instance = null;
            IEnumerable<IValvariaPropertyInstance> instances = null;


            if (string.Equals(cutdescription.LightBasis, "mass"))
            {
                instances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            }
            else
            {
                instances = DistillationTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            }

            double value;
            if (double.TryParse(((record[0]).ToString()), out value))
            {
                // Instances with a missing or unknown parameter are skipped. The first instance
                // matching both the percentage and the curve type is used.
                foreach (IValvariaPropertyInstance pi in instances)
                {
                    if ((pi.Parameter == null) || (pi.Parameter.VType == ValvariaValueType.vaf_UNKNOWN))
                        continue;

                    // The row's number is compared with the parameter in current units within TOL,
                    // and the curve type must match the cut's.
                    if (Math.Abs(pi.Parameter.ValueInCurrentUnits - value) >= VALVARIAPreDefineValue.TOL) continue;

                    if (string.Equals(pi.Method, cutdescription.CurveType))
                    {
                        instance = pi;
                        break;
                    }
                }
            }

            if (instance == null) return;
            

            IValvariaPropertyValue val = DistillationTable[cutdescription, instance];
            if (null == val) return;

            double parameterValue = VALVARIAPreDefineValue.FEMPTY;
            // The number is taken in the unit the grid displays for this instance under the
            // current unit set.
            IValvariaUnitValue unitV = VALVARIAUtility.GetDisplayUnitValue(instance, GetCurrentUnitSet());
            // An empty or non-numeric cell stores FEMPTY and marks the value unknown, so the value
            // is kept but reads as blank.
            if (null == this.Table.Rows[currentRowIndex][currentColumnIndex].Value ||
                !Double.TryParse(this.Table.Rows[currentRowIndex][currentColumnIndex].Value.ToString(), out parameterValue))
            {
                val.SetValueInUnits(VALVARIAPreDefineValue.FEMPTY, unitV);
                val.VType = ValvariaValueType.vaf_UNKNOWN;
            }
            else
            {
                val.SetValueInUnits(parameterValue, unitV);
            }
        }

        /// <summary>
        /// Update pi from tag
        /// </summary>
        /// <param name="tag"></param>
        public void UpdatePropertyInstance(VALVARIADataTag tag)
        {
            // Finds the table instance with the tag's uuid and reapplies the tag's settings to it.
            // It swaps in the property named in the tag, updates the parameter unit and value, and
            // re-expresses the row's numbers when the value unit changes. A property name not
            // found in the property list clears the instance's property and parameter unit.
            if (null != tag)
            {
                IValvariaAssay currentAssay = VALVARIAUtility.GetCurrentAssay(this);

                foreach (IValvariaPropertyInstance pi in DistillationTable.Properties.PropertyInstances)
                {
                    // property is captured before the instance's Property is replaced, so the
                    // value-unit lookup further down searches the units of the instance's previous
                    // property.
                    IValvariaProperty property = pi.Property;

                    //Find in current table
                    if (null != tag.PropertyInstance && pi.uuid.Equals(tag.PropertyInstance.uuid))
                    {
                        var propertyList = _container.Resolve<IValvariaPropertyList>();

                        IValvariaProperty newProperty = propertyList.Find(tag.PropertyParameter.PropertyName);
                        if (null == newProperty)
                        {
                            pi.Property = null;
                            pi.ParameterUnitValue = null;
                            break;
                        }

                        pi.Property = newProperty;

                        //Parameter
                        //Update Enumeration
                        if (!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue)
                            && null != newProperty.Units && newProperty.Units.Values.Count() > 0)
                        {

                            // A new parameter unit is set only when the tag names one and the new
                            // property has units. The parameter value is then reset from the tag
                            // in that unit.
                            if (null != newProperty.ParameterUnits)
                            {
                                pi.ParameterUnitValue = newProperty.ParameterUnits.FindValue(tag.PropertyParameter.ParameterUnitValue);

                                if (null != pi.ParameterUnitValue && tag.PropertyParameter.ParameterValue.HasValue)
                                {
                                    pi.Parameter.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value, pi.ParameterUnitValue);
                                }
                            }
                            else
                            {
                                pi.UnitDimension = null;
                                pi.ParameterUnitValue = null;
                            }
                        }

                        if (null != property.Units)
                        {
                            //unitvalue
                            var destunit = property.Units.Values
                                .FirstOrDefault(uv => uv.Name.Equals(tag.PropertyParameter.UnitValue));
                            // The case's current unit for the tag's dimension is used as the
                            // source unit when the instance has no unit of its own.
                            var originunit = VALVARIAUtility.GetCurrentUnitFromCase(Case, tag.PropertyParameter.DimensionName);

                            if (null != destunit)
                            {
                                if (tag.PropertyInstance.UnitValue == null && !destunit.Name.Equals(originunit.Name))
                                {

                                    var ou = tag.PropertyInstance.UnitValue;
                                    tag.PropertyInstance.UnitValue = destunit;
                                    if (null == ou)
                                    {
                                        UpdatePropertyValue(tag, destunit, originunit);
                                    }
                                    else
                                    {
                                        UpdatePropertyValue(tag, destunit, ou);
                                    }
                                }
                                else if (tag.PropertyInstance.UnitValue != null && !destunit.Name.Equals(tag.PropertyInstance.UnitValue.Name))
                                {
                                    var ou = tag.PropertyInstance.UnitValue;
                                    tag.PropertyInstance.UnitValue = destunit;
                                    UpdatePropertyValue(tag, destunit, ou);
                                }
                            }
                        }
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// Update value after changed unit
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="targetunit"></param>
        /// <param name="originunit"></param>
        private static void UpdatePropertyValue(VALVARIADataTag tag, IValvariaUnitValue targetunit, IValvariaUnitValue originunit)
        {
            // Converts every numeric cell from column 1 on in the tag's record from the origin
            // unit to the target unit and writes it back as text. Column 0, the label, and
            // non-numeric cells are left unchanged.
            int colNum = tag.PropertyParameter.Record.DataColumns.Count();

            for (int i = 1; i < colNum; i++)
            {
                if ((tag.PropertyParameter.Record.DataColumns[i]) != null)
                {
                    double doubleColumnValue;
                    if (double.TryParse((tag.PropertyParameter.Record.DataColumns[i]).ToString(), out doubleColumnValue))
                    {
                        var value = VALVARIAUtility.ConvertValueBetweenUnits(originunit, targetunit, doubleColumnValue);
                        //update value in grid
                        tag.PropertyParameter.Record[i] = value.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// there is a scenario, distillation page addcut, then copy data into rawdata, view shows
        /// distillation data, current no need update it, but when input  global percent data
        /// there is no ascending sequence for global percent data,-column alias problem, so add a new function to do this
        /// </summary>
        public void DistillationSyncCut()
        {
            // Adds to the distillation data any raw-data cut whose valid SI bounds are not both
            // within TOL of an existing distillation cut. A raw cut from 300 to 400 matches a
            // distillation cut from 300 to 400 and is skipped; a raw cut from 300 to 450 creates a
            // new cut with the raw cut's name. Cuts with an invalid bound on either side are
            // ignored.
            foreach(IValvariaCutDescription cutraw in Assay.MergedRawData.Cuts.Cuts)
            {
                bool bExisted = false;
                if(cutraw.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ||
                    cutraw.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid)
                {
                    continue;
                }

                foreach(IValvariaCutDescription distCut in Assay.DistillationData.Cuts.Cuts)
                {
                    if(distCut.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ||
                    distCut.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid)
                    {
                        continue;
                    }

                    if(Math.Abs(cutraw.LowerTemperature.ValueSI - distCut.LowerTemperature.ValueSI)< VALVARIAPreDefineValue.TOL
                        &&
                        Math.Abs(cutraw.UpperTemperature.ValueSI - distCut.UpperTemperature.ValueSI)
                        < VALVARIAPreDefineValue.TOL)
                    {
                        bExisted = true;
                        break;
                    }
                }

                if(!bExisted)
                {
                    IValvariaCutDescription newDistCut = Assay.DistillationData.Cuts.CreateCut();
                    newDistCut.LowerTemperature.ValueSI = cutraw.LowerTemperature.ValueSI;
                    newDistCut.UpperTemperature.ValueSI = cutraw.UpperTemperature.ValueSI;
                    newDistCut.Name = cutraw.Name;
                }
            }

            //Publish to sync cut info from rawdata to distillation data
            //for presvdata wizard can get cut info
            if (null != Assay)
            {
                // The assay-change event lets other screens see the synced cuts.
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                    new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.VALVARIAAssayModified, new List<Guid>() { Assay.uuid }, Case.uuid));
            }
        }

        
        /// <summary>
        /// Initialize Distillation Table Cuts from cut setup page input
        /// </summary>
        private void InitializeCutsFromInput()
        {
            // Copies the cuts of the assay's "Input" table, with name and bounds in current units,
            // but only into an empty distillation table. Nothing is copied if the assay or its
            // "Input" table is missing.
            if (DistillationTable.Cuts.Cuts.Count() > 0) return;

            //Input menu item in case has been done wizard.
            var assay = Parent.GetDataObject() as IValvariaAssay;
            if (null == assay || !assay.namedRawDataCuts.ContainsKey("Input")) return;

            var inputCutsTable = assay.namedRawDataCuts["Input"];
            foreach (IValvariaCutDescription inputCut in inputCutsTable.Cuts.Cuts)
            {
                IValvariaCutDescription newCut = DistillationTable.Cuts.CreateCut();
                newCut.LowerTemperature.ValueInCurrentUnits = inputCut.LowerTemperature.ValueInCurrentUnits;
                newCut.UpperTemperature.ValueInCurrentUnits = inputCut.UpperTemperature.ValueInCurrentUnits;
                newCut.Name = inputCut.Name;
            }
        }

        /// <summary>
        /// No-op by default. BuildData calls it last, so an override can lock or unlock cells after
        /// all other formatting.
        /// </summary>
        public virtual void SetGridReadOnlyProperty()
        {
        }

        /// <summary>
        /// Get data for cut temperature instance
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="cut"></param>
        /// <returns></returns>
        private double? GetDoubleValue(IValvariaPropertyInstance pi, IValvariaCutDescription cut)
        {
            // Reads a cut's value through the cached _DistillationTable. A missing or unknown
            // value gives null. An instance with no unit dimension returns the SI value; otherwise
            // the value in current units is returned. Any exception also yields null.
            double? dvalue = null;
            try
            {
                IValvariaPropertyValue ppValue;
                ppValue = this._DistillationTable[cut, pi];//Get existed DCPV
                if (ppValue != null && ppValue.VType != ValvariaValueType.vaf_UNKNOWN)
                {
                    //get currentUnits value when pi has no dimension.
                    if (String.IsNullOrEmpty(pi.UnitDimensionName))
                    {
                        dvalue = ppValue.ValueSI;
                    }
                    else
                    {
                        dvalue = ppValue.ValueInCurrentUnits;
                    }
                }
            }
            catch (Exception)
            {
                dvalue = null;
            }
            return dvalue;
        }

        #region Data string

        /// <summary>
        /// Get data in current unit/si unit
        /// </summary>
        /// <param name="datasetting"></param>
        /// <returns></returns>

        public override string GetDataString(object datasetting)
        {
            // The setting argument is not used; the current grid is always exported as JSON.
            return ExportTableToJson((this.Table) as BindingDataTable);
        }

        #endregion

        #endregion
        
    }//end class


}
