/*
 * Turns the view model's three grids (bulk properties, distillation types and distillation data)
 * into export form, and routes named screen commands to the edit, flash and restore logic of the
 * class. GetDataString builds one JSON document by calling the per-table JSON builders.
 * ExportBulkPropertyTable and ExportDistillationTable fill a TableModel object instead of JSON. In
 * every exporter, the column shape comes from the grid's DataColumn list and each column's
 * VALVARIADataTag, while row content mostly comes from the raw record collections rather than from
 * the grid. RunCommand's DoFlashAssay path takes a backup, applies the incoming data, refreshes
 * distillation rows through UpdateChange and then re-characterises.
 */
using System;
using System.Collections.Generic;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Interface;
using BelneLia.TorroRex.Controller;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using BelneLia.TorroRex.PropertyBlending;
using BelneLia.TorroRex.BlendModel;
using BelneLia.TorroRex.Behavior;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.BlendModel.BaseUnits;
using BelneLia.TorroRex.Services;
using System.Json;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAFlashAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Unity injects the aggregator through this setter. Any previous aggregator is unhooked
        /// before the new one is hooked, so a replaced instance is released first. Both hooks have
        /// empty bodies, so as shown the setter only stores the reference.
        /// </summary>
        [Dependency]
        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                // Assigning the same instance again does nothing, so registration is not repeated.
                // Assigning null unregisters the old aggregator and leaves none registered.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);

                    _eventAggregator = value;

                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }

        /// <summary>
        /// Receives the outgoing aggregator just before the field is overwritten.
        /// </summary>
        private void UnregisterEvents(IEventAggregator aggregator)
        {
        }
        /// <summary>
        /// Receives the incoming aggregator, and only when it is non-null.
        /// </summary>
        private void RegisterEvents(IEventAggregator aggregator)
        {
        }

        /// <summary>
        /// Dirtiness is derived, not stored. It is true when either the bulk table flag or the
        /// distillation table flag is set, and false only when both are clear.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                if (!_BulkTableChanged && !_DistillationTableChanged)
                    return false;
                else
                    return true;
            }
            // Assigned values are discarded, so dirtiness can only be cleared by resetting the two
            // flags.
            set
            {
            }
        }

        /// <summary>
        /// Returns the text of one JSON object with keys Type, BulkPropertyTable,
        /// DistillationTypeTable and DistillationTable, in that order. Each grid is cast with as
        /// before being handed to its builder.
        /// </summary>
        public override string GetDataString(object datasetting)
        {
            JsonObject json = new JsonObject();
            // This top-level Type is a fixed class-name string. It is separate from this.Type,
            // which the builders write inside each table object.
            json.Add("Type", new JsonPrimitive("VALVARIAFlashAssayViewModel"));

            var bulkpropertytableobj = this.ExportBulkPropertyTableToJsonObject(BulkPropertyTable as BindingDataTable);
            json.Add("BulkPropertyTable", bulkpropertytableobj);

            var distillationtypetable = this.ExportDistillationTypeTableToJsonObject(DistillationTypeTable as BindingDataTable);
            json.Add("DistillationTypeTable", distillationtypetable);

            // The distillation grid reuses the bulk-property builder. Per that builder's comment,
            // its rows come from the grid's own ItemsSource, and its columns get the same
            // cut-temperature tags.
            var distillationTable = this.ExportBulkPropertyTableToJsonObject(DistillationTable as BindingDataTable);
            json.Add("DistillationTable", distillationTable);
            return json.ToString();
        }
        /// <summary>
        /// Builds an object of the form {Type, Columns, Rows}, with Type taken from this.Type. Each
        /// column object is added to the array before its optional Tag is attached. The Tag still
        /// appears in the output because the array holds that same object.
        /// </summary>
        public JsonObject ExportBulkPropertyTableToJsonObject(BindingDataTable table)
        {
            JsonObject tableobj = new JsonObject(new KeyValuePair<string, JsonValue>("Type", new JsonPrimitive(this.Type)));

            JsonArray columnsobj = new JsonArray();
            tableobj.Add("Columns", columnsobj);
            foreach (DataColumn col in table.Columns)
            {
                JsonObject obj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Column")));
                obj.Add("Header", new JsonPrimitive(col.Header));
                obj.Add("Type", new JsonPrimitive(col.DefaultDataType.ToString()));
                
                // These are defaults. Only the PropertyName branch below promotes a column to key.
                obj.Add("IsKey", new JsonPrimitive(false));
                obj.Add("IsVisible", new JsonPrimitive(true));
                columnsobj.Add(obj);
                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                // No Tag entry is written for untagged columns, for PropertyValue columns whose
                // CutDescription is null, or for tags of any other data type.
                if (tag == null)
                {

                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyValue && tag.CutDescription!=null)
                {
                    // Bounds are converted into the cut's own TemperatureUnit. A NoValue bound
                    // becomes an empty string, so a cut with no upper bound and a lower bound of
                    // 350 exports Upper "" and Lower "350".
                    string upper = tag.CutDescription.UpperTemperature.VType == Infrastructure.NumericValueType.NoValue ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                    string lower = tag.CutDescription.LowerTemperature.VType == Infrastructure.NumericValueType.NoValue ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                    JsonObject colobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));
                    var tagdatasobj = new JsonArray();
                    colobj.Add("TagDatas", tagdatasobj);

                    // TagDatas always holds two TagData objects, Upper first and Lower second,
                    // each with a DataName and a DataValue.
                    JsonObject uppertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    uppertagobj.Add("DataName", new JsonPrimitive("Upper"));
                    uppertagobj.Add("DataValue", new JsonPrimitive(upper));
                    tagdatasobj.Add(uppertagobj);

                    JsonObject lowertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    lowertagobj.Add("DataName", new JsonPrimitive("Lower"));
                    lowertagobj.Add("DataValue", new JsonPrimitive(lower));
                    tagdatasobj.Add(lowertagobj);

                    obj.Add("Tag", colobj);
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyName)
                {
                    // The property-name column becomes the row key. Its tag carries fixed caption
                    // text for the upper and lower slots instead of temperatures.
                    obj.Add("field", new JsonPrimitive(VALVARIADataColumnType.PropertyName.ToString()));
                    obj["IsKey"] = new JsonPrimitive(true);
                    JsonObject colobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));
                    var tagdatasobj = new JsonArray();
                    colobj.Add("TagDatas", tagdatasobj);

                    JsonObject uppertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    uppertagobj.Add("DataName", new JsonPrimitive("Upper"));
                    uppertagobj.Add("DataValue", new JsonPrimitive("Final Temperature"));
                    tagdatasobj.Add(uppertagobj);

                    JsonObject lowertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    lowertagobj.Add("DataName", new JsonPrimitive("Lower"));
                    lowertagobj.Add("DataValue", new JsonPrimitive("Initial Temperature"));
                    tagdatasobj.Add(lowertagobj);

                    obj.Add("Tag", colobj);
                }
            }
            JsonArray rowsobj = new JsonArray();
            tableobj.Add("Rows", rowsobj);
            // Rows are read from the records behind the table passed in (the bulk records when it
            // has none), so the distillation table exports its own rows.
            foreach (VALVARIADataRecord dr in (table.ItemsSource as IEnumerable<VALVARIADataRecord>) ?? BulkPropertyRawData.DataRecords)
            {
                JsonObject row = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Row")));
                JsonArray colsobj = new JsonArray();
                row.Add("RowData", colsobj);
                // Each cell is turned into a string, and null becomes "". RowData therefore has
                // exactly one entry per DataColumns value, and positions stay aligned with the
                // columns.
                foreach (object value in dr.DataColumns)
                {
                    if (value != null)
                        colsobj.Add(value.ToString());
                    else
                        colsobj.Add(string.Empty);
                }

                // Every row gets a RowTag, even one holding only its Name. DataValue is added only
                // for a tagged record with a PropertyParameter, and the parameter's own JSON goes
                // in as an escaped string, not as a nested object.
                JsonObject rowobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("RowTag")));


                var drobj = dr.Tag as VALVARIADataTag;
                if (drobj != null)
                {
                    if (drobj.PropertyParameter != null)
                    {
                        string jsondatastring = drobj.PropertyParameter.ExportJsonDataString();
                        rowobj.Add("DataValue", new JsonPrimitive(jsondatastring));
                    }
                        


                }

                row.Add("RowTag", rowobj);
                
                rowsobj.Add(row);
            }

            return tableobj;
        }
        /// <summary>
        /// Uses the same column and tag mapping as the bulk builder, with two differences. The
        /// PropertyName column gets no field and is not made key. Instead a hidden ID column is
        /// appended after all grid columns to act as the key. Rows always come from
        /// DistillationTypeRawData, so the table argument only supplies columns.
        /// </summary>
        public JsonObject ExportDistillationTypeTableToJsonObject(BindingDataTable table)
        {
            JsonObject tableobj = new JsonObject(new KeyValuePair<string, JsonValue>("Type", new JsonPrimitive(this.Type)));



            JsonArray columnsobj = new JsonArray();
            tableobj.Add("Columns", columnsobj);
            foreach (DataColumn col in table.Columns)
            {
                JsonObject obj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Column")));
                obj.Add("Header", new JsonPrimitive(col.Header));
                obj.Add("Type", new JsonPrimitive(col.DefaultDataType.ToString()));
                obj.Add("IsKey", new JsonPrimitive(false));
                obj.Add("IsVisible", new JsonPrimitive(true));
                columnsobj.Add(obj);
                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null)
                {

                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyValue && tag.CutDescription != null)
                {
                    string upper = tag.CutDescription.UpperTemperature.VType == Infrastructure.NumericValueType.NoValue ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                    string lower = tag.CutDescription.LowerTemperature.VType == Infrastructure.NumericValueType.NoValue ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                    JsonObject colobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));
                    var tagdatasobj = new JsonArray();
                    colobj.Add("TagDatas", tagdatasobj);

                    JsonObject uppertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    uppertagobj.Add("DataName", new JsonPrimitive("Upper"));
                    uppertagobj.Add("DataValue", new JsonPrimitive(upper));
                    tagdatasobj.Add(uppertagobj);

                    JsonObject lowertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    lowertagobj.Add("DataName", new JsonPrimitive("Lower"));
                    lowertagobj.Add("DataValue", new JsonPrimitive(lower));
                    tagdatasobj.Add(lowertagobj);

                    obj.Add("Tag", colobj);
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyName)
                {

                    JsonObject colobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));
                    var tagdatasobj = new JsonArray();
                    colobj.Add("TagDatas", tagdatasobj);

                    JsonObject uppertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    uppertagobj.Add("DataName", new JsonPrimitive("Upper"));
                    uppertagobj.Add("DataValue", new JsonPrimitive("Final Temperature"));
                    tagdatasobj.Add(uppertagobj);

                    JsonObject lowertagobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    lowertagobj.Add("DataName", new JsonPrimitive("Lower"));
                    lowertagobj.Add("DataValue", new JsonPrimitive("Initial Temperature"));
                    tagdatasobj.Add(lowertagobj);

                    obj.Add("Tag", colobj);
                }
            }

            {
                // This synthetic column is a hidden string key and is placed last. That position
                // matches the row number appended at the end of each row's RowData.
                JsonObject colobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Column")));
                
                colobj.Add("field", new JsonPrimitive("ID"));
                colobj.Add("Header", new JsonPrimitive(("ID")));
                colobj.Add("Type", new JsonPrimitive(typeof(string).ToString()));
                
                colobj.Add("IsKey", new JsonPrimitive(true));
                colobj.Add("IsVisible", new JsonPrimitive(false));
                columnsobj.Add(colobj);
            }

            JsonArray rowsobj = new JsonArray();
            tableobj.Add("Rows", rowsobj);

            // The ID is a positional, 0-based counter; the third record gets "2". It is not stored
            // on the record, so the IDs shift if records are reordered or removed between exports.
            int rowno = 0;
            foreach (VALVARIADataRecord dr in DistillationTypeRawData.DataRecords)
            {
                JsonObject row = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Row")));
                JsonArray colsobj = new JsonArray();
                row.Add("RowData", colsobj);
                foreach (object value in dr.DataColumns)
                {
                    if (value != null)
                        colsobj.Add(value.ToString());
                    else
                        colsobj.Add(string.Empty);
                }
                // The ID is appended after the record's own cells, so it lands under the ID column
                // added last.
                colsobj.Add(rowno.ToString());
                rowno++;
                JsonObject rowobj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("RowTag")));


                var drobj = dr.Tag as VALVARIADataTag;
                if (drobj != null)
                {
                    if (drobj.PropertyParameter != null)
                    {
                        string jsondatastring = drobj.PropertyParameter.ExportJsonDataString();
                        rowobj.Add("DataValue", new JsonPrimitive(jsondatastring));
                    }
                        


                }

                row.Add("RowTag", rowobj);
                
                rowsobj.Add(row);
            }

            return tableobj;
        }
        /// <summary>
        /// Fills a TableModel rather than JSON, with rows taken from BulkPropertyRawData whatever
        /// table is passed. Untagged columns get Field "OldValue". PropertyName columns become the
        /// key with Field "PropertyName". PropertyValue columns get Field "NewValue". Both tagged
        /// kinds also get a ColTag, while a tag of any other type leaves Field and Tag unset.
        /// </summary>
        public void ExportBulkPropertyTable(BindingDataTable table, TableModel model)
        {

            // Unlike the JSON builders, which write this.Type, the model Type here is a fixed
            // label.
            model.Type = "BulkProperty";
            foreach (DataColumn col in table.Columns)
            {
                Column obj = new Column();
                obj.Header = col.Header;
                obj.Type = col.DefaultDataType.ToString();
                
                obj.IsKey = false;
                obj.IsVisible = true;
                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    obj.Field = "OldValue";
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyName)
                {
                    obj.Field = VALVARIADataColumnType.PropertyName.ToString();
                    obj.IsKey = true;
                    obj.Tag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                    obj.Tag.Name = "ColTag";
                    // DataValue holds the enum member name, so this column's ColTag reads Type =
                    // "PropertyName".
                    obj.Tag.TagDatas.Add(new TagData() { DataName = "Type", DataValue = tag.DataType.ToString(), Name = "Type" });

                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyValue)
                {
                    obj.Field = "NewValue";
                    obj.Tag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                    obj.Tag.Name = "ColTag";
                    obj.Tag.TagDatas.Add(new TagData() { DataName = "Type", DataValue = tag.DataType.ToString(), Name = "Type" });
                }
                model.Columns.Add(obj);
            }
            foreach (VALVARIADataRecord dr in BulkPropertyRawData.DataRecords)
            {
                Row colrow = new Row();

                foreach (object value in dr.DataColumns)
                {
                    if (value != null)
                        colrow.RowData.Add(value.ToString());
                    else
                        colrow.RowData.Add(string.Empty);
                }
                // Every row gets a RowTag. It holds up to two entries, PropertyParameter and then
                // Format, and is empty for untagged records.
                BelneLia.TorroRex.UI.Infrastructure.Tag rowtag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                rowtag.Name = "RowTag";

                var drobj = dr.Tag as VALVARIADataTag;
                if (drobj != null)
                {
                    if (drobj.PropertyParameter != null)
                    {
                        string jsondatastring = drobj.PropertyParameter.ExportJsonDataString();
                        rowtag.TagDatas.Add(new TagData() { Name = "PropertyParameter", DataName = "PropertyParameter", DataValue = jsondatastring });
                    }


                    // A Format entry is added only when the property has a non-empty OutputFormat.
                    // It is passed through VALVARIAUtility.ConvertFormat first.
                    if (drobj.PropertyInstance != null && drobj.PropertyInstance.Property != null)
                    {
                        if (!string.IsNullOrEmpty(drobj.PropertyInstance.Property.OutputFormat))
                        {
                            string FormatString = VALVARIAUtility.ConvertFormat(drobj.PropertyInstance.Property.OutputFormat);

                            rowtag.TagDatas.Add(new TagData() { Name = "Format", DataName = "Format", DataValue = FormatString });
                        }
                    }
                }

                colrow.RowTag = rowtag;

                model.Rows.Add(colrow);
            }
        }
        /// <summary>
        /// Uses the same column mapping as ExportBulkPropertyTable under the fixed type
        /// "DistillationData". Rows come from DistillationRawData regardless of the table argument.
        /// Each tagged record gets Source and Yield entries instead of property parameters.
        /// </summary>
        public void ExportDistillationTable(BindingDataTable table, TableModel model)
        {

            model.Type = "DistillationData";
            foreach (DataColumn col in table.Columns)
            {
                Column obj = new Column();
                obj.Header = col.Header;
                obj.Type = col.DefaultDataType.ToString();
                
                obj.IsKey = false;
                obj.IsVisible = true;
                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    obj.Field = "OldValue";
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyName)
                {
                    obj.Field = VALVARIADataColumnType.PropertyName.ToString();
                    obj.IsKey = true;

                    obj.Tag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                    obj.Tag.Name = "ColTag";
                    obj.Tag.TagDatas.Add(new TagData() { DataName = "Type", DataValue = tag.DataType.ToString(), Name = "Type" });
                    
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyValue)
                {
                    obj.Field = "NewValue";
                    obj.Tag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                    obj.Tag.Name = "ColTag";
                    obj.Tag.TagDatas.Add(new TagData() { DataName = "Type", DataValue = tag.DataType.ToString(), Name = "Type" });
                }
                model.Columns.Add(obj);
            }
            foreach (VALVARIADataRecord dr in DistillationRawData.DataRecords)
            {
                Row colrow = new Row();
                foreach (object value in dr.DataColumns)
                {
                    if (value != null)
                        colrow.RowData.Add(value.ToString());
                    else
                        colrow.RowData.Add(string.Empty);
                }

                BelneLia.TorroRex.UI.Infrastructure.Tag rowtag = new BelneLia.TorroRex.UI.Infrastructure.Tag();
                rowtag.Name = "RowTag";

                var drobj = dr.Tag as VALVARIADataTag;
                if (drobj != null)
                {
                    // Source is the enum member name of DistillationAssay. It is added for every
                    // tagged record, while untagged records keep an empty RowTag.
                    rowtag.TagDatas.Add(new TagData() { Name = "Source", DataName = "Source", DataValue = VALVARIAGridDataSource.DistillationAssay.ToString() });
                    // Yield is the text of CustomizedObject. UpdateChange compares this same text
                    // with AddRowMarker, so a placeholder row exports that marker text as its
                    // Yield.
                    if(drobj.CustomizedObject!=null)
                        rowtag.TagDatas.Add(new TagData() { Name = "Yield", DataName = "Yield", DataValue = drobj.CustomizedObject.ToString() });

                        
                }

                colrow.RowTag = rowtag;

                model.Rows.Add(colrow);
            }
        }

        /// <summary>
        /// Matching on the command name is exact and case-sensitive. A null or empty name returns
        /// at once, and an unknown name falls through the switch with no effect. Every edit command
        /// ignores args that are not VALVARIATableEditData.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
                return;

            switch (commandname)
            {
                case "DoFlashAssay":
                    // The backup is taken before re-characterisation, so the stored copy holds the
                    // flash data as it was before this run. The flash data passed in (the JSON of
                    // the three tables) are applied first.
                    BackupFlashAssayData();
                    // With null args, no new data is applied and UpdateChange is skipped. The
                    // backup and the re-characterisation still run on the current data.
                    if (args != null)
                    {
                        DoFlash(args);
                        UpdateChange();
                    }
                    // This call comes last so it sees the tables after DoFlash and after the
                    // distillation rows have been refreshed.
                    ReCharacterizeAssayWithFlashData();
                    break;
                case "ModifyBulkPropertyValue":
                    {
                        VALVARIATableEditData e = args as VALVARIATableEditData;
                        // Arguments that are not VALVARIATableEditData are ignored without error.
                        if (e != null)
                        {
                            ModifyBulkPropertyValue(e);
                        }
                    }
                    break;
                case "ModifyDistillationValue":
                    {
                        VALVARIATableEditData e = args as VALVARIATableEditData;
                        if (e != null)
                        {
                            ModifyDistillationValue(e);
                        }
                    }
                    break;
                case "ModifyDistillationType":
                    {
                        VALVARIATableEditData e = args as VALVARIATableEditData;
                        if (e != null)
                        {
                            ModifyDistillationType(e);

                        }
                    }
                    break;
                case "InitializeTable":
                    {
                        // Rebuilds all three grids' data, in the order bulk, distillation type,
                        // distillation.
                        BuildBulkPropertyData();
                        BuildDistillationTypeData();
                        BuildDistillationData();
                    }
                    break;
                // This generic edit is routed by TableName using ordinal comparison. The
                // distillation grid is named "DistillationDataTable" here, unlike the
                // "DistillationTable" key written by GetDataString. Any other name, including a
                // differently cased one, is dropped silently.
                case "ModifyValue":
                    {
                        VALVARIATableEditData e = args as VALVARIATableEditData;
                        if (e != null)
                        {
                            if (String.Equals(e.TableName, "DistillationTypeTable"))
                                ModifyDistillationType(e);
                            else if (String.Equals(e.TableName, "DistillationDataTable"))
                                ModifyDistillationValue(e);                                
                            else if (String.Equals(e.TableName, "BulkPropertyTable"))
                                ModifyBulkPropertyValue(e);
                        }
                    }
                    break;
                case "RestoreFlashData":
                    RestoreFlashData();
                    break;
                case "CanDoFlashAssay":
                    // The answer is passed back by writing into the supplied
                    // VALVARIACommandGeneralResult, not by a return value, so the caller must pass
                    // that type.
                    VALVARIACommandGeneralResult r = args as VALVARIACommandGeneralResult;
                    r.Result = CanRecharacterizeWithFlashAssay();
                    break;
                case "RemoveProperty":
                    {
                        // Row removal takes the same edit payload as the value edits and ignores
                        // any other type.
                        VALVARIATableEditData e = args as VALVARIATableEditData;
                        if (e != null)
                        {
                            RemoveRow(e);

                        }
                    }
                    break;
                case "UpdateChange":
                    {
                        UpdateChange();
                    }
                    break;

            }

        }

        /// <summary>
        /// Walks the distillation records and calls UpdateDistillationData with the position of
        /// each record that qualifies.
        /// </summary>
        private void UpdateChange()
        {
            // The counter starts at -1 and is incremented before any check. It therefore equals
            // the record's 0-based index even when earlier rows are skipped. For records
            // [untagged, yield "12", add marker], only UpdateDistillationData(1) is called.
            int no = -1;
            foreach (VALVARIADataRecord dr in DistillationRawData.DataRecords)
            {
                no++;

                VALVARIADataTag dtag = dr.Tag as VALVARIADataTag;
                if (dtag != null && dtag.CustomizedObject != null)
                {

                    // Only an exact, case-sensitive "ADD" text skips the update. Rows with no
                    // VALVARIADataTag or no CustomizedObject are never passed to
                    // UpdateDistillationData.
                    if (String.Equals(AddRowMarker, dtag.CustomizedObject.ToString()))
                    {
                        continue;
                    }

                    UpdateDistillationData(no);


                }
            }
        }
    }
}
