/*
 * Shows each assay property as a grid row with a single choice among the bulk options Cut, Both
 * and Bulk. Column 0 holds the read-only property name, and columns 1 to 3 hold one boolean per
 * option. BuildData fills RawData from the assay's PropertyBulkOptions, binds a new table to it,
 * and sets each option header's check state. Setting a cell to true writes that option into the
 * property-options dictionary and clears the row's other option cells. Checking a header sets that
 * column true in every row. An assay change event for this assay rebuilds everything.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    class VALVARIAPropertyMatchSettingViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Members

        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Column indexes also serve as binding paths ("[0]", "[1]" and so on) and as keys into
        /// ColumnWidthSetting.
        /// </summary>
        private readonly int _propertyColumnIndex = 0;
        private readonly int _optionsColumnStartIndex = 1;
        /// <summary>
        /// The array order fixes the option column order: Cut at index 1, Both at 2, Bulk at 3.
        /// Records are built in the same order.
        /// </summary>
        private readonly BulkOption[] _options = new BulkOption[]
        {
            BulkOption.Cut,
            BulkOption.Both,
            BulkOption.Bulk,
        };

        private DataTable _table = null;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the VALVARIAPropertyMatchSettingViewModel class.
        /// </summary>
        public VALVARIAPropertyMatchSettingViewModel()
        {
            Type = nameof(VALVARIAPropertyMatchSettingViewModel);

            // The handler is attached once to the initial collection. BuildRawData clears and
            // refills that same instance instead of replacing it.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Properties

        protected IValvariaAssay Assay
        {
            get
            {
                // Null when either parent is missing or the grandparent's data object is not an
                // IValvariaAssay.
                return Parent?.Parent?.GetDataObject() as IValvariaAssay;
            }
        }

        protected Dictionary<string, BulkOption> PropertyOptions
        {
            // With no assay or no PropertyBulkOptions, this returns a fresh empty dictionary.
            // Lookups then fail and writes are discarded.
            get
            {
                var result = new Dictionary<string, BulkOption>();
                if (Assay?.PropertyBulkOptions != null)
                {
                    result = Assay.PropertyBulkOptions.PropertyOptions;
                }
                return result;
            }
        }

        protected List<string> OrderedProperties
        {
            get
            {
                var result = new List<string>();
                if (Assay?.PropertyBulkOptions != null)
                {
                    // Null or empty names are removed here, so they never produce a row.
                    result = Assay.PropertyBulkOptions.OrderedProperties().Where(s => !string.IsNullOrEmpty(s)).ToList();
                }
                return result;
            }
        }

        public DataTable Table
        {
            get
            {
                return _table;
            }

            private set
            {
                // Clear existing data.
                var bindingTable = _table as BindingDataTable;
                // When the old table is bound to a VALVARIADataCollection, that collection is
                // emptied before the new table replaces it.
                if (_table != null && bindingTable != null && bindingTable.ItemsSource is VALVARIADataCollection)
                {
                    var rawData = bindingTable.ItemsSource as VALVARIADataCollection;

                    rawData.Clear();
                    rawData = null;
                }

                _table = value;

                // Raising the notification lets the bound view pick up the new table.
                OnPropertyChanged(nameof(Table));
            }
        }

        protected VALVARIADataCollection RawData
        {
            get 
            {
                return _rawData; 
            }

            private set
            {
                _rawData = value;

                OnPropertyChanged(nameof(RawData));
            }
        }

        protected ControlTemplate OptionColumnControlTemplate
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        public override void BuildData()
        {
            // Table must be assigned first, because FormatAllOptionColumn reads Table.Columns and
            // Table.Rows.
            Table = BuildBindingData();

            FormatAllOptionColumn();
        }

        #region Data Table

        private DataTable BuildBindingData()
        {
            
            var table = new BindingDataTable(CreateBindingFields());

            // Records are rebuilt before binding, so the new table sees the current assay options.
            BuildRawData();
            table.ItemsSource = RawData.DataRecords;
            
            return table;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            var result = new List<BindingDataColumn>();

            // property column.
            result.Add(BuildPropertyColumn());
            // option columns.
            result.AddRange(BuildOptionsColumns());

            return result;
        }

        private VALVARIADataColumnWithSetting BuildPropertyColumn()
        {
            // Uses the saved width for column 0 if there is one, otherwise 180.
            var width = GetColumnWidth(_propertyColumnIndex) == null ? 180 : GetColumnWidth(_propertyColumnIndex).Value;

            // tag: identify column properties.
            var tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Basic,
            };

            // build column.
            return new VALVARIADataColumnWithSetting(string.Format("[{0}]", _propertyColumnIndex))
            {
                Header = VALVARIABasicScreensResource.PropertyMatchSettingGridColumnHeaderProperty,
                DefaultDataType = DataRow.StringType,
                Width = width,
                Tag = tag,
                BindingMode = BindingMode.TwoWay,
                IsReadOnly = true,
            };
        }

        private List<VALVARIADataColumnWithSetting> BuildOptionsColumns()
        {
            var result = new List<VALVARIADataColumnWithSetting>();

            // build column.
            var columnIndex = 0;
            foreach (var option in _options)
            {
                var index = _optionsColumnStartIndex + columnIndex;
                // Option columns default to 60 wide when no width is saved for their index.
                var width = GetColumnWidth(index) == null ? 60 : GetColumnWidth(index).Value;

                // tag: identify column properties.
                var tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.ColumnOption,
                    CustomizedObject = option.ToString(),
                };

                var column = new VALVARIADataColumnWithSetting(String.Format("[{0}]", index))
                {
                    Header = GetDisplayTextFromBulkOptionEnum(option),
                    DefaultDataType = DataRow.BooleanType,
                    Width = width,
                    Tag = tag,
                    BindingMode = BindingMode.TwoWay,
                    NormalTemplate = OptionColumnControlTemplate,
                };
                // Checking this column's header sets every row's cell to true.
                column.PropertyChanged += Column_PropertyChanged;

                result.Add(column);

                columnIndex++;
            }

            return result;
        }

        private void BuildRawData()
        {
            RawData.Clear();

            foreach (var property in OrderedProperties)
            {
                var record = BuildDataRecord(property);
                if (record != null)
                {
                    RawData.DataRecords.Add(record);
                }
            }
        }

        private VALVARIADataRecord BuildDataRecord(string property)
        {
            // Properties with no entry in PropertyOptions get no record and no row.
            if (!string.IsNullOrEmpty(property) && PropertyOptions.ContainsKey(property))
            {
                var record = new VALVARIADataRecord();
                // Record layout: the name, then one bool per option. For example, a property set
                // to Both gives [name, false, true, false].
                record.DataColumns.Add(property);
                // rest columns.
                foreach (var option in _options)
                {
                    record.DataColumns.Add((PropertyOptions[property] == option));
                }
                return record;
            }
            return null;
        }

        private void FormatAllOptionColumn()
        {
            foreach (DataColumn column in Table.Columns)
            {
                FormatOptionColumn(column);
            }
        }

        private void FormatOptionColumn(DataColumn dataColumn)
        {
            // Only option columns carry the header check state. The property column is left alone.
            if (IsOptionColumn(dataColumn) && (dataColumn as VALVARIADataColumnWithSetting) != null)
            {
                (dataColumn as VALVARIADataColumnWithSetting).IsChecked = IsOptionColumnChecked(dataColumn);
            }
        }

        void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to a checked state of true acts here. Unchecking a header changes no
            // cells.
            if (e.PropertyName.Equals("IsChecked") && (sender as VALVARIADataColumnWithSetting) != null && (sender as VALVARIADataColumnWithSetting).IsChecked != null && (sender as VALVARIADataColumnWithSetting).IsChecked.Value)
            {
                var dataColumn = sender as VALVARIADataColumnWithSetting;
                foreach (DataRow row in Table.Rows)
                {
                    row[dataColumn].Value = true;
                }
            }
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only record changes that carry the new value are handled.
            if ((sender as VALVARIADataRecord) == null) return;
            else if ((e as PropertyChangedWithValueEventArgs) == null) return;

            // A negative index means the property name does not refer to a column, so nothing is
            // done.
            var columnIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (columnIndex < 0) return;

            if ((e as PropertyChangedWithValueEventArgs).NewValue is bool)
            {
                var newValue = (bool)(e as PropertyChangedWithValueEventArgs).NewValue;
                // A true value writes the option to the dictionary first and then clears the row's
                // other options. False values, including those cleared values, change no data and
                // only refresh the header.
                if (newValue)
                {
                    UpdateEngineData(sender as VALVARIADataRecord, columnIndex);
                    UpdateCurrentRecord(sender as VALVARIADataRecord, columnIndex);
                }
            }
            else
            {
                // Non-boolean values, such as the property name, skip the header refresh.
                return;
            }

            // Recomputes the header check for the column that changed, so it reflects whether all
            // rows now hold true.
            FormatOptionColumn(Table.Columns[columnIndex]);
        }

        private void UpdateEngineData(VALVARIADataRecord record, int columnIndex)
        {
            UpdatePropertyOptions(GetPropertyFromRecord(record), GetBulkOptionStringFromColumn(columnIndex));
        }

        private void UpdateCurrentRecord(VALVARIADataRecord record, int currentColumnIndex)
        {
            for(var i = 0; i < Table.Columns.Count; i++)
            {
                // Skipping the current column keeps exactly that option true in the row.
                if (IsOptionColumn(i) && i != currentColumnIndex)
                {
                    record[i] = false;
                }
            }
        }

        #endregion

        #region Conversion

        private string GetPropertyFromRecord(VALVARIADataRecord record)
        {
            if (record != null && record[_propertyColumnIndex] is string)
            {
                return record[_propertyColumnIndex] as string;
            }
            // An empty name fails the ContainsKey check in UpdatePropertyOptions, so nothing is
            // written.
            return string.Empty;
        }

        private string GetBulkOptionStringFromColumn(int columnIndex)
        {
            var tag = VALVARIAGridCellHelp.GetTagFromColumn(Table.Columns[columnIndex]);
            if (tag != null && tag.CustomizedObject is string)
            {
                return tag.CustomizedObject as string;
            }
            return string.Empty;
        }

        private void UpdatePropertyOptions(string property, string option)
        {
            BulkOption optionEnum;
            // Nothing is written if the text does not parse as a BulkOption or the property has no
            // entry.
            if (Enum.TryParse(option, out optionEnum) && PropertyOptions.ContainsKey(property))
            {
                PropertyOptions[property] = optionEnum;
            }
        }

        #endregion

        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                // Lets the view ask whether a column is an option column. The answer goes into
                // result.Result, and the result is left untouched if the parameter is not a
                // DataColumn.
                case "IsOptionColumn":
                    {
                        var result = args as VALVARIACommandGeneralResult;
                        if (result != null && result.Parameter is DataColumn)
                        {
                            result.Result = IsOptionColumn(result.Parameter as DataColumn);
                        }
                        break;
                    }
                case "SetControlTemplate":
                    {
                        // A null or non-template argument leaves the current template as it is.
                        // Command names not listed here are ignored.
                        var template = args as ControlTemplate;
                        if (template != null)
                        {
                            OptionColumnControlTemplate = template;
                        }
                        break;
                    }
            }
        }

        #region Setting

        private double? GetColumnWidth(int columnIndex)
        {
            // Null when no width settings exist or none is saved for this index. Callers then use
            // their own default.
            double? result = null;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(columnIndex))
            {
                result = ColumnWidthSetting[columnIndex];
            }
            return result;
        }

        #endregion

        #region Convert

        private string GetDisplayTextFromBulkOptionEnum(BulkOption option)
        {
            var result = string.Empty;
            // Matches on the enum name. An option not listed here gets an empty header.
            switch (option.ToString())
            {
                case "Cut":
                    result = VALVARIABasicScreensResource.TextBulkOptionCut;
                    break;
                case "Bulk":
                    result = VALVARIABasicScreensResource.TextBulkOptionBulk;
                    break;
                case "Both":
                    result = VALVARIABasicScreensResource.TextBulkOptionBoth;
                    break;
            }
            return result;
        }

        #endregion

        #endregion

        #region Assisting Methods

        #region Test Column

        private bool IsOptionColumn(DataColumn column)
        {
            var tag = VALVARIAGridCellHelp.GetTagFromColumn(column);
            // Option columns are recognized by the ColumnOption data type in their tag, not by
            // their position.
            if (tag != null && tag.DataType == VALVARIADataColumnType.ColumnOption)
            {
                return true;
            }
            return false;
        }

        private bool IsOptionColumn(int columnIndex)
        {
            return IsOptionColumn(Table.Columns[columnIndex]);
        }

        #endregion

        #region Get Option Column Value

        private bool? IsOptionColumnChecked(DataColumn column)
        {
            // Yields true only when every row's cell is true, otherwise false. It never returns
            // null.
            if (IsOptionColumnAllChecked(column))
                return true;
            else
                return false;
        }

        private List<bool?> GetOptionColumnValues(DataColumn column)
        {
            var values = new List<bool?>();
            if (IsOptionColumn(column))
            {
                foreach (DataRow row in Table.Rows)
                {
                     // Missing or non-boolean cells are recorded as null, which counts as not
                     // checked.
                     if (row[column] != null && row[column].Value is bool)
                    {
                        values.Add((bool)row[column].Value);
                    }
                     else
                    {
                        values.Add(null);
                    }
                }
            }
            return values;
        }

        private bool IsOptionColumnAllChecked(DataColumn column)
        {
            var values = GetOptionColumnValues(column);
            // An empty table has no values, so its header is shown unchecked.
            if (values.Count == 0)
            {
                return false;
            }
            else
            {
                var isAllChecked = true;
                foreach (var value in values)
                {
                    if (value == null || value == false)
                    {
                        isAllChecked = false;
                        break;
                    }
                }
                return isAllChecked;
            }
        }

        private bool IsOptionColumnAllUnChecked(DataColumn column)
        {
            // True only when there is at least one row and every cell is false. A null cell makes
            // the result false.
            var values = GetOptionColumnValues(column);
            if (values.Count == 0)
            {
                return false;
            }
            else
            {
                var isAllUnChecked = true;
                foreach (var value in values)
                {
                    if (value == null || value == true)
                    {
                        isAllUnChecked = false;
                        break;
                    }
                }
                return isAllUnChecked;
            }
        }

        #endregion

        #endregion

        #region Events
        
        #region Communication
        
        /// <summary>
        /// Unity sets this property on resolve because of the Dependency attribute.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                // Setting the same instance again does nothing, so the handler is never subscribed
                // twice to one aggregator. A new aggregator takes over the subscription from the
                // old one.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                    {
                        UnregisterEvents(_eventAggregator);
                    }

                    _eventAggregator = value;
                    
                    if (_eventAggregator != null)
                    {
                        RegisterEvents(_eventAggregator);
                    }
                }
            }
        }

        private void RegisterEvents(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnAssayChanged);
        }

        private void UnregisterEvents(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);                                          
        }

        private void OnAssayChanged(VALVARIAAssayChangeEventArgs args)
        {
            // Rebuilds only when this assay's id is among the changed ones and the change is a
            // property match setting change.
            if (args.AssaysID.Contains(Assay.uuid) && args.ChangedType == VALVARIAAssayChangedType.PropertyMatchSetting)
            {
                BuildData();
            }
        }
        #endregion

        #region Property Change Notify

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string property)
        {
            // Handlers receive this view model as sender and the name of the property that
            // changed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #endregion
    }
}
