/*
 * Applies edits from the flash-assay grids to the view model's raw data records and rebuilds the
 * tables from a saved JSON snapshot. Each edit arrives as a VALVARIATableEditData naming a table,
 * row and column. The modify methods write the parsed value into the matching record of
 * DistillationRawData, BulkPropertyRawData or DistillationTypeRawData, and RemoveRow deletes the
 * underlying bulk property or distillation yield. DoFlash clears and recreates the bulk
 * properties, then calls each BuildBindingData method before filling the records, so the records
 * exist before values are written. CanExecuteFlashAssay gates the flash command.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Contracts;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Json;
using System.Linq;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAFlashAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Removes the model object behind a grid row, chosen by the table name, which is matched
        /// case-sensitively; any other table name, a row index past the end, or a row without a
        /// data tag does nothing.
        /// </summary>
        private void RemoveRow(VALVARIATableEditData editdata)
        {
            if (string.Equals(editdata.TableName, "DistillationDataTable"))
            {
                if (editdata.RowIndex < DistillationRawData.DataRecords.Count)
                {
                    VALVARIADataRecord record = DistillationRawData.DataRecords[editdata.RowIndex];
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        // The distillation row is identified by the text of its customized object,
                        // so an object whose ToString is empty is skipped.
                        if (tag.CustomizedObject != null && !string.IsNullOrEmpty(tag.CustomizedObject.ToString()))
                        {
                           RemoveDistillationYield(tag.CustomizedObject.ToString());
                        }
                    }
                }
            }
            else if (string.Equals(editdata.TableName, "BulkPropertyTable"))
            {
                if (editdata.RowIndex < BulkPropertyRawData.DataRecords.Count)
                {
                    VALVARIADataRecord record = BulkPropertyRawData.DataRecords[editdata.RowIndex];
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    if (tag != null)
                    {
                        if (tag.PropertyInstance != null)
                        {
                            RemoveBulkProperty(tag.PropertyInstance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the bulk-property, distillation-type and distillation tables from the JSON text
        /// in args, which must parse to an object holding BulkPropertyTable, DistillationTypeTable
        /// and DistillationTable, each with Rows carrying RowData arrays. JSON rows are matched to
        /// the rebuilt records purely by position.
        /// </summary>
        private void DoFlash(object args)
        {
            //Redo flash
            //1)Parse the args
            string json = args.ToString();
            JsonValue json_value = JsonValue.Parse(json);
            JsonObject json_obj = json_value as JsonObject;

            //2)Rebuild Bulk Property Table
            int prop_count = Assay.FlashAssay.BulkTable.Properties.Length;
            for (int i = 0; i < prop_count; i++)
                Assay.FlashAssay.BulkTable.Properties.RemovePropertyInstanceAt(0);
            IValvariaCutDescription cut_desc = null;
            if (Assay.FlashAssay.BulkTable.Cuts.Cuts != null &&
                Assay.FlashAssay.BulkTable.Cuts.Cuts.Count() > 0)
                cut_desc = Assay.FlashAssay.BulkTable.Cuts.Cuts.First();
            // Without any cut the method stops here, with the bulk properties already cleared and
            // no table rebuilt.
            if (cut_desc == null)
                return;
            //Add proerties
            VALVARIADataTag tag = new VALVARIADataTag();
            tag.PropertyParameter = new VALVARIAPropertyParameter();
            foreach (var prop in json_obj["BulkPropertyTable"]["Rows"])
            {
                // Each row's tag is read first, so its property is recreated.
                tag.PropertyParameter.ParseJsonObject(prop.Value["RowTag"] as JsonObject);
                // Rows without a property name create no instance, and a null instance from
                // CreatePropertyInstance is skipped too.
                if (string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
                    continue;
                IValvariaPropertyInstance instance = Assay.FlashAssay.BulkTable.Properties.CreatePropertyInstance(tag.PropertyParameter.PropertyName, tag.PropertyParameter.Method);
                if (instance != null)
                {
                    SetInstanceParameterByTag(tag, instance);
                }
            }

            // Rebuilding the binding data produces the records that the next loop fills by
            // position.
            BuildBindingData_BulkProperty();

            int row_index = 0;
            foreach (var prop in json_obj["BulkPropertyTable"]["Rows"])
            {
                tag.PropertyParameter.ParseJsonObject(prop.Value["RowTag"] as JsonObject);
                JsonArray row_data = prop.Value["RowData"] as JsonArray;
                // Column 2 carries the new value as text: for example, "12.5" is stored as 12.5,
                // while text that does not parse leaves the cell as rebuilt.
                string str_value = (string)row_data[2];
                double db_value;
                if (double.TryParse(str_value, out db_value))
                {
                    BulkPropertyRawData.DataRecords[row_index][_newValueCol] = db_value;
                }
                row_index += 1;
            }

            //3) Rebuild Distillation Type Table
            BuildBindingData_DistillationType();
            row_index = 0;
            foreach (var dist_type in json_obj["DistillationTypeTable"]["Rows"])
            {
                JsonArray row_data = dist_type.Value["RowData"] as JsonArray;
                string str_value = (string)row_data[1];
                // The type in column 1 is copied as its text, without parsing.
                DistillationTypeRawData.DataRecords[row_index][1] = str_value;
                row_index += 1;
            }

            //4) Rebuild Distillation Table
            BuildBindingData_Distillation();
            row_index = 0;
            foreach (var dist in json_obj["DistillationTable"]["Rows"])
            {
                VALVARIADataTag dtag = DistillationRawData.DataRecords[row_index].Tag as VALVARIADataTag;
                // Only rows tagged as Value rows take data; the counter still advances so that
                // later JSON rows stay aligned with their records.
                if (dtag == null || dtag.DataType != VALVARIADataColumnType.Value)
                {
                    row_index += 1;
                    continue;
                }
                JsonArray row_data = dist.Value["RowData"] as JsonArray;
                string str_value = (string)row_data[0];
                double db_value;
                if (double.TryParse(str_value, out db_value))
                {
                    DistillationRawData.DataRecords[row_index][0] = db_value;
                }
                // Column 2 becomes the new value: a number is stored, empty text clears the cell
                // to null, and any other text leaves it unchanged.
                str_value = (string)row_data[2];
                if (double.TryParse(str_value, out db_value))
                {
                    DistillationRawData.DataRecords[row_index][_newValueCol] = db_value;
                }
                else if (string.IsNullOrEmpty(str_value))
                {
                    DistillationRawData.DataRecords[row_index][_newValueCol] = null;
                }
                row_index += 1;
            }
        }

        /// <summary>
        /// Applies one grid edit to the bulk-property records; a column index past the last column
        /// is ignored.
        /// </summary>
        private void ModifyBulkPropertyValue(VALVARIATableEditData editdata)
        {
            if (editdata.ColIndex >= this.BulkPropertyTable.Columns.Count)
                return;
            DataColumn column = BulkPropertyTable.Columns[editdata.ColIndex];
            VALVARIADataTag coltag = column.Tag as VALVARIADataTag;
            if (coltag != null && coltag.DataType == VALVARIADataColumnType.Value)
            {
                // In a Value column the edit carries the row's parameter as JSON in Tag, and
                // without a Tag nothing changes.
                if (!string.IsNullOrEmpty(editdata.Tag))
                {
                    VALVARIAPropertyParameter parameter = null;
                    JsonObject obj = JsonValue.Parse(editdata.Tag) as JsonObject;
                    if (obj != null)
                    {
                        parameter = new VALVARIAPropertyParameter();
                        parameter.ParseJsonObject(obj);
                    }
                    VALVARIADataRecord record = BulkPropertyRawData.DataRecords[editdata.RowIndex];
                    VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                    // If the Tag text is not a JSON object, parameter stays null and the row's tag
                    // loses its parameter.
                    if (tag != null)
                        tag.PropertyParameter = parameter;
                    if (parameter != null)
                        parameter.Record = record;
                    // Value-column text is stored as given, without numeric parsing.
                    record[editdata.ColIndex] = editdata.Value;
                }
            }
            else
            {
                double value;
                // Other columns take empty text as null and numbers as doubles; any other text is
                // dropped.
                if (string.IsNullOrEmpty(editdata.Value))
                {
                    VALVARIADataRecord record = BulkPropertyRawData.DataRecords[editdata.RowIndex];
                    record[editdata.ColIndex] = null;
                }
                else if (double.TryParse(editdata.Value, out value))
                {
                    VALVARIADataRecord record = BulkPropertyRawData.DataRecords[editdata.RowIndex];
                    record[editdata.ColIndex] = value;
                }
            }
        }

        /// <summary>
        /// Distillation edits: a Value column accepts only text that parses as a number, so "abc"
        /// is ignored there, whereas other columns store empty text as null, numbers as doubles and
        /// anything else as the raw text.
        /// </summary>
        private void ModifyDistillationValue(VALVARIATableEditData editdata)
        {
            if (editdata.ColIndex >= this.DistillationTable.Columns.Count)
                return;
            DataColumn column = DistillationTable.Columns[editdata.ColIndex];
            VALVARIADataTag coltag = column.Tag as VALVARIADataTag;
            if (coltag != null && coltag.DataType == VALVARIADataColumnType.Value)
            {
                double value;
                if (double.TryParse(editdata.Value, out value))
                {
                    VALVARIADataRecord record = DistillationRawData.DataRecords[editdata.RowIndex];
                    record[editdata.ColIndex] = value;
                }
            }
            else
            {
                double value;
                if (string.IsNullOrEmpty(editdata.Value))
                {
                    VALVARIADataRecord datarecord = DistillationRawData.DataRecords[editdata.RowIndex];
                    datarecord[editdata.ColIndex] = null;
                }
                else if (double.TryParse(editdata.Value, out value))
                {
                    VALVARIADataRecord datarecord = DistillationRawData.DataRecords[editdata.RowIndex];
                    datarecord[editdata.ColIndex] = value;
                }
                else
                {
                    VALVARIADataRecord datarecord = DistillationRawData.DataRecords[editdata.RowIndex];
                    datarecord[editdata.ColIndex] = editdata.Value;
                }
            }
        }

        private void ModifyDistillationType(VALVARIATableEditData editdata)
        {
            // Stores the edited text without checks, using the row and column indices as given.
            VALVARIADataRecord record = DistillationTypeRawData.DataRecords[editdata.RowIndex];
            record[editdata.ColIndex] = editdata.Value;
        }

        /// <summary>
        /// Blocks the flash-assay command with a message for molecular-characterization assays that
        /// hold an old result and for assays read from raw CSV; a null Assay passes both checks and
        /// returns true.
        /// </summary>
        public bool CanExecuteFlashAssay()
        {
            if (this.Assay != null && this.Assay.MolecularCharacterization)
            {
                if (VALVARIAUtility.IsOldMCResult(this.Assay))
                {
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(string.Format(VALVARIABasicScreensResource.Message_MCFlashAssayDisabled));
                    return false;
                }
            }
            if (this.Assay != null && this.Assay.IsFromRawCSV())
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(string.Format(VALVARIABasicScreensResource.Message_CSVFlashAssayDisabled));
                return false;
            }
            return true;
        }
    }
}
