using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Shows the characterization output next to the input: each property's cell of a cut holds
    /// the characterized value and the value entered for it, as "output\tinput" (the two-value
    /// cell template splits them), so a copied cell takes two columns.
    /// </summary>
    public class VALVARIACharacterizationWithInputDisplayService : VALVARIACharacterizationWithoutInputDisplayService
    {
        /// <summary>
        /// The text between the output and the input of a cell.
        /// </summary>
        public const string Separator = "\t";

        /// <summary>
        /// Makes the records from the characterized cuts table, then puts the input value next to
        /// each output value: from the merged raw data, else from the input screens' "Input" table.
        /// </summary>
        public override void BuildRawData()
        {
            base.BuildRawData();

            IValvariaAssay assay = ViewModel.Parent == null ? null : ViewModel.Parent.GetDataObject() as IValvariaAssay;
            IValvariaPropertiesForCutsTable input = assay == null ? null : assay.MergedRawData;
            IValvariaPropertiesForCutsTable entered = null;
            if (assay != null) assay.namedRawDataCuts.TryGetValue("Input", out entered);

            foreach (VALVARIADataField field in ViewModel.DataFields)
            {
                VALVARIADataTag columnTag = field.Tag as VALVARIADataTag;
                if (columnTag != null && columnTag.CutDescription != null)
                {
                    field.DefaultDataType = DataRow.StringType;
                }
            }

            foreach (VALVARIADataRecord record in ViewModel.RawData.DataRecords)
            {
                VALVARIADataTag rowTag = record.Tag as VALVARIADataTag;
                if (rowTag == null || rowTag.PropertyInstance == null)
                {
                    continue;
                }

                for (int i = 1; i < ViewModel.DataFields.Count && i < record.DataColumns.Count; i++)
                {
                    VALVARIADataTag columnTag = ViewModel.DataFields[i].Tag as VALVARIADataTag;
                    if (columnTag == null || columnTag.CutDescription == null)
                    {
                        continue;
                    }

                    IValvariaUnitSet unitSet = ViewModel.GetCurrentUnitSet();
                    double? inputValue = GetInputValue(input, rowTag.PropertyInstance, columnTag.CutDescription, unitSet) ?? GetInputValue(entered, rowTag.PropertyInstance, columnTag.CutDescription, unitSet);
                    object output = record.DataColumns[i];
                    if (output == null && !inputValue.HasValue)
                    {
                        continue;
                    }
                    // Written to the collection itself, so no edit is reported for it.
                    record.DataColumns[i] = FormatValue(output) + Separator + (inputValue.HasValue ? inputValue.Value.ToString(CultureInfo.CurrentCulture) : string.Empty);
                }
            }
        }

        /// <summary>
        /// The table, with the two-value cell template on the cut columns.
        /// </summary>
        protected override DataTable CreateTable()
        {
            DataTable table = base.CreateTable();
            if (ViewModel.ColumnTemplate != null)
            {
                foreach (DataColumn column in table.Columns)
                {
                    VALVARIADataColumnWithSetting setting = column as VALVARIADataColumnWithSetting;
                    VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                    if (setting != null && tag != null && tag.CutDescription != null)
                    {
                        setting.NormalTemplate = ViewModel.ColumnTemplate;
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// An edited cell holds "output\tinput" (or a number typed over it): its output part is
        /// written to the characterized cuts table, and the change is published. Edits of the
        /// property column are the view model's own (a property added or its unit changed).
        /// </summary>
        public override void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            IValvariaPropertiesForCutsTable table = ViewModel.CutsTable;
            int index = (e == null) ? -1 : VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || table == null || index < 0 || index >= ViewModel.DataFields.Count)
            {
                return;
            }

            if (index == 0)
            {
                base.RawData_PropertyChanged(sender, e);
                return;
            }

            VALVARIADataTag columnTag = ViewModel.DataFields[index].Tag as VALVARIADataTag;
            VALVARIADataTag rowTag = record.Tag as VALVARIADataTag;
            if (columnTag == null || columnTag.CutDescription == null || rowTag == null || rowTag.PropertyInstance == null)
            {
                return;
            }

            string text = Convert.ToString(record[index], CultureInfo.CurrentCulture) ?? string.Empty;
            int separator = text.IndexOf(Separator, StringComparison.Ordinal);
            string outputText = (separator < 0 ? text : text.Substring(0, separator)).Trim();

            IValvariaPropertyValue value = table[columnTag.CutDescription, rowTag.PropertyInstance];
            double number;
            if (outputText.Length == 0)
            {
                if (value == null)
                {
                    return;
                }
                value.VType = ValvariaValueType.vaf_UNKNOWN;
            }
            else if (double.TryParse(outputText, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                if (value == null)
                {
                    value = table.CreateAt(columnTag.CutDescription, rowTag.PropertyInstance);
                }
                value.SetValueInUnits(number, VALVARIAUtility.GetDisplayUnitValue(rowTag.PropertyInstance, ViewModel.GetCurrentUnitSet()));
                value.VType = ValvariaValueType.vaf_REAL;
            }
            else
            {
                return;
            }

            ViewModel.IsDirty = true;
            ViewModel.RunCommand("PublishChangeEvent", null);
        }

        /// <summary>
        /// A tab goes after a cut's value when copying: each cut takes two columns.
        /// </summary>
        public override string GetTab()
        {
            return Separator;
        }

        /// <summary>
        /// Copies a cell's "output\tinput" text; an empty cell keeps both of its columns.
        /// </summary>
        public override void AppendCellDataToLine(StringBuilder line, string cellValue)
        {
            if (line == null)
            {
                return;
            }
            line.Append(cellValue ?? Separator);
        }

        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value is double ? ((double)value).ToString(CultureInfo.CurrentCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The value entered for the property at the cut (the same property and method at a cut of
        /// the same bounds), in the unit the output beside it is shown in; null when none was
        /// entered.
        /// </summary>
        private static double? GetInputValue(IValvariaPropertiesForCutsTable input, IValvariaPropertyInstance instance, IValvariaCutDescription cut, IValvariaUnitSet units)
        {
            if (input == null)
            {
                return null;
            }

            foreach (IValvariaPropertyInstance inputInstance in input.Properties.PropertyInstances)
            {
                if (!object.ReferenceEquals(inputInstance, instance) && !VALVARIAUtility.ComparePropertyInstance(inputInstance, instance))
                {
                    continue;
                }
                foreach (IValvariaCutDescription inputCut in input.Cuts.Cuts)
                {
                    if (!object.ReferenceEquals(inputCut, cut) && !VALVARIAUtility.IsSameCut(inputCut, cut))
                    {
                        continue;
                    }
                    IValvariaPropertyValue value = input[inputCut, inputInstance];
                    if (value != null && value.VType != ValvariaValueType.None && value.VType != ValvariaValueType.Empty && value.VType != ValvariaValueType.vaf_UNKNOWN)
                    {
                        return value.GetValueInUnits(VALVARIAUtility.GetDisplayUnitValue(instance, units));
                    }
                }
            }
            return null;
        }
    }
}
