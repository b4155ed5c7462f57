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

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Backs the cut grid of the report wizard's cut step. Record i holds the name ([0]), initial
    /// ([1]) and final ([2]) temperature of TemplateContainer.CutInfo[i]; one blank row follows the
    /// last cut, and InsertCut turns it into a new cut.
    /// </summary>
    public class VALVARIACutDefineViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Fields

        private int _cutNameIndex = 0;
        private int _IVTIndex = 1;
        private int _FVTIndex = 2;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;

        /// <summary>
        /// Set while the view model itself writes records, so its writes are not taken for edits.
        /// </summary>
        private bool _isBuilding = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The cut step's cut grid.
        /// </summary>
        public VALVARIACutDefineViewModel()
        {
            Type = "VALVARIACutDefineViewModel";
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The grid's records.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// The grid's data source.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        #endregion

        #region IValvariaViewModel Members

        /// <summary>
        /// Rebuilds the grid from the template's cuts.
        /// </summary>
        public override void BuildData()
        {
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildTable(table);
            Table = table;
        }

        /// <summary>
        /// GetDoubleTemp (Result: how many distinct cut temperatures there are), InsertCut,
        /// IsCutNameSame (Parameter: a name; Result: whether a cut has it), IsSameTemperatureRange
        /// (Parameter: [initial, final]; Result: whether a cut has that range), ChangeCutUnit
        /// (Parameter: [property, unit]; the cut temperatures are converted to the unit).
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname) || TemplateContainer == null)
            {
                return;
            }
            VALVARIACommandGeneralResult cmdArgs = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "GetDoubleTemp":
                    if (cmdArgs != null)
                    {
                        cmdArgs.Result = TemplateContainer.GetDoubleTemp().Count;
                    }
                    break;
                case "InsertCut":
                    InsertCut();
                    break;
                case "IsCutNameSame":
                    if (cmdArgs != null)
                    {
                        cmdArgs.Result = IsCutNameSame(cmdArgs.Parameter as string);
                    }
                    break;
                case "IsSameTemperatureRange":
                    if (cmdArgs != null)
                    {
                        cmdArgs.Result = IsSameTemperatureRange(cmdArgs.Parameter as List<string>);
                    }
                    break;
                case "ChangeCutUnit":
                    List<string> propertyAndUnit = args as List<string>;
                    if (propertyAndUnit != null && propertyAndUnit.Count == 2)
                    {
                        ChangeCutUnit(propertyAndUnit[1]);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private Methods

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            // The grid's validation knows the name column by its plain "CutName" tag.
            columns.Add(new VALVARIADataColumnWithSetting("[" + _cutNameIndex + "]")
            {
                Header = VALVARIABasicScreensResource.Text_ColumnHeaderCutName,
                DefaultDataType = DataRow.StringType,
                Width = 120,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false,
                Tag = "CutName"
            });
            columns.Add(CreateTemperatureColumn(_IVTIndex, "IVT", VALVARIABasicScreensResource.Text_ColumnHeaderInitialTemperature));
            columns.Add(CreateTemperatureColumn(_FVTIndex, "FVT", VALVARIABasicScreensResource.Text_ColumnHeaderFinalTemperature));
            return columns;
        }

        /// <summary>
        /// A temperature column, tagged with its name (IVT or FVT) and the cut temperature unit so
        /// its header shows the unit and a unit change reaches ChangeCutUnit.
        /// </summary>
        private VALVARIADataColumnWithSetting CreateTemperatureColumn(int index, string name, string header)
        {
            return new VALVARIADataColumnWithSetting("[" + index + "]")
            {
                Header = header,
                DefaultDataType = DataRow.StringType,
                Width = 100,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false,
                Tag = new VALVARIADataTag
                {
                    DataType = VALVARIADataColumnType.Temperature,
                    UnitTable = UnityContainer.Resolve<IValvariaUnitTable>(),
                    Case = ValvariaCase,
                    PropertyParameter = new VALVARIAPropertyParameter
                    {
                        PropertyName = name,
                        DimensionName = "Temperature",
                        UnitValue = TemplateContainer.CutTemperatureUnit
                    }
                }
            };
        }

        private void BuildTable(BindingDataTable table)
        {
            _isBuilding = true;
            RawData.Clear();
            foreach (CutItem cut in TemplateContainer.CutInfo)
            {
                RawData.DataRecords.Add(CreateRecord(cut));
            }
            RawData.DataRecords.Add(CreateRecord(null));
            _isBuilding = false;
            table.ItemsSource = RawData.DataRecords;
        }

        /// <summary>
        /// A record showing a cut (the blank row for null); the built-in Whole Crude cut is read
        /// only.
        /// </summary>
        private VALVARIADataRecord CreateRecord(CutItem cut)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add(cut == null ? string.Empty : cut.CutName);
            record.DataColumns.Add(cut == null ? string.Empty : cut.IVT);
            record.DataColumns.Add(cut == null ? string.Empty : cut.FVT);
            record.Tag = new VALVARIADataTag
            {
                DataType = cut == null ? VALVARIADataColumnType.Blank : (cut.BuildIn ? VALVARIADataColumnType.ReadOnly : VALVARIADataColumnType.Cut),
                CustomizedObject = cut
            };
            return record;
        }

        /// <summary>
        /// Turns the blank row into a new cut named "Cut n" (the first free n) with no
        /// temperatures yet, adds it to the template with a relation to every cut property, and
        /// appends a new blank row.
        /// </summary>
        private void InsertCut()
        {
            int n = TemplateContainer.CutInfo.Count;
            while (IsCutNameSame("Cut " + n))
            {
                n++;
            }
            CutItem cut = new CutItem { CutName = "Cut " + n, IVT = string.Empty, FVT = string.Empty, Type = " ", BuildIn = false };
            TemplateContainer.AddRelationAndCutItemByCut(cut);

            _isBuilding = true;
            VALVARIADataRecord blank = RawData.DataRecords.LastOrDefault();
            if (blank != null)
            {
                blank[_cutNameIndex] = cut.CutName;
                (blank.Tag as VALVARIADataTag).DataType = VALVARIADataColumnType.Cut;
                (blank.Tag as VALVARIADataTag).CustomizedObject = cut;
            }
            RawData.DataRecords.Add(CreateRecord(null));
            _isBuilding = false;
            RefreshOtherSteps();
        }

        /// <summary>
        /// Whether a cut already has the name.
        /// </summary>
        private bool IsCutNameSame(string name)
        {
            return TemplateContainer.CutInfo.Any(c => string.Equals(c.CutName, name));
        }

        /// <summary>
        /// Whether a cut already spans [initial, final].
        /// </summary>
        private bool IsSameTemperatureRange(List<string> range)
        {
            if (range == null || range.Count != 2)
            {
                return false;
            }
            return TemplateContainer.CutInfo.Any(c => string.Equals(c.IVT, range[0]) && string.Equals(c.FVT, range[1]));
        }

        /// <summary>
        /// A cell edit: a new name renames the cut (and its relations), a new temperature changes
        /// the cut's range (and its relations'). The blank row becomes a cut first.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isBuilding || e.PropertyName == "Item[]")
            {
                return;
            }
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || index < 0 || TemplateContainer == null)
            {
                return;
            }
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (tag == null)
            {
                return;
            }
            CutItem cut = tag.CustomizedObject as CutItem;
            if (cut == null)
            {
                string value = record[index] as string;
                InsertCut();
                cut = tag.CustomizedObject as CutItem;
                _isBuilding = true;
                record[index] = value;
                record[_cutNameIndex] = index == _cutNameIndex ? value : cut.CutName;
                _isBuilding = false;
            }
            if (cut == null || cut.BuildIn)
            {
                return;
            }
            string text = record[index] as string ?? string.Empty;
            if (index == _cutNameIndex)
            {
                CutItem renamed = new CutItem { CutName = text, IVT = cut.IVT, FVT = cut.FVT, Type = cut.Type, BuildIn = cut.BuildIn };
                TemplateContainer.ModifyRelationsByCut(renamed);
                cut.CutName = text;
            }
            else if (index == _IVTIndex || index == _FVTIndex)
            {
                List<string> oldRange = new List<string> { cut.IVT, cut.FVT };
                List<string> newRange = new List<string> { index == _IVTIndex ? text : cut.IVT, index == _FVTIndex ? text : cut.FVT };
                TemplateContainer.ModifyRelationsAndCutInfoByTempRange(oldRange, newRange);
                cut.IVT = newRange[0];
                cut.FVT = newRange[1];
            }
            RefreshOtherSteps();
        }

        /// <summary>
        /// Converts every numeric cut temperature from the template's cut unit to
        /// <paramref name="unitName"/> (rounded to whole degrees, as a loaded template is), then
        /// makes it the template's unit.
        /// </summary>
        private void ChangeCutUnit(string unitName)
        {
            string oldUnit = TemplateContainer.CutTemperatureUnit;
            if (string.IsNullOrEmpty(unitName) || string.Equals(oldUnit, unitName))
            {
                return;
            }
            IValvariaUnitDimension temperature = UnityContainer.Resolve<IValvariaUnitTable>().FindDimension("Temperature");
            IValvariaUnitValue from = temperature.FindValue(oldUnit);
            IValvariaUnitValue to = temperature.FindValue(unitName);
            if (from == null || to == null)
            {
                return;
            }
            foreach (CutItem cut in TemplateContainer.CutInfo.ToList())
            {
                List<string> oldRange = new List<string> { cut.IVT, cut.FVT };
                List<string> newRange = new List<string> { Convert(cut.IVT, from, to), Convert(cut.FVT, from, to) };
                TemplateContainer.ModifyRelationsAndCutInfoByTempRange(oldRange, newRange);
            }
            TemplateContainer.CutTemperatureUnit = unitName;
            BuildData();
            RefreshOtherSteps();
        }

        /// <summary>
        /// A temperature text converted between units; IBP, FBP and empty text stay as they are.
        /// </summary>
        private static string Convert(string value, IValvariaUnitValue from, IValvariaUnitValue to)
        {
            double number;
            if (!double.TryParse(value, out number))
            {
                return value;
            }
            return Math.Round(to.ConvertSIToThis(from.ConvertToSI(number))).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The cut property map and the row count depend on the cuts.
        /// </summary>
        private void RefreshOtherSteps()
        {
            RunCommandOnSteps("RefreshCutPropertyMap", "RefreshRowNumber");
        }

        #endregion
    }
}
