namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Unity;
    using DataTable = BelneLia.TorroRex.GridControls.DataTable;
    using DataRow = BelneLia.TorroRex.GridControls.DataRow;

    /// <summary>
    /// View model for the GC distillation ratio table data
    /// </summary>
    public class AFAMGCDistRatioViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Event aggregator
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Assay
        /// </summary>
        private IValvariaAssay _assay = null;
        /// <summary>
        /// Raw DGC Table Data
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Data field of adjusted GC table data
        /// </summary>
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        /// <summary>
        /// The table that is used to display
        /// </summary>
        private DataTable _table = null;

        /// <summary>
        /// Initializes a new instance of the AFAMGCDistRatioViewModel class.
        /// </summary>
        public AFAMGCDistRatioViewModel()
        {
            this.Type = "AFAMGCDistRatioViewModel";
            // Edits to records in RawData arrive at RawData_PropertyChanged, which writes the
            // Value column back to the assay.
            this.RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the Assay
        /// </summary>
        public IValvariaAssay Assay
        {
            get
            {
                return this._assay;
            }

            set
            {
                this._assay = value;
                this.OnPropertyChanged("Assay");
            }
        }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return this._eventAggregator;
            }

            set
            {
                if (this._eventAggregator != value)
                {
                    this._eventAggregator = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Raw Table
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VALVARIADataCollection RawData
        {
            get
            {
                return this._rawData;
            }

            private set
            {
                this._rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Gets the TableFieldObservableCollection type.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private List<VALVARIADataField> DataFields
        {
            get
            {
                return this._dataFields;
            }

            set
            {
                this._dataFields = value;
                this.OnPropertyChanged("DataFields");
            }
        }

        /// <summary>
        /// Generate data fields
        /// </summary>
        /// <returns>The list of data fields</returns>
        private List<VALVARIADataField> GenerateDataFields()
        {
            // Column keys are "[0]" and "[1]". Index 0 is the read-only Name string and index 1 is
            // the editable Value double. FormatTable and RawData_PropertyChanged both rely on
            // Value being index 1.
            var tableFieldCol = new List<VALVARIADataField>();
            int index = 0;
            string header = "Name";
            var field = new VALVARIADataField("[" + index.ToString() + "]")
            {
                Header = header,
                DefaultDataType = DataRow.StringType,
                Width = 200.0,
                IsReadOnly = true
            };
            tableFieldCol.Add(field);
            index = 1;
            header = "Value";
            field = new VALVARIADataField("[" + index.ToString() + "]")
            {
                Header = header,
                DefaultDataType = DataRow.DoubleType,
                Width = 100.0,
                CellContentHorizontalAlignment = HorizontalAlignment.Right
            };
            tableFieldCol.Add(field);
            return tableFieldCol;
        }

        /// <summary>
        /// Generate Data Rows
        /// </summary>
        private void GenerateDataRows()
        {
            // The rows are cleared first, so a null assay leaves an empty table instead of the
            // previous assay's rows.
            this.RawData.Clear();
            if (this.Assay == null) return;
            // The defaults set which names appear, and stored ratios overwrite only names the
            // defaults already hold. Stored names missing from the defaults are dropped. For
            // example, defaults {A:0.5, B:0.3} with stored {B:0.8, C:0.1} give the rows A 0.5 and
            // B 0.8.
            var gcDistRatioDict = this.Assay.AdvSetting.GetDefaultGCDistRatio();
            if (gcDistRatioDict == null) return;

            foreach (var editName in this.Assay.AdvSetting.GCDistRatio.Keys)
            {
                if (gcDistRatioDict.ContainsKey(editName))
                {
                    gcDistRatioDict[editName] = this.Assay.AdvSetting.GCDistRatio[editName];
                }
            }

            foreach (var item in gcDistRatioDict.Keys)
            {
                // Each record holds the name at index 0 and the ratio at index 1, matching the
                // field order.
                VALVARIADataRecord dataRecord = new VALVARIADataRecord();
                dataRecord.DataColumns.Add(item);
                dataRecord.DataColumns.Add(gcDistRatioDict[item]);
                this.RawData.DataRecords.Add(dataRecord);
            }
        }
        #endregion

        /// <summary>
        /// Rebuild the RawData property.
        /// </summary>
        private void RebuildRawData()
        {
            // The fields are regenerated before the rows, because CreateBindingFields reads
            // DataFields right after this call.
            this.DataFields = this.GenerateDataFields();
            this.GenerateDataRows();
        }

        #region INotifyPropertyChanged interface implementation

        /// <summary>
        /// Event handler for the PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Delegate the PropertyChanged event to subscriber.
        /// </summary>
        /// <param name="property">Property name.</param>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #region table bindings
        /// <summary>
        /// Gets or sets the table that is used to display
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                // Before the swap, the outgoing binding table is detached from its items source,
                // that source is cleared if it is an VALVARIADataCollection, and the table is reset.
                if (this._table != value)
                {
                    var bindingTable = this._table as BindingDataTable;
                    if (bindingTable != null)
                    {
                        var dataSource = bindingTable.ItemsSource as VALVARIADataCollection;
                        bindingTable.ItemsSource = null;
                        if (dataSource != null) dataSource.Clear();
                        bindingTable.Reset();
                    }
                    this._table = value;
                }
                // The change is raised even when the same table is assigned, so the view still
                // rebinds.
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Create the collection of binding data fields showing on the table
        /// </summary>
        /// <returns>The collection of binding data fields</returns>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            //Create binding data fields
            List<BindingDataColumn> bindingFields = new List<BindingDataColumn>();
            foreach (VALVARIADataField field in this.DataFields)
            {
                VALVARIADataColumnWithSetting bindingField = new VALVARIADataColumnWithSetting(field);
                bindingFields.Add(bindingField);
            }
            return bindingFields;
        }

        /// <summary>
        /// Build the binding data table.
        /// </summary>
        /// <returns>The binding data table</returns>
        private DataTable BuildBindingData()
        {
            // This must run before the binding fields are created and before ItemsSource is set,
            // since both read the regenerated fields and records.
            this.RebuildRawData();

            var table = new BindingDataTable(this.CreateBindingFields());
            table.ItemsSource = null;
            // The records are bound before FormatTable runs, because formatting walks table.Rows.
            table.ItemsSource = this.RawData.DataRecords;
            this.FormatTable(table);

            return table;
        }

        /// <summary>
        /// Format the table by making all cells of column 1 bold and blue.
        /// </summary>
        /// <param name="table">The table to format</param>
        private void FormatTable(BindingDataTable table)
        {
            // Only column 1 (Value) is styled, and the Name column keeps the default look. An
            // empty table is skipped.
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    table.Rows[i][1].FontStyle = FontStyles.Normal;
                    table.Rows[i][1].FontWeight = FontWeights.Bold;
                    table.Rows[i][1].Foreground = Brushes.Blue;
                }
            }
        }
        #endregion

        /// <summary>
        /// See <see cref="VALVARIABasicViewModel.BuildData"/>
        /// </summary>
        public override void BuildData()
        {
            // Every call rebuilds the fields, rows and table from the current assay.
            this.Table = this.BuildBindingData();
        }

        /// <summary>
        /// Only edits to the Value column are written back, keyed by the name in column 0. Property
        /// names that give a negative index are ignored. Edits are also ignored when no assay is
        /// set.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord data = sender as VALVARIADataRecord;
            VALVARIADataTag dataTag = data.Tag as VALVARIADataTag;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);

            if (index < 0) return;

            if (this.Assay == null) return;

            if (index == 1) //Column "Value"
            {
                // A value that is not a double becomes null here, so nothing is written to the
                // assay.
                double? value = data[1] as double?;
                if (value == null) return;
                this.Assay.AdvSetting.SetGCDistRatio(data[0].ToString(), value.Value);
            }
        }

        /// <summary>
        /// See <see cref="VALVARIABasicViewModel.SetDataObject"/>
        /// </summary>
        public override void SetDataObject(object data)
        {
            // Data that is not an IValvariaAssay sets Assay to null, so the next build shows an empty
            // table.
            this.Assay = data as IValvariaAssay;
        }

        /// <summary>
        /// See <see cref="VALVARIABasicViewModel.GetDataObject"/>
        /// </summary>
        public override object GetDataObject()
        {
            return this.Assay;
        }
    }
}
