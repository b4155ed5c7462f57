/*
 * Shows an assay's validation errors as a three-column read-only grid and exports the same data as
 * JSON or as a TableModel. BuildData calls RebuildRawData, which regenerates the column
 * definitions and splits each assay error string at '@' into a record. BuildBindingData then wraps
 * those records in a BindingDataTable, and SetIconToCell adds priority icons to the first column.
 * RawData, DataFields and Table are state shared by building, exporting and clearing, and both
 * exports read RawData and DataFields rather than the grid cells. The constructor subscribes to
 * assay change events, and Clear unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonImages;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself, with its own PropertyChanged event and
    /// OnPropertyChanged helper.
    /// </summary>
    internal class VALVARIACharacterizationValidationViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Used to subscribe to VALVARIAAssayChangeEvent in the constructor and to unsubscribe in
        /// Clear, with the same OnAssayChanged handler so the unsubscribe matches.
        /// </summary>
        protected IEventAggregator _eventAggregator;
        /// <summary>
        /// Cleared and refilled in place by GenerateDataRows and ClearData; the private RawData
        /// setter is the only path that replaces it and raises a notification.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        #endregion Fields

        #region Constructors
        public VALVARIACharacterizationValidationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _container = container;

            Type = "VALVARIACharacterizationValidationViewModel";

            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>()
                .Subscribe(OnAssayChanged);
        }


        /// <summary>
        /// Rebuilds only when the screen is open, the event lists the parent's assay uuid, and the
        /// change type is Items. For example, an Items change for IDs {A, B} under assay B
        /// rebuilds, while a change of any other type for B does nothing.
        /// </summary>
        void OnAssayChanged(VALVARIAAssayChangeEventArgs args)
        {
            if (!this.ScreenOpened)
                return;
            // The assay is read from the parent's data object each time rather than from the Assay
            // property.
            var assay = this.Parent.GetDataObject() as IValvariaAssay;
            if (args.AssaysID.Contains(assay.uuid) && args.ChangedType == VALVARIAAssayChangedType.Items)
            {
                BuildData();
            }
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Always resolved from the parent chain through VALVARIAUtility.GetParentCase; the setter
        /// discards any assigned value.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {
            }
        }

        public IValvariaAssay Assay { get; set; }

        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }

            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        #endregion Properties

        #region Dependency Properties
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                if (_table != value)
                {
                    // Replacing the table detaches the old grid from its item source, and also
                    // clears that source when it is a VALVARIADataCollection.
                    var oldtable = _table as BindingDataTable;
                    if (oldtable != null)
                    {
                        var oldsource = oldtable.ItemsSource as VALVARIADataCollection;
                        oldtable.ItemsSource = null;
                        if (oldsource != null)
                            oldsource.Clear();
                    }

                    _table = value;
                }
                // Raised even when the same value is assigned, for example null twice in a row, so
                // bindings are notified on every assignment.
                this.OnPropertyChanged("Table");
            }
        }
        #endregion Dependency Properties

        #region Implement Methods
        /// <summary>
        /// Order matters: SetIconToCell reads Table.Columns and Table.Rows, so the new table must
        /// be assigned first.
        /// </summary>
        public override void BuildData()
        {
            Table = BuildBindingData();

            SetIconToCell();
        }
        #endregion Implement Methods

        #region Methods
        /// <summary>
        /// RebuildRawData must run first because CreateBindingFields reads DataFields, which it
        /// repopulates. The table's rows come from RawData.DataRecords.
        /// </summary>
        public DataTable BuildBindingData()
        {
            this.RebuildRawData();
            
            BindingDataTable bindingTable = new BindingDataTable(CreateBindingFields());
            bindingTable.ItemsSource = this.RawData.DataRecords;

            return bindingTable;
        }
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected List<VALVARIADataField> DataFields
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
        /// Makes one VALVARIADataColumnWithSetting per entry in DataFields, in the same order; an
        /// empty DataFields gives a table with no columns.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();

            foreach (VALVARIADataField field in DataFields)
            {
                VALVARIADataColumnWithSetting col = new VALVARIADataColumnWithSetting(field);
                columns.Add(col);
            }

            return columns;
        }

        /// <summary>
        /// The three fields bind by index paths "[0]", "[1]" and "[2]" to the positions that
        /// GenerateDataRows fills in each record's DataColumns. All are read-only, and only the
        /// first (priority, width 100) is frozen; description is 600 wide and the third, unheaded
        /// column is 80.
        /// </summary>
        private List<VALVARIADataField> GenerateDataFields()
        {
            List<VALVARIADataField> fields = new List<VALVARIADataField>();

            var col = new VALVARIADataField("[0]")
            {
                Header = VALVARIABasicScreensResource.Text_Priority,
                DefaultDataType = DataRow.StringType,
                Width = 100,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true,
                IsReadOnly = true
            };
            fields.Add(col);

            var col1 = new VALVARIADataField("[1]")
            {
                Header = VALVARIABasicScreensResource.Text_AssayCtrl_Description,
                DefaultDataType = DataRow.StringType,
                Width = 600,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = true
            };
            fields.Add(col1);

            var col2 = new VALVARIADataField("[2]")
            {
                Header = string.Empty,
                DefaultDataType = DataRow.StringType,
                Width = 80,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = true
            };
            fields.Add(col2);

            return fields;
        }

        /// <summary>
        /// Clears existing records first, so repeated rebuilds replace rows instead of appending
        /// duplicates.
        /// </summary>
        private void GenerateDataRows()
        {
            this.RawData.Clear();
            var assay = this.Parent.GetDataObject() as IValvariaAssay;

            var validationresult = assay.Errors;
            foreach (var sValidationResult in validationresult)
            {
                // Each error is expected as "priority@description". "Warning@Missing cut" splits
                // into two parts and becomes a row; "no separator" (one part) and "a@b@c" (three
                // parts) are skipped.
                string[] sList = sValidationResult.Split('@');
                if (sList.Count() != 2)
                {
                    continue;
                }

                var priority = sList[0];
                var validation = sList[1];
                // The third column is always null; both exports write it as an empty string.
                object severity = null;

                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(priority);
                record.DataColumns.Add(validation);
                record.DataColumns.Add(severity);

                this.RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// Fields are regenerated before rows. The ExportTableModel command calls this directly,
        /// without building a new Table.
        /// </summary>
        protected void RebuildRawData()
        {
            this.DataFields = GenerateDataFields();
            this.GenerateDataRows();
        }

        /// <summary>
        /// Returns early when the table has no columns. Otherwise it looks only at column 0 of each
        /// row, skipping cells that are not DataCellText.
        /// </summary>
        public void SetIconToCell()
        {
            if (this.Table.Columns.Count == 0)
            {
                return;
            }

            foreach (DataRow tRow in Table.Rows)
            {
                var tCell = tRow[0] as DataCellText;
                if (tCell == null)
                {
                    continue;
                }

                System.Windows.Media.ImageSource img = null;
                if (tCell.Value != null)
                {
                    // Exact, case-sensitive string comparison against the localized Information,
                    // Warning and Error texts. A priority from an error string gets an icon only
                    // if it matches one of these resource strings exactly.
                    if (tCell.ValueAsString.Equals(VALVARIABasicScreensResource.TextInformation))
                    {
                        img = CommonImages.Instance.Information_16;
                    }
                    else if (tCell.ValueAsString.Equals(VALVARIABasicScreensResource.TextWarning))
                    {
                        img = CommonImages.Instance.Warning_16;
                    }
                    else if (tCell.ValueAsString.Equals(VALVARIABasicScreensResource.TextError))
                    {
                        img = CommonImages.Instance.Error_16;
                    }

                }
                if (img != null)
                {
                    tCell.PrefixImage = img;
                    // The left margin equals the icon's width, so the text starts after the prefix
                    // image.
                    tCell.Margin = new System.Windows.Thickness(img.Width, 0, 0, 0);
                }
            }
        }
        #endregion Methods

        #region Interface Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Null or empty command names and any unrecognised command are ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
                return;

            switch (commandname)
            {
                case "SetAssay":
                    // Assigns the backing field directly, bypassing the Table setter. The old
                    // table is not detached and no notification is raised, but the next
                    // GetDataString sees null and rebuilds.
                    this._table = null;
                    break;
                case "ExportTableModel":
                    // Raw data is regenerated so the export reflects the assay's current errors. A
                    // model is produced only when args is a VALVARIACommandGeneralResult and is
                    // handed back through its Result.
                    RebuildRawData();
                    var result = args as VALVARIACommandGeneralResult;
                    if (result != null)
                    {
                        var model = new TableModel();
                        ExportTableModel(this.Table as BindingDataTable, model);
                        result.Result = model;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the table lazily when none exists yet, then serializes it.
        /// </summary>
        public override string GetDataString(object datasetting)
        {
            if (this.Table == null)
                BuildData();
            return ExportTableToJson(this.Table as BindingDataTable);
        }
        #endregion Interface Events

        #region Export Data
        /// <summary>
        /// Produces an object with Type, Columns and Rows. Columns come from the table plus a
        /// trailing hidden key column "ID"; rows come from RawData, each ending with a key value.
        /// </summary>
        public string ExportTableToJson(BindingDataTable table)
        {
            System.Json.JsonObject o = new System.Json.JsonObject(
                    new KeyValuePair<string, System.Json.JsonValue>("Type", new System.Json.JsonPrimitive(this.Type)));

            System.Json.JsonArray oCols = new System.Json.JsonArray();
            o.Add("Columns", oCols);
            foreach (DataColumn col in table.Columns)
            {
                System.Json.JsonObject oCol = new System.Json.JsonObject(
                    new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("Column")));

                oCol.Add("Header", new System.Json.JsonPrimitive(col.Header));
                oCol.Add("Type", new System.Json.JsonPrimitive(col.DefaultDataType.ToString()));
                oCol.Add("IsKey", new System.Json.JsonPrimitive(false));
                oCol.Add("IsVisible", new System.Json.JsonPrimitive(true));
                oCols.Add(oCol);

                // Columns without a VALVARIADataTag get only the Header, Type, IsKey and IsVisible
                // entries.
                var tag = col.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    continue;
                }

                // A TBPTemp column gets a Tag with Upper and Lower entries only when it has a cut
                // description; otherwise no Tag is added.
                if (tag.DataType == VALVARIADataColumnType.TBPTemp)
                {
                    if (tag.CutDescription != null)
                    {
                        // A temperature with no value exports an empty string instead of a
                        // temperature converted to the cut's unit.
                        string upText = tag.CutDescription.UpperTemperature.VType == NumericValueType.NoValue ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                        string loText = tag.CutDescription.LowerTemperature.VType == NumericValueType.NoValue ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();

                        System.Json.JsonObject oTags = new System.Json.JsonObject(new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("Tag")));
                        System.Json.JsonArray oTagDatas = new System.Json.JsonArray();
                        oTags.Add("TagDatas", oTagDatas);

                        System.Json.JsonObject oTagData = new System.Json.JsonObject(
 new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("TagData")));
                        oTagData.Add("DataName", new System.Json.JsonPrimitive("Upper"));
                        oTagData.Add("DataValue", new System.Json.JsonPrimitive(upText));
                        oTagDatas.Add(oTagData);
                        System.Json.JsonObject oTagData0 = new System.Json.JsonObject(
new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("TagData")));
                        oTagData0.Add("DataName", new System.Json.JsonPrimitive("Lower"));
                        oTagData0.Add("DataValue", new System.Json.JsonPrimitive(loText));
                        oTagDatas.Add(oTagData0);

                        oCol.Add("Tag", oTags);

                    }
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyData) //Property
                {
                    System.Json.JsonObject oTags = new System.Json.JsonObject(new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("Tag")));
                    System.Json.JsonArray oTagDatas = new System.Json.JsonArray();
                    oTags.Add("TagDatas", oTagDatas);

                    System.Json.JsonObject oTagData = new System.Json.JsonObject(
                        new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("TagData")));
                    oTagData.Add("DataName", new System.Json.JsonPrimitive("Upper"));
                    oTagData.Add("DataValue", new System.Json.JsonPrimitive("Final Temperature"));
                    oTagDatas.Add(oTagData);
                    System.Json.JsonObject oTagData0 = new System.Json.JsonObject(
                        new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("TagData")));
                    oTagData0.Add("DataName", new System.Json.JsonPrimitive("Lower"));
                    oTagData0.Add("DataValue", new System.Json.JsonPrimitive("Initial Temperature"));
                    oTagDatas.Add(oTagData0);

                    oCol.Add("Tag", oTags);
                }

            }

            // Appended after all table columns, so its position lines up with the key value
            // appended last to each row's RowData.
            var col1 = new System.Json.JsonObject(new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("Column")));
            col1.Add("Header", new System.Json.JsonPrimitive("ID"));
            col1.Add("Type", new System.Json.JsonPrimitive(typeof(String).ToString()));
            col1.Add("IsKey", new System.Json.JsonPrimitive(true));
            col1.Add("IsVisible", new System.Json.JsonPrimitive(false));
            oCols.Add(col1);

            System.Json.JsonArray oRows = new System.Json.JsonArray();
            o.Add("Rows", oRows);

            var rowKey = 0;
            foreach (VALVARIADataRecord row in this.RawData.DataRecords)
            {
                System.Json.JsonObject oRow = new System.Json.JsonObject(new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("Row")));
                System.Json.JsonArray oRowDatas = new System.Json.JsonArray();
                oRow.Add("RowData", oRowDatas);

                // Null cells become empty strings, keeping one value per DataColumns entry. For
                // example, a record ("Error", "Bad range", null) exports as ["Error", "Bad range",
                // "", key].
                foreach (var cell in row.DataColumns)
                {
                    if (cell != null)
                        oRowDatas.Add(cell.ToString());
                    else
                        oRowDatas.Add(string.Empty);
                }

                oRowDatas.Add(rowKey.ToString());

                System.Json.JsonObject oRowTag = new System.Json.JsonObject(new KeyValuePair<string, System.Json.JsonValue>("Name", new System.Json.JsonPrimitive("RowTag")));

                // RowTag is always written. It gets a DataValue only when the row's tag is a
                // VALVARIADataTag carrying a PropertyParameter, so for other rows it holds just
                // its Name.
                var oRowTagData = row.Tag as VALVARIADataTag;
                if (oRowTagData != null && oRowTagData.PropertyParameter != null)//For Property
                {
                    var s = oRowTagData.PropertyParameter.ExportJsonDataString();
                    oRowTag.Add("DataValue", new System.Json.JsonPrimitive(s));
                }
                oRow.Add("RowTag", oRowTag);
                oRows.Add(oRow);
            }

            return o.ToString();
        }
        /// <summary>
        /// Columns are taken from DataFields and rows from RawData. Unlike the JSON export, no key
        /// column, column tags or row tags are written. Null cells become empty strings.
        /// </summary>
        public void ExportTableModel(BindingDataTable table, TableModel model)
        {
            model.Type = this.Type;

            foreach (VALVARIADataField col in DataFields)
            {
                Column ncol = new Column();
                ncol.Header = col.Header;
                ncol.Type = col.DefaultDataType.ToString();
                ncol.IsKey = false;
                ncol.IsVisible = true;
                model.Columns.Add(ncol);
            }

            foreach (VALVARIADataRecord row in this.RawData.DataRecords)
            {
                Row nrow = new Row();
                foreach (var cell in row.DataColumns)
                {
                    if (cell != null)
                        nrow.RowData.Add(cell.ToString());
                    else
                        nrow.RowData.Add(string.Empty);
                }
                model.Rows.Add(nrow);
            }
        }
        #endregion Export Data

        #region Clear
        /// <summary>
        /// Clears the data before unsubscribing, so later assay change events no longer trigger
        /// BuildData.
        /// </summary>
        public override void Clear()
        {
            this.ClearData();
            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);
        }
        /// <summary>
        /// The ItemsSource is detached before Table is set to null, so the setter's own
        /// source-clearing finds no source. Records are therefore cleared explicitly afterwards,
        /// and DataFields is emptied in place.
        /// </summary>
        public override void ClearData()
        {
            var table = Table as BindingDataTable;
            if (table != null)
            {
                table.ItemsSource = null;
            }
            this.Table = null;
            this.DataFields.Clear();
            this.RawData.Clear();
        }
        #endregion Clear
    }

}
