using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The add-cuts dialog: one row per cut of the input table that the current table lacks, and
    /// a last row for a cut of the user's own. Each row holds the check flag, the name and the
    /// lower and upper temperatures as text in the input table's temperature unit; the caller
    /// adds the checked rows.
    /// </summary>
    public class VALVARIAAddCutsViewModel : VALVARIABasicViewModel
    {
        #region Private members

        private readonly VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private ICommand _addButtonCommand = null;

        #endregion

        #region Properties

        /// <summary>
        /// The case, whose temperature unit is used when the input cuts have none.
        /// </summary>
        public IValvariaCase Case { get; set; }

        /// <summary>
        /// The table the cuts are added to; its cuts are not offered again.
        /// </summary>
        public IValvariaPropertiesForCutsTable CurrentCutsTable { get; set; }

        /// <summary>
        /// The table whose cuts are offered.
        /// </summary>
        public IValvariaPropertiesForCutsTable InputCutsTable { get; set; }

        /// <summary>
        /// The dialog's rows: check flag, name, lower and upper temperature.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }

        /// <summary>
        /// The table the dialog's grid shows.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The dialog's Add button: drops the checks of rows that cannot become a cut.
        /// </summary>
        public ICommand AddButtonCommand
        {
            get
            {
                if (_addButtonCommand == null)
                    _addButtonCommand = new DelegateCommand<object>(ExecuteAddButtonCommand, CanExecuteAddButtonCommand);
                return _addButtonCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The temperature unit of the rows: the input cuts' unit, else the case's.
        /// </summary>
        public IValvariaUnitValue GetSummaryTableLUTempUnit()
        {
            if (InputCutsTable != null && InputCutsTable.Cuts.Length > 0 && InputCutsTable.Cuts[0].TemperatureUnit != null)
                return InputCutsTable.Cuts[0].TemperatureUnit;
            return (Case == null || Case.CurrentUnits == null) ? null : Case.CurrentUnits.GetUnitValueForDimension("Temperature");
        }

        /// <summary>
        /// Fills the rows and the table.
        /// </summary>
        public override void BuildData()
        {
            BuildRawData();
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            IValvariaUnitValue unit = GetSummaryTableLUTempUnit();
            string unitName = (unit == null) ? string.Empty : " (" + unit.Name + ")";
            string[] headers = new string[] { string.Empty, VALVARIABasicScreensResource.Text_ColumnHeaderCutName, VALVARIABasicScreensResource.TextLTHeader + unitName, VALVARIABasicScreensResource.TextUTHeader + unitName };
            for (int i = 0; i < headers.Length; i++)
            {
                columns.Add(new VALVARIADataColumnWithSetting(new VALVARIADataField("[" + i + "]") { Header = headers[i], DefaultDataType = (i == 0) ? typeof(bool) : DataRow.StringType, Width = (i == 0) ? 30 : 120, CanSorting = false }));
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = RawData.DataRecords;
            foreach (DataRow row in table.Rows)
            {
                row[0].UIType = CellUIType.CheckBox;
            }
            Table = table;
        }

        /// <summary>
        /// One row per input cut the current table lacks (compared by temperatures), then a
        /// blank row.
        /// </summary>
        public void BuildRawData()
        {
            RawData.Clear();
            IValvariaUnitValue unit = GetSummaryTableLUTempUnit();
            if (InputCutsTable != null)
            {
                foreach (IValvariaCutDescription cut in InputCutsTable.Cuts.Cuts)
                {
                    if (IsInCurrentTable(cut)) continue;
                    RawData.DataRecords.Add(CreateRecord(false, cut.Name, GetText(cut.LowerTemperature, unit), GetText(cut.UpperTemperature, unit)));
                }
            }
            RawData.DataRecords.Add(CreateRecord(false, string.Empty, string.Empty, string.Empty));
        }

        /// <summary>
        /// Whether the current table has a cut with those temperatures.
        /// </summary>
        private bool IsInCurrentTable(IValvariaCutDescription cut)
        {
            if (CurrentCutsTable == null) return false;
            return CurrentCutsTable.Cuts.Cuts.Any(c =>
                System.Math.Abs(c.LowerTemperature.ValueSI - cut.LowerTemperature.ValueSI) <= VALVARIAPreDefineValue.TOL &&
                System.Math.Abs(c.UpperTemperature.ValueSI - cut.UpperTemperature.ValueSI) <= VALVARIAPreDefineValue.TOL);
        }

        /// <summary>
        /// A temperature as text in that unit; empty when not set.
        /// </summary>
        private static string GetText(VALVARIATemperature temperature, IValvariaUnitValue unit)
        {
            if (temperature.VType == VALVARIATemperature.ValueType.Invalid) return string.Empty;
            return VALVARIAUtility.ConvertSpecialValueToString(temperature.GetValueInUnits(unit));
        }

        /// <summary>
        /// A dialog row.
        /// </summary>
        private static VALVARIADataRecord CreateRecord(bool selected, string name, string lower, string upper)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add(selected);
            record.DataColumns.Add(name ?? string.Empty);
            record.DataColumns.Add(lower);
            record.DataColumns.Add(upper);
            return record;
        }

        /// <summary>
        /// Unchecks the rows whose name is empty or whose temperatures are neither numbers nor the
        /// open ends the rows show (IBP below, FBP above), which the caller reads as IBP and FBP;
        /// their reasons are reported.
        /// </summary>
        private void ExecuteAddButtonCommand(object args)
        {
            IValvariaUnitValue unit = GetSummaryTableLUTempUnit();
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                if (record.DataColumns[0] as bool? != true) continue;
                double lower;
                double upper;
                string name = record.DataColumns[1] == null ? string.Empty : record.DataColumns[1].ToString();
                bool valid = !string.IsNullOrEmpty(name)
                    && record.DataColumns[2] != null && (record.DataColumns[2].ToString() == "IBP" || VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[2].ToString(), out lower))
                    && record.DataColumns[3] != null && (record.DataColumns[3].ToString() == "FBP" || VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[3].ToString(), out upper));
                if (!valid)
                {
                    VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageAddCutInvalid, name));
                    record[0] = false;
                }
            }
        }

        /// <summary>
        /// Whether a row is checked.
        /// </summary>
        private bool CanExecuteAddButtonCommand(object args)
        {
            return RawData.DataRecords.Any(r => r.DataColumns.Count > 0 && r.DataColumns[0] as bool? == true);
        }

        #endregion
    }
}
