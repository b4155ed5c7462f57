using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Base of the distillation view models: the grid's records, fields and table, the yields
    /// (percents distilled) shown as rows, the blank and end rows, the displayed cuts, the
    /// temperature unit helpers, the export of the table and the assay change events.
    /// </summary>
    public class VALVARIABasicDistillationViewModel : VALVARIABasicViewModel
    {
        #region Private and Protected members

        /// <summary>
        /// Property name of the distillation curve on mass basis.
        /// </summary>
        protected const string MassYieldPropertyName = "Distillation Mass @ X Pct";

        /// <summary>
        /// Property name of the distillation curve on volume basis.
        /// </summary>
        protected const string VolumeYieldPropertyName = "Distillation Vol @ X Pct";

        /// <summary>
        /// The yields shown as rows, in ascending order, keyed by the percent's default string
        /// ("50" for 50.0).
        /// </summary>
        protected Dictionary<string, double> _AddedDistYieldDic = new Dictionary<string, double>();

        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        private DataTable _table = null;
        private IValvariaCase _case = null;
        private IValvariaAssay _assay = null;
        private bool _isSuppressAssayChangeEvent = false;

        #endregion

        #region Properties

        /// <summary>
        /// The unit table of the case.
        /// </summary>
        public IValvariaUnitTable UnitTable { get; set; }

        /// <summary>
        /// The case: the one set, else the case up the view model tree.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                if (_case != null) return _case;
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {
                _case = value;
            }
        }

        /// <summary>
        /// The assay: the one set, else the parent's data object.
        /// </summary>
        public IValvariaAssay Assay
        {
            get
            {
                if (_assay != null) return _assay;
                return (Parent == null) ? null : Parent.GetDataObject() as IValvariaAssay;
            }
            set
            {
                _assay = value;
            }
        }

        /// <summary>
        /// The distillation table shown: the assay's distillation data.
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable DistillationTable
        {
            get
            {
                IValvariaAssay assay = Assay;
                return (assay == null) ? null : assay.DistillationData;
            }
        }

        /// <summary>
        /// The grid's records, one per row.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }

        /// <summary>
        /// The grid's columns before the table makes them.
        /// </summary>
        protected List<VALVARIADataField> DataFields
        {
            get { return _dataFields; }
            set { _dataFields = value; }
        }

        /// <summary>
        /// The table shown by the grid.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            protected set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Whether the grid is pasting, so that the table is rebuilt once after the paste.
        /// </summary>
        public bool IsPasting { get; set; }

        /// <summary>
        /// Whether edits publish no assay change event.
        /// </summary>
        public bool IsSuppressAssayChangeEvent
        {
            get { return _isSuppressAssayChangeEvent; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Stops or resumes publishing assay change events on edits.
        /// </summary>
        public void SuppressAssayChangeEvent(bool suppress)
        {
            _isSuppressAssayChangeEvent = suppress;
        }

        /// <summary>
        /// Publishes that the assay changed.
        /// </summary>
        public virtual void PublishChangeEvent()
        {
            IValvariaAssay assay = Assay;
            if (EventAggregator == null || assay == null) return;
            IValvariaCase valvariaCase = Case;
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.VALVARIAAssayModified,
                new List<Guid>() { assay.uuid }, (valvariaCase == null) ? Guid.Empty : valvariaCase.uuid);
            args.Sender = this;
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
        }

        /// <summary>
        /// A grid column's change: its new width is kept for the next rebuild.
        /// </summary>
        public void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataColumn column = sender as DataColumn;
            if (column == null || Table == null || !string.Equals(e.PropertyName, "Width")) return;
            int index = Table.Columns.IndexOf(column);
            if (index < 0) return;
            if (ColumnWidthSetting == null) ColumnWidthSetting = new Dictionary<int, double>();
            ColumnWidthSetting[index] = column.Width;
        }

        /// <summary>
        /// An edit of a blank row (GenerateBlankRow): the base only stops listening to the row;
        /// a derived view model adds the typed yield.
        /// </summary>
        public virtual void Blankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record != null) record.PropertyChanged -= Blankrow_PropertyChanged;
        }

        #endregion

        #region Data

        /// <summary>
        /// Rebuilds the table when edits are pending or it was never built.
        /// </summary>
        public void UpdateDataWhenNeed()
        {
            if (IsDirty || DataFields.Count <= 0)
                BuildData();
        }

        /// <summary>
        /// Empties the table, fields and records.
        /// </summary>
        public override void ClearData()
        {
            BindingDataTable bindingTable = Table as BindingDataTable;
            if (bindingTable != null) bindingTable.ItemsSource = null;
            Table = null;
            DataFields.Clear();
            RawData.Clear();
        }

        /// <summary>
        /// Cleans up before the view model is dropped.
        /// </summary>
        public override void Clear()
        {
            ClearData();
        }

        /// <summary>
        /// The case's current unit set; null without a case.
        /// </summary>
        public override IValvariaUnitSet GetCurrentUnitSet()
        {
            IValvariaCase valvariaCase = Case;
            return (valvariaCase == null) ? null : valvariaCase.CurrentUnits;
        }

        /// <summary>
        /// The cuts shown as columns, in order.
        /// </summary>
        public List<IValvariaCutDescription> GetAllDisplayCut()
        {
            IValvariaPropertiesForCutsTable table = DistillationTable;
            if (table == null) return new List<IValvariaCutDescription>();
            return table.Cuts.Cuts.ToList();
        }

        /// <summary>
        /// The grid column showing the cut; -1 when no column shows it.
        /// </summary>
        public int GetCutDisplayIndex(IValvariaCutDescription cut)
        {
            if (cut == null) return -1;
            for (int i = 0; i < DataFields.Count; i++)
            {
                VALVARIADataTag tag = DataFields[i].Tag as VALVARIADataTag;
                if (tag != null && tag.CutDescription != null && tag.CutDescription.uuid.Equals(cut.uuid)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Whether cuts can be added: the view model must show an assay's distillation table.
        /// </summary>
        public bool CheckNullValueForDistillationCuts()
        {
            if (Assay == null || DistillationTable == null)
            {
                VALVARIAMessageService.HandleMessage(Localization.VALVARIABasicScreensResource.MessageNoDistillationTable);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A row for typing a new percent, handled by Blankrow_PropertyChanged.
        /// </summary>
        public VALVARIADataRecord GenerateBlankRow()
        {
            VALVARIADataRecord blankRow = new VALVARIADataRecord();
            blankRow.DataColumns.Add(null);
            IValvariaUnitSet unitSet = GetCurrentUnitSet();
            // The placeholder key in CustomizedObject marks the row for Blankrow_PropertyChanged;
            // the row is no yield row until a percent is typed.
            VALVARIADataTag tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Blank,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, unitSet),
                UnitTable = UnitTable,
                Source = VALVARIAGridDataSource.GridBlank,
                CustomizedObject = "ADD" + RawData.DataRecords.Count
            };
            if (tag.PropertyParameter != null) tag.PropertyParameter.Record = blankRow;
            blankRow.Tag = tag;
            blankRow.PropertyChanged += Blankrow_PropertyChanged;
            return blankRow;
        }

        /// <summary>
        /// Removes the yield of that row: its curve instances and their values at every cut.
        /// </summary>
        public void RemoveProperty(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= RawData.DataRecords.Count) return;
            VALVARIADataRecord record = RawData.DataRecords[rowIndex];
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            IValvariaPropertiesForCutsTable table = DistillationTable;
            if (tag == null || tag.DataType != VALVARIADataColumnType.PPName || table == null) return;
            if (record.DataColumns.Count == 0 || record.DataColumns[0] == null) return;

            double percent;
            if (!double.TryParse(record.DataColumns[0].ToString(), out percent)) return;

            List<IValvariaPropertyInstance> instances = new List<IValvariaPropertyInstance>();
            instances.AddRange(table.Properties.PropertyInstancesForProperty(MassYieldPropertyName));
            instances.AddRange(table.Properties.PropertyInstancesForProperty(VolumeYieldPropertyName));
            foreach (IValvariaPropertyInstance instance in instances)
            {
                if (instance.Parameter == null || Math.Abs(GetParameterInPercent(instance) - percent) > VALVARIAPreDefineValue.TOL) continue;
                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    if (table[cut, instance] != null) table[cut, instance] = null;
                }
                table.Properties.Remove(instance);
            }
            foreach (string key in _AddedDistYieldDic.Where(p => Math.Abs(p.Value - percent) <= VALVARIAPreDefineValue.TOL).Select(p => p.Key).ToList())
            {
                _AddedDistYieldDic.Remove(key);
            }

            if (Parent != null) Parent.IsDirty = true;
            BuildData();
            if (!IsSuppressAssayChangeEvent) PublishChangeEvent();
        }

        #endregion

        #region Yields

        /// <summary>
        /// Adds the default yields to the shown yields.
        /// </summary>
        protected void AddDefaultYield()
        {
            foreach (double percent in VALVARIADistillationViewModel.DefaultYieldList)
            {
                if (!FindValueInDistYield(percent)) InsertValueInAddedYieldDic(_AddedDistYieldDic, percent);
            }
        }

        /// <summary>
        /// Whether the percent is among the shown yields.
        /// </summary>
        protected bool FindValueInDistYield(double percent)
        {
            foreach (double value in _AddedDistYieldDic.Values)
            {
                if (Math.Abs(value - percent) <= VALVARIAPreDefineValue.TOL) return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the percent into the yields, keyed by its default string, keeping them in
        /// ascending order.
        /// </summary>
        protected void InsertValueInAddedYieldDic(Dictionary<string, double> yields, double percent)
        {
            string key = percent.ToString();
            if (yields.ContainsKey(key)) return;
            List<KeyValuePair<string, double>> ordered = yields.ToList();
            int index = ordered.FindIndex(p => p.Value > percent);
            if (index < 0) index = ordered.Count;
            ordered.Insert(index, new KeyValuePair<string, double>(key, percent));
            yields.Clear();
            foreach (KeyValuePair<string, double> pair in ordered)
            {
                yields.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Adds a typed percent to the shown yields, in order.
        /// </summary>
        protected void UpdateAddedDistillationPercentDic(string typedYield, double percent)
        {
            InsertValueInAddedYieldDic(_AddedDistYieldDic, percent);
        }

        /// <summary>
        /// The instance of the curve property with that curve type at that percent; made in the
        /// table when it has none.
        /// </summary>
        protected IValvariaPropertyInstance GetYieldPropertyInstance(IValvariaPropertiesForCutsTable table, string propertyName, string curveType, double percent)
        {
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstancesForProperty(propertyName))
            {
                if (instance.Parameter == null || instance.Parameter.VType == ValvariaValueType.vaf_UNKNOWN) continue;
                if (!string.Equals(instance.Method, curveType)) continue;
                if (Math.Abs(GetParameterInPercent(instance) - percent) <= VALVARIAPreDefineValue.TOL) return instance;
            }

            IValvariaPropertyInstance created = table.Properties.CreatePropertyInstance(propertyName);
            created.Method = curveType;
            SetParameterInPercent(created, percent);
            return created;
        }

        /// <summary>
        /// One row per shown yield: the percent, then the value at each cut of the curve instance
        /// matching the cut's basis and curve type, in that unit. The instances are noted in
        /// tempDic by percent and grid column; a yield without any instance keeps its percent in
        /// the row tag's CustomizedObject.
        /// </summary>
        protected void CreateRowForDistYield(Dictionary<int, string> basisDic, Dictionary<int, string> curveTypeDic,
            List<IValvariaPropertyInstance> list, Dictionary<double, Dictionary<int, IValvariaPropertyInstance>> tempDic, IValvariaUnitValue unit)
        {
            IValvariaPropertiesForCutsTable table = DistillationTable;
            if (table == null) return;
            List<IValvariaCutDescription> cuts = table.Cuts.Cuts.ToList();
            IValvariaUnitSet unitSet = GetCurrentUnitSet();

            foreach (double percent in _AddedDistYieldDic.Values.ToList())
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(percent);
                IValvariaPropertyInstance rowInstance = null;

                for (int i = 0; i < cuts.Count; i++)
                {
                    string basis = basisDic.ContainsKey(i) ? basisDic[i] : Localization.VALVARIABasicScreensResource.TextMassBasis;
                    string propertyName = string.Equals(basis, Localization.VALVARIABasicScreensResource.TextVolumeBasis) ? VolumeYieldPropertyName : MassYieldPropertyName;
                    string curveType = CurveType.DisplayTextToCurveType(curveTypeDic.ContainsKey(i) ? curveTypeDic[i] : Localization.VALVARIABasicScreensResource.TextTBP);

                    IValvariaPropertyInstance match = null;
                    foreach (IValvariaPropertyInstance pi in list)
                    {
                        if (pi.Property == null || !string.Equals(pi.Property.Name, propertyName)) continue;
                        if (!string.Equals(CurveType.DisplayTextToCurveType(CurveType.CurveTypeToDisplayText(pi.Method)), curveType)) continue;
                        if (Math.Abs(GetParameterInPercent(pi) - percent) > VALVARIAPreDefineValue.TOL) continue;
                        if (table[cuts[i], pi] == null) continue;
                        match = pi;
                        break;
                    }

                    object cellValue = null;
                    if (match != null)
                    {
                        IValvariaPropertyValue value = table[cuts[i], match];
                        if (value.VType != ValvariaValueType.vaf_UNKNOWN) cellValue = value.GetValueInUnits(unit);
                        if (!tempDic.ContainsKey(percent)) tempDic.Add(percent, new Dictionary<int, IValvariaPropertyInstance>());
                        tempDic[percent][i + 1] = match;
                        if (rowInstance == null) rowInstance = match;
                    }
                    record.DataColumns.Add(cellValue);
                }

                VALVARIADataTag tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.PPName,
                    PropertyInstance = rowInstance,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(rowInstance, unitSet),
                    UnitTable = UnitTable,
                    Source = VALVARIAGridDataSource.Case,
                    CustomizedObject = (rowInstance == null) ? (object)percent : null
                };
                if (tag.PropertyParameter != null) tag.PropertyParameter.Record = record;
                record.Tag = tag;
                RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// The instance's parameter in percent, converted from the case's parameter unit when
        /// that is not "%".
        /// </summary>
        protected double GetParameterInPercent(IValvariaPropertyInstance instance)
        {
            double value = instance.Parameter.ValueInCurrentUnits;
            IValvariaUnitValue percentUnit;
            IValvariaUnitValue currentUnit = GetParameterUnits(instance, out percentUnit);
            if (currentUnit == null || percentUnit == null) return value;
            return percentUnit.ConvertSIToThis(currentUnit.ConvertToSI(value));
        }

        /// <summary>
        /// Sets the instance's parameter to a percent, converted into the case's parameter unit
        /// when that is not "%".
        /// </summary>
        protected void SetParameterInPercent(IValvariaPropertyInstance instance, double percent)
        {
            IValvariaUnitValue percentUnit;
            IValvariaUnitValue currentUnit = GetParameterUnits(instance, out percentUnit);
            if (currentUnit == null || percentUnit == null)
                instance.Parameter.ValueInCurrentUnits = percent;
            else
                instance.Parameter.ValueInCurrentUnits = currentUnit.ConvertSIToThis(percentUnit.ConvertToSI(percent));
        }

        /// <summary>
        /// The case's unit of the instance's parameter, and the "%" unit of that dimension; null
        /// when the parameter is in "%" already or the units are not known.
        /// </summary>
        private IValvariaUnitValue GetParameterUnits(IValvariaPropertyInstance instance, out IValvariaUnitValue percentUnit)
        {
            percentUnit = null;
            IValvariaUnitSet unitSet = GetCurrentUnitSet();
            if (unitSet == null || instance.Property == null || UnitTable == null || string.IsNullOrEmpty(instance.Property.ParameterUnitDimensionName)) return null;
            IValvariaUnitValue currentUnit = unitSet.GetUnitValueForDimension(instance.Property.ParameterUnitDimensionName);
            if (currentUnit == null || string.Equals(currentUnit.Name, "%")) return null;
            IValvariaUnitDimension dimension = UnitTable.FindDimension(instance.Property.ParameterUnitDimensionName);
            percentUnit = (dimension == null) ? null : dimension.FindValue("%");
            return currentUnit;
        }

        #endregion

        #region Temperature unit

        /// <summary>
        /// The temperature unit of the cuts: the first cut's, else the case's.
        /// </summary>
        public IValvariaUnitValue GetLUTempUnit()
        {
            IValvariaPropertiesForCutsTable table = DistillationTable;
            if (table != null && table.Cuts.Length > 0 && table.Cuts[0].TemperatureUnit != null) return table.Cuts[0].TemperatureUnit;
            IValvariaUnitSet unitSet = GetCurrentUnitSet();
            return (unitSet == null) ? null : unitSet.GetUnitValueForDimension("Temperature");
        }

        /// <summary>
        /// The temperature property.
        /// </summary>
        public IValvariaProperty GetTemperatureProperty()
        {
            IValvariaPropertyList list = _container.Resolve<IValvariaPropertyList>();
            return list.Find("Temperature");
        }

        /// <summary>
        /// Shows every cut's temperatures in that unit; a null unit is ignored.
        /// </summary>
        public void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            IValvariaPropertiesForCutsTable table = DistillationTable;
            if (unit == null || table == null) return;
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                cut.TemperatureUnit = unit;
            }
        }

        #endregion

        #region Export

        /// <summary>
        /// Writes the table's columns (header, type, cut bounds in each cut's unit) and rows
        /// (values, row tags) into the table model.
        /// </summary>
        public void ExportTableModel(BindingDataTable table, TableModel model)
        {
            model.Type = Type;
            foreach (VALVARIADataField field in DataFields)
            {
                Column column = new Column();
                column.Header = field.Header;
                column.Type = (field.DefaultDataType == null) ? string.Empty : field.DefaultDataType.ToString();
                column.IsKey = false;
                column.IsVisible = true;
                VALVARIADataTag tag = field.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    column.Tag = new Tag() { Name = "ColTag" };
                    if (tag.DataType == VALVARIADataColumnType.PPName)
                    {
                        column.Field = tag.DataType.ToString();
                        column.IsKey = true;
                    }
                    else if (tag.CutDescription != null)
                    {
                        column.Tag.TagDatas.Add(new TagData() { Name = "Cut", DataName = "Upper", DataValue = GetBoundText(tag.CutDescription.UpperTemperature, tag.CutDescription.TemperatureUnit) });
                        column.Tag.TagDatas.Add(new TagData() { Name = "Cut", DataName = "Lower", DataValue = GetBoundText(tag.CutDescription.LowerTemperature, tag.CutDescription.TemperatureUnit) });
                    }
                }
                model.Columns.Add(column);
            }

            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                Row row = new Row();
                foreach (object item in record.DataColumns)
                {
                    row.RowData.Add((item == null) ? string.Empty : item.ToString());
                }
                row.RowTag = new Tag() { Name = "RowTag" };
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyParameter != null)
                {
                    row.RowTag.TagDatas.Add(new TagData() { Name = "PropertyParameter", DataName = "PropertyParameter", DataValue = tag.PropertyParameter.ExportJsonDataString() });
                }
                model.Rows.Add(row);
            }
        }

        /// <summary>
        /// The table as a JSON string: its type, columns (header, type, cut bounds) and rows
        /// (values, row tag).
        /// </summary>
        public string ExportTableToJson(BindingDataTable table)
        {
            TableModel model = new TableModel();
            ExportTableModel(table, model);
            System.Text.StringBuilder json = new System.Text.StringBuilder();
            json.Append("{\"Type\":").Append(JsonText(model.Type)).Append(",\"Columns\":[");
            for (int i = 0; i < model.Columns.Count; i++)
            {
                Column column = model.Columns[i];
                if (i > 0) json.Append(',');
                json.Append("{\"Header\":").Append(JsonText(System.Convert.ToString(column.Header))).Append(",\"Type\":").Append(JsonText(column.Type))
                    .Append(",\"IsKey\":").Append(column.IsKey ? "true" : "false").Append(",\"IsVisible\":").Append(column.IsVisible ? "true" : "false");
                if (!string.IsNullOrEmpty(column.Field)) json.Append(",\"field\":").Append(JsonText(column.Field));
                if (column.Tag != null) json.Append(",\"Tag\":").Append(TagToJson(column.Tag));
                json.Append('}');
            }
            json.Append("],\"Rows\":[");
            for (int i = 0; i < model.Rows.Count; i++)
            {
                Row row = model.Rows[i];
                if (i > 0) json.Append(',');
                json.Append("{\"RowData\":[").Append(string.Join(",", row.RowData.Select(JsonText))).Append(']');
                if (row.RowTag != null) json.Append(",\"RowTag\":").Append(TagToJson(row.RowTag));
                json.Append('}');
            }
            json.Append("]}");
            return json.ToString();
        }

        /// <summary>
        /// A cut bound as text in that unit; empty when the bound is not set.
        /// </summary>
        private static string GetBoundText(VALVARIATemperature bound, IValvariaUnitValue unit)
        {
            if (bound.VType == VALVARIATemperature.ValueType.Invalid) return string.Empty;
            return bound.GetValueInUnits(unit).ToString();
        }

        /// <summary>
        /// A tag as a JSON object.
        /// </summary>
        private static string TagToJson(Tag tag)
        {
            return "{\"Name\":" + JsonText(tag.Name) + ",\"TagDatas\":[" + string.Join(",", tag.TagDatas.Select(d =>
                "{\"Name\":" + JsonText(d.Name) + ",\"DataName\":" + JsonText(d.DataName) + ",\"DataValue\":" + JsonText(d.DataValue) + "}")) + "]}";
        }

        /// <summary>
        /// A text as a JSON string.
        /// </summary>
        private static string JsonText(string text)
        {
            return System.Text.Json.JsonSerializer.Serialize(text ?? string.Empty);
        }

        #endregion
    }
}
