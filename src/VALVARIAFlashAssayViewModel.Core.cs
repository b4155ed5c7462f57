using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The core of the flash assay view model: the assay and case it works on, the three tables
    /// (bulk values, distillation type, distillation yields) with the records behind them, the
    /// backup of the flash data and the building of the tables from the assay's flash data.
    /// Bulk records hold [name, old value, new value]; distillation records hold [yield %, old
    /// temperature, new temperature]; the distillation type record holds [label, basis].
    /// </summary>
    public partial class VALVARIAFlashAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Fields
        private readonly IValvariaAssay _assay;
        private readonly IValvariaCase _case;
        private IEventAggregator _eventAggregator;
        private IValvariaUnitTable _unitTable;
        private bool _canRunRecharacterize;

        private DataTable _bulkPropertyTable;
        private DataTable _distillationTypeTable;
        private DataTable _distillationTable;
        private readonly VALVARIADataCollection _bulkPropertyRawData = new VALVARIADataCollection();
        private readonly VALVARIADataCollection _distillationTypeRawData = new VALVARIADataCollection();
        private readonly VALVARIADataCollection _distillationRawData = new VALVARIADataCollection();

        /// <summary>
        /// The first cut of each flash table and its values by instance (in the instance's unit,
        /// SI without one; null for no value), as they were before the user's edits.
        /// </summary>
        private IValvariaCutDescription _backupFlashBulkTableCut;
        private IValvariaCutDescription _backupFlashDistillationTableCut;
        private readonly Dictionary<IValvariaPropertyInstance, double?> _backupFlashBulkTableData = new Dictionary<IValvariaPropertyInstance, double?>();
        private readonly Dictionary<IValvariaPropertyInstance, double?> _backupFlashDistillationTableData = new Dictionary<IValvariaPropertyInstance, double?>();

        /// <summary>
        /// The yields (in %) of the distillation rows, keyed by the text the row carries in its
        /// tag's CustomizedObject.
        /// </summary>
        private readonly Dictionary<string, double> _AddedDistYieldDic = new Dictionary<string, double>();

        /// <summary>
        /// Set when an edit reached the assay's flash bulk or distillation table.
        /// </summary>
        private bool _BulkTableChanged = false;
        private bool _DistillationTableChanged = false;

        /// <summary>
        /// The value columns of the bulk and distillation records.
        /// </summary>
        private readonly int _oldValueCol = 1;
        private readonly int _newValueCol = 2;

        /// <summary>
        /// The marker of the last, empty distillation row where a new yield is typed.
        /// </summary>
        private const string AddRowMarker = "ADD";
        #endregion

        #region Constructor
        /// <summary>
        /// A flash view model of the assay in the case. The flash data are backed up at once, so
        /// that Cancel can restore them after the user's edits.
        /// </summary>
        public VALVARIAFlashAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator, IValvariaAssay assay, IValvariaCase valvariaCase)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIAFlashAssayViewModel";
            Name = "Flash Assay";
            _assay = assay;
            _case = valvariaCase;
            if (_container != null && _container.IsRegistered<IValvariaUnitTable>())
                _unitTable = _container.Resolve<IValvariaUnitTable>();

            BulkPropertyRawData.PropertyChanged += BulkPropertyRawData_PropertyChanged;
            DistillationRawData.PropertyChanged += DistillationRawData_PropertyChanged;

            if (Assay != null && Assay.FlashAssay != null)
            {
                BackupFlashAssayData();
                _canRunRecharacterize = CanRecharacterizeWithFlashAssay();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The assay whose flash data are edited.
        /// </summary>
        public IValvariaAssay Assay
        {
            get { return _assay; }
        }

        /// <summary>
        /// The case of the assay; its current units show the values.
        /// </summary>
        public IValvariaCase Case
        {
            get { return _case; }
        }

        /// <summary>
        /// The units the property instances are copied with.
        /// </summary>
        public IValvariaUnitTable UnitTable
        {
            get { return _unitTable; }
            set { _unitTable = value; }
        }

        /// <summary>
        /// Whether the flash data allow a recharacterization (see CanRecharacterizeWithFlashAssay).
        /// </summary>
        public bool CanRunRecharacterize
        {
            get { return _canRunRecharacterize; }
            set
            {
                if (_canRunRecharacterize != value)
                {
                    _canRunRecharacterize = value;
                    OnPropertyChanged("CanRunRecharacterize");
                }
            }
        }

        /// <summary>
        /// The bulk value grid's table.
        /// </summary>
        public DataTable BulkPropertyTable
        {
            get
            {
                if (_bulkPropertyTable == null)
                    _bulkPropertyTable = CreateBulkPropertyTable();
                return _bulkPropertyTable;
            }
            set
            {
                _bulkPropertyTable = value;
                OnPropertyChanged("BulkPropertyTable");
            }
        }

        /// <summary>
        /// The distillation type grid's table.
        /// </summary>
        public DataTable DistillationTypeTable
        {
            get
            {
                if (_distillationTypeTable == null)
                    _distillationTypeTable = CreateDistillationTypeTable();
                return _distillationTypeTable;
            }
            set
            {
                _distillationTypeTable = value;
                OnPropertyChanged("DistillationTypeTable");
            }
        }

        /// <summary>
        /// The distillation yield grid's table.
        /// </summary>
        public DataTable DistillationTable
        {
            get
            {
                if (_distillationTable == null)
                    _distillationTable = CreateDistillationTable();
                return _distillationTable;
            }
            set
            {
                _distillationTable = value;
                OnPropertyChanged("DistillationTable");
            }
        }

        /// <summary>
        /// The records behind the bulk value table: [name, old value, new value].
        /// </summary>
        public VALVARIADataCollection BulkPropertyRawData
        {
            get { return _bulkPropertyRawData; }
        }

        /// <summary>
        /// The record behind the distillation type table: [label, basis].
        /// </summary>
        public VALVARIADataCollection DistillationTypeRawData
        {
            get { return _distillationTypeRawData; }
        }

        /// <summary>
        /// The records behind the distillation table: [yield %, old temperature, new temperature].
        /// </summary>
        public VALVARIADataCollection DistillationRawData
        {
            get { return _distillationRawData; }
        }
        #endregion

        #region Build
        /// <summary>
        /// Builds the three tables.
        /// </summary>
        public override void BuildData()
        {
            BuildBulkPropertyData();
            BuildDistillationTypeData();
            BuildDistillationData();
        }

        /// <summary>
        /// Builds the bulk table's records and then the grid rows' read-only state and masks: the
        /// name and old value are read-only, the blank last row only takes a property name.
        /// </summary>
        public void BuildBulkPropertyData()
        {
            BuildBindingData_BulkProperty();
            int columnCount = BulkPropertyTable.Columns.Count;
            foreach (DataRow row in BulkPropertyTable.Rows)
            {
                VALVARIADataRecord record = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
                bool blank = tag == null || tag.DataType == VALVARIADataColumnType.Blank;
                for (int i = 0; i < columnCount; i++)
                {
                    row[i].IsReadOnly = blank ? i != 0 : i != _newValueCol;
                    if (!blank && i > 0 && tag.PropertyInstance != null && tag.PropertyInstance.Property != null)
                        row[i].Mask = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
                }
            }
        }

        /// <summary>
        /// Builds the distillation type table's record; only the basis cell is editable.
        /// </summary>
        public void BuildDistillationTypeData()
        {
            BuildBindingData_DistillationType();
            foreach (DataRow row in DistillationTypeTable.Rows)
            {
                row[0].IsReadOnly = true;
                row[1].IsReadOnly = false;
                row[1].ItemsSource = new List<string>() { VALVARIABasicScreensResource.TextMassBasis, VALVARIABasicScreensResource.TextVolumeBasis };
            }
        }

        /// <summary>
        /// Builds the distillation table's records; the yield of a listed row and the old
        /// temperature are read-only, the last row only takes a new yield.
        /// </summary>
        public void BuildDistillationData()
        {
            BuildBindingData_Distillation();
            foreach (DataRow row in DistillationTable.Rows)
            {
                VALVARIADataRecord record = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
                bool addRow = tag != null && tag.CustomizedObject != null && string.Equals(AddRowMarker, tag.CustomizedObject.ToString());
                row[0].IsReadOnly = !addRow;
                row[_oldValueCol].IsReadOnly = true;
                row[_newValueCol].IsReadOnly = addRow;
                if (tag != null)
                    row[0].Tag = tag;
                (row as BindingDataRow).IsNewlyAdded = addRow;
            }
        }

        /// <summary>
        /// Rebuilds the bulk records from the flash bulk table's instances (the cut yields and the
        /// properties the flash view filters out are left out), with a blank last row to add a
        /// property. The bulk table (made when first read) shows them.
        /// </summary>
        public void BuildBindingData_BulkProperty()
        {
            BulkPropertyRawData.PropertyChanged -= BulkPropertyRawData_PropertyChanged;
            BulkPropertyRawData.Clear();

            IValvariaPropertiesForCutsTable bulkTable = Assay.FlashAssay.BulkTable;
            IValvariaCutDescription cut = GetOrCreateFlashCut(bulkTable);
            List<IValvariaPropertyInstance> instances = bulkTable.Properties.PropertyInstances
                .Where(pi => pi.Property != null && !IsFilteredPropertyForFlash(pi.Property.Name)).ToList();
            Dictionary<string, double?> oldValues = GetOldBulkValue(instances);

            foreach (IValvariaPropertyInstance inst in instances)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(inst.Property.Name);
                record.DataColumns.Add(oldValues.ContainsKey(inst.Description) ? oldValues[inst.Description] : null);
                record.DataColumns.Add(GetValueInShownUnit(bulkTable[cut, inst], inst));
                VALVARIADataTag tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.Added_Property,
                    PropertyInstance = inst,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(inst, Case.CurrentUnits),
                    Case = Case
                };
                tag.PropertyParameter.Record = record;
                record.Tag = tag;
                BulkPropertyRawData.DataRecords.Add(record);
            }

            VALVARIADataRecord blank = new VALVARIADataRecord();
            blank.DataColumns.Add(null);
            blank.DataColumns.Add(null);
            blank.DataColumns.Add(null);
            blank.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Blank,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits),
                Case = Case
            };
            (blank.Tag as VALVARIADataTag).PropertyParameter.Record = blank;
            blank.PropertyChanged += BulkTableBlankrow_PropertyChanged;
            BulkPropertyRawData.DataRecords.Add(blank);

            BulkPropertyRawData.PropertyChanged += BulkPropertyRawData_PropertyChanged;
            CanRunRecharacterize = CanRecharacterizeWithFlashAssay();
        }

        /// <summary>
        /// Rebuilds the distillation type record: the basis of the flash distillation points,
        /// volume when the flash table holds volume points only, mass otherwise.
        /// </summary>
        public void BuildBindingData_DistillationType()
        {
            DistillationTypeRawData.Clear();
            IValvariaPropertyInstanceList properties = Assay.FlashAssay.DistillationTable.Properties;
            bool volume = properties.PropertyInstancesForProperty(VolumeDistillationProperty).Any()
                && !properties.PropertyInstancesForProperty(MassDistillationProperty).Any();

            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add(VALVARIABasicScreensResource.TextBasis);
            record.DataColumns.Add(volume ? VALVARIABasicScreensResource.TextVolumeBasis : VALVARIABasicScreensResource.TextMassBasis);
            record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Type, Case = Case };
            DistillationTypeRawData.DataRecords.Add(record);

        }

        /// <summary>
        /// Rebuilds the distillation records: one per yield of the flash distillation points (and
        /// yields added since), in rising order, with the old temperature from the assay's whole
        /// crude data and the new one from the flash data, then the "ADD" row. The distillation
        /// table (made when first read) shows them.
        /// </summary>
        public void BuildBindingData_Distillation()
        {
            DistillationRawData.PropertyChanged -= DistillationRawData_PropertyChanged;
            DistillationRawData.Clear();

            IValvariaPropertiesForCutsTable distTable = Assay.FlashAssay.DistillationTable;
            IValvariaCutDescription cut = GetOrCreateFlashCut(distTable);
            foreach (IValvariaPropertyInstance pi in distTable.Properties.PropertyInstances)
            {
                if (pi.Property == null || !IsDistillationProperty(pi.Property.Name))
                    continue;
                double yield = pi.Parameter.ValueInCurrentUnits;
                if (!_AddedDistYieldDic.Values.Any(v => Math.Abs(v - yield) < VALVARIAPreDefineValue.TOL))
                    _AddedDistYieldDic[YieldKey(yield)] = yield;
            }

            string propertyName = GetDistillationPropertyName();
            foreach (KeyValuePair<string, double> entry in _AddedDistYieldDic.Where(kv => !kv.Key.StartsWith(AddRowMarker)).OrderBy(kv => kv.Value).ToList())
            {
                IValvariaPropertyInstance inst = FindYieldInstance(distTable, propertyName, entry.Value);
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(entry.Value);
                record.DataColumns.Add(GetOldDistillationValue(propertyName, entry.Value));
                record.DataColumns.Add(inst == null ? null : GetValueInShownUnit(distTable[cut, inst], inst));
                VALVARIADataTag tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.Value,
                    PropertyInstance = inst,
                    PropertyParameter = new VALVARIAPropertyParameter() { PropertyName = propertyName, DimensionName = "Temperature", ParameterValue = entry.Value },
                    CustomizedObject = entry.Key,
                    Case = Case
                };
                tag.PropertyParameter.Record = record;
                record.Tag = tag;
                DistillationRawData.DataRecords.Add(record);
            }
            DistillationRawData.DataRecords.Add(CreateAddDistillationRecord());

            DistillationRawData.PropertyChanged += DistillationRawData_PropertyChanged;
        }

        private VALVARIADataRecord CreateAddDistillationRecord()
        {
            VALVARIADataRecord add = new VALVARIADataRecord();
            add.DataColumns.Add(null);
            add.DataColumns.Add(null);
            add.DataColumns.Add(null);
            add.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Value,
                PropertyParameter = new VALVARIAPropertyParameter() { DimensionName = "Temperature" },
                CustomizedObject = AddRowMarker,
                Case = Case
            };
            (add.Tag as VALVARIADataTag).PropertyParameter.Record = add;
            return add;
        }

        /// <summary>
        /// The bulk table over the bulk records: property, old value, new value. The records are
        /// rebuilt in place, so the table made once keeps showing them.
        /// </summary>
        private DataTable CreateBulkPropertyTable()
        {
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                CreateColumn(0, VALVARIABasicScreensResource.TextPropertyName, DataRow.StringType, VALVARIADataColumnType.PropertyName),
                CreateColumn(_oldValueCol, VALVARIABasicScreensResource.TextFlashOldValue, DataRow.DoubleType, null),
                CreateColumn(_newValueCol, VALVARIABasicScreensResource.TextFlashNewValue, DataRow.DoubleType, VALVARIADataColumnType.PropertyValue)
            });
            table.ItemsSource = BulkPropertyRawData.DataRecords;
            return table;
        }

        /// <summary>
        /// The distillation type table over its record: label, basis.
        /// </summary>
        private DataTable CreateDistillationTypeTable()
        {
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                CreateColumn(0, VALVARIABasicScreensResource.TextDistillationType, DataRow.StringType, VALVARIADataColumnType.PropertyName),
                CreateColumn(1, VALVARIABasicScreensResource.TextBasis, DataRow.StringType, VALVARIADataColumnType.Type)
            });
            table.ItemsSource = DistillationTypeRawData.DataRecords;
            return table;
        }

        /// <summary>
        /// The distillation table over the distillation records: yield, old and new temperature.
        /// </summary>
        private DataTable CreateDistillationTable()
        {
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                CreateColumn(0, VALVARIABasicScreensResource.TextDistillationPercent, DataRow.DoubleType, VALVARIADataColumnType.Type),
                CreateColumn(_oldValueCol, VALVARIABasicScreensResource.TextFlashOldValue, DataRow.DoubleType, null),
                CreateColumn(_newValueCol, VALVARIABasicScreensResource.TextFlashNewValue, DataRow.DoubleType, VALVARIADataColumnType.Value)
            });
            table.ItemsSource = DistillationRawData.DataRecords;
            return table;
        }

        private static BindingDataColumn CreateColumn(int index, string header, Type dataType, VALVARIADataColumnType? columnType)
        {
            BindingDataColumn column = new BindingDataColumn("[" + index + "]");
            column.Header = header;
            column.DefaultDataType = dataType;
            if (columnType.HasValue)
                column.Tag = new VALVARIADataTag() { DataType = columnType.Value };
            return column;
        }
        #endregion

        #region Edits
        /// <summary>
        /// A changed bulk cell reaches the assay: a changed name or unit (column 0) updates the
        /// row's instance, a changed new value (column 2) the flash bulk table. The blank row is
        /// handled by BulkTableBlankrow_PropertyChanged.
        /// </summary>
        public void BulkPropertyRawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (record == null)
                return;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null || tag.DataType == VALVARIADataColumnType.Blank || tag.PropertyInstance == null)
                return;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (index == 0)
            {
                UpdateBulkPropertyInstance(tag);
                _BulkTableChanged = true;
            }
            else if (index == _newValueCol)
            {
                UpdateBulkData(index, record);
                _BulkTableChanged = true;
            }
        }

        /// <summary>
        /// A yield typed into the "ADD" row becomes a distillation row of its own (its key the
        /// yield's text) and a new "ADD" row follows; a yield already listed is refused.
        /// </summary>
        private void DistillationRawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
            if (tag == null || tag.CustomizedObject == null || !string.Equals(AddRowMarker, tag.CustomizedObject.ToString()))
                return;
            if (VALVARIAUtility.GetDataIndexFromString(e.PropertyName) != 0 || record[0] == null)
                return;
            double yield;
            if (!double.TryParse(record[0].ToString(), out yield) || yield < 0 || yield > 100)
                return;
            if (_AddedDistYieldDic.Values.Any(v => Math.Abs(v - yield) < VALVARIAPreDefineValue.TOL))
                return;

            string key = YieldKey(yield);
            _AddedDistYieldDic[key] = yield;
            tag.CustomizedObject = key;
            tag.PropertyParameter.PropertyName = GetDistillationPropertyName();
            tag.PropertyParameter.ParameterValue = yield;
            record[_oldValueCol] = GetOldDistillationValue(tag.PropertyParameter.PropertyName, yield);
            DistillationRawData.DataRecords.Add(CreateAddDistillationRecord());
        }

        /// <summary>
        /// Writes the distillation row at that position into the flash distillation table: the
        /// point of the chosen basis at the row's yield gets the row's new temperature as a
        /// measured value (an empty cell removes the value); a point of the other basis at that
        /// yield is removed.
        /// </summary>
        public void UpdateDistillationData(int index)
        {
            if (index < 0 || index >= DistillationRawData.DataRecords.Count)
                return;
            VALVARIADataRecord record = DistillationRawData.DataRecords[index];
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            double yield;
            if (tag == null || record[0] == null || !double.TryParse(record[0].ToString(), out yield))
                return;

            IValvariaPropertiesForCutsTable distTable = Assay.FlashAssay.DistillationTable;
            IValvariaCutDescription cut = GetOrCreateFlashCut(distTable);
            string propertyName = GetDistillationPropertyName();
            string otherName = string.Equals(propertyName, MassDistillationProperty) ? VolumeDistillationProperty : MassDistillationProperty;
            IValvariaPropertyInstance other = FindYieldInstance(distTable, otherName, yield);
            if (other != null)
                distTable.Properties.RemovePropertyInstance(other);

            IValvariaPropertyInstance inst = FindYieldInstance(distTable, propertyName, yield);
            double newValue;
            object cell = record[_newValueCol];
            if (cell == null || string.IsNullOrEmpty(cell.ToString()) || !double.TryParse(cell.ToString(), out newValue))
            {
                if (inst != null)
                    distTable[cut, inst] = null;
            }
            else
            {
                if (inst == null)
                {
                    inst = distTable.Properties.CreatePropertyInstance(propertyName);
                    inst.Parameter.ValueInCurrentUnits = yield;
                }
                IValvariaPropertyValue pv = distTable[cut, inst] ?? distTable.CreateAt(cut, inst);
                IValvariaUnitValue unit = GetShownUnit(inst);
                if (unit != null)
                    pv.SetValueInUnits(newValue, unit);
                else
                    pv.ValueSI = newValue;
                pv.VType = ValvariaValueType.Measured;
            }
            tag.PropertyInstance = inst;
            _DistillationTableChanged = true;
            CanRunRecharacterize = CanRecharacterizeWithFlashAssay();
        }
        #endregion

        #region Helpers
        private const string MassDistillationProperty = "Distillation Mass @ X Pct";
        private const string VolumeDistillationProperty = "Distillation Vol @ X Pct";

        private static bool IsDistillationProperty(string name)
        {
            return string.Equals(name, MassDistillationProperty) || string.Equals(name, VolumeDistillationProperty);
        }

        private static string YieldKey(double yield)
        {
            return yield.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The distillation property of the basis in the distillation type record: volume for
        /// the volume basis, mass otherwise.
        /// </summary>
        private string GetDistillationPropertyName()
        {
            if (DistillationTypeRawData.DataRecords.Count > 0 && DistillationTypeRawData.DataRecords[0].DataColumns.Count > 1
                && DistillationTypeRawData.DataRecords[0][1] != null
                && string.Equals(DistillationTypeRawData.DataRecords[0][1].ToString(), VALVARIABasicScreensResource.TextVolumeBasis))
                return VolumeDistillationProperty;
            if (DistillationTypeRawData.DataRecords.Count == 0 && Assay.FlashAssay.DistillationTable.Properties.PropertyInstancesForProperty(VolumeDistillationProperty).Any()
                && !Assay.FlashAssay.DistillationTable.Properties.PropertyInstancesForProperty(MassDistillationProperty).Any())
                return VolumeDistillationProperty;
            return MassDistillationProperty;
        }

        private static IValvariaPropertyInstance FindYieldInstance(IValvariaPropertiesForCutsTable table, string propertyName, double yield)
        {
            return table.Properties.PropertyInstancesForProperty(propertyName)
                .FirstOrDefault(pi => Math.Abs(pi.Parameter.ValueInCurrentUnits - yield) < 0.0001);
        }

        /// <summary>
        /// The unit a value of the instance is shown and typed in: its own unit, else the case's
        /// current unit of its dimension (temperature for the distillation points), else none (SI).
        /// </summary>
        private IValvariaUnitValue GetShownUnit(IValvariaPropertyInstance inst)
        {
            if (inst.UnitValue != null)
                return inst.UnitValue;
            string dimension = inst.Property == null ? null : inst.Property.UnitDimensionName;
            if (string.IsNullOrEmpty(dimension) && inst.Property != null && IsDistillationProperty(inst.Property.Name))
                dimension = "Temperature";
            if (string.IsNullOrEmpty(dimension) || Case == null || Case.CurrentUnits == null)
                return null;
            return Case.CurrentUnits.GetUnitValueForDimension(dimension);
        }

        private object GetValueInShownUnit(IValvariaPropertyValue pv, IValvariaPropertyInstance inst)
        {
            if (pv == null || pv.VType == ValvariaValueType.Empty)
                return null;
            IValvariaUnitValue unit = GetShownUnit(inst);
            return unit != null ? pv.GetValueInUnits(unit) : pv.ValueSI;
        }

        /// <summary>
        /// The temperature at the yield of the distillation property in the assay's whole crude
        /// data, in the shown unit; null without one.
        /// </summary>
        private double? GetOldDistillationValue(string propertyName, double yield)
        {
            IValvariaPropertiesForCutsTable merged = Assay.MergedRawData;
            if (merged == null || merged.Properties == null)
                return null;
            IValvariaCutDescription cut = GetWholeCrudeCut(merged);
            if (cut == null)
                return null;
            IValvariaPropertyInstance inst = FindYieldInstance(merged, propertyName, yield);
            if (inst == null)
                return null;
            return GetValueInShownUnit(merged[cut, inst], inst) as double?;
        }

        /// <summary>
        /// The first cut of a flash table; a table without one gets the whole crude cut (IBP to
        /// FBP) the flash data stand on.
        /// </summary>
        private static IValvariaCutDescription GetOrCreateFlashCut(IValvariaPropertiesForCutsTable table)
        {
            if (table.Cuts.Cuts != null && table.Cuts.Cuts.Any())
                return table.Cuts.Cuts.First();
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            cut.Name = "Whole Crude";
            cut.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
            cut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
            return cut;
        }

        /// <summary>
        /// The table's whole crude cut (from IBP to FBP), or null.
        /// </summary>
        public IValvariaCutDescription GetWholeCrudeCut(IValvariaPropertiesForCutsTable table)
        {
            if (table == null || table.Cuts == null || table.Cuts.Cuts == null)
                return null;
            return table.Cuts.Cuts.FirstOrDefault(c => VALVARIAUtility.IsWholeCrudeCut(c));
        }

        /// <summary>
        /// The property groups offered by the unit popup: those holding a property the flash view
        /// shows.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            List<IValvariaPropertyGroup> groups = new List<IValvariaPropertyGroup>();
            IValvariaPropertyList list = _container.Resolve<IValvariaPropertyList>();
            if (list == null || list.GroupList == null)
                return groups;
            foreach (IValvariaPropertyGroup group in list.GroupList.Groups)
            {
                if (group.Properties.Any(p => !IsFilteredPropertyForFlash(p.Name)))
                    groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// The properties the bulk grid's property picker offers for its blank row, by group:
        /// those the flash view shows.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> available = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            foreach (IValvariaPropertyGroup group in GetPropertyGroup())
                available[group] = group.Properties.Where(p => !IsFilteredPropertyForFlash(p.Name)).ToList();
            return available;
        }

        /// <summary>
        /// The flash data as table models, for the export: the bulk values, then the
        /// distillation points with the basis as the model's first row tag.
        /// </summary>
        public List<TableModel> GetFlashAssay()
        {
            BuildBindingData_BulkProperty();
            BuildBindingData_DistillationType();
            BuildBindingData_Distillation();

            TableModel bulk = new TableModel();
            ExportBulkPropertyTable(BulkPropertyTable as BindingDataTable, bulk);
            TableModel distillation = new TableModel();
            ExportDistillationTable(DistillationTable as BindingDataTable, distillation);
            BelneLia.TorroRex.UI.Infrastructure.Tag basis = new BelneLia.TorroRex.UI.Infrastructure.Tag();
            basis.Name = "DistillationType";
            basis.TagDatas.Add(new TagData() { Name = "Basis", DataName = "Basis", DataValue = Convert.ToString(DistillationTypeRawData.DataRecords[0][1]) });
            distillation.Tag = basis;
            return new List<TableModel>() { bulk, distillation };
        }

        /// <summary>
        /// Drops the records, tables and backup; the view model is not used afterwards.
        /// </summary>
        public void Clear()
        {
            BulkPropertyRawData.PropertyChanged -= BulkPropertyRawData_PropertyChanged;
            DistillationRawData.PropertyChanged -= DistillationRawData_PropertyChanged;
            BulkPropertyRawData.Clear();
            DistillationTypeRawData.Clear();
            DistillationRawData.Clear();
            _backupFlashBulkTableData.Clear();
            _backupFlashDistillationTableData.Clear();
            _AddedDistYieldDic.Clear();
            _bulkPropertyTable = null;
            _distillationTypeTable = null;
            _distillationTable = null;
            EventAggregator = null;
        }
        #endregion
    }
}
