using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// View model of the advanced analytical data view: a row per cut of the assay with its
    /// temperature range and the advanced analytical data file imported onto it. The chosen FT-ICR
    /// and GC-FI-ToF files are imported here, each read by the parser of the kind the parser
    /// choice finds in it.
    /// </summary>
    public class VALVARIAAdvancedAnalyticalDataViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// The command that changes the unit of a cut temperature column; its arguments are the
        /// property name ("IBP" or "FBP") and the unit name.
        /// </summary>
        public const string ChangeCutUnitCommand = "ChangeCutUnit";

        /// <summary>
        /// The column of the cut's initial boiling point, as the grid control reads it.
        /// </summary>
        private const int IBPColumn = 2;

        /// <summary>
        /// The column of the cut's final boiling point, as the grid control reads it.
        /// </summary>
        private const int FBPColumn = 3;

        #endregion

        #region Fields

        /// <summary>
        /// The assay whose cuts are shown and onto which files are imported.
        /// </summary>
        private IValvariaAssay _assay;

        /// <summary>
        /// The table the view shows.
        /// </summary>
        private DataTable _table;

        /// <summary>
        /// Whether the view has asked for the table, so that an import rebuilds it.
        /// </summary>
        private bool _isTableBuilt;

        /// <summary>
        /// The rows of the table, one per cut.
        /// </summary>
        private readonly List<VALVARIADataRecord> _records = new List<VALVARIADataRecord>();

        /// <summary>
        /// The unit each cut temperature column shows, by property name.
        /// </summary>
        private readonly Dictionary<string, string> _cutUnits = new Dictionary<string, string>
        {
            { "IBP", "C" },
            { "FBP", "C" }
        };

        /// <summary>
        /// The log of the last import.
        /// </summary>
        private AFAMMCImportAdvancedAnalyticalDataLog _importLog;

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property of the view model changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the assay whose cuts are shown and onto which files are imported.
        /// </summary>
        public IValvariaAssay Assay
        {
            get { return _assay; }
            set
            {
                _assay = value;
                OnPropertyChanged("Assay");
            }
        }

        /// <summary>
        /// Gets or sets the program's units, offered by the cut temperature column headers.
        /// </summary>
        [OptionalDependency]
        public IValvariaUnitTable UnitTable { get; set; }

        /// <summary>
        /// Gets the table the view shows: cut number, cut name, IBP, FBP (in the units chosen for
        /// them), the imported file's name and its data type.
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
        /// Gets the rows of the table, one per cut of the assay.
        /// </summary>
        public IList<VALVARIADataRecord> Records
        {
            get { return _records; }
        }

        /// <summary>
        /// Gets the log of the last import, for the user to read.
        /// </summary>
        public AFAMMCImportAdvancedAnalyticalDataLog ImportLog
        {
            get { return _importLog; }
            private set
            {
                _importLog = value;
                OnPropertyChanged("ImportLog");
            }
        }

        #endregion

        #region Import

        /// <summary>
        /// Imports the chosen files onto the assay's cuts, in order. For each file the parser
        /// choice tells its kind, and a new parser of that kind (one instance per file) reads it
        /// onto the cut its file name names. Everything done is written to the log returned, which
        /// is also kept in ImportLog.
        /// </summary>
        /// <param name="filePaths">The chosen files.</param>
        /// <returns>The import's log.</returns>
        public AFAMMCImportAdvancedAnalyticalDataLog ImportFiles(IEnumerable<string> filePaths)
        {
            AFAMMCImportAdvancedAnalyticalDataLog log = new AFAMMCImportAdvancedAnalyticalDataLog();
            foreach (string filePath in filePaths)
            {
                ImportFile(filePath, log);
            }
            ImportLog = log;

            // The rows show each cut's imported file, so a table already shown is rebuilt.
            if (_isTableBuilt)
            {
                BuildData();
            }
            return log;
        }

        /// <summary>
        /// Imports one file with the parser of the kind the parser choice finds in it.
        /// </summary>
        private void ImportFile(string filePath, AFAMMCImportAdvancedAnalyticalDataLog log)
        {
            log.RecordFile(filePath);

            ParserType parserType;
            new SelectAdvancedParserType().Parse(filePath, out parserType, Assay, log);
            log.RecordParserType(filePath, parserType);

            switch (parserType)
            {
                case ParserType.CUP_FT_ICR:
                    bool isESIFormat;
                    new ESILoadAndParse().Parse(filePath, out isESIFormat, Assay, log);
                    if (!isESIFormat)
                    {
                        log.RecordFileSkipped(filePath, "is not an ESI data export and has been skipped.");
                    }
                    break;
                case ParserType.SA_FT_ICR_Sat_Arom:
                    new SAESILoadAndParse().Parse(filePath, Assay, log);
                    break;
                case ParserType.SA_FT_ICR_StandardFormat:
                    new SAESILoadAndParseStandard().Parse(filePath, Assay, log);
                    break;
                case ParserType.RIPP_FT_ICR:
                    new RIPPESILoadAndParse().Parse(filePath, Assay, log);
                    break;
                case ParserType.CUP_GC_ToF:
                    new AdvToFDataLoadAndParse().Parse(filePath, Assay, log);
                    break;
                default:
                    log.RecordFileSkipped(filePath, "is of no kind that can be read here and has been skipped.");
                    break;
            }
        }

        #endregion

        #region Table

        /// <summary>
        /// Builds the rows from the assay's cuts and the table the view shows.
        /// </summary>
        public override void BuildData()
        {
            BuildRecords();
            Table = BuildTable();
            _isTableBuilt = true;
        }

        /// <summary>
        /// Builds a row per cut of the assay: its number (the one "Sample" file names give), name,
        /// IBP and FBP in the chosen units ("IBP" or "FBP" while the temperature is not set), and
        /// the name and data type of the file imported onto it.
        /// </summary>
        public void BuildRecords()
        {
            _records.Clear();
            if (Assay == null)
            {
                return;
            }

            IValvariaCutDescriptionList cuts = Assay.Characterization.Cuts;
            IList<IValvariaAssayMCAdvData> advData = Assay.MolChar.ListMCAdvData;
            for (int i = 0; i < cuts.Length; i++)
            {
                int cutNumber = i + 1;
                IValvariaCutDescription cut = cuts[i];
                IValvariaAssayMCAdvData cutData = cutNumber < advData.Count ? advData[cutNumber] : null;

                VALVARIADataRecord record = new VALVARIADataRecord();
                record.Tag = cut;
                record.DataColumns.Add(cutNumber.ToString(CultureInfo.CurrentCulture));
                record.DataColumns.Add(cut.Name);
                record.DataColumns.Add(TemperatureText(cut.LowerTemperature, "IBP"));
                record.DataColumns.Add(TemperatureText(cut.UpperTemperature, "FBP"));
                record.DataColumns.Add(cutData != null ? cutData.FileName : null);
                record.DataColumns.Add(cutData != null ? cutData.DataType : null);
                _records.Add(record);
            }
        }

        /// <summary>
        /// A cut temperature as the grid shows it: the value in the column's unit, or the column's
        /// name while the temperature is not set, and "IBP" or "FBP" for the IBP and FBP markers.
        /// </summary>
        private string TemperatureText(VALVARIATemperature temperature, string propertyName)
        {
            if (temperature.VType != VALVARIATemperature.ValueType.Valid)
            {
                return propertyName;
            }
            double value = temperature.GetValueInUnits(_cutUnits[propertyName]);
            return value == VALVARIAPreDefineValue.IBP ? "IBP" : value == VALVARIAPreDefineValue.FBP ? "FBP" : value.ToString("0.##", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Builds the table over the rows: text columns, and the IBP and FBP columns tagged with
        /// their property and unit so that their headers offer the temperature units.
        /// </summary>
        private DataTable BuildTable()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            columns.Add(TextColumn(0, "Cut No."));
            columns.Add(TextColumn(1, "Cut"));
            columns.Add(TemperatureColumn(IBPColumn, "IBP"));
            columns.Add(TemperatureColumn(FBPColumn, "FBP"));
            columns.Add(TextColumn(4, "File"));
            columns.Add(TextColumn(5, "Data Type"));

            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = _records;
            return table;
        }

        /// <summary>
        /// A read-only text column showing the row's value at that index.
        /// </summary>
        private static BindingDataColumn TextColumn(int index, string header)
        {
            BindingDataColumn column = new BindingDataColumn("[" + index + "]");
            column.Header = header;
            column.DefaultDataType = DataRow.StringType;
            column.IsReadOnly = true;
            return column;
        }

        /// <summary>
        /// An editable cut temperature column, tagged with its property name and unit.
        /// </summary>
        private BindingDataColumn TemperatureColumn(int index, string propertyName)
        {
            BindingDataColumn column = new BindingDataColumn("[" + index + "]");
            column.Header = propertyName;
            column.DefaultDataType = DataRow.StringType;
            column.Tag = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Temperature,
                UnitTable = UnitTable,
                PropertyParameter = new VALVARIAPropertyParameter { PropertyName = propertyName, UnitValue = _cutUnits[propertyName] }
            };
            return column;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs "ChangeCutUnit" with the property name and unit name: the IBP or FBP column then
        /// shows its temperatures in that unit. Other commands are the base's.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (commandname != ChangeCutUnitCommand)
            {
                base.RunCommand(commandname, args);
                return;
            }

            IList<string> propertyAndUnit = args as IList<string>;
            _cutUnits[propertyAndUnit[0]] = propertyAndUnit[1];
            BuildData();
        }

        #endregion

        #region Data object

        /// <summary>
        /// Sets the assay shown; anything else leaves no assay.
        /// </summary>
        public override void SetDataObject(object data)
        {
            Assay = data as IValvariaAssay;
        }

        /// <summary>
        /// The assay shown.
        /// </summary>
        public override object GetDataObject()
        {
            return Assay;
        }

        #endregion

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
