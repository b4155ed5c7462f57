// Stand-in for the host's base of the view models that show a table of property values by cut
// (CutsTable): one row per property instance (its tag holds the instance and its parameter) and a
// last blank row for a new property; the property column (General), one column per cut
// (Temperature, its tag holds the cut) and the add-cut column (AddColumn). Edits of the records
// are written back to CutsTable; adding or removing cuts and properties changes CutsTable and
// rebuilds. Free of WPF types on the paths that build the records, so deriving view models stay
// testable; the table itself (grid columns) is made by CreateTable.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The base of the view models of a property-by-cut table.
    /// </summary>
    public class VALVARIAGridViewModel : VALVARIABasicViewModel, IValvariaPlotData
    {
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        private DataTable _table = null;
        private List<ValvariaDisplayContext> _dispContext = new List<ValvariaDisplayContext>();
        private List<VALVARIADataTag> _selectedProperties = new List<VALVARIADataTag>();
        private Microsoft.Practices.Composite.Events.IEventAggregator _subscribedAggregator = null;

        /// <summary>
        /// Raised after the table was made anew, so views can set up its columns again.
        /// </summary>
        public event EventHandler<EventArgs> RebuildDataTableEvent;

        #region Properties

        /// <summary>
        /// The program's unit table.
        /// </summary>
        public IValvariaUnitTable UnitTable { get; set; }

        /// <summary>
        /// The records the table shows.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }

        /// <summary>
        /// The columns of the table, before the grid makes them.
        /// </summary>
        public List<VALVARIADataField> DataFields
        {
            get { return _dataFields; }
            set
            {
                _dataFields = value ?? new List<VALVARIADataField>();
                OnPropertyChanged("DataFields");
            }
        }

        /// <summary>
        /// The table the grid shows; a new table lets go of the old one's records.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            set
            {
                if (_table != value)
                {
                    BindingDataTable oldTable = _table as BindingDataTable;
                    if (oldTable != null)
                    {
                        oldTable.ItemsSource = null;
                    }
                    _table = value;
                }
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The contexts the view model's data is shown in.
        /// </summary>
        public List<ValvariaDisplayContext> DispContext
        {
            get { return _dispContext; }
        }

        /// <summary>
        /// The property classes the property editor offers; null offers all.
        /// </summary>
        public List<ValvariaPropertyClass> PropFilter { get; set; }

        /// <summary>
        /// The tags of the property rows selected in the grid.
        /// </summary>
        public List<VALVARIADataTag> SelectedProperties
        {
            get { return _selectedProperties; }
        }

        /// <summary>
        /// Whether edits publish no assay change event.
        /// </summary>
        public bool IsSuppressAssayChangeEvent { get; set; }

        /// <summary>
        /// The case the table belongs to.
        /// </summary>
        public virtual IValvariaCase Case { get; set; }

        /// <summary>
        /// The table of property values by cut; the base has none.
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable CutsTable
        {
            get { return null; }
        }

        /// <summary>
        /// Whether the assay is characterized by molecular methods; the base has no assay.
        /// </summary>
        public virtual bool? IsMolecularMethod
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Whether the molecular characterization fine-tunes its profile; the base has no assay.
        /// </summary>
        public virtual bool? IsFineTune
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The molecular library chosen; the base has none.
        /// </summary>
        public virtual string SelectedMolecularLibrary
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Whether the molecular library can be changed; the base has no assay.
        /// </summary>
        public virtual bool? IsLibraryEnableEdit
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The molecular libraries to choose from; the base has none.
        /// </summary>
        public virtual string[] ListMolecularLibrary
        {
            get { return new string[0]; }
            set { }
        }

        #endregion

        #region Customization

        /// <summary>
        /// Whether the property is left out of the table; the base keeps every property.
        /// </summary>
        public virtual bool IsFilteredProperty(string propertyName)
        {
            return false;
        }

        /// <summary>
        /// Makes cells read-only after a build; the base leaves them as made.
        /// </summary>
        public virtual void SetGridReadOnlyProperty()
        {
        }

        /// <summary>
        /// Moves the table's cuts to a new unit set; the base has no cuts of its own.
        /// </summary>
        public virtual void UpdateCutUnit(string oldUnitSet, string newUnitSet)
        {
        }

        /// <summary>
        /// Reacts to a change of the properties an assay shows; the base does nothing.
        /// </summary>
        public virtual void OnHandleShowPropertyChangedEvent(VALVARIASingleAssayShowPropertyChangeEventArgs args)
        {
        }

        /// <summary>
        /// Tells the other views that a property was added or removed; the base has no assay.
        /// </summary>
        public virtual void PublishPropertyChangedEvent(bool bAdd)
        {
        }

        /// <summary>
        /// Whether the property of the tag is in the table already; the base knows none.
        /// </summary>
        public virtual bool IsDuplicateProperty(VALVARIADataTag tag)
        {
            return false;
        }

        #endregion

        #region Building

        /// <summary>
        /// Builds the records and the table from CutsTable.
        /// </summary>
        public override void BuildData()
        {
            RebuildRawData();
            Table = CreateTable();
            IsDirty = false;
            SetGridReadOnlyProperty();
            RaiseRebuildDataTable();
        }

        /// <summary>
        /// Makes the columns and the records from CutsTable, in the units of the case.
        /// </summary>
        public void RebuildRawData()
        {
            SubscribeShowPropertyChanged();

            RawData.Clear();
            List<VALVARIADataField> fields = new List<VALVARIADataField>();
            IValvariaPropertiesForCutsTable table = CutsTable;
            List<IValvariaCutDescription> cuts = new List<IValvariaCutDescription>();
            if (table != null)
            {
                cuts.AddRange(table.Cuts.Cuts);
            }

            fields.Add(new VALVARIADataField("[0]")
            {
                Header = "Property",
                DefaultDataType = DataRow.StringType,
                Width = GetColumnWidth(0, 200),
                Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.General },
                IsFrozen = true
            });
            for (int i = 0; i < cuts.Count; i++)
            {
                fields.Add(new VALVARIADataField("[" + (i + 1) + "]")
                {
                    Header = cuts[i].Name,
                    DefaultDataType = DataRow.DoubleType,
                    Width = GetColumnWidth(i + 1, 100),
                    Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Temperature, CutDescription = cuts[i] }
                });
            }
            fields.Add(new VALVARIADataField("[" + (cuts.Count + 1) + "]")
            {
                Header = string.Empty,
                DefaultDataType = DataRow.StringType,
                Width = GetColumnWidth(cuts.Count + 1, 60),
                Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.AddColumn },
                IsReadOnly = true
            });
            DataFields = fields;

            IValvariaUnitSet units = Case == null ? null : Case.CurrentUnits;
            if (table != null)
            {
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                {
                    if (instance == null || instance.Property == null || IsFilteredProperty(instance.Property.Name))
                    {
                        continue;
                    }

                    VALVARIADataRecord record = new VALVARIADataRecord();
                    VALVARIAPropertyParameter parameter = VALVARIAUtility.GetPropertyParameterFromInstance(instance, units);
                    parameter.Record = record;
                    string description = VALVARIAUtility.GetDescriptionStringFromParameter(parameter, units);
                    record.DataColumns.Add(string.IsNullOrEmpty(description) ? instance.Property.Name : description);
                    foreach (IValvariaCutDescription cut in cuts)
                    {
                        IValvariaPropertyValue value = table[cut, instance];
                        record.DataColumns.Add(IsKnown(value) ? (object)value.GetValueInUnits(VALVARIAUtility.GetDisplayUnitValue(instance, units)) : null);
                    }
                    record.DataColumns.Add(null);
                    record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PropertyData, PropertyInstance = instance, PropertyParameter = parameter, UnitTable = UnitTable, Case = Case };
                    RawData.DataRecords.Add(record);
                }
            }

            VALVARIADataRecord blank = new VALVARIADataRecord();
            for (int i = 0; i < fields.Count; i++)
            {
                blank.DataColumns.Add(null);
            }
            blank.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Empty, PropertyParameter = new VALVARIAPropertyParameter() { Record = blank }, UnitTable = UnitTable, Case = Case };
            RawData.DataRecords.Add(blank);
        }

        /// <summary>
        /// Makes the grid's table of DataFields over the records.
        /// </summary>
        public DataTable CreateTable()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            foreach (VALVARIADataField field in DataFields)
            {
                columns.Add(new VALVARIADataColumnWithSetting(field));
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = RawData.DataRecords;
            return table;
        }

        /// <summary>
        /// Tells the views that the table was made anew.
        /// </summary>
        public void RaiseRebuildDataTable()
        {
            EventHandler<EventArgs> handler = RebuildDataTableEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the records when they were not built yet (before an edit).
        /// </summary>
        public void UpdateDataWhenNeed()
        {
            if (DataFields.Count == 0)
            {
                RebuildRawData();
            }
        }

        /// <summary>
        /// Lets go of the table and the records.
        /// </summary>
        public override void ClearData()
        {
            Table = null;
            DataFields.Clear();
            RawData.Clear();
        }

        /// <summary>
        /// Lets go of the data and the events.
        /// </summary>
        public override void Clear()
        {
            ClearData();
            base.Clear();
            if (_subscribedAggregator != null)
            {
                _subscribedAggregator.GetEvent<VALVARIASingleAssayShowPropertyChangeEvent>().Unsubscribe(OnHandleShowPropertyChangedEvent);
                _subscribedAggregator = null;
            }
        }

        private void SubscribeShowPropertyChanged()
        {
            if (_subscribedAggregator == null && EventAggregator != null)
            {
                _subscribedAggregator = EventAggregator;
                _subscribedAggregator.GetEvent<VALVARIASingleAssayShowPropertyChangeEvent>().Subscribe(OnHandleShowPropertyChangedEvent);
            }
        }

        private double GetColumnWidth(int index, double defaultWidth)
        {
            double width;
            if (ColumnWidthSetting != null && ColumnWidthSetting.TryGetValue(index, out width))
            {
                return width;
            }
            return defaultWidth;
        }

        private static bool IsKnown(IValvariaPropertyValue value)
        {
            return value != null && value.VType != ValvariaValueType.None && value.VType != ValvariaValueType.vaf_UNKNOWN;
        }

        #endregion

        #region Edits

        /// <summary>
        /// Writes an edited value (record sender, property "[i]") to CutsTable: a number sets the
        /// value in the unit it is shown in, an empty cell clears it. Edits of other cells are
        /// left alone.
        /// </summary>
        public virtual void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (record == null || e == null || table == null || string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            int index;
            if (!int.TryParse(e.PropertyName.Trim('[', ']'), out index) || index < 0 || index >= DataFields.Count)
            {
                return;
            }

            if (index == 0)
            {
                ApplyPropertyParameter(record, table);
                return;
            }

            VALVARIADataTag columnTag = DataFields[index].Tag as VALVARIADataTag;
            VALVARIADataTag rowTag = record.Tag as VALVARIADataTag;
            if (columnTag == null || columnTag.CutDescription == null || rowTag == null || rowTag.PropertyInstance == null)
            {
                return;
            }

            object cell = record[index];
            double number;
            IValvariaPropertyValue value = table[columnTag.CutDescription, rowTag.PropertyInstance];
            if (cell == null || (cell is string && string.IsNullOrWhiteSpace((string)cell)))
            {
                if (value != null)
                {
                    value.VType = ValvariaValueType.vaf_UNKNOWN;
                }
            }
            else if (TryGetNumber(cell, out number))
            {
                if (value == null)
                {
                    value = table.CreateAt(columnTag.CutDescription, rowTag.PropertyInstance);
                }
                value.SetValueInUnits(number, VALVARIAUtility.GetDisplayUnitValue(rowTag.PropertyInstance, GetCurrentUnitSet()));
                value.VType = ValvariaValueType.vaf_REAL;
            }
            else
            {
                return;
            }

            IsDirty = true;
            PublishChangeEvent();
        }

        /// <summary>
        /// The cell as a number: a double as it is, other values by their text in the current
        /// culture; false when the text is no number.
        /// </summary>
        private static bool TryGetNumber(object cell, out double number)
        {
            if (cell is double)
            {
                number = (double)cell;
                return true;
            }
            return double.TryParse(Convert.ToString(cell, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out number);
        }

        /// <summary>
        /// Applies the parameter set on a record's property cell: on the blank row it adds the
        /// property to CutsTable (unless IsDuplicateProperty finds it there already), on a
        /// property row it takes over the chosen unit and parameter; then rebuilds.
        /// </summary>
        private void ApplyPropertyParameter(VALVARIADataRecord record, IValvariaPropertiesForCutsTable table)
        {
            VALVARIADataTag rowTag = record.Tag as VALVARIADataTag;
            VALVARIAPropertyParameter parameter = rowTag == null ? null : rowTag.PropertyParameter;
            if (parameter == null || string.IsNullOrEmpty(parameter.PropertyName))
            {
                return;
            }

            IValvariaPropertyInstance instance = rowTag.PropertyInstance;
            if (instance == null)
            {
                if (IsDuplicateProperty(rowTag))
                {
                    return;
                }
                instance = string.IsNullOrEmpty(parameter.Method)
                    ? table.Properties.CreatePropertyInstance(parameter.PropertyName)
                    : table.Properties.CreatePropertyInstance(parameter.PropertyName, parameter.Method);
                if (instance == null)
                {
                    return;
                }
            }

            IValvariaUnitValue unit = FindUnit(parameter.DimensionName, parameter.UnitValue);
            if (unit != null)
            {
                instance.UnitValue = unit;
            }
            if (parameter.ParameterValue.HasValue && instance.Parameter != null)
            {
                IValvariaUnitValue parameterUnit = FindUnit(parameter.ParameterUnit, parameter.ParameterUnitValue);
                if (parameterUnit == null)
                {
                    instance.Parameter.ValueSI = parameter.ParameterValue.Value;
                }
                else
                {
                    instance.Parameter.SetValueInUnits(parameter.ParameterValue.Value, parameterUnit);
                }
            }
            RebuildAfterEdit();
        }

        private IValvariaUnitValue FindUnit(string dimensionName, string unitName)
        {
            if (UnitTable == null || string.IsNullOrEmpty(dimensionName) || string.IsNullOrEmpty(unitName))
            {
                return null;
            }
            IValvariaUnitDimension dimension = UnitTable.FindDimension(dimensionName);
            return dimension == null ? null : dimension.FindValue(unitName);
        }

        /// <summary>
        /// Adds a cut of the typed name and bounds to CutsTable and rebuilds.
        /// </summary>
        public void AddCutInRawData(VALVARIACutData cutdata)
        {
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (cutdata == null || table == null)
            {
                return;
            }

            IValvariaUnitValue unit = GetLUTempUnit();
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = cutdata.CutName;
            // Bounds not typed yet (or no number) are left unset, to be given in the cut's header.
            double lower = GetTemperatureSI(cutdata.LowerTemplerature, unit);
            double upper = GetTemperatureSI(cutdata.UpperTemperature, unit);
            if (!double.IsNaN(lower))
            {
                cut.LowerTemperature.ValueSI = lower;
            }
            if (!double.IsNaN(upper))
            {
                cut.UpperTemperature.ValueSI = upper;
            }
            if (unit != null)
            {
                cut.TemperatureUnit = unit;
            }
            RebuildAfterEdit();
        }

        /// <summary>
        /// Removes the cut of the grid column from CutsTable and rebuilds.
        /// </summary>
        public void RemoveCutFromRawData(int colIndex)
        {
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (table == null || colIndex < 0 || colIndex >= DataFields.Count)
            {
                return;
            }

            VALVARIADataTag tag = DataFields[colIndex].Tag as VALVARIADataTag;
            if (tag == null || tag.CutDescription == null)
            {
                return;
            }
            table.Cuts.RemoveCut(tag.CutDescription);
            RebuildAfterEdit();
        }

        /// <summary>
        /// Removes the property of the grid row from CutsTable and rebuilds.
        /// </summary>
        public void RemoveProperty(int rowindex)
        {
            if (rowindex < 0 || rowindex >= RawData.DataRecords.Count)
            {
                return;
            }
            VALVARIADataTag tag = RawData.DataRecords[rowindex].Tag as VALVARIADataTag;
            if (tag != null && tag.PropertyInstance != null)
            {
                RemoveProperty(tag.PropertyInstance);
            }
        }

        /// <summary>
        /// Removes the property instance from CutsTable and rebuilds.
        /// </summary>
        public void RemoveProperty(IValvariaPropertyInstance instance)
        {
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (table == null || instance == null)
            {
                return;
            }
            table.Properties.RemovePropertyInstance(instance);
            RebuildAfterEdit();
        }

        /// <summary>
        /// Shows the changed name or bounds of a cut: rebuilds and tells the other views.
        /// </summary>
        public virtual void UpdateCutData(IValvariaCutDescription cut)
        {
            RebuildAfterEdit();
        }

        /// <summary>
        /// Tells the other views that the assay's data changed, unless that is suppressed.
        /// </summary>
        public virtual void PublishChangeEvent()
        {
            if (IsSuppressAssayChangeEvent || EventAggregator == null || Parent == null)
            {
                return;
            }
            IValvariaAssay assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null)
            {
                return;
            }
            IValvariaCase aCase = Case;
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Data, new List<Guid>() { assay.uuid }, aCase == null ? Guid.Empty : aCase.uuid));
        }

        private void RebuildAfterEdit()
        {
            IsDirty = true;
            BuildData();
            PublishChangeEvent();
        }

        #endregion

        #region Units and properties

        /// <summary>
        /// The temperature unit of the cut bounds: the first cut's, else the case's current one.
        /// </summary>
        public IValvariaUnitValue GetLUTempUnit()
        {
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (table != null && table.Cuts.Length > 0 && table.Cuts[0].TemperatureUnit != null)
            {
                return table.Cuts[0].TemperatureUnit;
            }
            return VALVARIAUtility.GetCurrentUnitFromCase(Case, "Temperature");
        }

        /// <summary>
        /// The SI value of a typed cut bound in the unit: the IBP / FBP markers for those words,
        /// NaN for text that is no number.
        /// </summary>
        private static double GetTemperatureSI(string text, IValvariaUnitValue unit)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (string.Equals(trimmed, "IBP", StringComparison.OrdinalIgnoreCase))
            {
                return VALVARIAPreDefineValue.IBP;
            }
            if (string.Equals(trimmed, "FBP", StringComparison.OrdinalIgnoreCase))
            {
                return VALVARIAPreDefineValue.FBP;
            }
            double value;
            if (!double.TryParse(trimmed, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return double.NaN;
            }
            VALVARIATemperature temperature = new VALVARIATemperature();
            if (unit == null)
            {
                temperature.ValueSI = value;
            }
            else
            {
                temperature.SetValueInUnits(value, unit);
            }
            return temperature.ValueSI;
        }

        /// <summary>
        /// Shows the cut bounds in another temperature unit.
        /// </summary>
        public void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            IValvariaPropertiesForCutsTable table = CutsTable;
            if (table == null || unit == null)
            {
                return;
            }
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                cut.TemperatureUnit = unit;
            }
        }

        /// <summary>
        /// The program's Temperature property.
        /// </summary>
        public IValvariaProperty GetTemperatureProperty()
        {
            return UnityContainer.Resolve<IValvariaPropertyList>().Find("Temperature");
        }

        /// <summary>
        /// The case's current unit set, or null without a case.
        /// </summary>
        public override IValvariaUnitSet GetCurrentUnitSet()
        {
            IValvariaCase aCase = Case;
            return aCase == null ? null : aCase.CurrentUnits;
        }

        /// <summary>
        /// The program's property groups.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            return UnityContainer.Resolve<IValvariaPropertyList>().GroupList.Groups;
        }

        #endregion

        #region Export

        /// <summary>
        /// The table as JSON: Type, the columns (with a hidden key column last) and the rows (with
        /// their key last).
        /// </summary>
        public string ExportTableToJson(BindingDataTable table)
        {
            TableModel model = new TableModel();
            ExportTableModel(table, model);
            Column key = new Column() { Header = "ID", Type = typeof(string).ToString(), IsKey = true, IsVisible = false };
            model.Columns.Add(key);
            for (int i = 0; i < model.Rows.Count; i++)
            {
                model.Rows[i].RowData.Add(i.ToString(CultureInfo.InvariantCulture));
            }
            return model.ExportToJsonString();
        }

        /// <summary>
        /// Fills the model with the columns of DataFields and the records' values as text.
        /// </summary>
        public void ExportTableModel(BindingDataTable table, TableModel model)
        {
            if (model == null)
            {
                return;
            }
            model.Type = Type;
            foreach (VALVARIADataField field in DataFields)
            {
                model.Columns.Add(new Column() { Header = field.Header, Type = field.DefaultDataType == null ? typeof(string).ToString() : field.DefaultDataType.ToString(), IsKey = false, IsVisible = true });
            }
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                Row row = new Row();
                foreach (object cell in record.DataColumns)
                {
                    row.RowData.Add(cell == null ? string.Empty : Convert.ToString(cell, CultureInfo.InvariantCulture));
                }
                model.Rows.Add(row);
            }
        }

        #endregion

        #region IValvariaPlotData

        /// <summary>
        /// The object the plots show: the parent's data object.
        /// </summary>
        public virtual object GetPlotDataObject()
        {
            return Parent == null ? null : Parent.GetDataObject();
        }

        /// <summary>
        /// The plots offered for the data; the base offers none.
        /// </summary>
        public virtual ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> GetPlotItems()
        {
            return new ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem>();
        }

        /// <summary>
        /// Data attached to the plots; the base has none.
        /// </summary>
        public virtual IEnumerable<object> GetPlotAttachedData()
        {
            return new List<object>();
        }

        #endregion
    }
}
